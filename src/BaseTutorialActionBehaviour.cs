/*
 * Tutorial step base: Run saves a callback that Complete invokes if set; subclasses call Complete
 * when done.
 */
using UnityEngine;
using System;

public class BaseTutorialActionBehaviour : MonoBehaviour
{
    private Action OnComplete;


    public virtual void Run(Action _OnComplete)
    {
        OnComplete = _OnComplete;
    }

    public virtual void Complete()
    {
        if(OnComplete != null)
        {
            OnComplete();
        }
    }
}
