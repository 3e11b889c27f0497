/*
 * Completes on the first block generation after checking starts, then unsubscribes and sets
 * IsFirstPutting. If IsFirstPutting is already true when events arrive, they are ignored and
 * Complete is not reached.
 */
using UnityEngine;

public class TutorialStartCheckerOnFirstPutting : BaseTutorialStartStateChecker
{
    public bool IsFirstPutting = false;

    public override void StartChecking(System.Action _OnComplete)
    {
        base.StartChecking(_OnComplete);
        Singleton<NextCellManager>.Instance.AfterGenerateBlock += OnGenerate;
    }

    void OnGenerate(int[] data)
    {
        if(IsChecking == true)
        {
            if (IsFirstPutting == false)
            {
                Singleton<NextCellManager>.Instance.AfterGenerateBlock -= OnGenerate;
                IsFirstPutting = true;
                Complete();
            }
            else
            {
                //do nothing on already first putting.
            }
        }
    }
}
