// Stand-in for the Tapsell SDK: a requested ad is available at once and, shown, finishes completed and rewarded.
using System;
using UnityEngine;

namespace TapsellSDK
{
    /// <summary>
    /// requestAd calls only onAdAvailable, right away, and ignores cached; showAd ignores its
    /// options and, for a non-null ad, reports a completed, rewarded finish.
    /// </summary>
    public class TapsellAd
    {
        public string zoneId;
    }

    public class TapsellError { }

    public class TapsellAdFinishedResult
    {
        public bool completed, rewarded;
    }

    public class TapsellShowOptions
    {
        public const int ROTATION_LOCKED_LANDSCAPE = 2;
        public bool backDisabled, immersiveMode, showDialog;
        public int rotationMode;
    }

    public class Tapsell
    {
        static Action<TapsellAdFinishedResult> rewardListener;

        public static void initialize(string key) => Debug.Log("Tapsell: initialize " + key);

        public static void setRewardListener(Action<TapsellAdFinishedResult> onFinished) => rewardListener = onFinished;

        public static void requestAd(string zoneId, bool cached, Action<TapsellAd> onAdAvailable, Action<string> onNoAdAvailable,
            Action<TapsellError> onError, Action<string> onNoNetwork, Action<TapsellAd> onExpiring) =>
            onAdAvailable(new TapsellAd { zoneId = zoneId });

        public static void showAd(TapsellAd result, TapsellShowOptions showOptions)
        {
            if (result == null) return;
            Debug.Log("Tapsell: video shown to the end " + result.zoneId);
            rewardListener?.Invoke(new TapsellAdFinishedResult { completed = true, rewarded = true });
        }
    }
}
