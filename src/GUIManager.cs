/*
 * Drives the menu screens as three layers: sections, subsections and popups. Each layer is a
 * serialized struct array whose widgets are shown and hidden through Show and Hide. A singleton
 * set in Awake lets the static navigation methods reach these arrays, and static fields hold the
 * current entry of each layer. Start deactivates every widget and shows the splash section; half a
 * second later it reactivates and hides the rest. GoToSection clears subsections before switching,
 * and GoBack closes an open popup before acting on the section. The class also fills the top bar
 * and profile labels from client data, rolls the gold counter each frame, and formats durations
 * and right-to-left text.
 */
using ArabicSupport;
using MoreMountains.Tools;
using UnityEngine;

public class GUIManager : MonoBehaviour
{
    public GUIStyle FPSStyle;
    /// <summary>
    /// Singleton set in Awake; every static method below goes through it, so none may run before
    /// this component's Awake.
    /// </summary>
    public static GUIManager Me;

    [Header("Sections --------------------------------------")]
    public SectionStruct[] SectionStructs;
    public SubSectionStruct[] SubSectionStructs;
    public PopupStruct[] PopupStructs;
    public AudioSource[] GUIAudioSources;

    public static UnityEngine.Camera GuiCamera;

    /// <summary>
    /// Section last shown by GoToSection; null until the first call, which Start makes.
    /// </summary>
    public static SectionStruct CurrentSection = null;
    /// <summary>
    /// Reset to null by every GoToSubSection and set again only if an entry matches the requested
    /// value.
    /// </summary>
    public static SubSectionStruct CurrentSubSection = null;
    /// <summary>
    /// Set by ShowPopupMessage and never cleared here, so GoBack checks whether its widget is still
    /// active before treating it as open.
    /// </summary>
    public static PopupStruct CurrentPopup = null;
    public Transform _UIRoot;

    [Header("GUI --------------------------------------------")]
    public GUITop TopWidget;
    public GUITop TopWidgetOld;
    public GameObject SaleGUI;
    public WidgetSplashScreen SplashScreen;
    public WidgetLoadScene LoadMissionScreen;
    public WidgetHome wdgHome;
    public WidgetHome wdgHomeOld;
    public WidgetMissilesShowcase MissileShowcase;
    public WidgetToast ToastScreen;
    public GUILoadingAd LoadingAd;
    public WidgetShop BuyGold;
    public WidgetEndlessSelectMission Endless;
    public WidgetDailyReward DailyReward;
    public WidgetRanking Ranking;
    public WidgetSetting ProfileSetting;
    public WidgetWheelOfFortune WheelOfFortune;

    private void Awake()
    {
        Me = this;
        // Transform.Find returns null when _UIRoot has no child named UICamera, and the
        // GetComponent call then throws.
        GuiCamera = _UIRoot.Find("UICamera").GetComponent<UnityEngine.Camera>();
    }

    private void Start()
    {
        // All widgets start inactive; Initialization re-enables them half a second later.
        foreach (SectionStruct sectionStruct in SectionStructs)
        {
            sectionStruct.SectionWidget.gameObject.SetActive(false);
        }
        foreach (SubSectionStruct subSectionStruct in SubSectionStructs)
        {
            subSectionStruct.SubSectionWidget.gameObject.SetActive(false);
        }
        foreach (PopupStruct popupStruct in PopupStructs)
        {
            popupStruct.PopupWidget.gameObject.SetActive(false);
        }
        // Invoke finds Initialization by its name string, so the name must match the method
        // exactly; GoToSection runs at once, before Initialization.
        Invoke("Initialization", 0.5f);
        GoToSection(SECTION.SplashScreen, "");
    }
    void Initialization()
    {
        foreach (SectionStruct sectionStruct in SectionStructs)
        {
            sectionStruct.SectionWidget.gameObject.SetActive(true);
            // The splash section was already shown by Start, so it is left visible; every other
            // section, and all subsections and popups, are hidden right after being reactivated.
            if (sectionStruct.Section != SECTION.SplashScreen)
                sectionStruct.SectionWidget.Hide();
        }
        foreach (SubSectionStruct subSectionStruct in SubSectionStructs)
        {
            subSectionStruct.SubSectionWidget.gameObject.SetActive(true);
            subSectionStruct.SubSectionWidget.Hide();
        }
        foreach (PopupStruct popupStruct in PopupStructs)
        {
            popupStruct.PopupWidget.gameObject.SetActive(true);
            popupStruct.PopupWidget.Hide();
        }
    }

