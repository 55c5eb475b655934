// Stand-in for the Tapligh SDK: a loaded unit is ready at once and, shown, reports a full view and a reward.
using System;
using UnityEngine;

namespace Tapligh
{
    /// <summary>
    /// ShowAd does not need LoadAd to run first, Initialize only logs and ignores testMode, and the
    /// reward listener always receives "1".
    /// </summary>
    public enum AdResult
    {
        NO_INTERNET_ACSSES, BAD_TOKEN_USED, NO_AD_READY, INTERNAL_ERROR, TOKEN_EXPIRED, AD_CLICKED, AD_IMAGE_CLOSED,
        AD_VIDEO_CLOSED_AFTER_FULL_VIEW, AD_VIDEO_CLOSED_ON_VIEW, SKIP_AND_CLICKED, SKIP_AND_CLOSED
    }

    public enum LoadErrorStatus
    {
        NO_INTERNET_ACCSSES, APP_NOT_FOUND, AD_UNIT_DISABLED, AD_UNIT_NOT_FOUND, AD_UNIT_NOT_READY, INTERNAL_ERROR, NO_AD_READY
    }

    public static class Reward
    {
        public static Action<AdResult, string> OnAdListener { get; set; }
        public static Action<string> OnRewardReadyListener { get; set; }
        public static Action<string, string> OnLoadReadyListener { get; set; }
        public static Action<string, LoadErrorStatus> OnLoadErrorListener { get; set; }

        public static void Initialize(string token, bool testMode) => Debug.Log("Tapligh: initialize " + token);

        public static void LoadAd(string unitCode) => OnLoadReadyListener?.Invoke(unitCode, "token-" + unitCode);

        public static void ShowAd(string unitCode)
        {
            Debug.Log("Tapligh: video shown to the end " + unitCode);
            OnAdListener?.Invoke(AdResult.AD_VIDEO_CLOSED_AFTER_FULL_VIEW, "token-" + unitCode);
            OnRewardReadyListener?.Invoke("1");
        }
    }
}
