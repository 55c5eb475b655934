/*
 * Turns Rayka video events into VideoADManager.Me's raykaAvailable and raykaLoadingAd flags, and
 * ignores popup and other video events.
 */
using UnityEngine;

public class RaykaCallBacks : raykaadplugin.AdPlugin.AdCallback
{

    public void onVideoFail()
    {
        VideoADManager.Me.raykaAvailable = false;
        VideoADManager.Me.raykaLoadingAd = false;
    }

    public void onVideoReady()
    {
        VideoADManager.Me.raykaAvailable = true;
        VideoADManager.Me.raykaLoadingAd = false;
        ZenrilorDebug.Log("Rayka AD Ready");
    }

    /// <summary>
    /// Any result uses up the loaded ad, so both flags clear. Only a true state grants the reward,
    /// through FinalizeAD with CurReason.
    /// </summary>
    public void onVideoResult(bool state)
    {
        VideoADManager.Me.raykaAvailable = false;
        VideoADManager.Me.raykaLoadingAd = false;
        ZenrilorDebug.Log("Rayka AD Result:" + state);
        if (state)
        {
            VideoADManager.Me.FinalizeAD(VideoADManager.CurReason);
        }
    }

    public void onVideoClick() { }

    public void onVideoRequest() { }

    public void onVideoStart() { }

    public void onPopupClick() { }
    public void onPopupClose() { }
    public void onPopupFail() { }

    public void onPopupReady() { }

    public void onPopupRequest() { }

    public void onPopupShow() { }

}