    /*--------------------------------------------------------*/
    public static void GoToSection(SECTION section, string additionalData = "")
    {
        // Asking for the section already shown does nothing, so its widget is not re-shown and
        // additionalData is ignored.
        if (CurrentSection != null && section == CurrentSection.Section)
            return;

        // Closes any open subsection first; SUBSECTION.None shows something only if an entry uses
        // that value.
        GoToSubSection(SUBSECTION.None, "");

        // Hides every other section before the match is shown; if no entry matches, all sections
        // end hidden and CurrentSection keeps its old value.
        foreach (SectionStruct sectionStruct in Me.SectionStructs)
        {
            if (sectionStruct.Section != section)
                sectionStruct.SectionWidget.Hide();
        }
        foreach (SectionStruct sectionStruct in Me.SectionStructs)
        {
            if (sectionStruct.Section == section)
            {
                CurrentSection = sectionStruct;
                // Show time is the inverse of the widget's multiplier: a multiplier of 2 gives
                // 0.5, and 4 gives 0.25.
                float animTime = 1 / sectionStruct.SectionWidget.AnimationTimeMultiplyer;
                sectionStruct.SectionWidget.Show(animTime, additionalData);
            }
        }
    }
    /*--------------------------------------------------------*/
    public static void GoToSubSection(SUBSECTION subSection, string serializedData)
    {
        // Captured before the loops so that opening a subsection when none was open uses zero
        // animation time, while switching between subsections animates.
        SubSectionStruct lastActivePanel = CurrentSubSection;

        foreach (SubSectionStruct subSectionStruct in Me.SubSectionStructs)
        {
            subSectionStruct.SubSectionWidget.Hide();
        }

        CurrentSubSection = null;
        foreach (SubSectionStruct subSectionStruct in Me.SubSectionStructs)
        {
            if (subSectionStruct.SubSection == subSection)
            {
                CurrentSubSection = subSectionStruct;
                float animTime = 0;
                // Example: multiplier 2 with a subsection already open gives 0.5; with none open
                // it stays 0.
                if (lastActivePanel != null)
                    animTime = 1 / subSectionStruct.SubSectionWidget.AnimationTimeMultiplyer;
                subSectionStruct.SubSectionWidget.Show(animTime, serializedData);
            }
        }
    }
    /*--------------------------------------------------------*/
    public static void ShowPopupMessage(POPUP popupMessage, string serializedData)
    {
        // An empty RSAKey turns a shop request into the spin wheel; IAPManager.Start skips plugin
        // setup on the same condition.
        if (popupMessage == POPUP.Shop && GameDic.Store.RSAKey == "")
            popupMessage = POPUP.Spinwheel;

        // In the Iran market region a spin wheel, including one redirected from the shop above,
        // becomes the privacy policy popup while the gdpr_consent tag is still at its default of
        // -1; spinWheel is passed to that popup as its data.
        if (popupMessage == POPUP.Spinwheel && GameDic.Store.Region == MarketRegion.Iran && ZenrilorAnalytics.GetTag<int>("gdpr_consent", -1) == -1)
        {
            popupMessage = POPUP.PrivacyPolicy;
            serializedData = "spinWheel";
        }

        // Each entry with the requested value is activated and shown with zero animation time;
        // other open popups are not hidden here, so popups can stack.
        foreach (PopupStruct popupStruct in Me.PopupStructs)
        {
            if (popupStruct.Popup == popupMessage)
            {
                CurrentPopup = popupStruct;
                popupStruct.PopupWidget.gameObject.SetActive(true);
                popupStruct.PopupWidget.Show(0, serializedData);
            }
        }
    }
    /*--------------------------------------------------------*/
    public static void GoBacK()
    {
        // Static entry point for callers without an instance; it forwards to the instance method
        // on the singleton.
        Me.GoBack();
    }

