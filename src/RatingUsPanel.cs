/*
 * Rating prompt panel: Show pushes it onto the UIController and marks it shown. Both answers set
 * UserDoRating and store it as 1 under MKRating, and only OnOK opens the store review page before
 * closing.
 */
using UnityEngine;

public class RatingUsPanel : Singleton<RatingUsPanel>
{
    UI_CanvasCameraPair pair;

    private void Awake()
    {
        pair = GetComponent<UI_CanvasCameraPair>();
    }

    public void Show()
    {
        Singleton<UIController>.Instance.AddUI(pair);
        Singleton<GameParameter>.Instance.LatingUsShown = true;
    }

    public void OnOK()
    {
        Singleton<GameParameter>.Instance.UserDoRating = true;
        // Stored as an int because PlayerPrefs has no bool setter.
        PlayerPrefs.SetInt("MKRating", Singleton<GameParameter>.Instance.UserDoRating == true ? 1 : 0);

        ReviewURLOpen();
        Singleton<UIController>.Instance.CloseUI();
    }

    public void OnNo()
    {
        Singleton<GameParameter>.Instance.UserDoRating = true;
        PlayerPrefs.SetInt("MKRating", Singleton<GameParameter>.Instance.UserDoRating == true ? 1 : 0);
        
        Singleton<UIController>.Instance.CloseUI();
    }

    public void ReviewURLOpen()
    {
        Application.OpenURL("market://details?id=com.FenreVo.MakeMetrocity");

    }
    
    
}
