/*
 * Subscribes to the attack gauge's OnFull when checking starts, then completes on the first fill
 * and unsubscribes so later fills are ignored.
 */
using UnityEngine;

public class TutorialCheckOnAttackGageFull : BaseTutorialStartStateChecker
{

    public override void StartChecking(System.Action _OnComplete)
    {
        base.StartChecking(_OnComplete);
        Singleton<IntruderManager>.Instance.AttackGage.OnFull += OnAttackGageFull;
    }

    void OnAttackGageFull()
    {
        Singleton<IntruderManager>.Instance.AttackGage.OnFull -= OnAttackGageFull;
        Complete();
    }

}
