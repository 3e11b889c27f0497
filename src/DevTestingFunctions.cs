/*
 * Developer shortcuts for the lobby. On start it shows a popup only when IsTestMode is set, and it
 * shows TestModeButton only in that mode. Its public methods change the player's coins and
 * diamonds, the high score or the no-ad purchase flag through GameParameter. They then refresh the
 * matching lobby display through LobbyUI.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

public class DevTestingFunctions : Singleton<DevTestingFunctions>
{
    public bool IsTestMode;
    public GameObject TestModeButton;

	protected override void Start()
	{
        if (IsTestMode)
        {
            LobbyUI.Instance.ShowPopup("테스트 모드가 활성화되었음!!!!", 3f);
        }

        TestModeButton.SetActive(IsTestMode);
    }

	/// <summary>
	/// The same amount goes to both currencies, and both asset displays are refreshed afterwards so
	/// the lobby matches the data.
	/// </summary>
	public void AddGoldAndGems(int amount)
	{
        GameParameter.Instance.playerData.Coin += amount;
        GameParameter.Instance.playerData.Diamond += amount;
        LobbyUI.Instance.UpdateAsset(AssetType.Coin);
        LobbyUI.Instance.UpdateAsset(AssetType.Diamond);
    }

    public void ShowTestAds()
    {
        Debug.Log("Show Test Ads");
    }

    public void ScoreAdd(int score)
    {
        // Assigns the value directly instead of comparing it with the stored score.
        GameParameter.Instance.playerData.HighScore = score;
        LobbyUI.Instance.HighScoreText.text = GameParameter.Instance.playerData.HighScore.ToString("N0");
    }

    public void NoAds()
	{
        GameParameter.Instance.SetNoAdPuchase();

	}
}
