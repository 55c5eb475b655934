// Stand-in for the AdColony SDK: a requested zone's ad is delivered at once and, shown, grants its reward.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdColony
{
    public enum AdOrientationType { AdColonyOrientationLandscape }

    public class AppOptions
    {
        public AdOrientationType AdOrientation;
        public string GdprConsentString;
        public bool GdprRequired;
        public bool TestModeEnabled;
    }

    public class AdOptions { }

    public class Zone { }

    public class InterstitialAd
    {
        public string ZoneId;
    }

    public class Ads
    {
        public static event Action<List<Zone>> OnConfigurationCompleted;
        public static event Action<InterstitialAd> OnRequestInterstitial;
        /// <summary>
        /// Never raised here, since every request succeeds, and OnExpiring is never raised either.
        /// </summary>
        public static event Action<string> OnRequestInterstitialFailedWithZone;
        public static event Action<InterstitialAd> OnExpiring;
        public static event Action<string, bool, string, int> OnRewardGranted;

        /// <summary>
        /// appOptions is ignored here, and OnConfigurationCompleted fires before Configure returns,
        /// whereas the SDK reports completion asynchronously.
        /// </summary>
        public static void Configure(string appId, AppOptions appOptions, params string[] zoneIds)
        {
            Debug.Log("AdColony: configure " + appId);
            var zones = new List<Zone>();
            foreach (var id in zoneIds) zones.Add(new Zone());
            OnConfigurationCompleted?.Invoke(zones);
        }

        public static void RequestInterstitialAd(string zoneId, AdOptions adOptions) =>
            OnRequestInterstitial?.Invoke(new InterstitialAd { ZoneId = zoneId });

        public static void ShowAd(InterstitialAd ad)
        {
            if (ad == null) return;
            Debug.Log("AdColony: video shown to the end " + ad.ZoneId);
            OnRewardGranted?.Invoke(ad.ZoneId, true, "reward", 1);
        }
    }
}
