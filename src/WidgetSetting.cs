/*
 * Holds the profile and settings screen: four panels (profile, settings, avatar picker and
 * save/restore) switched by tab buttons, plus control options kept in the stored tags. Start
 * builds a grid of avatar buttons from a sample and turns every panel on. SetData then switches to
 * the profile tab and loads the saved invert-axis and sensitivity values into their controls.
 * Control-scheme buttons write "InputMethod" and call UpdateGUIInfo, which moves the indicator
 * onto the chosen button. Back writes the sensitivity and invert-axis values back to the tags.
 */
using System;
using UnityEngine;

public class WidgetSetting : MenuWidget
{
    public UILabel lblUserName;
    public UILabel lblUserID;
    public UILabel lblTrophy;
    public UILabel lblLeagueName;
    public UISprite icnTrophy;
    public UILabel lblXPLevel;
    public UIProgressBar prgsXP;
    public GameObject objTabs;
    public UISprite icnArrow;
    public UIButton btnProfile;
    public UIButton btnSetting;
    public UISprite icnAvatarBig;
    public UISprite icnAvatarBack;
    public GUIAvatar SampleSmallAvatar;
    public Vector2 SmallAvatarDist;
    internal GUIAvatar[] SmallAvatars;
    public int Collumn = 4;

    public UIWidget contProfile;
    public UIWidget contSetting;
    public UIWidget contAvatar;
    public UIWidget contSaveRestore;

    public UISprite iconControlIndic;
    public UIButton[] btnControls;
    public UISprite chkInvertAxis;
    public UIProgressBar prgSensitivity;
    public UILabel lblUserIDSave;
    public UILabel lblUserIDRestore;

    private UIWidget Container;
    // Use this for initialization
    void Start()
    {
        SmallAvatars = new GUIAvatar[CommonDB.AvatarCount];
        Container = transform.Find("Center Container").GetComponent<UIWidget>();

        for (int i = 0; i < CommonDB.AvatarCount; i++)
        {
            SmallAvatars[i] = (Instantiate(SampleSmallAvatar.gameObject, SampleSmallAvatar.transform.position, new Quaternion()) as GameObject).GetComponent<GUIAvatar>();
            SmallAvatars[i].transform.SetParent(SampleSmallAvatar.transform.parent);
            SmallAvatars[i].transform.localScale = new Vector3(1f, 1f, 1f);
            // Avatars fill a grid row by row, Collumn per row. With Collumn 4, avatar 5 lands in
            // column 1 of row 1, shifted by (SmallAvatarDist.x, -SmallAvatarDist.y) from the
            // sample.
            SmallAvatars[i].transform.localPosition += new Vector3((i % Collumn) * SmallAvatarDist.x, -(i / Collumn) * SmallAvatarDist.y, 0);
            // MyIndex is stored as a byte, which holds indices up to 255.
            SmallAvatars[i].MyIndex = (byte)i;
            SmallAvatars[i].GetComponent<UISprite>().spriteName = string.Format(GameDic.tr(Dic.pilot_av), i);
            SmallAvatars[i].gameObject.SetActive(true);
        }

        // Every panel is activated here. The tab handlers, starting with the btnProfile_Clicked
        // call in SetData, decide which one stays visible.
        contProfile.gameObject.SetActive(true);
        contSetting.gameObject.SetActive(true);
        contAvatar.gameObject.SetActive(true);
        contSaveRestore.gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
        Container.alpha = ShowPercent;
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        btnProfile_Clicked();
        lblUserIDSave.text = string.Format("{0}", GameClient.MainUsername);
        lblUserID.text = GameClient.ClientNoToInvID(GameClient.MainNo);
        // A stored InvertAxis of 0 hides the check mark. Any other value shows it.
        chkInvertAxis.gameObject.SetActive(ZenrilorAnalytics.GetTag<int>("InvertAxis", 0) == 0 ? false : true);
        // The slider holds sensitivity minus 0.5, so the default of 1.0 puts the slider at 0.5.
        // Back adds the 0.5 again when saving.
        prgSensitivity.value = ZenrilorAnalytics.GetTag<float>("Sensitivity", 1.0f) - 0.5f;

        UpdateGUIInfo();
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();

        var InputMethod = ZenrilorAnalytics.GetTag<int>("InputMethod", 0);
        // InputMethod is used directly as an index into btnControls. The four control buttons
        // below write 0 to 3.
        iconControlIndic.transform.localPosition = btnControls[InputMethod].transform.localPosition;
    }

