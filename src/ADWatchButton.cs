/*
 * Shows a rewarded ad on click and, only when the ad reports Finished, grants AdRewardDia diamonds
 * and saves them.
 */
using UnityEngine;
using UnityEngine.UI;

public class ADWatchButton : MonoBehaviour
{
    Button MakeMoneyButton;

    public int AdRewardDia = 7;

	// Use this for initialization
	void Start () {
        MakeMoneyButton = GetComponent<Button>();
	}
	
    public void OnMakeMoneyClick () {
        Singleton<ADManager>.Instance.ShowRewardedAds(OnAdsResult);
    }

    void OnAdsResult(ShowResult result)
    {
        if(result == ShowResult.Finished)
        {
            // Old and new totals are both read before the increment below, so with 30 diamonds and
            // the default 7 the lobby is given 30 and 37.
            Singleton<LobbyUI>.Instance.UpdateAsset(AssetType.Diamond, (int)Singleton<GameParameter>.Instance.playerData.Diamond, (int)Singleton<GameParameter>.Instance.playerData.Diamond + AdRewardDia);
            Singleton<GameParameter>.Instance.playerData.Diamond += AdRewardDia;
            Singleton<GameParameter>.Instance.SaveAssetData();
        }
    }
}
