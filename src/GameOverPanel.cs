/*
 * Drives the game-over screen once its canvas pair is added to the UI. It records the hard-mode
 * and overall high scores, reports a score-band achievement, saves, and then animates the score
 * and coin totals. ScoreTextUpdate counts the score up, may prompt for a rating or a new partner,
 * then opens the treasure box and counts the coin total with a particle burst sized to it. The
 * double-coin button leads to a rewarded ad whose callback pays the total again and doubles the
 * play's coin counters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.Advertisements;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(UI_CanvasCameraPair))]
public class GameOverPanel : MonoBehaviour
{
    public UI_CanvasCameraPair pair;
    public GameObject Dialog;
    public Text ScoreText;
    public Text TotalCoinText;
    public Text EvaluationText;

    public Text ScoreBonusCoinText;
    public Text EarnedCoinText;

    public Text AdsBonusGoldText;

    public Button DoubleCoinButton;
    public GameObject MenuButtons;

    public GameObject GoldPanel;
    public Animator TreasureBoxAnim;

    public ParticleSystem GoldParticle;

    int oldHighScore = 0;
    int newHighScore = 0;

    public NewPartnerPanel newPartnerPanel;

    public GameObject NomoreAd;
    public Text AdErrorText;

    public AudioSource PuntuationSFX;

    private void Awake()
    {
        pair = GetComponent<UI_CanvasCameraPair>();
        // Subscribing in Awake means OnAdded runs each time the panel is added through Show.
        pair.OnAdded += OnAdded;
    }

    // Use this for initialization
    void Start () {
        
    }

    void OnAdded()
    {
        // The hard-mode best is raised only while a hard-mode run was started, and only upward.
        if (Singleton<GameParameter>.Instance.HardModeStarted && Singleton<GameParameter>.Instance.playerData.HardModeScore < Singleton<PlayManager>.Instance.Score)
        {
            Singleton<GameParameter>.Instance.playerData.HardModeScore = Singleton<PlayManager>.Instance.Score;
        }

        // A zero score never counts as a new high score, even when no earlier record exists.
        if(Singleton<PlayManager>.Instance.Score > 0 &&  Singleton<GameParameter>.Instance.playerData.HighScore < Singleton<PlayManager>.Instance.Score)
        {
            // 하이스코어 연산.. 
            oldHighScore = Singleton<GameParameter>.Instance.playerData.HighScore;
            newHighScore = Singleton<PlayManager>.Instance.Score;
            Singleton<GameParameter>.Instance.playerData.HighScore = newHighScore;

            // Only the band holding the new score is reported.
            if (newHighScore >= 1000 && newHighScore < 10000)
            {
                SocialServiceManager.ReportAchievement(Achievements.BEGINNER);
            }

            if (newHighScore >= 10000 && newHighScore < 30000)
            {
                SocialServiceManager.ReportAchievement(Achievements.ROOKIE);
            }

            if (newHighScore >= 30000 && newHighScore < 60000)
            {
                SocialServiceManager.ReportAchievement(Achievements.VERTERAN);
            }

            if (newHighScore >= 60000 && newHighScore < 100000)
            {
                SocialServiceManager.ReportAchievement(Achievements.EXPERT);
            }

            if (newHighScore >= 100000 && newHighScore < 200000)
            {
                SocialServiceManager.ReportAchievement(Achievements.ELITE);
            }

            if (newHighScore >= 200000)
            {
                SocialServiceManager.ReportAchievement(Achievements.DUNGEON_MASTER);
            }

            // Menu buttons stay hidden here, and ScoreTextUpdate shows them again when
            // HighScoreRecorded is set.
            EvaluationText.gameObject.SetActive(true);
            MenuButtons.SetActive(false);
        }
        else
        {
            EvaluationText.gameObject.SetActive(false);
        }

        // Saved before the animation starts, so the new scores are stored whether or not the
        // count-up finishes.
        Singleton<GameParameter>.Instance.SaveValues();

        StartCoroutine(ScoreTextUpdate());
    }

    public void Show()
    {
        Singleton<UIController>.Instance.AddUI(pair);
    }

    IEnumerator ScoreTextUpdate()
    {
        DoubleCoinButton.gameObject.SetActive(false);
        int score = Singleton<PlayManager>.Instance.Score;
        float scoringTime = 1.4f;
        float deltaTime = 0;

        ScoreText.text = "0";

        yield return new WaitForSeconds(0.75f);

        PuntuationSFX.Play();

        while(deltaTime < scoringTime)
        {
            deltaTime += Time.deltaTime;
            // Scales the score by the elapsed share of 1.4 seconds: at 0.7 seconds a score of 5000
            // shows 2,500; N0 adds group separators for the current culture.
            ScoreText.text = ((deltaTime / scoringTime) * score).ToString("N0");
            yield return new WaitForEndOfFrame();
        }
        
        // Frame steps can overshoot or fall short of the exact score, so the final value is
        // written directly.
        ScoreText.text = score.ToString("N0");

        // 별점 연산

        if(Singleton<GameParameter>.Instance.PlayCount >= 5 && !Singleton<GameParameter>.Instance.UserDoRating && !Singleton<GameParameter>.Instance.LatingUsShown)
        {
            Singleton<RatingUsPanel>.Instance.Show();
        }

        if (Singleton<PlayManager>.Instance.HighScoreRecorded)
        {
            // Given the old and new best, the partner panel decides whether a new partner was
            // reached.
            if(newPartnerPanel.FindNewPartner(oldHighScore, newHighScore))
            {
                newPartnerPanel.Show();
            }

            MenuButtons.SetActive(true);
        }

        yield return new WaitForEndOfFrame();

        TreasureBoxAnim.Play("Idle");
        int score_coin = (int)Singleton<PlayManager>.Instance.CoinAmount;
        int earned_coin = Singleton<PlayManager>.Instance.EarnCoin;

        deltaTime = 0;
        int total_coin = score_coin + earned_coin;

        ScoreBonusCoinText.text = score_coin.ToString("N0");
        EarnedCoinText.text = earned_coin.ToString("N0"); 

        TotalCoinText.text = "0";

        yield return new WaitForEndOfFrame();

        ParticleSystem.EmissionModule goldEmission = GoldParticle.emission;
        // Burst is a struct copy, so its changes take effect only through SetBurst below.
        ParticleSystem.Burst burst = goldEmission.GetBurst(0);

        // Coin bands: no particles for zero, 5 to 10 below 1000, and 15 to 30 from 1000 on; the
        // double-coin offer appears only when coins were earned.
        if(total_coin == 0)
        {
            burst.minCount = 0;
            burst.maxCount = 0;
            DoubleCoinButton.gameObject.SetActive(false);
        }
        else if(total_coin < 1000)
        {
            burst.minCount = 5;
            burst.maxCount = 10;
            DoubleCoinButton.gameObject.SetActive(true);
        }
        else
        {
            burst.minCount = 15;
            burst.maxCount = 30;
            DoubleCoinButton.gameObject.SetActive(true);
        }

        goldEmission.SetBurst(0, burst);

        TreasureBoxAnim.Play("Open");
        yield return new WaitForSeconds(1);
        GoldPanel.gameObject.SetActive(true);

        PuntuationSFX.Play();

        while (deltaTime < scoringTime)
        {
            deltaTime += Time.deltaTime;
            TotalCoinText.text = ((deltaTime / scoringTime) * total_coin).ToString("N0");
            yield return new WaitForEndOfFrame();
        }

        TotalCoinText.text = total_coin.ToString("N0");

        yield return new WaitForEndOfFrame();
    }

    public void OnDoubleCoinAdWatch()
    {
        DoubleCoinButton.interactable = false;
        // Disabled until the ad result arrives, so a second tap cannot start another ad.
        Singleton<ADManager>.Instance.ShowRewardedAds(AdsCallBack);
    }

    void AdsCallBack(ShowResult result)
    {
        DoubleCoinButton.interactable = true;
        if (result == ShowResult.Finished)
        {
            NomoreAd.SetActive(false);
            int score_coin = (int)Singleton<PlayManager>.Instance.CoinAmount;
            int earned_coin = Singleton<PlayManager>.Instance.EarnCoin;

            int total_coin = score_coin + earned_coin;

            // Adds the same total again as the reward: 300 score coins and 200 earned coins add
            // 500 more.
            Singleton<GameParameter>.Instance.playerData.Coin += total_coin;
            // The counters are doubled after the payout, which was computed from their earlier
            // values.
            Singleton<PlayManager>.Instance.CoinAmount *= 2;
            Singleton<PlayManager>.Instance.EarnCoin *= 2;

            DoubleCoinButton.gameObject.SetActive(false);
            Singleton<GameParameter>.Instance.SaveValues();

            AdsBonusGoldText.gameObject.SetActive(true);
            // Shows the coins the addition above gave, whatever the counter has reached.
            AdsBonusGoldText.text = "+" + total_coin.ToString("N0");

        }
        else if (result == ShowResult.Skipped)
        {
            DoubleCoinButton.interactable = true;
        }
        else
        {
            // Any result other than Finished or Skipped shows the ad error text and leaves the
            // button disabled.
            NomoreAd.SetActive(true);

            AdErrorText.text = Singleton<TextDataManager>.Instance.GetText("UI_AD_ERROR");
            DoubleCoinButton.interactable = false;
        }
    }
}
