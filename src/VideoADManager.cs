/*
 * Manages rewarded video and interstitial ads across several ad networks, picking the set by store
 * region: Iran builds use Tapsell, Tapligh, Deema and Rayka, and all others use Unity Ads, AdMob,
 * AdColony and Chartboost. Init stores the instance in Me, InitADSystems configures the region's
 * networks, ReloadALLSystems requests a fresh rewarded ad from each network that reports none
 * ready, and AnyADSystemAvailable ORs the static availability checks. ShowRewardVideo stores the
 * reason in CurReason, and each network's reward callback later calls FinalizeAD(CurReason) to
 * grant the spin-wheel result or energy and count the finish. Readiness is tracked either by
 * querying the SDK or by bool flags that the load, ready, show and failure callbacks set and
 * clear. Nearly every SDK call is wrapped in try/catch that logs and then returns false or null,
 * so SDK errors are not passed to callers.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using TapsellSDK;
using com.raykad.show;
using GoogleMobileAds.Api;
using AdColony;
using ChartboostSDK;
using Tapligh;
using Newtonsoft.Json;
using Deema;
/// <summary>
/// Static members reach the component instance through Me, so most of this class depends on Init
/// having run on it first.
/// </summary>
public class VideoADManager : MonoBehaviour
{
    #region AdColony
    /// <summary>
    /// Holds the AdColony ad delivered by OnRequestInterstitial; a non-null value is what
    /// ADColonyAvailable reports as ready, and the reward handler sets it back to null.
    /// </summary>
    AdColony.InterstitialAd ADColonyVideo;
    public void InitADColony()
    {
        try
        {
            // Options are built before Configure: landscape orientation, GDPR always flagged as
            // required, and test mode taken from TestADUnits.
            AppOptions appOptions = new AppOptions();
            appOptions.AdOrientation = AdOrientationType.AdColonyOrientationLandscape;
            appOptions.GdprRequired = true;
            appOptions.TestModeEnabled = TestADUnits;
            // The tag defaults to -1 when it was never set, so a player who never answered counts
            // as not accepted and sends "0".
            if (ZenrilorAnalytics.GetTag<int>("gdpr_consent", -1) == (int)GDPRConsent.accepted)
                appOptions.GdprConsentString = "1";
            else
                appOptions.GdprConsentString = "0";
            CommonDB.ADSystemData curData = ADSystemInfo(ADSystem.ADColony);
            // Only the rewarded-video zone is registered, which is the zone LoadADColonyRewardAd
            // later requests.
            string[] zoneIdsArray = new string[] { curData.RewardVideo };
            AdColony.Ads.Configure(curData.Key, appOptions, zoneIdsArray);

            // These are static SDK events; the handlers below only fire after Configure has
            // completed and a zone request has been made.
            AdColony.Ads.OnConfigurationCompleted += delegate (System.Collections.Generic.List<Zone> zones)
            {
            };
            AdColony.Ads.OnRequestInterstitialFailedWithZone += delegate (string zoneId)
            {
                ZenrilorDebug.Log("AD Colony Failed to Load AD :" + zoneId);
            };
            // Storing the delivered ad is what makes ADColonyAvailable return true.
            Ads.OnRequestInterstitial += delegate (AdColony.InterstitialAd ad)
            {
                ADColonyVideo = ad;
            };
            // When a held ad expires, a replacement is requested for the same zone, and it arrives
            // through OnRequestInterstitial above.
            Ads.OnExpiring += delegate (AdColony.InterstitialAd ad)
            {
                Ads.RequestInterstitialAd(ad.ZoneId, null);
            };
            // The held ad is cleared first so availability turns false until the next load, and
            // then the reward for CurReason is granted.
            Ads.OnRewardGranted += delegate (string zoneId, bool success, string name, int amount)
            {
                ADColonyVideo = null;
                FinalizeAD(CurReason);
            };
        }
        catch (System.Exception ex)
        {
            Debug.LogError("PCH## Unable to InitADColony : " + ex.Message);
        }
    }

    /// <summary>
    /// Static and reads Me; if Init has not run, the null reference is caught, logged and reported
    /// as false.
    /// </summary>
    public static bool ADColonyAvailable()
    {
        try
        {
            return Me.ADColonyVideo != null;
        }
        catch (System.Exception ex)
        {
            Debug.LogError("PCH## Unable to ADColonyAvailable : " + ex.Message);
        }
        return false;
    }

    /// <summary>
    /// Only sends the request; the ad arrives later through the OnRequestInterstitial handler, so
    /// InitADColony must have run first.
    /// </summary>
    void LoadADColonyRewardAd()
    {
        try
        {
            ZenrilorDebug.Log("Loading AdColony Reward Ad :" + ADSystemInfo(ADSystem.ADColony).RewardVideo);
            Ads.RequestInterstitialAd(ADSystemInfo(ADSystem.ADColony).RewardVideo, null);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("PCH## Unable to LoadADColonyRewardAd : " + ex.Message);
        }
    }

    /// <summary>
    /// Shows the held ad without clearing it; clearing happens in the OnRewardGranted handler.
    /// </summary>
    public void ShowADColonyRewardAd()
    {
        try
        {
            AdColony.Ads.ShowAd(ADColonyVideo);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("PCH## Unable to ShowADColonyRewardAd : " + ex.Message);
        }
    }
    #endregion

    #region AdMob
    /// <summary>
    /// AdMob identifiers stay empty until InitAdMob fills them, either from test values or from the
    /// configured AdMob entry.
    /// </summary>
    string adMobAppId = "";
    string adMobRewUnitId = "";
    string adMobIntUnitId = "";
    /// <summary>
    /// RewardBasedVideoAd.Instance is a shared singleton, so the handlers below attach to the one
    /// object the SDK keeps.
    /// </summary>
    RewardBasedVideoAd AdMobVideo;
    internal GoogleMobileAds.Api.InterstitialAd AdMobInterstitial;

    void InitAdMob()
    {
        try
        {
            // With TestADUnits set, fixed test IDs are used instead of the configured Key,
            // Interstitial and RewardVideo values.
            if (TestADUnits)
            {
                adMobAppId = "ca-app-pub-3940256099942544~3347511713";
                adMobIntUnitId = "ca-app-pub-3940256099942544/1033173712";
                adMobRewUnitId = "ca-app-pub-3940256099942544/5224354917";
            }
            else
            {
                adMobAppId = ADSystemInfo(ADSystem.AdMob).Key;
                adMobIntUnitId = ADSystemInfo(ADSystem.AdMob).Interstitial;
                adMobRewUnitId = ADSystemInfo(ADSystem.AdMob).RewardVideo;
            }
            // The SDK is initialized with the app ID before any ad object is created or loaded.
            MobileAds.Initialize(adMobAppId);
            AdMobVideo = RewardBasedVideoAd.Instance;
            AdMobVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            AdMobVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            AdMobVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            AdMobVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            AdMobVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            AdMobVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            AdMobVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

            // One interstitial object is built here and reused; HandleOnAdClosed reloads it after
            // every showing.
            AdMobInterstitial = new GoogleMobileAds.Api.InterstitialAd(adMobIntUnitId);
            AdMobInterstitial.OnAdLoaded += HandleOnAdLoaded;
            AdMobInterstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
            AdMobInterstitial.OnAdOpening += HandleOnAdOpened;
            AdMobInterstitial.OnAdClosed += HandleOnAdClosed;
            AdMobInterstitial.OnAdLeavingApplication += HandleOnAdLeavingApplication;

            // The interstitial is preloaded only when AdMob is the configured interstitial
            // network; rewarded videos are loaded later by ReloadALLSystems.
            if (CommonDB.ADConfig.IntADSystem == ADSystem.AdMob)
                LoadAdMobInterstitial();
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Zenrilor## Unable to InitAdMob : " + ex.Message);
        }
    }

    /// <summary>
    /// The request carries the consent setting from MakeRequest, and the outcome arrives in
    /// HandleRewardBasedVideoLoaded or HandleRewardBasedVideoFailedToLoad.
    /// </summary>
    void LoadAdMobRewardAd()
    {
        try
        {
            AdMobVideo.LoadAd(MakeRequest(), adMobRewUnitId);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Zenrilor## Unable to LoadAdMobRewardAd : " + ex.Message);
        }
    }

    void LoadAdMobInterstitial()
    {
        try
        {
            AdMobInterstitial.LoadAd(MakeRequest());
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Zenrilor## Unable to LoadAdMobInterstitial : " + ex.Message);
        }
    }

    /// <summary>
    /// Builds the AdMob request from the stored consent tag: accepted gives a plain request, while
    /// any other value, including the -1 default, adds the extra "npa" = "1" to ask for
    /// non-personalized ads. Null is returned only when building throws.
    /// </summary>
    AdRequest MakeRequest()
    {
        try
        {
            if (ZenrilorAnalytics.GetTag<int>("gdpr_consent", -1) == (int)GDPRConsent.accepted)
                return new GoogleMobileAds.Api.AdRequest.Builder().Build();
            else
                return new GoogleMobileAds.Api.AdRequest.Builder().AddExtra("npa", "1").Build();
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Zenrilor## Unable to MakeRequest : " + ex.Message);
        }
        return null;
    }

    /// <summary>
    /// Ready means the singleton exists and reports a loaded ad; an exception, for example from Me
    /// being null, is logged and gives false.
    /// </summary>
    public static bool AdMobAvailable()
    {
        try
        {
            return ((Me.AdMobVideo != null) && (Me.AdMobVideo.IsLoaded()));
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Zenrilor## Unable to AdMobAvailable : " + ex.Message);
        }
        return false;
    }

    public void ShowAdMobRewardAd()
    {
        try
        {
            AdMobVideo.Show();
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Zenrilor## Unable to ShowAdMobRewardAd : " + ex.Message);
        }
    }
    /// <summary>
    /// Shows only when loaded; otherwise the call does nothing and gives the caller no signal.
    /// </summary>
    public void ShowAdMobInterstitial()
    {
        try
        {
            if (AdMobInterstitial.IsLoaded())
            {
                AdMobInterstitial.Show();
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Zenrilor## Unable to ShowAdMobInterstitial : " + ex.Message);
        }
    }

    public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
    {
        ZenrilorDebug.Log("HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(
        object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
    {
        ZenrilorDebug.Log(
            "HandleRewardBasedVideoFailedToLoad event received with message: "
                             + args.Message);
        // Logs the unit ID next to the failure so a wrong or empty ID can be spotted.
        ZenrilorDebug.Log(adMobRewUnitId);
    }

    public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
    {
        ZenrilorDebug.Log("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
    {
        ZenrilorDebug.Log("HandleRewardBasedVideoStarted event received");
    }

    /// <summary>
    /// Reloads right after the video closes so the next request has one ready; the reward itself
    /// comes through the separate OnAdRewarded event.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        ZenrilorDebug.Log("HandleRewardBasedVideoClosed event received");
        LoadAdMobRewardAd();
    }

    /// <summary>
    /// The reward type and amount are only logged; what is granted depends solely on CurReason.
    /// </summary>
    public void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        ZenrilorDebug.Log(
            "HandleRewardBasedVideoRewarded event received for "
                        + amount.ToString() + " " + type);
        FinalizeAD(CurReason);
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
    {
        ZenrilorDebug.Log("HandleRewardBasedVideoLeftApplication event received");
    }



    public void HandleOnAdLoaded(object sender, System.EventArgs args)
    {
        ZenrilorDebug.Log("HandleAdLoaded event received");
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        ZenrilorDebug.Log("HandleFailedToReceiveAd event received with message: "
                            + args.Message);
    }

    public void HandleOnAdOpened(object sender, System.EventArgs args)
    {
        ZenrilorDebug.Log("HandleAdOpened event received");
    }

    /// <summary>
    /// Reloads the interstitial after each close so ShowInterstitial has one ready next time.
    /// </summary>
    public void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        ZenrilorDebug.Log("HandleAdClosed event received");
        LoadAdMobInterstitial();

    }

    public void HandleOnAdLeavingApplication(object sender, System.EventArgs args)
    {
        ZenrilorDebug.Log("HandleAdLeavingApplication event received");
    }


    #endregion

    #region ChartBoost
    public void InitChartBoost()
    {
        try
        {
            ZenrilorDebug.Log("Initializing ChartBoost...");
            // Starts Chartboost with the configured Key and RewardVideo values from the ChartBoost
            // entry.
            Chartboost.CreateWithAppId(ADSystemInfo(ADSystem.ChartBoost).Key, ADSystemInfo(ADSystem.ChartBoost).RewardVideo);

            Chartboost.didFailToLoadRewardedVideo += delegate (CBLocation location, CBImpressionError error)
            {
                ZenrilorDebug.Log("ChartBoost Failed to Load Rewarded AD");
            };
            Chartboost.didCacheRewardedVideo += delegate (CBLocation location)
            {
            };
            Chartboost.didCloseRewardedVideo += delegate (CBLocation location)
            {
            };
            // Grants only when the SDK reports a positive reward; a value of 0 leaves the player
            // unrewarded.
            Chartboost.didCompleteRewardedVideo += delegate (CBLocation location, int reward)
            {
                if (reward > 0)
                    FinalizeAD(CurReason);
            };
            // Caches a new interstitial after each close, keeping one ready for ShowInterstitial.
            Chartboost.didCloseInterstitial += delegate (CBLocation location)
            {
                LoadChartBoostInterstitial();
            };
            if (CommonDB.ADConfig.IntADSystem == ADSystem.ChartBoost)
                LoadChartBoostInterstitial();
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Zenrilor## Unable to InitChartBoost : " + ex.Message);
        }
    }

    /// <summary>
    /// Every Chartboost cache, show and check here uses the HomeScreen location, so this reports
    /// the video cached for that location only.
    /// </summary>
    public static bool ChartBoostAvailable()
    {
        try
        {
            return ChartboostSDK.Chartboost.hasRewardedVideo(CBLocation.HomeScreen);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Zenrilor## Unable to ChartBoostAvailable : " + ex.Message);
        }
        return false;
    }

    void LoadChartBoostRewardAd()
    {
        try
        {
            ZenrilorDebug.Log("Loading Chartboost AD...");
            // Consent is set again before every cache, so a consent change takes effect at the
            // next load.
            if (ZenrilorAnalytics.GetTag<int>("gdpr_consent", -1) == (int)GDPRConsent.accepted)
                ChartboostSDK.Chartboost.setPIDataUseConsent(CBPIDataUseConsent.YesBehavioral);
            else
                ChartboostSDK.Chartboost.setPIDataUseConsent(CBPIDataUseConsent.NoBehavioral);
            ChartboostSDK.Chartboost.cacheRewardedVideo(CBLocation.HomeScreen);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Zenrilor## Unable to LoadChartBoostRewardAd : " + ex.Message);
        }
    }
    void LoadChartBoostInterstitial()
    {
        try
        {
            if (ZenrilorAnalytics.GetTag<int>("gdpr_consent", -1) == (int)GDPRConsent.accepted)
                ChartboostSDK.Chartboost.setPIDataUseConsent(CBPIDataUseConsent.YesBehavioral);
            else
                ChartboostSDK.Chartboost.setPIDataUseConsent(CBPIDataUseConsent.NoBehavioral);
            ChartboostSDK.Chartboost.cacheInterstitial(CBLocation.HomeScreen);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Zenrilor## Unable to LoadChartBoostInterstitial : " + ex.Message);
        }
    }

    /// <summary>
    /// Only starts playback; the reward is granted by the didCompleteRewardedVideo handler.
    /// </summary>
    public void ShowChartBoostRewardAd()
    {
        try
        {
            ZenrilorDebug.Log("Showing Chartboost AD...");
            ChartboostSDK.Chartboost.showRewardedVideo(CBLocation.HomeScreen);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Zenrilor## Unable to ShowChartBoostRewardAd : " + ex.Message);
        }
    }

    public void ShowChartBoostInterstitial()
    {
        try
        {
            ZenrilorDebug.Log("Showing Chartboost Interstitial...");
            ChartboostSDK.Chartboost.showInterstitial(CBLocation.HomeScreen);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Zenrilor## Unable to ShowChartBoostInterstitial : " + ex.Message);
        }
    }
    #endregion

    #region Deema
    /// <summary>
    /// deemaAvailable is set true by the OnReady callback and cleared by ShowDeemaRewardAd.
    /// </summary>
    Deema.Video DeemaVideo;
    bool deemaAvailable;
    void InitDeema()
    {
        try
        {
            // The video object is built once with the configured placement and all callbacks;
            // ShowDeemaRewardAd plays this same object.
            DeemaVideo = Singleton<DeemaSDK>.Instance.CreateVideo()
                        .SetPlacementId(ADSystemInfo(ADSystem.Deema).RewardVideo)
                        .SetVideoCallback(
                            OnComplete: (bool completed) =>
                            {
                                // Grants only when the SDK reports the video as completed; the
                                // status is logged either way.
                                if (completed)
                                    FinalizeAD(CurReason);
                                ZenrilorDebug.Log("DeemaSDKLog–> OnUnityCallback -> OnComplete status : " + completed);
                            },
                            OnError: (System.Exception error) =>
                            {
                                ZenrilorDebug.Log("DeemaSDKLog–> OnUnityCallback -> OnError: " + error.Message);

                            },
                            OnReady: () =>
                            {
                                deemaAvailable = true;
                                ZenrilorDebug.Log("DeemaSDKLog–> OnUnityCallback -> OnReady");
                            },
                            OnVideoDismiss: () =>
                            {
                                ZenrilorDebug.Log("DeemaSDKLog–> OnUnityCallback->OnVideoDismiss");
                            },
                            OnAdRequestCanceled: () =>
                            {
                            })
                      .Build();

        }
        catch (System.Exception ex)
        {
            Debug.LogError("PCH## Unable to Deema : " + ex.Message);
        }
    }

    /// <summary>
    /// Reads the flag without try/catch, so Me must already be set.
    /// </summary>
    public static bool DeemaAvailable()
    {
        return Me.deemaAvailable;
    }

    public void LoadDeemaRewardAd()
    {
    }

    public void ShowDeemaRewardAd()
    {
        // The flag is cleared before Play, so even if Play throws, the network stays unavailable
        // until the next OnReady.
        deemaAvailable = false;
        ZenrilorDebug.Log("Playing Deema AD");
        try
        {
            DeemaVideo.Play();
        }
        catch (System.Exception ex)
        {
            Debug.LogError("PCH## Unable to Deema : " + ex.Message);
        }
    }
    #endregion

    #region Rayka
    /// <summary>
    /// raykaLoadingAd stops overlapping cache requests. Both flags are internal, so code outside
    /// this class can change them; in this class raykaAvailable is only ever cleared.
    /// </summary>
    internal bool raykaLoadingAd;
    internal bool raykaAvailable;
    raykaadplugin.AdPlugin RaykaAD;
    void InitRayka()
    {
        raykaLoadingAd = false;
        try
        {
            RaykaAD = new raykaadplugin.AdPlugin();
            // The RaykaCallBacks object is handed to the plugin, which calls back on it.
            RaykaAD.initializeAd(new RaykaCallBacks());
        }
        catch (System.Exception ex)
        {
            Debug.LogError("PCH## Unable to RaykaAD : " + ex.Message);
        }
    }

    public static bool RaykaAvailable()
    {
        return Me.raykaAvailable;
    }

    /// <summary>
    /// Returns early while a cache request is in flight; otherwise marks the network as loading and
    /// unavailable, then requests the configured reward video.
    /// </summary>
    public void LoadRaykaRewardAD()
    {
        if (raykaLoadingAd)
            return;
        raykaLoadingAd = true;
        raykaAvailable = false;
        try
        {
            RaykaAD.cacheVideo(ADSystemInfo(ADSystem.Rayka).RewardVideo);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("PCH## Unable to RaykaAD : " + ex.Message);
        }
    }

    public void ShowRaykaRewardAd()
    {
        // Cleared before showing so the network reads as unavailable while the video plays.
        raykaAvailable = false;
        ZenrilorDebug.Log("Show Rayka Ad");
        try
        {
            RaykaAD.showVideo(ADSystemInfo(ADSystem.Rayka).RewardVideo);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("PCH## Unable to RaykaAD : " + ex.Message);
        }
    }
    #endregion
    #region Tapligh

    /// <summary>
    /// taplighLoadingAd blocks duplicate loads, and taplighAvailable is set by OnAdReady; every
    /// result, reward and error callback clears both flags.
    /// </summary>
    bool taplighLoadingAd;
    bool taplighAvailable;
    void InitTapligh()
    {
        taplighLoadingAd = false;
        try
        {
            // Initializes with the configured Tapligh key and false.
            Tapligh.Reward.Initialize(ADSystemInfo(ADSystem.Tapligh).Key, false);
            // Listeners are assigned rather than added, so calling InitTapligh again replaces them
            // instead of stacking them.
            Tapligh.Reward.OnAdListener = OnAdResult;
            Tapligh.Reward.OnRewardReadyListener = OnRewardReady;
            Tapligh.Reward.OnLoadReadyListener = OnAdReady;
            Tapligh.Reward.OnLoadErrorListener = OnLoadError;
        }
        catch (System.Exception ex)
        {
            Debug.LogError("PCH## Unable to Tapligh : " + ex.Message);
        }
    }

    public static bool TaplighAvailable()
    {
        return Me.taplighAvailable;
    }

    /// <summary>
    /// Same guard pattern as Rayka: it skips the load while one is in flight, and otherwise marks
    /// the network as loading and unavailable before requesting the ad.
    /// </summary>
    public void LoadTaplighRewardAd()
    {
        if (taplighLoadingAd)
            return;
        taplighLoadingAd = true;
        taplighAvailable = false;
        try
        {
            Tapligh.Reward.LoadAd(ADSystemInfo(ADSystem.Tapligh).RewardVideo);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("PCH## Unable to Tapligh : " + ex.Message);
        }
    }

    public void ShowTaplighRewardAd()
    {
        // Cleared before showing; a new load is needed before the network reads as available
        // again.
        taplighAvailable = false;
        ZenrilorDebug.Log("Show Tapligh Ad");
        try
        {
            Tapligh.Reward.ShowAd(ADSystemInfo(ADSystem.Tapligh).RewardVideo);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("PCH## Unable to Tapligh : " + ex.Message);
        }
    }

    /// <summary>
    /// Any show result clears both flags, so the next ReloadALLSystems requests a fresh ad. The
    /// switch maps the result to log text, and a result with no case leaves resStr null in the log.
    /// </summary>
    void OnAdResult(AdResult result, string token)
    {
        taplighAvailable = false;
        taplighLoadingAd = false;
        string resStr = null;
        switch (result)
        {
            case AdResult.NO_INTERNET_ACSSES:
                resStr = "NO INTERNET ACSSES";
                break;
            case AdResult.BAD_TOKEN_USED:
                resStr = "BAD TOKEN USED";
                break;
            case AdResult.NO_AD_READY:
                resStr = "NO AD READY";
                break;
            case AdResult.INTERNAL_ERROR:
                resStr = "INTERNAL ERROR";
                break;
            case AdResult.TOKEN_EXPIRED:
                resStr = "TOKEN EXPIRED";
                break;
            case AdResult.AD_CLICKED:
                resStr = "AD CLICKED";
                break;
            case AdResult.AD_IMAGE_CLOSED:
                resStr = "AD IMAGE CLOSED";
                break;
            case AdResult.AD_VIDEO_CLOSED_AFTER_FULL_VIEW:
                resStr = "AD VIDEO CLOSED AFTER FULL VIEW";
                break;
            case AdResult.AD_VIDEO_CLOSED_ON_VIEW:
                resStr = "AD VIDEO CLOSED ON VIEW";
                break;
            case AdResult.SKIP_AND_CLICKED:
                resStr = "SKIP AND CLICKED";
                break;
            case AdResult.SKIP_AND_CLOSED:
                resStr = "SKIP AND CLOSED";
                break;
        }
        ZenrilorDebug.Log("Tapligh OnAdResult :" + resStr);
    }
    /// <summary>
    /// The reward arrives as a string: "5" parses to 5 and grants, and "0" grants nothing.
    /// Non-numeric text throws in int.Parse, which is caught and logged, and no reward is given.
    /// </summary>
    void OnRewardReady(string reward)
    {
        taplighAvailable = false;
        taplighLoadingAd = false;
        ZenrilorDebug.Log(reward);
        ZenrilorDebug.Log("Tapligh Reward Ready");
        try
        {
            if (int.Parse(reward) > 0)
                FinalizeAD(CurReason);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("PCH## Unable to Tapligh : " + ex.Message);
        }
    }
    /// <summary>
    /// Marks the network as ready and ends the loading state, so TaplighAvailable turns true.
    /// </summary>
    void OnAdReady(string unit, string token)
    {
        ZenrilorDebug.Log("Tapligh AD Ready");
        taplighAvailable = true;
        taplighLoadingAd = false;
    }
    /// <summary>
    /// A load error clears both flags so a later reload can retry, and only the status name is
    /// logged.
    /// </summary>
    void OnLoadError(string zone, LoadErrorStatus error)
    {
        taplighAvailable = false;
        taplighLoadingAd = false;
        switch (error)
        {
            case LoadErrorStatus.NO_INTERNET_ACCSSES:
                break;
            case LoadErrorStatus.APP_NOT_FOUND:
                break;
            case LoadErrorStatus.AD_UNIT_DISABLED:
                break;
            case LoadErrorStatus.AD_UNIT_NOT_FOUND:
                break;
            case LoadErrorStatus.AD_UNIT_NOT_READY:
                break;
            case LoadErrorStatus.INTERNAL_ERROR:
                break;
            case LoadErrorStatus.NO_AD_READY:
                break;
        }
        ZenrilorDebug.Log("Tapligh OnAdResult :" + error.ToString());
    }
    #endregion

    #region Tapsell
    bool tapsellLoadingAd;
    bool tapsellAvailable;
    /// <summary>
    /// Holds the ad returned by the success callback of requestAd; ShowTapsellRewardAd passes it to
    /// showAd.
    /// </summary>
    TapsellAd TapsellResult;
    void InitTapsell()
    {
        tapsellLoadingAd = false;
        try
        {
            TapsellSDK.Tapsell.initialize(ADSystemInfo(ADSystem.Tapsell).Key);
            // The reward is granted only when the result is both completed and rewarded, and both
            // flags are cleared then too.
            Tapsell.setRewardListener(result =>
            {
                if (result.completed && result.rewarded)
                {
                    tapsellAvailable = false;
                    tapsellLoadingAd = false;
                    FinalizeAD(CurReason);
                }
            });
        }
        catch (System.Exception ex)
        {
            Debug.LogError("PCH## Unable to Tapsell : " + ex.Message);
        }
    }

    public static bool TapsellAvailable()
    {
        return Me.tapsellAvailable;
    }

    /// <summary>
    /// Skips the request while one is in flight. requestAd takes five callbacks: ad available, no
    /// ad, error, no network and expiring. Only the first sets the network as available and stores
    /// the ad; all of them end the loading state.
    /// </summary>
    public void LoadTapsellRewardAd()
    {
        if (tapsellLoadingAd)
            return;
        tapsellLoadingAd = true;
        tapsellAvailable = false;
        try
        {
            Tapsell.requestAd(ADSystemInfo(ADSystem.Tapsell).RewardVideo, false, result =>
            {
                tapsellAvailable = true;
                tapsellLoadingAd = false;
                ZenrilorDebug.Log("Tapsell: onAdAvailable");
                TapsellResult = result;
            }, zoneId =>
            {
                tapsellAvailable = false;
                tapsellLoadingAd = false;
                ZenrilorDebug.Log("Tapsell: No Ad Available");
            }, error =>
            {
                tapsellAvailable = false;
                tapsellLoadingAd = false;
            }, zoneId =>
            {
                tapsellAvailable = false;
                tapsellLoadingAd = false;
                Debug.Log("No Network: " + zoneId);
            }, result =>
            {
                tapsellAvailable = false;
                tapsellLoadingAd = false;
                Debug.Log("Expiring");
            });
        }
        catch (System.Exception ex)
        {
            Debug.LogError("PCH## Unable to Tapsell : " + ex.Message);
        }
    }

    /// <summary>
    /// Clears availability, then shows the stored ad with back disabled, landscape locked and the
    /// dialog enabled.
    /// </summary>
    public void ShowTapsellRewardAd()
    {
        tapsellAvailable = false;
        try
        {
            TapsellSDK.TapsellShowOptions options = new TapsellShowOptions
            {
                backDisabled = true,
                immersiveMode = false,
                rotationMode = TapsellShowOptions.ROTATION_LOCKED_LANDSCAPE,
                showDialog = true,
            };
            Tapsell.showAd(TapsellResult, options);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("PCH## Unable to Tapsell : " + ex.Message);
        }
    }
    #endregion

    #region UnityAds
    public void InitUnityAds()
    {
        try
        {
            // GDPR consent metadata is set before Initialize, as "true" only for accepted consent
            // and "false" otherwise, including when the tag is unset.
            MetaData gdpr_meta = new MetaData("gdpr");
            if (ZenrilorAnalytics.GetTag<int>("gdpr_consent", -1) == (int)GDPRConsent.accepted)
                gdpr_meta.Set("consent", "true");
            else
                gdpr_meta.Set("consent", "false");
            Advertisement.SetMetaData(gdpr_meta);
            // Test mode follows TestADUnits.
            Advertisement.Initialize(ADSystemInfo(ADSystem.UnityAds).Key, TestADUnits);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Zenrilor## Unable to InitUnityAds : " + ex.Message);
        }
    }

    /// <summary>
    /// Finished grants the reward and Failed shows the no-connection toast; other results, such as
    /// Skipped, grant nothing and are only logged.
    /// </summary>
    public void HandleUnityADsShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                FinalizeAD(CurReason);
                break;
            case ShowResult.Failed:
                GUIManager.ShowToast(GameDic.tr(Dic.no_connection), 1f);
                break;
        }
        ZenrilorDebug.Log("UnityAds Finished: " + result.ToString());
    }
    public static bool UnityAdsAvailable()
    {
        try
        {
            // IsReady with no argument checks the SDK's default placement, not the RewardVideo
            // placement passed to Show.
            return Advertisement.IsReady();
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Zenrilor## Unable to UnityAdsAvailable : " + ex.Message);
        }
        return false;
    }
    public void ShowUnityRewardAd()
    {
        try
        {
            ShowOptions opt = new ShowOptions();
            // The result callback goes through Me, so HandleUnityADsShowResult runs on the stored
            // instance.
            opt.resultCallback = Me.HandleUnityADsShowResult;
            Advertisement.Show(ADSystemInfo(ADSystem.UnityAds).RewardVideo, opt);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Zenrilor## Unable to ShowUnityRewardAd : " + ex.Message);
        }
    }

    #endregion

    /// <summary>
    /// Read by the AdColony, AdMob and Unity Ads init methods, so it must be set before
    /// InitADSystems runs.
    /// </summary>
    public bool TestADUnits;


    /// <summary>
    /// Set by Init. The static availability checks, the reloads and ShowInterstitial all go through
    /// it, so Init must run before any of them.
    /// </summary>
    public static VideoADManager Me;


    /// <summary>
    /// Static and overwritten by every ShowRewardVideo and ShowInterstitial; reward callbacks read
    /// it when they fire, so a newer request made before a reward arrives changes what that reward
    /// grants.
    /// </summary>
    public static ADReason CurReason;
    /// <summary>
    /// SpinWheel reports success to the wheel and Energy refills energy; any other reason, such as
    /// Interstitial, is only counted. The tag is built from the reason, for example
    /// "vid_finish_Energy".
    /// </summary>
    public void FinalizeAD(ADReason reason)
    {
        if (reason == ADReason.SpinWheel)
            GUIManager.Me.WheelOfFortune.AdShowedSuccessfullty();
        else if (reason == ADReason.Energy)
            PacketManager.ShopFillenergy();
        ZenrilorAnalytics.AddTag($"vid_finish_{reason}", 1);

    }
    public void Init()
    {
        // Must run before InitADSystems and every static entry point, since they reach the
        // instance through Me.
        Me = this;
    }

    public void InitADSystems()
    {
        // The store region picks the whole network set; the two sets never mix.
        if (GameDic.Store.Region == MarketRegion.Iran)
        {
            InitTapsell();
            InitTapligh();
            InitDeema();
            // Rayka is skipped when the operating system string contains "API-28".
            if (!SystemInfo.operatingSystem.Contains("API-28"))
                InitRayka();
        }
        else
        {
            InitUnityAds();
            InitAdMob();
            InitADColony();
            InitChartBoost();
        }
    }

    /// <summary>
    /// Linear search over the configured entries that returns the first match for the network, or
    /// null when none is configured. Callers use the result's fields directly, and the resulting
    /// exception is caught by their try blocks.
    /// </summary>
    public static CommonDB.ADSystemData ADSystemInfo(ADSystem system)
    {
        foreach (CommonDB.ADSystemData data in CommonDB.AdSystemKeys)
            if (data.AdSystem == system)
                return data;
        return null;
    }
    /// <summary>
    /// Records the reason and the request, and shows the loading panel, which plays the video. It
    /// calls no network's show method itself.
    /// </summary>
    public static void ShowRewardVideo(ADReason reason)
    {
        CurReason = reason;
        GUIManager.Me.LoadingAd.Show();
        ZenrilorAnalytics.AddTag($"vid_req_{reason}", 1);
    }

    /// <summary>
    /// Only AdMob and ChartBoost can show an interstitial; for any other configured network nothing
    /// is shown, but the request tag is still recorded.
    /// </summary>
    public static void ShowInterstitial()
    {
        CurReason = ADReason.Interstitial;
        switch (CommonDB.ADConfig.IntADSystem)
        {
            case ADSystem.AdMob:
                Me.ShowAdMobInterstitial();
                break;
            case ADSystem.ChartBoost:
                Me.ShowChartBoostInterstitial();
                break;
        }
        ZenrilorAnalytics.AddTag($"vid_req_{CurReason}", 1);
    }

    public static void CheckRewardVideoAvailable()
    {
        // Shows or hides the home-screen prize alert to match whether any rewarded video is ready
        // now.
        GUIManager.Me.wdgHome.SpecialPrizeAlert.SetActive(AnyADSystemAvailable());
    }

    /// <summary>
    /// The checks run left to right and stop at the first network that reports ready.
    /// </summary>
    public static bool AnyADSystemAvailable()
    {
        if (GameDic.Store.Region == MarketRegion.Iran)
        {
            return TapsellAvailable() || TaplighAvailable() || DeemaAvailable() || RaykaAvailable();
        }
        else
        {
            return UnityAdsAvailable() || AdMobAvailable() || ADColonyAvailable() || ChartBoostAvailable();
        }
    }
    /// <summary>
    /// Requests a new rewarded ad only from networks reporting none ready; the loading flags for
    /// Tapsell, Tapligh and Rayka also keep a request already in flight from being sent twice.
    /// </summary>
    public static void ReloadALLSystems()
    {
        if (GameDic.Store.Region == MarketRegion.Iran)
        {
            ZenrilorDebug.Log($"ReloadALLSystems... Tapsell:{TapsellAvailable()};Tapligh:{TaplighAvailable()};Deema:{DeemaAvailable()};Rayka:{RaykaAvailable()}");
            if (!TapsellAvailable())
                Me.LoadTapsellRewardAd();
            if (!TaplighAvailable())
                Me.LoadTaplighRewardAd();
            if (!DeemaAvailable())
                Me.LoadDeemaRewardAd();
            if (!RaykaAvailable())
                Me.LoadRaykaRewardAD();
        }
        else
        {
            // Outside Iran, only AdMob, AdColony and Chartboost get load calls below; Unity Ads
            // appears in the log line but is not reloaded here.
            ZenrilorDebug.Log($"ReloadALLSystems... UnityAds:{UnityAdsAvailable()};AdMob:{AdMobAvailable()};AdColony:{ADColonyAvailable()};ChartBoost:{ChartBoostAvailable()}");

            if (!AdMobAvailable())
                Me.LoadAdMobRewardAd();
            if (!ADColonyAvailable())
                Me.LoadADColonyRewardAd();
            if (!ChartBoostAvailable())
                Me.LoadChartBoostRewardAd();
        }
    }
}
