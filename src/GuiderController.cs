using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 특정 가이드로의 움직임 및 클릭 힌트 제공을 추가
/// </summary>
public class GuiderController : BaseTutorialActionBehaviour
{
    public GameObject Guider;

    /// <summary>
    /// Hidden at startup so the hint appears only when this step runs.
    /// </summary>
    private void Awake()
    {
        Guider.SetActive(false);
    }

    public override void Run(System.Action _OnComplete)
    {
        base.Run(_OnComplete);

        Guider.SetActive(true);

        // Completes at once, so the hint stays shown while later steps run.
        Complete();
    }
}
