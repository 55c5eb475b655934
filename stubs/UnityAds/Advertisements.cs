// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): after Initialize a rewarded video is ready and, shown,
// finishes; the next one is ready some seconds later, as the real service refills.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public class MetaData
    {
        public readonly string category;
        public readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public MetaData(string category) { this.category = category; }
        public void Set(string key, object value) => values[key] = value;
    }

    public static class Advertisement
    {
        // Real seconds after a show before the next video is ready (see RewardBasedVideoAd.NextVideoSeconds).
        public static float NextVideoSeconds = 10f;
        static bool initialized;
        static DateTime readyAt;

        public static void SetMetaData(MetaData metaData)
        {
            foreach (var kv in metaData.values) Debug.Log("UnityAds: metadata " + metaData.category + "." + kv.Key + " = " + kv.Value);
        }

        public static void Initialize(string gameId, bool testMode)
        {
            Debug.Log("UnityAds: initialize " + gameId + (testMode ? " (test mode)" : ""));
            initialized = true;
        }

        public static bool IsReady() => initialized && DateTime.Now >= readyAt;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = IsReady() ? ShowResult.Finished : ShowResult.Failed;
            if (result == ShowResult.Finished) readyAt = DateTime.Now.AddSeconds(NextVideoSeconds);
            Debug.Log("UnityAds: show " + placementId + ": " + result);
            showOptions?.resultCallback?.Invoke(result);
        }
    }
}
