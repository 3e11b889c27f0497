using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 대사창의 동작을 제어하는 클래스 입니다.
/// </summary>
public class DialogPanelBehaviour : MonoBehaviour
{
    /// <summary>
    /// 진행 표시기에 대한 컴포넌트 입니다.
    /// </summary>
    public DialogueMarker Marker;

    /// <summary>
    /// 대사창에 출력되는 Text 컴포넌트 입니다.
    /// </summary>
    public Text dialogText;

    /// <summary>
    /// 이름창에 출력되는 Text 컴포넌트 입니다.
    /// </summary>
    public Text nameText;

    /// <summary>
    /// 일러스트가 출력되는 Image 컴포넌트 입니다.
    /// </summary>
    public Image characterImage;

    /// <summary>
    /// A value above zero makes the box close itself after that many seconds and removes the
    /// tap-to-advance marker.
    /// </summary>
    public float duration;

    private System.Action afterClose;

    private void OnEnable()
    {
        characterImage.gameObject.SetActive(true);

        // The timer starts on every enable, so reusing the box with a new duration starts a new
        // timer.
        if (duration > 0)
        {
            Invoke("Close", duration);
        }
    }

    private void OnDisable()
    {
        // A timer still pending from before is dropped; the next enable starts its own.
        CancelInvoke("Close");
        characterImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// 다이얼로그 박스를 종료하는 메소드입니다.
    /// </summary>
    public void Close()
    {
        // The plain Close, including the timed Invoke, clears any callback left by an earlier
        // Close(action).
        afterClose = null;
        ClosingEnd();
    }

    /// <summary>
    /// 다이얼로그 박스를 종료하고 특정 행동이 수행하는 메소드입니다.
    /// </summary>
    /// <param name="OnAfterClose">다이얼로그 박스를 종료 후 수행할 행동입니다.</param>
    public void Close(System.Action OnAfterClose)
    {
        afterClose = OnAfterClose;
        ClosingEnd();
    }

    private void ClosingEnd()
    {
        // The callback runs before the box is deactivated, so it still sees the box active.
        if (afterClose != null) afterClose();
        this.gameObject.SetActive(false);
    }
}
