/*
 * Singleton explanation dialog that shows either plain text or text with an image, then pushes its
 * UI_CanvasCameraPair onto UIController. Every Show variant turns literal backslash-n and
 * backslash-r sequences into real line breaks, sets the replay button and stores an event id that
 * OnClickReplay can replay. When the pair raises OnCloseEvent, OnClose is invoked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UI_CanvasCameraPair))]
public class ExplainPanel : Singleton<ExplainPanel>
{
    private UI_CanvasCameraPair pair;
    public Text ExplainText;

    public GameObject TextWithImagePanel;
    public Text imageText;
    public Image explainImage;

    public Button ReplayButton;

    public Action OnClose;
    /// <summary>
    /// Empty means there is nothing to replay, and ShowTextOnlyExplainID always resets it.
    /// </summary>
    private string EventID = string.Empty;
    
    void Awake()
    {
        pair = GetComponent<UI_CanvasCameraPair>();
        // The lambda reads OnClose at close time, so handlers assigned after Awake are still
        // called.
        pair.OnCloseEvent += () =>
        {
            OnClose?.Invoke();
        };
    }



    public void ShowTextOnlyExplainID(string text_id)
    {
        ExplainText.gameObject.SetActive(true);
        TextWithImagePanel.SetActive(false);
        ExplainText.text = Singleton<TextDataManager>.Instance.GetText(text_id).Replace("\\n", "\n").Replace("\\r", "\r");

        // ReplayButton is optional, and every Show variant checks it for null.
        if (ReplayButton != null)
        {
            ReplayButton.gameObject.SetActive(false);
        }
        EventID = String.Empty;
        Show();

    }

    public void ShowTextExplain(string text, bool ShowReplay = false, string event_id = "")
    {
        ExplainText.gameObject.SetActive(true);
        TextWithImagePanel.SetActive(false);
        ExplainText.text = text.Replace("\\n", "\n").Replace("\\r", "\r");

        if (ReplayButton != null)
        {
            ReplayButton.gameObject.SetActive(ShowReplay);
        }
        EventID = event_id;
        Show();
    }
    
    
    public void ShowTextExplainID(string text_id, bool ShowReplay = false, string event_id= "")
    {
        

        ExplainText.gameObject.SetActive(true);
        TextWithImagePanel.SetActive(false);
        ExplainText.text = Singleton<TextDataManager>.Instance.GetText(text_id).Replace("\\n", "\n").Replace("\\r", "\r");

        if (ReplayButton != null)
        {
            ReplayButton.gameObject.SetActive(ShowReplay);
        }
        
        EventID = event_id;
        Show();
    }



    public void ShowTextWithImage(Sprite image, string text, bool ShowReplay = false,
        string event_id = "")
    {
        ExplainText.gameObject.SetActive(false);
        TextWithImagePanel.SetActive(true);
        explainImage.sprite = image;
        imageText.text = text.Replace("\\n", "\n").Replace("\\r", "\r");
        if (ReplayButton != null)
        {
            ReplayButton.gameObject.SetActive(ShowReplay);
        }
        EventID = event_id;
        Show();
    }



    public void Show()
    {
        Singleton<UIController>.Instance.AddUI(pair);
    }

    public void OnClickReplay()
    {
        // The default arguments pass an empty event id, so the button does nothing unless a caller
        // supplied one. The dialog event runs with no end callback.
        if (EventID != string.Empty)
        {
            Singleton<GameEventManager>.Instance.PlayDialogEvent(EventID, null);
        }
    }
}
