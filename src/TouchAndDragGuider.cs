/*
 * Run stores the completion callback and sets IsRunning; Complete is not called here.
 */
using UnityEngine;

public class TouchAndDragGuider : BaseTutorialActionBehaviour
{
    bool IsRunning = false;

    public override void Run(System.Action _OnComplete)
    {
        base.Run(_OnComplete);

        IsRunning = true;
    }
}
