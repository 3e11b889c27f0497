using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UI_CanvasCameraPair))]
/// <summary>
/// 튜토리얼 패널
/// </summary>
public class UI_TutorialGuidePanel : Singleton<UI_TutorialGuidePanel>
{
    /// <summary>
    /// 활성화시 UI Controller를 통해 활성화되어야 하는 pair
    /// </summary>
    public UI_CanvasCameraPair pair;

    /// <summary>
    /// 페이지의 배열
    /// </summary>
    public GameObject[] TutorialPages;

    public Text TitleText;
    public Text DescriptionText;

    int currentPageIndex;

    public string[] TutorialTitleTextID;
    public string[] TutorialDescTextID;

    void Awake()
    {
        pair = GetComponent<UI_CanvasCameraPair>();
    }

    /// <summary>
    /// 화면에 페이지 보임
    /// </summary>
    public void Show(int page_index)
    {
        // Registers with the UI controller first, then picks the page.
        Singleton<UIController>.Instance.AddUI(pair);
        SetPage(page_index);
    }

    /// <summary>
    /// 특정 인덱스의 페이지가 나타나도록 함. 나머지 페이지는 숨김
    /// 페이지 이동은 자유로움
    /// </summary>
    void SetPage(int page_index)
    {
        currentPageIndex = page_index;
        for (int i = 0; i < TutorialPages.Length; i++)
        {
            TutorialPages[i].SetActive(i == page_index);
        }

        TitleText.text = TextDataManager.Instance.GetText(TutorialTitleTextID[page_index]);
        DescriptionText.text = TextDataManager.Instance.GetText(TutorialDescTextID[page_index]);
    }
}