    public void GoBack()
    {
        // Both are captured up front because ShowPopupMessage and GoToSection below overwrite the
        // statics, and the endless-map check at the end must test the section that was current
        // when Back was pressed.
        SectionStruct section = CurrentSection;
        PopupStruct popup = CurrentPopup;
        // An open popup takes priority. It is hidden and told Back, and then either its BackPopup
        // is opened or each other popup still active is shown again, so the last of them becomes
        // CurrentPopup.
        if (popup != null && popup.PopupWidget.gameObject.activeInHierarchy)
        {
            popup.PopupWidget.Hide();
            popup.PopupWidget.Back();
            if (popup.BackPopup != POPUP.None)
            {
                ShowPopupMessage(popup.BackPopup, "");
            }
            else
            {
                foreach (PopupStruct p in Me.PopupStructs)
                {
                    if (p != popup && p.PopupWidget.gameObject.activeInHierarchy)
                        ShowPopupMessage(p.Popup, "");
                }
            }
        }
        else
        {
            // With no open popup the current section gets Back, so CurrentSection must be set by
            // this point.
            section.SectionWidget.Back();

            // Home opens the exit popup, Strike opens the pause menu only during an offline
            // operation, and other sections go to their BackSection if one is set.
            if (section.Section == SECTION.Home)
                ShowPopupMessage(POPUP.Exit, "");
            else if (section.Section == SECTION.Strike)
            {
                if (MissionManager.IsOfflineOperation)
                    ShowPopupMessage(POPUP.PauseMenu, "");
            }
            else if (section.BackSection != SECTION.None)
            {
                GoToSection(section.BackSection, "");
            }
            else
                return;
        }

        // Every branch except the final return reaches this; when Back is pressed on the endless
        // mission section, every mission icon is deselected.
        if (section.Section == SECTION.SelectMissionEndless)
            foreach (var icon in Me.Endless.MissionIcons)
            {
                icon.IsSelected = false;
            }
    }
    /// <summary>
    /// Returns the first section widget that is a T1, in SectionStructs order, or null if none is.
    /// </summary>
    public static T1 Section<T1>() where T1 : class
    {
        foreach (SectionStruct e in Me.SectionStructs)
        {
            T1 widget = e.SectionWidget as T1;
            if (widget != null)
                return widget;
        }

        return null;
    }
    /// <summary>
    /// Same lookup as Section, over the subsection widgets.
    /// </summary>
    public static T1 SubSection<T1>() where T1 : class
    {
        foreach (SubSectionStruct e in Me.SubSectionStructs)
        {
            T1 widget = e.SubSectionWidget as T1;
            if (widget != null)
                return widget;
        }

        return null;
    }
    /// <summary>
    /// Same lookup as Section, over the popup widgets.
    /// </summary>
    public static T1 Popup<T1>() where T1 : class
    {
        foreach (PopupStruct e in Me.PopupStructs)
        {
            T1 widget = e.PopupWidget as T1;
            if (widget != null)
                return widget;
        }

        return null;
    }

    public static void ShowToast(string content, float duration)
    {
        // While a toast is showing, the new text is dropped.
        if (!Me.ToastScreen.gameObject.activeInHierarchy)
        {
            // Duration is stored as a speed: 1 second gives multiplier 1, and 2 seconds gives 0.5.
            Me.ToastScreen.AnimationTimeMultiplyer = 1 / duration;
            Me.ToastScreen.Show(0, content);
        }
    }
    //--------------------------------------------------------
    public static void ShowNotEnoughGold()
    {
        ShowToast(GameDic.tr(Dic.not_enough_gold), 1);

        // Users tagged as past buyers (iap_buy 1) get the gold shop. Others get it with
        // probability GoldShopPossibility, so 0.3 means about 3 in 10 calls, and get the spin
        // wheel otherwise. ShowPopupMessage may still redirect the shop.
        if (ZenrilorAnalytics.GetTag<int>("iap_buy", 0) == 1)
            ShowPopupMessage(POPUP.Shop, "Gold");
        else
        {
            if (Random.Range(0.0F, 1.0F) < CommonDB.GoldShopPossibility)
                ShowPopupMessage(POPUP.Shop, "Gold");
            else
                ShowPopupMessage(POPUP.Spinwheel, "");
        }
    }
    
