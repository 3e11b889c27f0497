using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 가이드 패널 컨트롤
/// </summary>
public class GuidePanelController : BaseTutorialActionBehaviour
{
    /// <summary>
    /// Index into UI_TutorialGuidePanel's pages and text ID arrays, so it must be within their
    /// length.
    /// </summary>
    public int TutorialPageIndex;

    public override void Run(System.Action _OnComplete)
    {
        base.Run(_OnComplete);

        //튜토리얼 종료 이벤트 연결
        Singleton<UI_TutorialGuidePanel>.Instance.pair.OnCloseEvent += OnClose;

        //튜토리얼 오픈
        ShowTutorial();
    }

    //튜토리얼 종료 이벤트 처리
    void OnClose()
    {
        //이벤트 연결 해제
        Singleton<UI_TutorialGuidePanel>.Instance.pair.OnCloseEvent -= OnClose;

        //액션 종료
        Complete();
    }

    /// <summary>
    /// 특정 페이지의 튜토리얼을 보여줌
    /// </summary>
    public void ShowTutorial()
    {
        Singleton<UI_TutorialGuidePanel>.Instance.Show(this.TutorialPageIndex);
    }
}
