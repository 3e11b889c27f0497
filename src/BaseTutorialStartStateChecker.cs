using UnityEngine;
using System;

/// <summary>
/// 메인 튜토리얼 매니저가 시작 상태를 체크하기 위한 베이스 클래스
/// </summary>
public class BaseTutorialStartStateChecker : MonoBehaviour
{

    /// <summary>
    /// 체크 중인지 여부
    /// </summary>
    public bool IsChecking = false;

    /// <summary>
    /// 체크가 완료되어 액션 튜토리얼을 시작해도 되는 상태가 되었는지 여부
    /// </summary>
    public bool IsComplete = false;

    /// <summary>
    /// Set by StartChecking; Complete does nothing beyond setting flags if it is null.
    /// </summary>
    private Action OnComplete;

    /// <summary>
    /// 튜토리얼의 시작 상태를 체크하기 시작함
    /// </summary>
    public virtual void StartChecking(Action _OnComplete)
    {
        IsChecking = true;
        OnComplete = _OnComplete;
    }

    /// <summary>
    /// 체크 완료 시 호출되어야 함
    /// </summary>
    public void Complete()
    {
        Debug.Log("Check Complete!");
        IsComplete = true;

        if(OnComplete != null)
        {
            OnComplete();
        }
    }

}
