// Stand-in for the Google Mobile Ads plugin (namespace GoogleMobileAds.Api): rewarded video and
// interstitial ads. Nothing is shown. An ad loads as soon as it is asked for; Show() runs the ad's
// events in order to the end at once (opened, started, rewarded, closed) and uses the ad up, so
// the next one has to be loaded again. The network fills three rewarded ads a day (counted in
// PlayerPrefs); past them a shown ad closes without its reward.
using System;

#pragma warning disable CS0067 // failing to load and leaving the app never happen here

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            UnityEngine.Debug.Log("MobileAds.Initialize " + appId);
        }
    }

    public class AdRequest
    {
        internal string[] TestDevices { get; }

        AdRequest(string[] testDevices) { TestDevices = testDevices; }

        public class Builder
        {
            readonly System.Collections.Generic.List<string> testDevices = new System.Collections.Generic.List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build() { return new AdRequest(testDevices.ToArray()); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; }

        public AdFailedToLoadEventArgs(string message) { Message = message; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; }
        public double Amount { get; }

        public Reward(string type, double amount) { Type = type; Amount = amount; }
    }

    /// <summary>The one rewarded video ad of the app (Instance).</summary>
    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;
        public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        string loadedAdUnitId;

        /// <summary>Rewarded ads the network fills each day.</summary>
        public const int RewardedAdsPerDay = 3;

        RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loadedAdUnitId = adUnitId;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loadedAdUnitId != null; }

        public void Show()
        {
            if (loadedAdUnitId == null)
            {
                UnityEngine.Debug.Log("RewardBasedVideoAd.Show: no ad loaded");
                return;
            }
            string unit = loadedAdUnitId;
            loadedAdUnitId = null; // a shown ad is used up; a handler may load the next one
            // The network fills RewardedAdsPerDay rewarded ads a day; past them an ad closes without its reward.
            string shownKey = "StandInRewardedAds" + DateTime.Today.ToString("yyyyMMdd");
            int shown = UnityEngine.PlayerPrefs.GetInt(shownKey, 0);
            UnityEngine.PlayerPrefs.SetInt(shownKey, shown + 1);
            UnityEngine.Debug.Log("RewardBasedVideoAd shown: " + unit);
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            if (shown < RewardedAdsPerDay) OnAdRewarded?.Invoke(this, new Reward("reward", 1));
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        public void Destroy() { loaded = false; }

        public void Show()
        {
            if (!loaded)
            {
                UnityEngine.Debug.Log("InterstitialAd.Show: no ad loaded");
                return;
            }
            loaded = false;
            UnityEngine.Debug.Log("InterstitialAd shown: " + adUnitId);
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
