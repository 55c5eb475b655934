// Stand-in for the Chartboost SDK: a cached rewarded video is ready at once and, shown, completes with a reward;
// an interstitial shows and closes.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation HomeScreen = new CBLocation("Home Screen");
        readonly string name;
        CBLocation(string name) { this.name = name; }
        public override string ToString() => name;
    }

    public enum CBPIDataUseConsent { NoBehavioral, YesBehavioral }

    public enum CBImpressionError { }

    public class Chartboost
    {
        public static event Action<CBLocation> didCacheRewardedVideo, didCloseRewardedVideo, didCloseInterstitial;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        /// <summary>
        /// Never raised here, because caching always succeeds.
        /// </summary>
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        /// <summary>
        /// One flag per ad type serves every location, unlike the SDK, which caches ads per
        /// location.
        /// </summary>
        static bool video, interstitial;

        public static Chartboost CreateWithAppId(string appId, string appSignature)
        {
            Debug.Log("Chartboost: create " + appId);
            return new Chartboost();
        }

        public static void setPIDataUseConsent(CBPIDataUseConsent consent) => Debug.Log("Chartboost: consent " + consent);

        public static void cacheRewardedVideo(CBLocation location)
        {
            video = true;
            didCacheRewardedVideo?.Invoke(location);
        }

        public static bool hasRewardedVideo(CBLocation location) => video;

        public static void showRewardedVideo(CBLocation location)
        {
            if (!video) return;
            video = false;
            Debug.Log("Chartboost: rewarded video shown to the end");
            didCompleteRewardedVideo?.Invoke(location, 1);
            didCloseRewardedVideo?.Invoke(location);
        }

        public static void cacheInterstitial(CBLocation location) => interstitial = true;

        public static void showInterstitial(CBLocation location)
        {
            if (!interstitial) return;
            interstitial = false;
            Debug.Log("Chartboost: interstitial shown and closed");
            didCloseInterstitial?.Invoke(location);
        }
    }
}
