/*
 * Each of the three states only shows a translated toast to restart for the change to take effect,
 * and shows none while the splash screen is up. Beyond the choice the base class saves, it changes
 * no setting itself.
 */
using UnityEngine;

public class GUIThreeStateResolution : GUIThreeStateButton 
{
    public override void SetLOW()
    {
        base.SetLOW();

        if (GameManager.IsOnSplashScreen == false)
        {
            GUIManager.ShowToast(GameDic.tr(Dic.restart_to_take_effect), 1f);
        }
    }

    public override void SetMED()
    {
        base.SetMED();

        if (GameManager.IsOnSplashScreen == false)
        {
            GUIManager.ShowToast(GameDic.tr(Dic.restart_to_take_effect), 1f);
        }
    }

    public override void SetHIGH()
    {
        base.SetHIGH();

        if (GameManager.IsOnSplashScreen == false)
        {
            GUIManager.ShowToast(GameDic.tr(Dic.restart_to_take_effect), 1f);
        }
    }
}
