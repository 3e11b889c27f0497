/*
 * Completes during StartChecking only if hard mode has already started; otherwise it stays
 * incomplete.
 */
using UnityEngine;

public class TutorialCheckOnHardMode : BaseTutorialStartStateChecker
{
    public override void StartChecking(System.Action _OnComplete)
    {
        base.StartChecking(_OnComplete);
        if(GameParameter.Instance.HardModeStarted == true)
        {
            Complete();
        }
    }
}
