/*
 * Runs the game-over continue offer. When UIController adds the panel, a countdown starts, and the
 * player can spend 10 diamonds or watch a rewarded ad to keep playing. The countdown coroutine,
 * ReduceTimer and AdResult share remainTime, OnCounting and ieTimer. The button handlers stop
 * ieTimer before continuing the game. If the countdown reaches zero, the panel closes and
 * PlayManager ends the game. A finished ad swaps the offer buttons for a single continue button,
 * and a skipped or failed ad restarts the countdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinuePanel : MonoBehaviour
{
    public UI_CanvasCameraPair pair;
    private bool OnCounting;

    public Image AdIcon;
    public Text TimeBarText;
    public Button ContinueByPotionButton;
    public Button ContinueByAD;
    public Button ContinueButton;
    public GameObject NomoreAd;
    public Text AdErrorText;
    public Text TapText;

    public float WaitTimeLimit = 7.0f;
    private float remainTime;

    private System.Collections.IEnumerator ieTimer;

    private void Awake()
    {
        // Subscribing here makes OnAdded run every time the panel is pushed, so each showing
        // starts from a reset layout and a fresh countdown.
        pair = this.GetComponent<UI_CanvasCameraPair>();
        pair.OnAdded += OnAdded;
    }

    private void OnAdded()
    {
        ContinueButton.gameObject.SetActive(false);
        ContinueByPotionButton.gameObject.SetActive(true);
        ContinueByAD.gameObject.SetActive(true);
        TimeBarText.gameObject.SetActive(true);
        // An earlier showing's ad result and gem count are undone.
        TapText.gameObject.SetActive(true);
        NomoreAd.SetActive(false);
        ContinueByAD.interactable = true;
        ContinueByPotionButton.interactable = true;

        // Ten diamonds is the potion price, the same threshold OnRedPotionClick checks before
        // spending.
        if (PlayManager.Instance.Diamond < 10) // 레드 포션을 쓸수 없는 상태.
        {
            ContinueByPotionButton.interactable = false;
        }

        // The coroutine is kept in ieTimer so that the ad and continue handlers can stop exactly
        // this countdown.
        ieTimer = TimeBarTimer();
        StartCoroutine(ieTimer);
    }

    public void Show()
    {
        UIController.Instance.AddUI(pair);
    }

    /// <summary>
    /// Starts from the full WaitTimeLimit each time, so a restart after a skipped or failed ad
    /// gives the whole time again. The "N0" format rounds, so 6.4 shows "6" and 6.6 shows "7".
    /// </summary>
    private System.Collections.IEnumerator TimeBarTimer()
    {
        remainTime = WaitTimeLimit;
        float deltaTime = 0;

        TimeBarText.text = WaitTimeLimit.ToString("N0");
        OnCounting = true;

        while (remainTime > 0)
        {
            deltaTime += Time.deltaTime;
            remainTime -= Time.deltaTime;

            // Clamps the value so that the last frame shows "0" rather than a negative number.
            if(remainTime < 0)
            {
                remainTime = 0;
            }

            TimeBarText.text = remainTime.ToString("N0");

            yield return new WaitForEndOfFrame();
        }

        OnCounting = false;
        // The short pause lets the final "0" stay visible before the panel closes and the game
        // ends.
        yield return new WaitForSeconds(0.3f);
        Close();
        PlayManager.Instance.OnGameOver();
    }

    public void OnWatchAd()
    {
        if (ieTimer != null)
        {
            StopCoroutine(ieTimer);
        }

        // IsShowingAd stays true until AdResult clears it, whatever the result is.
        PlayManager.Instance.IsShowingAd = true;
        ADManager.Instance.ShowRewardedAds(AdResult);
    }

    private void AdResult(ShowResult result)
    {
        Debug.Log("보상형 광고 결과 받음 : " + result.ToString());
        PlayManager.Instance.IsShowingAd = false;

        // A completed ad hides the countdown, tap hint and both paid options, and leaves only
        // ContinueButton, whose handler continues the game for free.
        if (result == ShowResult.Finished)
        {
            ContinueByPotionButton.gameObject.SetActive(false);
            TimeBarText.gameObject.SetActive(false);
            ContinueByAD.gameObject.SetActive(false);
            TapText.gameObject.SetActive(false);
            ContinueButton.gameObject.SetActive(true);

        }
        else if (result == ShowResult.Skipped)
        {
            if (PlayManager.Instance.Diamond < 10) // 레드 포션을 쓸수 없는 상태.
            {
                ContinueByPotionButton.interactable = false;
            }

            // A skipped ad starts a new countdown at the full limit and lets the player try the ad
            // again.
            ieTimer = TimeBarTimer();
            StartCoroutine(ieTimer);

            ContinueByAD.interactable = true;
        }
        else
        {
            if (PlayManager.Instance.Diamond < 10) // 레드 포션을 쓸수 없는 상태.
            {
                ContinueByPotionButton.interactable = false;
            }

            ieTimer = TimeBarTimer();
            StartCoroutine(ieTimer);

            // A failed ad shows a localized error and disables the ad button for the rest of this
            // showing. OnAdded turns both back for the next showing.
            NomoreAd.SetActive(true);
            AdErrorText.text = TextDataManager.Instance.GetText("UI_AD_ERROR");
            ContinueByAD.interactable = false;
        }
    }

    public void OnRedPotionClick()
    {
        if (PlayManager.Instance.Diamond < 10)
        {
            return;
        }

        // Close hides only the panel's canvas, so the countdown is stopped here, or it would end the
        // continued run.
        if (ieTimer != null)
        {
            StopCoroutine(ieTimer);
        }

        // The 10 diamonds are taken before PlayManager continues the game.
        PlayManager.Instance.Diamond -= 10;
        PlayManager.Instance.OnContinueGame();
        Close();
    }

    public void OnContinueButtonClick()
    {
        if (ieTimer != null)
        {
            StopCoroutine(ieTimer);
        }

        PlayManager.Instance.OnContinueGame();
        Close();
    }

    /// <summary>
    /// Each call takes one second off the countdown and plays a coin tick. For example, 4.3 becomes
    /// 3.3 and shows "3". Taps are ignored while no countdown is running, because OnCounting is
    /// false then.
    /// </summary>
    public void ReduceTimer()
    {
        if (OnCounting && remainTime > 0)
        {
            remainTime--;

            if (remainTime <= 0)
            {
                remainTime = 0;
            }

            TimeBarText.text = remainTime.ToString("N0");
            AudioManager.Instance.PlaySFX(SFXType.UI_COIN_COUNT, 1.0f);
        }
        else if (OnCounting && remainTime <= 0)
        {
            Close();
            PlayManager.Instance.OnGameOver();
        }
    }

    public void Close()
    {
        UIController.Instance.CloseUI();
    }
}