    /// <summary>
    /// Refreshes the top-bar and profile fields from GameManager.Client; the XP and trophy updates
    /// run without their effects.
    /// </summary>
    public static void FillInitInfo()
    {
        UpdatePlayerAvatar();
        UpdatePlayerNameGUI();
        UpdateGUIXP(false);
        UpdateGUITrophy(false);
        UpdateGUIGold();
    }
    public static void UpdatePlayerNameGUI()
    {
        // The name goes through LangFix and its line breaks become spaces; the profile label
        // copies the result.
        Me.TopWidget.lblPlayerName.text = LangFix(GameManager.Client.name).Replace('\n', ' ');
        Me.ProfileSetting.lblUserName.text = Me.TopWidget.lblPlayerName.text;
    }
    public static void UpdatePlayerAvatar()
    {
        // Both avatar sprites get one name built from a translated format string and avatar_no.
        Me.TopWidget.icnAvatar.spriteName = Me.ProfileSetting.icnAvatarBig.spriteName = string.Format(GameDic.tr(Dic.pilot_av), GameManager.Client.avatar_no);

        // The highlight moves onto the small avatar at avatar_no modulo AvatarCount; for example,
        // avatar_no 7 with 5 avatars selects index 2.
        Me.ProfileSetting.icnAvatarBack.transform.position = Me.ProfileSetting.SmallAvatars[GameManager.Client.avatar_no % CommonDB.AvatarCount].transform.position;
    }
    public static void UpdateGUIGold()
    {
        // GoldAmount is -1 until Update first moves it, so the effect plays only once counting has
        // begun and the real gold exceeds the amount on screen.
        if (Me.GoldAmount >= 0 && GameManager.Client.gold > Me.GoldAmount)
        {
            Me.TopWidget.GoldIncreaseEffect.SetActive(true);
        }
    }

    public static void UpdateGUIXP(bool showEffect)
    {
        // The label holds the XP shown last, so it must parse as an integer. The effect shows only
        // when showEffect is set and XP rose, and because & evaluates both sides, the parse runs
        // either way.
        if (GameManager.Client.xp > int.Parse(Me.TopWidget.lblPlayerXp.text) & showEffect)
            Me.TopWidget.effXP.SetActive(true);

        Me.TopWidget.lblPlayerXp.text = GameManager.Client.xp.ToString();
        // Progress is clamped to [0.01, 1]: a level percent of 0 shows 0.01, and 1.2 shows 1.
        Me.TopWidget.prgsXP.value = Mathf.Min(Mathf.Max(CommonDB.LevelPercent(GameManager.Client.xp), 0.01f), 1);
        Me.TopWidget.lblPlayerLevel.text = string.Format("{0}", CommonDB.XPtoLevel(GameManager.Client.xp));

        Me.ProfileSetting.lblXPLevel.text = Me.TopWidget.lblPlayerLevel.text;
        Me.ProfileSetting.prgsXP.value = Me.TopWidget.prgsXP.value;
    }
    public static void UpdateGUITrophy(bool showEffect)
    {
        // The league index derived from the score picks the CommonDB.Leagues entry used for the
        // league name and icon category.
        int leagueID = CommonDB.TrophyToLeague(GameManager.Client.score);
        CommonDB.LeagueData league = CommonDB.Leagues[leagueID];
        // The score is truncated to int and printed with group separators, so 12345 shows as
        // 12,345 under a culture that groups with commas.
        Me.TopWidget.lblTrophy.text = string.Format("{0:N0}", (int)GameManager.Client.score);
        Me.TopWidget.prgsTrophy.value = Mathf.Min(Mathf.Max(CommonDB.LeaguePercent(GameManager.Client.score), 0.01f), 1);
        Me.TopWidget.icnLeague.spriteName = string.Format(GameDic.tr(Dic.rank_icon), league.Category);

        Me.ProfileSetting.lblTrophy.text = Me.TopWidget.lblTrophy.text;
        Me.ProfileSetting.lblLeagueName.text = league.Name;
        Me.ProfileSetting.icnTrophy.spriteName = Me.TopWidget.icnLeague.spriteName;
    }

