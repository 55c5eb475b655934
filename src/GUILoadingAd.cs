/*
 * Runs a loading panel that tries the configured ad networks in order, giving each ADSystemDelay
 * seconds of game time to report a ready ad. Show resets the counters and picks the first network.
 * Update polls the current network each frame and calls CheckADSystems to move on when its time
 * runs out. Each path in Update that hides the panel first reports through
 * PacketManager.ShopAdFinished.
 */
using System;
using UnityEngine;

public enum ADSystem
{
    None = 0,
    Tapsell,
    Tapligh,
    Deema,
    Rayka,
    UnityAds,
    AdMob,
    ADColony,
    ChartBoost
}

public class GUILoadingAd : MonoBehaviour
{
    /// <summary>
    /// CheckedADSystems counts the networks tried so far and is also the index of the next entry to
    /// try.
    /// </summary>
    int MaxADSystems = 0;
    int CheckedADSystems = 0;

    /// <summary>
    /// Scaled and wall-clock times at which the current network was picked.
    /// </summary>
    float ShowTime;
    DateTime ShowTimeUnscaled;
    ADSystem CurAdSystem = ADSystem.None;

    /// <summary>
    /// Set once an ad has started; only the Iran timeout check reads it.
    /// </summary>
    bool showingAd;
    void Update()
    {
        var TimeShown = Time.time - ShowTime;
        var TimeShownUnscaled = (DateTime.Now - ShowTimeUnscaled).TotalSeconds;
        // For example, with three networks the counter reaches 3 on the third pick, so the next
        // timeout gives up. ExclusiveAd gives up on the first timeout instead.
        if (TimeShown > CommonDB.ADConfig.ADSystemDelay)
        {
            if (CheckedADSystems >= MaxADSystems ||
                CommonDB.ADConfig.ExclusiveAd)
            {
                GUIManager.ShowToast(GameDic.tr(Dic.ad_not_available),1f);
                PacketManager.ShopAdFinished(ADSystem.None);
                Hide();
                return;
            }
            else
            {
                CheckADSystems();
            }
        }

        // The gap between wall-clock and scaled elapsed time grows only while game time runs
        // slower than real time. Past 5 seconds of gap, a started ad is reported as finished.
        if (GameDic.Store.Region == MarketRegion.Iran && showingAd && TimeShownUnscaled - TimeShown > 5)
        {
            PacketManager.ShopAdFinished(CurAdSystem);
            Hide();
        }

        if (VideoADManager.Me == null)
        {
            PacketManager.ShopAdFinished(ADSystem.None);
            Hide();
            return;
        }

        // Whenever the current network reports ready, its reward ad is shown.
        switch (CurAdSystem)
        {
            case ADSystem.Tapsell:
                if (VideoADManager.TapsellAvailable())
                {
                    VideoADManager.Me.ShowTapsellRewardAd();
                    StartShowingAd();
                }
                break;
            case ADSystem.Tapligh:
                if (VideoADManager.TaplighAvailable())
                {
                    VideoADManager.Me.ShowTaplighRewardAd();
                    StartShowingAd();
                }
                break;
            case ADSystem.Deema:
                if (VideoADManager.DeemaAvailable())
                {
                    VideoADManager.Me.ShowDeemaRewardAd();
                    StartShowingAd();
                }
                break;
            case ADSystem.Rayka:
                if (VideoADManager.RaykaAvailable())
                {
                    VideoADManager.Me.ShowRaykaRewardAd();
                    StartShowingAd();
                }
                break;
            case ADSystem.UnityAds:
                if (VideoADManager.UnityAdsAvailable())
                {
                    VideoADManager.Me.ShowUnityRewardAd();
                    StartShowingAd();
                }
                break;
            case ADSystem.AdMob:
                if (VideoADManager.AdMobAvailable())
                {
                    VideoADManager.Me.ShowAdMobRewardAd();
                    StartShowingAd();
                }
                break;
            case ADSystem.ADColony:
                if (VideoADManager.ADColonyAvailable())
                {
                    VideoADManager.Me.ShowADColonyRewardAd();
                    StartShowingAd();
                }
                break;
            case ADSystem.ChartBoost:
                if (VideoADManager.ChartBoostAvailable())
                {
                    VideoADManager.Me.ShowChartBoostRewardAd();
                    StartShowingAd();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// In Iran the finish is reported and the panel hidden as soon as the ad starts.
    /// </summary>
    void StartShowingAd()
    {
        showingAd = true;
        if (GameDic.Store.Region == MarketRegion.Iran)
        {
            PacketManager.ShopAdFinished(CurAdSystem);
            Hide();
        }
    }

    /// <summary>
    /// ADSystems must hold at least one entry, since index 0 is read at once.
    /// </summary>
    public void Show()
    {
        showingAd = false;
        gameObject.SetActive(true);

        CheckedADSystems = 0;
        MaxADSystems = CommonDB.ADConfig.ADSystems.Length;
        CheckADSystems();
    }

    /// <summary>
    /// Restarts both clocks, takes the entry at the counter, advances the counter and reloads every
    /// network.
    /// </summary>
    void CheckADSystems()
    {
        ShowTime = Time.time;
        ShowTimeUnscaled = DateTime.Now;
        CurAdSystem = CommonDB.ADConfig.ADSystems[CheckedADSystems];
        CheckedADSystems++;
        ZenrilorDebug.Log(CurAdSystem.ToString());
        VideoADManager.ReloadALLSystems();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

}
