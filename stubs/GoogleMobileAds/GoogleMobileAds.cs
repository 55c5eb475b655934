// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api): a rewarded video that is ready once loaded and,
// shown, reports it watched to the end; an interstitial that shows and closes.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Debug.Log("AdMob: initialize " + appId);
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddExtra(string key, string value) { Debug.Log("AdMob: request extra " + key + " = " + value); return this; }
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class RewardBasedVideoAd
    {
        // Real seconds after a show before the next video is ready: outside Iran the game's loading panel stays
        // up for its wait and shows every video that is ready meanwhile.
        public static float NextVideoSeconds = 10f;
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        bool requested;
        DateTime readyAt;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            requested = true;
            if (IsLoaded()) OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => requested && DateTime.Now >= readyAt;

        public void Show()
        {
            if (!IsLoaded()) return;
            requested = false;
            readyAt = DateTime.Now.AddSeconds(NextVideoSeconds);
            Debug.Log("AdMob: rewarded video shown to the end");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        readonly string unitId;
        bool loaded;

        public InterstitialAd(string adUnitId) { unitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("AdMob: interstitial shown and closed " + unitId);
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
