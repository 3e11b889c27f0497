/*
 * Completes its tutorial step on the first OnClick after Run; clicks before Run or after
 * completion do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStartEventProgressor : BaseTutorialActionBehaviour
{
    bool IsRunning = false;

    public override void Run(System.Action _OnComplete)
    {
        base.Run(_OnComplete);

        IsRunning = true;
    }

    public void OnClick()
    {
        if(IsRunning)
        {
            IsRunning = false;
            Complete();
        }
        
    }
}
