/*
 * Locks or unlocks an assigned set of lockable buttons. Run locks them only when UseLockOnRun is
 * set, then completes at once, so the tutorial moves on without waiting. UnlockAllInScene clears
 * the lock on every UI_LockableButton that FindObjectsOfType returns.
 */
using UnityEngine;

public class ContensLocker : BaseTutorialActionBehaviour
{
    public UI_LockableButton[] TargetButtons;
    public bool UseLockOnRun;

    public override void Run(System.Action OnComplete)
    {
        base.Run(OnComplete);

        if(UseLockOnRun)
        {
            Lock();
        }

        Complete();
    }

    public void Lock()
    {
        for (int i = 0; i < TargetButtons.Length; i++)
        {
            TargetButtons[i].SetLock(true);
        }
    }

    public void Unlock()
    {
        for (int i = 0; i < TargetButtons.Length; i++)
        {
            TargetButtons[i].SetLock(false);
        }
    }

    public static void UnlockAllInScene()
    {
        var targets = FindObjectsOfType<UI_LockableButton>();
        for(int i =0; i < targets.Length;i++)
        {
            targets[i].SetLock(false);
        }
    }
}