    /// <summary>
    /// Tapping Home hides the top bar and enters the free hangar camera, and tapping there returns
    /// to Home, though this method does not reactivate the top bar. The endless map receives the
    /// tap, and Missiles and Equipments ignore it. CurrentSection must be set.
    /// </summary>
    public void FreeTouch_Tap(Vector3 screenPos)
    {
        switch (CurrentSection.Section)
        {
            case SECTION.Home:
                TopWidget.gameObject.SetActive(false);
                GoToSection(SECTION.FreeHangarCam, "");
                break;
            case SECTION.FreeHangarCam:
                GoToSection(SECTION.Home, "");
                break;
            case SECTION.SelectMissionEndless:
                Endless.User_Taped(screenPos);
                break;
            case SECTION.Missiles:
            case SECTION.Equipments:
                break;
        }
    }
    public void FreeTouch_BeginMove(Vector3 screenPos)
    {
    }
    public void FreeTouch_EndMove(Vector3 screenPos)
    {
    }
    public void FreeTouch_Move(Vector2 smoothAxis, Vector2 exactDelta, Vector3 screenPos)
    {
        // Hangar sections turn the promo camera. Horizontal motion adds 0.015 per unit to the
        // angle, and vertical motion lowers the height by 0.3 per unit, so smoothAxis (10, 2)
        // gives +0.15 angle and -0.6 height. Nothing happens when no hangar exists. The endless
        // map pans by the exact delta instead.
        HangarManager Hang = HangarManager.Me;
        switch (CurrentSection.Section)
        {
            case SECTION.Home:
            case SECTION.Missiles:
            case SECTION.Equipments:
            case SECTION.FreeHangarCam:
                if (Hang != null)
                {
                    Hang.HangCamera.PromoAngle += smoothAxis.x * 0.015f;

                    Hang.HangCamera.PromoHeight -= smoothAxis.y * 0.3f;
                }
                break;
            case SECTION.SelectMissionEndless:
                Endless.MoveIranMap(exactDelta);
                break;
        }
    }
    public void FreeTouch_Zoom(float sqrDistant)
    {
    }

