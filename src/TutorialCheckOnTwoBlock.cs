/*
 * While checking, completes on the first block generation whose data holds at least two positive
 * entries: {0, 3, 0, 1} counts 2 and completes, but {0, 3, 0, 0} does not.
 */
using UnityEngine;

public class TutorialCheckOnTwoBlock : BaseTutorialStartStateChecker
{
    public override void StartChecking(System.Action _OnComplete)
    {
        base.StartChecking(_OnComplete);
        Singleton<NextCellManager>.Instance.AfterGenerateBlock += OnGenerate;
    }

    void OnGenerate(int[] data)
    {
        int cnt = 0;
        for(int i = 0; i < data.Length;i++)
        {
            if (data[i] > 0)
                cnt++;
        }

        if (IsChecking == true && cnt >= 2)
        {
            Singleton<NextCellManager>.Instance.AfterGenerateBlock -= OnGenerate;
            Complete();

        }
    }
}
