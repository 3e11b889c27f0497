using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lobby texts for the high score, coins and diamonds, the popup message, the main UI and the
/// portal.
/// </summary>
public class LobbyUI : Singleton<LobbyUI>
{
    public Text HighScoreText;
    public Text CoinText;
    public Text DiaText;

    public GameObject PopupPanel;
    public Text PopupText;

    public GameObject MainUI;
    public GameObject Portal;

    protected override void Start()
    {
        base.Start();

        HighScoreText.text = Singleton<GameParameter>.Instance.playerData.HighScore.ToString("N0");
        UpdateAsset(AssetType.Coin);
        UpdateAsset(AssetType.Diamond);
    }

    /// <summary>
    /// Shows the current amount at once.
    /// </summary>
    public void UpdateAsset(AssetType type)
    {
        if (type == AssetType.Coin)
            CoinText.text = Singleton<GameParameter>.Instance.playerData.Coin.ToString("N0");
        else
            DiaText.text = Singleton<GameParameter>.Instance.playerData.Diamond.ToString("N0");
    }

    /// <summary>
    /// Counts the text from one amount to the other over 0.5 seconds and ends on the second.
    /// </summary>
    public void UpdateAsset(AssetType type, int from, int to)
    {
        if (type == AssetType.Coin)
            StartCoroutine(AssetValueChangeAni(CoinText, from, to, 0.5f));
        else
            StartCoroutine(AssetValueChangeAni(DiaText, from, to, 0.5f));
    }

    IEnumerator AssetValueChangeAni(Text text, int from, int to, float scoringTime)
    {
        text.text = from.ToString("N0");
        float deltaTime = 0f;
        yield return new WaitForEndOfFrame();
        while (deltaTime < scoringTime)
        {
            deltaTime += Time.deltaTime;
            text.text = ((deltaTime / scoringTime) * (to - from) + from).ToString("N0");
            yield return new WaitForEndOfFrame();
        }
        text.text = to.ToString("N0");
    }

    public void ShowPopup(string text, float time)
    {
        PopupText.text = text;
        PopupPanel.SetActive(true);

        // A later popup does not cancel this one's hide.
        Invoke("HidePopup", time);
    }

    void HidePopup()
    {
        PopupPanel.SetActive(false);
    }

    public void HideMainUI()
    {
        MainUI.SetActive(false);
    }

    public void ShowMainUI()
    {
        MainUI.SetActive(true);
    }

    public void HidePortal()
    {
        Portal.SetActive(false);
    }

    public void ShowPortal()
    {
        Portal.SetActive(true);
    }
}