    public void btnProfile_Clicked()
    {
        objTabs.SetActive(true);
        contProfile.gameObject.SetActive(true);
        contSetting.gameObject.SetActive(false);
        contAvatar.gameObject.SetActive(false);
        contSaveRestore.gameObject.SetActive(false);
        icnArrow.transform.position = new Vector3(btnProfile.transform.position.x, icnArrow.transform.position.y, 0f);
    }

    public void btnSettings_Clicked()
    {
        objTabs.SetActive(true);
        contProfile.gameObject.SetActive(false);
        contSetting.gameObject.SetActive(true);
        contAvatar.gameObject.SetActive(false);
        contSaveRestore.gameObject.SetActive(false);
        icnArrow.transform.position = new Vector3(btnSetting.transform.position.x, icnArrow.transform.position.y, 0f);
    }

    public void btnAvatar_Clicked()
    {
        // The avatar and save/restore panels hide the tab strip, so they fill the container
        // without the profile/settings tabs.
        objTabs.SetActive(false);
        contProfile.gameObject.SetActive(false);
        contSetting.gameObject.SetActive(false);
        contAvatar.gameObject.SetActive(true);
        contSaveRestore.gameObject.SetActive(false);
    }

    public void btnSaveRestore_Clicked()
    {
        objTabs.SetActive(false);
        contProfile.gameObject.SetActive(false);
        contSetting.gameObject.SetActive(false);
        contAvatar.gameObject.SetActive(false);
        contSaveRestore.gameObject.SetActive(true);
    }

    public void btnChangeName_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.ChangeName, "");
    }

    /// <summary>
    /// The avatar index arrives as a byte, matching the MyIndex each avatar button was given in
    /// Start.
    /// </summary>
    public void btnChangeAvatar_Clicked(byte newAvatarIdx)
    {
        PacketManager.ClientChangeAvatar(newAvatarIdx);
    }

    /// <summary>
    /// The restore text is expected as "&lt;id&gt;-&lt;number&gt;". For example, "AbC-1234" gives
    /// "abc" to InvID2ClientNo and 1234 as the password.
    /// </summary>
    public void btnManualRecovery_Clicked()
    {
        int userSavedClientNo = -1;
        int passWord = -1;

        try
        {
            string userSave = lblUserIDRestore.text.Trim();
            userSavedClientNo = GameClient.InvID2ClientNo(userSave.Split('-')[0].ToLower());
            passWord = int.Parse(userSave.Split('-')[1]);

            // A client number of -1 from InvID2ClientNo is thrown as an error. A missing dash or a
            // non-numeric password ends up in the same catch, which shows the incorrect-ID toast
            // instead of sending the restore request.
            if (userSavedClientNo == -1)
                throw new Exception();

            PacketManager.ClientRestore(userSavedClientNo, passWord);
        }
        catch (Exception)
        {
            GUIManager.ShowToast(GameDic.tr(Dic.restore_incorrect_id), 1);
        }
    }

    public void btnRateUs_Clicked()
    {
        AndroidPlugin.RateUs();
    }

    public void btnSupport_Clicked()
    {
        AndroidPlugin.ShowSupport();
    }

    public void btnInviteFriend_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.InviteCode, "");
    }

    public void btnOurGames_Clicked()
    {
        AndroidPlugin.OurGames();
    }

    public void btnTelegramChannel_Clicked()
    {
        AndroidPlugin.ShowInstagramChannel();
    }

    public void btnGiftCode_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.GiftCode, "");
    }

    public void btnControlTouchLook_Clicked()
    {
        ZenrilorAnalytics.SetTag("InputMethod", 0);
        UpdateGUIInfo();
    }

    public void btnControlJoystick_Clicked()
    {
        ZenrilorAnalytics.SetTag("InputMethod", 1);
        UpdateGUIInfo();
    }

    public void btnControlAccel_Clicked()
    {
        ZenrilorAnalytics.SetTag("InputMethod", 2);
        UpdateGUIInfo();
    }

    public void btnControlGamepad_Clicked()
    {
        ZenrilorAnalytics.SetTag("InputMethod", 3);
        UpdateGUIInfo();
    }

    public void chkInvert_Clicked()
    {
        // The check mark's visibility is the only stored state of the invert setting until Back
        // saves it as 1 or 0.
        chkInvertAxis.gameObject.SetActive(!chkInvertAxis.gameObject.activeInHierarchy);
    }

    public override void Back()
    {
        base.Back();

        // The base Back runs first, and then the invert flag and sensitivity are saved. These
        // values are written only when the widget is left through Back.
        int InvertAxis = chkInvertAxis.gameObject.activeSelf ? 1 : 0;
        ZenrilorAnalytics.SetTag("Sensitivity", prgSensitivity.value + 0.5f);
        ZenrilorAnalytics.SetTag("InvertAxis", InvertAxis);
    }
}
