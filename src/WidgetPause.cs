/*
 * Pause menu. While its object is enabled, game time is frozen unless the splash screen is up. Its
 * buttons resume, open the ammo or settings popups, or end the mission back to the hangar.
 */
using UnityEngine;

public class WidgetPause : MenuWidget
{
    UIWidget MainContainer;
    void Start()
    {
        MainContainer = transform.Find("Main Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        InputControls.Initialize();
    }

    void OnEnable()
    {
        // Pairs with OnDisable: the time scale is set to 0 on show and 1 on hide, and both are
        // skipped on the splash screen.
        if(!GameManager.IsOnSplashScreen)
            Time.timeScale = 0.0f;
    }

    void OnDisable()
    {
        if (!GameManager.IsOnSplashScreen)
            Time.timeScale = 1.0f;
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
    }

    public void btnResume_Clicked()
    {
        GUIManager.GoBacK();
    }

    public void btnBuyAmmo_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.Pause_BuyAmmo, "");
    }

    public void btnSetting_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.Pause_Setting, "");
    }

    public void btnExit_Clicked()
    {
        GUIManager.GoBacK();
        // The end-mission coroutine runs on the mission manager, so it keeps going even if going
        // back deactivates this widget's object.
        MissionManager.Me.StartCoroutine(MissionManager.Me.EndMission(END_REASON.ToHangar, END_CAM.FarCamera, 0f));
    }

    void Update()
    {
        base.Update();
        MainContainer.alpha = ShowPercent;

        if (UpdateOnSecond)
        {
            UpdateGUIInfo();
        }

    }
}