    public static string LangFix(string str)
    {
        // Only the ps and ar language settings are changed; any other text comes back as given.
        if (GameDic.Lang.EnumLang == EnumLangs.ps || GameDic.Lang.EnumLang == EnumLangs.ar)
        {
            // Swaps one letter for a fixed form when another non-space character follows it;
            // ReplaceAt keeps the length, so the index stays valid.
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == 'ک' && i != str.Length - 1 && str[i + 1] != ' ')
                    str = ReplaceAt(str, i, 'ﮐ');
            }
            // Several variant characters are collapsed into one before ArabicFixer.Fix runs, and
            // two forms are remapped after it.
            str = str.Replace("ی", "ي").Replace("ى", "ي").Replace("ﻯ", "ي").Replace("ﻱ", "ي").Replace("ﯼ", "ي");
            str = ArabicFixer.Fix(str, true, false);
            str = str.Replace("أ", "آ").Replace("ﺃ", "آ");
        }
        return str;
    }

    public static string Unmark(string str)
    {
        // Strips line breaks and the characters : , ; " ' # and backslash; for example, a:b,c
        // becomes abc.
        return str.Replace("\n", "").Replace(":", "").Replace(",", "").Replace(";", "").Replace("\"", "").Replace("'", "").Replace("#", "").Replace("\\", "");
    }
    public static string ReplaceAt(string input, int index, char newChar)
    {
        // index must lie inside the string, or the array write throws.
        char[] chars = input.ToCharArray();
        chars[index] = newChar;
        return new string(chars);
    }

    /// <summary>
    /// t is in seconds. At most the two largest units are shown, joined by the word in point, and
    /// the second unit appears only when it is non-zero. 90061 splits into 1 day, 1 hour, 1 minute
    /// and 1 second and prints the day and hour parts; 86400 prints the day part alone. A t of 0 or
    /// less returns zeroString through LangFix.
    /// </summary>
    public static string TimeToString(int t, string zeroString)
    {
        if (t <= 0)
            return LangFix(zeroString);

        string point = "و";
        string second = "ثانیه"; string minute = "دقیقه"; string hour = "ساعت"; string day = "روز";

        // Each step removes the whole units already counted, so h, m and s end below 24, 60 and
        // 60.
        int d = t / (60 * 60 * 24);
        t -= d * 60 * 60 * 24;
        int h = t / (60 * 60);
        t -= h * 60 * 60;
        int m = t / 60;
        t -= m * 60;
        int s = t;

        string str = "";

        if (d >= 1)
        {
            if (h > 0)
                str = string.Format("{0} {1} {2} {3} {4}", d, day, point, h, hour);
            else
                str = string.Format("{0} {1}", d, day);
        }
        else if (h >= 1)
        {
            if (m > 0)
                str = string.Format("{0} {1} {2} {3} {4}", h, hour, point, m, minute);
            else
                str = string.Format("{0} {1}", h, hour);
        }
        else if (m >= 1)
        {
            if (s > 0)
                str = string.Format("{0} {1} {2} {3} {4}", m, minute, point, s, second);
            else
                str = string.Format("{0} {1}", m, minute);
        }
        else if (s > 0)
            str = string.Format("{0} {1}", s, second);

        return LangFix(str);
    }

    /// <summary>
    /// Same split as TimeToString, with compact formats and no LangFix. 90061 gives 1d 1h, 3725
    /// gives 01:02 (hours and minutes), 125 gives 02:05 (minutes and seconds), and 45 gives 00:45;
    /// D2 pads each field to two digits.
    /// </summary>
    public static string TimeToStringEn(int t, string zeroString)
    {
        if (t <= 0)
            return zeroString;

        int d = t / (60 * 60 * 24);
        t -= d * 60 * 60 * 24;
        int h = t / (60 * 60);
        t -= h * 60 * 60;
        int m = t / 60;
        t -= m * 60;
        int s = t;

        string str = "";

        if (d >= 1)
        {
            if (h > 0)
                str = string.Format("{0}d {1}h", d, h);
            else
                str = string.Format("{0}d", d);
        }
        else if (h >= 1)
        {
            str = string.Format("{0:D2}:{1:D2}", h, m);
        }
        else if (m >= 1)
            str = string.Format("{0:D2}:{1:D2}", m, s);
        else if (s > 0)
            str = string.Format("00:{0:D2}", s);
        return str;
    }
    /// <summary>
    /// Gold amount shown on screen; -1 means Update has not started counting.
    /// </summary>
    public SafeFloat GoldAmount = -1;
    //--------------------------------------------------------
    private void Update()
    {
        // Eases toward the real gold each frame. At deltaTime 0.016 the factor is 0.16, so moving
        // from 0 toward 1000 shows 160 on the next frame; within 5 it snaps to the exact value, so
        // the counter ends on it.
        GoldAmount = Mathf.Lerp(GoldAmount, GameManager.Client.gold, Time.deltaTime * 10);
        if (Mathf.Abs(GoldAmount - GameManager.Client.gold) < 5)
            GoldAmount = (float)GameManager.Client.gold;
        TopWidget.lblGold.text = string.Format("{0:N0}", (int)(float)GoldAmount);
    }
}
