/*
 * Wraps the Google Mobile Ads plugin to load and show one rewarded video and one interstitial ad,
 * and reports each outcome to the caller through a single stored ShowResult callback. Start
 * launches the AdInit coroutine, which initializes the SDK and requests both ads; callers then use
 * ShowRewardedAds, ShowInterstitialAds or ShowRandomInterstitialAds. AfterAdsShowing and adResult
 * are shared by the rewarded and interstitial paths, so only one showing can be awaited at a time
 * and a new request replaces a pending callback. The SDK event handlers close the loop: closing a
 * rewarded video delivers its result and reloads it, while an interstitial that was not ready is
 * loaded first and then shown from its load handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

public class ADManager : Singleton<ADManager>
{
    public bool IsTestMode = true;
    public bool Initialized = false; // 전체 광고 초기화가 완료 되었는가
    public AdType currentAdType;

    /// <summary>
    /// Probability that ShowRandomInterstitialAds actually shows an ad, compared against
    /// Random.Range(0, 1f); 0.5 shows on about half the calls and 1 on every call.
    /// </summary>
    public float RandomIntersitialAdsChance = 0.5f;

    public RewardBasedVideoAd rewardBasedVideo;
    public InterstitialAd interstitialAd;
    /// <summary>
    /// Stops the rewarded handlers from being subscribed again on each reload, because
    /// RequestRewardBasedVideo runs after every close and reuses the shared
    /// RewardBasedVideoAd.Instance.
    /// </summary>
    bool rewardBasedEventHandlersSet = false;

    /// <summary>
    /// Outcome of the current rewarded showing: reset to Skipped when it starts, raised to Finished
    /// by the reward event, and read when the ad closes.
    /// </summary>
    ShowResult adResult;
    System.Action<ShowResult> AfterAdsShowing; // 광고 표시 결과를 전달받는 콜백

    [Header("광고 동작 값")]
    [SerializeField] bool NoAdsPurchased = false;

    protected override void Start()
    {
        base.Start();
        StartCoroutine(AdInit());
    }

    // 광고 초기화
    System.Action<bool> OnInitializeEnd; // 광고 초기화 완료 이후 해야할 것들 
    IEnumerator AdInit()
    {
        // Initialized stays false through this wait and until both ad requests have been sent and
        // a frame has ended.
        yield return new WaitForSeconds(1f);

        string appId = "YOUR_ADMOB_APP_ID"; // 광고 ID

        MobileAds.Initialize(appId);

        RequestRewardBasedVideo();
        RequestInterstitialAd();

        yield return new WaitForEndOfFrame();
        Initialized = true;
    }

    void RequestInterstitialAd(System.Action _OnAdLoaded = null)
    {
        Debug.Log("구글 애드몹 전면광고 초기화");

        // Replaces any pending on-load action; AdInit passes null here, so nothing is shown when
        // that first load finishes.
        OnAdLoaded = _OnAdLoaded;
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID"; // 광고 ID

        // Each request builds a fresh InterstitialAd, so the previous one is destroyed and the
        // handlers below are attached to the new instance only.
        if (interstitialAd != null) interstitialAd.Destroy();
        interstitialAd = new InterstitialAd(adUnitId);

        interstitialAd.OnAdLoaded += this.HandleOnAdLoaded;
        interstitialAd.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
        interstitialAd.OnAdOpening += this.HandleOnAdOpened;
        interstitialAd.OnAdClosed += this.HandleOnAdClosed;
        interstitialAd.OnAdLeavingApplication += this.HandleOnAdLeavingApplication;

        AdRequest request = new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();

        interstitialAd.LoadAd(request);
    }

    public System.Action OnInterstitialAdShow; // 전면 광고 표시시 일어나는 작업
    public System.Action OnRewardedAdShow; // 리워드 광고 표시시 일어나는 작업


    System.Action OnAdLoaded; // 전면 광고가 없을경우 광고를 로드 후 전면 광고 화면을 표출해줌

    #region 전면 광고

    // 전면 광고 관련
    public void HandleOnAdLoaded(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdLoaded event received");

        // Runs the pending action at most once and then clears it, so later loads do not show the
        // ad again.
        if (OnAdLoaded != null)
        {
            OnAdLoaded();
            OnAdLoaded = null;
        }
    }
    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print(
            "HandleFailedToReceiveAd event received with message: "
                             + args.Message);
    }
    public void HandleOnAdOpened(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdOpened event received");

    }
    public void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosed event received");
        // Reports Finished for every closed interstitial, using the callback that
        // ShowInterstitialAds stored right before calling Show.
        AfterAdsShowing(ShowResult.Finished);
    }
    public void HandleOnAdLeavingApplication(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdLeavingApplication event received");
    }

    #endregion

    #region 리워드 비디오 광고

    // 비디오 리워드 광고 관련
    void RequestRewardBasedVideo()
    {
        Debug.Log("구글 애드몹 리워드 광고 초기화");

        string AdUnitId = "YOUR_REWARDED_AD_UNIT_ID"; // 광고 ID

        rewardBasedVideo = RewardBasedVideoAd.Instance;

        AdRequest request = new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();

        rewardBasedVideo.LoadAd(request, AdUnitId);

        if (!rewardBasedEventHandlersSet)
        {
            rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
            rewardBasedEventHandlersSet = true;
        }
    }

    private void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs e)
    {
    }

    private void HandleRewardBasedVideoClosed(object sender, System.EventArgs e)
    {
        // adResult is passed by value, so the callback gets the result as it stood at close:
        // Finished if the reward event came first, otherwise Skipped.
        StartCoroutine(AdResultCallback(AfterAdsShowing, adResult));
        AfterAdsShowing = null; // the reload's failure is no result of this showing
        RequestRewardBasedVideo(); // 닫자마자 광고를 새로 장착함.

    }

    IEnumerator AdResultCallback(System.Action<ShowResult> callback, ShowResult result) // 콜백 함수를 애니메이션 끝나고 해줌
    {

        // Delays the callback to the end of the current frame instead of calling it from inside
        // the close event.
        yield return new WaitForEndOfFrame();
        callback(result);

    }
    private void HandleRewardBasedVideoStarted(object sender, System.EventArgs e)
    {
    }

    private void HandleRewardBasedVideoOpened(object sender, System.EventArgs e)
    {
    }

    private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        // Reports Failed only to a caller still waiting; after a close the callback has been
        // cleared, so a failed reload only marks adResult.
        if (AfterAdsShowing != null)
        {
            AfterAdsShowing(ShowResult.Failed);
        }
        adResult = ShowResult.Failed;
    }

    void HandleRewardBasedVideoLoaded(object sender, System.EventArgs e)
    {
        // do nothing
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        adResult = ShowResult.Finished;
    }

    #endregion


    #region 리워드 광고
    public void ShowGoogldAdmobReward(System.Action<ShowResult> AdsCallBack)
    {
        // Starts at Skipped: unless HandleRewardBasedVideoRewarded runs before the close, the
        // caller receives Skipped.
        adResult = ShowResult.Skipped;
        AfterAdsShowing = AdsCallBack;

        if (rewardBasedVideo.IsLoaded()) // 로드된 광고가 있다면
        {
            rewardBasedVideo.Show();
        }
        else
        {
            // With no loaded video the caller hears Failed at once and synchronously, and no
            // reload is requested from here.
            AdsCallBack(ShowResult.Failed);
        }
    }

    public void ShowRewardedAds(System.Action<ShowResult> AdsCallBack)
    {
        ShowGoogldAdmobReward(AdsCallBack);
    }

    #endregion

    #region 광고 제거
    public void SetNoads()
    {
        NoAdsPurchased = true;
    }
    #endregion

    #region 전면 광고
    public void ShowInterstitialAds(System.Action<ShowResult> AdsCallBack)
    {
        // Returns without calling AdsCallBack; ShowRandomInterstitialAds checks the same flag
        // first and reports NOAD instead.
        if (NoAdsPurchased)
        {
            return;
        }

        if (!interstitialAd.IsLoaded()) // 로드된 게 없다면
        {
            // Deferred show: stored as OnAdLoaded and run by HandleOnAdLoaded once the fresh
            // interstitial loads; if the load fails it never runs and AdsCallBack is never stored.
            System.Action _OnAdLoaded = () => {
                if (OnInterstitialAdShow != null)
                {
                    OnInterstitialAdShow();
                }
                AfterAdsShowing = AdsCallBack;
                interstitialAd.Show();
            };

            RequestInterstitialAd(_OnAdLoaded);
            return;
        }

        if (OnInterstitialAdShow != null)
        {
            OnInterstitialAdShow();
        }

        this.AfterAdsShowing = AdsCallBack;
        interstitialAd.Show();
    }

    public void ShowRandomInterstitialAds(System.Action<ShowResult> AdsCallBack)
    {
        if (NoAdsPurchased)
        {
            AdsCallBack(ShowResult.NOAD);
            return;
        }

        // Example with chance 0.5: a roll of 0.3 shows the ad, a roll of 0.7 reports Finished at
        // once with no ad, and a roll equal to the chance also shows.
        if (Random.Range(0, 1f) <= RandomIntersitialAdsChance)
        {
            Debug.Log("랜덤 광고!");
            ShowInterstitialAds(AdsCallBack);
        }

        else
        {
            AdsCallBack(ShowResult.Finished);
        }
    }



    #endregion
}



/// <summary>
/// Finished comes both from completed rewarded videos and from closed or randomly skipped
/// interstitials; NOAD comes only from ShowRandomInterstitialAds after ads were removed.
/// </summary>
public enum ShowResult
{
    Skipped, // Ads skipped 광고를 건너뜀
    Failed, // Videos were failed to show 광고를 보여주는데 실패
    Bypassed, // 강제로 광고를 뛰어넘음 ex) 광고가 준비 되지 않았을 경우
    Finished, // Should call reward method 리워드 광고 완료시 호출
    NOAD
}


public enum AdType
{
    UNITY,
    CHARTBOOST,
    ADMOB
}
