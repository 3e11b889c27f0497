/*
 * Coin shop panel that trades diamonds for coins in three fixed bundles and pays a one-time coin
 * reward for a finished rewarded ad. CheckAssetState enables each button from the PlayManager
 * diamond balance and the adWatched flag. It runs on every enable, after each purchase attempt and
 * after an ad reward, so the buttons follow the balance.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseCoinManager : MonoBehaviour
{
    public Button Item1;
    public Button Item2;
    public Button Item3;
    public Button ItemAD;

    /// <summary>
    /// Set only by a finished ad and never cleared here, so the ad button stays disabled for the
    /// life of this component.
    /// </summary>
    public bool adWatched = false;

    public int AdRewardCoin = 2000;

    private void OnEnable()
    {
        CheckAssetState();
    }

    private void CheckAssetState()
    {
        Item1.interactable = Singleton<PlayManager>.Instance.Diamond >= 10;
        Item2.interactable = Singleton<PlayManager>.Instance.Diamond >= 50;
        Item3.interactable = Singleton<PlayManager>.Instance.Diamond >= 100;

        ItemAD.interactable = !adWatched;
    }

    //구매 버튼 핸들러
    public void PurchaseCoin(int id)
    {
        // Ids 0, 1 and 2 trade 10, 50 and 100 diamonds for 1000, 5500 and 12000 coins; e.g. id 1
        // with 60 diamonds leaves 10 and adds 5500. Any other id or a short balance changes
        // nothing and plays no sound.
        var show = false;

        if (id == 0 && Singleton<PlayManager>.Instance.Diamond >= 10)
        {
            Singleton<PlayManager>.Instance.Diamond -= 10;
            Singleton<PlayManager>.Instance.Coin += 1000;
            show = true;
        }
        else if (id == 1 && Singleton<PlayManager>.Instance.Diamond >= 50)
        {
            Singleton<PlayManager>.Instance.Diamond -= 50;
            Singleton<PlayManager>.Instance.Coin += 5500;
            show = true;
        }
        else if (id == 2 && Singleton<PlayManager>.Instance.Diamond >= 100)
        {
            Singleton<PlayManager>.Instance.Diamond -= 100;
            Singleton<PlayManager>.Instance.Coin += 12000;
            show = true;
        }

        if (show)
        {
            Singleton<AudioManager>.Instance.PlaySFX(SFXType.GET_COIN);
        }
        CheckAssetState();
    }

    //버튼 이벤트
    public void OnWatchAd()
    {

        StopAllCoroutines();

        Singleton<ADManager>.Instance.ShowRewardedAds(AdResult);
    }
    private void AdResult(ShowResult result)
    {
        // Only a finished ad pays; a skipped or failed ad leaves the panel open and the ad button
        // enabled.
        if (result == ShowResult.Finished)
        {
            Singleton<PlayManager>.Instance.Coin += AdRewardCoin;

            adWatched = true;
            CheckAssetState();
            Singleton<PlayManager>.Instance.SaveGame();


            gameObject.SetActive(false);
        }
    }
}
