/*
 * Animates a window when UIController adds its UI_CanvasCameraPair. Awake subscribes to the pair's
 * OnAdded. Each add then fades DimImage from alpha 0 to DimAlphaValue over 0.5 s, plays
 * OnAppearSFX and slides DialogObject in from AppearFromDir. OnAppearComplete is attached only to
 * the slide tween, so it fires only when DialogObject is set and one of the four directions
 * matches. UI_DialogCloser hooks it to allow closing. Close asks UIController to close whichever
 * screen is on top.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(UI_CanvasCameraPair))]
public class UI_WindowTweener : MonoBehaviour
{
    UI_CanvasCameraPair pair;

    public float DimAlphaValue = 0.5f;
    public Image DimImage;
    public GameObject DialogObject;
    public float OnAddedTweenDuration = 0.5f;

    public Ease OnAddedEaseType = Ease.InOutBack;

    public UIWindowTweenDirection AppearFromDir;

    /// <summary>
    /// A TweenCallback delegate; subscribers add themselves with += before the window is shown.
    /// </summary>
    public TweenCallback OnAppearComplete;
    public SFXType OnAppearSFX = SFXType.UI_BUTTON_PRESSED;

    private void Awake()
    {
        pair = GetComponent<UI_CanvasCameraPair>();
        pair.OnAdded += OnUIAdded;
        pair.OnCloseEvent += OnCloseEvent;
    }


    public void Close(bool Immediately = false)
    {
        UIController.Instance.CloseUI();
    }


    void OnCloseEvent()
    {
    }

    void OnUIAdded()
    {
        if (DimImage != null)
        {
            // Alpha is reset to 0 first, so every add fades in from fully clear.
            DimImage.color = new Color(DimImage.color.r, DimImage.color.g, DimImage.color.b, 0f);
            DimImage.DOFade(DimAlphaValue,0.5f);
        }
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlaySFX(OnAppearSFX);
        }
        if (DialogObject!=null)
        {
            switch (AppearFromDir)
            {
                    case UIWindowTweenDirection.Top:
                    // The tween starts one window height above the current local position and ends
                    // there. Example: a 400-unit-tall dialog starts 400 units higher and slides
                    // down into place.
                    DialogObject.transform.DOLocalMoveY(DialogObject.GetComponent<RectTransform>().rect.height, OnAddedTweenDuration).From(true).SetRelative().SetEase(OnAddedEaseType).OnComplete(OnAppearComplete);
                    break;
                case UIWindowTweenDirection.Bottom:
                    // Same move from one height below, so the dialog rises into place.
                    DialogObject.transform.DOLocalMoveY(-DialogObject.GetComponent<RectTransform>().rect.height, OnAddedTweenDuration).From(true).SetRelative().SetEase(OnAddedEaseType).OnComplete(OnAppearComplete);
                    break;
                case UIWindowTweenDirection.Left:
                    DialogObject.transform.DOLocalMoveX(-DialogObject.GetComponent<RectTransform>().rect.width, OnAddedTweenDuration).From(true).SetRelative().SetEase(OnAddedEaseType).OnComplete(OnAppearComplete);
                    break;
                case UIWindowTweenDirection.Right:
                    DialogObject.transform.DOLocalMoveX(DialogObject.GetComponent<RectTransform>().rect.width, OnAddedTweenDuration).From(true).SetRelative().SetEase(OnAddedEaseType).OnComplete(OnAppearComplete);
                    break;
            }
        }
    }
}
