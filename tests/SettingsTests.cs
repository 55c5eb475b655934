/*
 * Checks settings, the support buttons, ad consent, push tags, analytics tags and the saved
 * language. Each check plays scripted commands against a player's data folder, then reads the
 * printed log, the PlayerPrefs.json file and the server account. Prefs parses that JSON file. From
 * cuts the log at the first echo of a command, so an assertion sees only what was printed from
 * that command on. Some tests first build components directly, or call a private method through
 * reflection, to check one rule in-process.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

// Settings, support links, consent, push, analytics and the saved language (J24, J25, J28, J44, J45, J01).
public class SettingsTests
{
    static JObject Prefs(string data) => JObject.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));

    // What the game printed from the given command on.
    static string From(string output, string command) => output.Substring(output.IndexOf("> " + command));

    [Fact]
    public void SettingsAreSavedAndAppliedInTheHangarAndThePauseMenu()
    {
        // Back keeps the invert tick while its settings panel is hidden (the profile panel showing).
        GameRun.UseCipher(GameRun.Password);
        // A fresh persistent data path gives this in-process check saved prefs of its own, and the
        // cipher is set before any tag is read or written.
        UnityEngine.Application.persistentDataPath = GameRun.NewFolder();
        var w = GameRun.Part<WidgetSetting>();
        w.contSetting = new UnityEngine.GameObject("contSetting").AddComponent<UIWidget>();
        w.chkInvertAxis = new UnityEngine.GameObject("chkInvertAxis").AddComponent<UISprite>();
        w.chkInvertAxis.transform.SetParent(w.contSetting.transform);
        w.prgSensitivity = w.gameObject.AddComponent<UIProgressBar>();
        // The settings container is deactivated before Back, which is the case where the invert
        // tick sits under a hidden panel.
        w.contSetting.gameObject.SetActive(false);
        w.Back();
        // Because the default is 0, a result of 1 here can only come from Back saving the tag.
        Assert.Equal(1, ZenrilorAnalytics.GetTag<int>("InvertAxis", 0));

        string data = GameRun.NewPlayer();
        // After closing the two first-arrival popups, the run changes every hangar setting and
        // opens the resolution choice to get the restart notice. It then starts a mission,
        // switches the camera, and unticks invert in the pause menu's settings.
        string run = GameRun.Play(data, "wait 12", "back", "wait 1", "back", "wait 1", "tap GUITop/btnProfile", "wait 1",
            "tap WidgetSetting/btnSettings", "tap btnControlJoystick", "tap chkInvert", "tap contSetting/chkAudio", "tap contSetting/chkMusic",
            "tap contSetting/btnGraphics", "tap contSetting/btnResolution", "wait 0.5", "screen", "back", "wait 1",
            "tap WidgetHome/btnStartMissionOrBuyFighter", "wait 1", "tap operationButtons1/BtnMain", "wait 1", "tap MissionButtons0",
            "wait 1", "tap btnStartMission", "wait 20", "tap btnCam", "back", "wait 1", "tap btnSetting", "wait 1", "screen",
            "tap WidgetPauseSetting/chkInvert", "back", "wait 1");

        // From matches the first echo of a command, so for a command given more than once, such as
        // "back", the slice starts at its first use and runs to the end of the log. A command that
        // never appears makes IndexOf return -1, and Substring then throws.
        Assert.Contains("Firebase event InputMethod: InputMethod=1", run);
        Assert.Contains("AudioListener: volume 0", From(run, "tap contSetting/chkAudio"));
        Assert.Contains("QualitySettings: level 2", From(run, "tap contSetting/btnGraphics"));
        Assert.Contains("lblMainText: Restart the game to apply this change.", From(run, "screen"));
        // Invert and sensitivity are kept when the screen is left through Back.
        Assert.Contains("Firebase event InvertAxis: InvertAxis=1", From(run, "back"));
        Assert.Contains("Firebase event Sensitivity: Sensitivity=1", From(run, "back"));
        Assert.Contains("Firebase event CamView: CamView=2", From(run, "tap btnCam"));
        // The pause menu's settings show the saved tick; unticked and left, it is saved off.
        Assert.Contains("[WidgetPauseSetting]", From(run, "tap btnSetting"));
        Assert.Contains("Firebase event InvertAxis: InvertAxis=0", From(run, "tap WidgetPauseSetting/chkInvert"));

        // The prefs file holds the final state: audio and music off, quality and graphics at 3,
        // and invert left at 0 by the last untick in the pause menu.
        var prefs = Prefs(data);
        Assert.Equal(0, (int)prefs["Audio"]);
        Assert.Equal(0, (int)prefs["Music"]);
        Assert.Equal(3, (int)prefs["Quality"]);
        Assert.Equal(3, (int)prefs["Graphics"]);
        // The readable copy of the analytics tags is a JSON string stored inside the prefs, so it
        // is parsed a second time.
        var tags = JObject.Parse((string)prefs["ZenrilorAnalytics-Decipher"]);
        Assert.Equal(1, (int)tags["InputMethod"]);
        Assert.Equal(0, (int)tags["InvertAxis"]);
        Assert.Equal(2, (int)tags["CamView"]);
    }

    [Fact]
    public void SupportAndSocialButtonsReachThePhone()
    {
        string data = GameRun.NewPlayer();
        // Each support or social button must end in a native call or an opened page carrying the
        // channel or package name shown in its assertion.
        string run = GameRun.Play(data, "wait 12", "tap GUITop/btnProfile", "wait 1", "tap WidgetSetting/btnSupport",
            "tap WidgetSetting/btnTelegramChannel", "tap WidgetSetting/btnOurGames", "tap WidgetSetting/btnRateUs");

        Assert.Contains("Call showTelegramChannel(aircombat_support)", From(run, "tap WidgetSetting/btnSupport"));
        Assert.Contains("Call showInstagramChannel(aircombat_game)", From(run, "tap WidgetSetting/btnTelegramChannel"));
        Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/dev?id=", From(run, "tap WidgetSetting/btnOurGames"));
        Assert.Contains("Call rateUsOnStore(com.example.aircombat, GooglePlay)", From(run, "tap WidgetSetting/btnRateUs"));
    }

    [Fact]
    public void ConsentAnswerGoesToTheAdRequestsAndTheIranWheelAsksFirst()
    {
        string data = GameRun.NewPlayer();
        // Iran region: the wheel opens the privacy policy until it is answered, then the wheel.
        string iran = GameRun.PlayWith(data, "--store CafeBazaar", null, "wait 12", "tap WidgetHome/btnSpecialPrize", "wait 1", "screen",
            "tap btnAccept", "wait 1", "screen");
        // asked starts at the first screen command, so the part before the accept tap is that
        // screen's print alone.
        string asked = From(iran, "screen");
        Assert.Contains("[WidgetPrivacyPolicy]", asked.Substring(0, asked.IndexOf("> tap btnAccept")));
        Assert.DoesNotContain("[WidgetWheelOfFortune]", asked.Substring(0, asked.IndexOf("> tap btnAccept")));
        Assert.Contains("Firebase event gdpr_consent: gdpr_consent=1", From(iran, "tap btnAccept"));
        Assert.Contains("[WidgetWheelOfFortune]", From(iran, "tap btnAccept"));

        // The answer is given to the ad networks at their next start and requests.
        string accepted = GameRun.Play(data, "wait 12", "tap WidgetHome/btnPrivacyPolicy", "wait 1", "screen",
            "tap btnFullPrivacyPolicy", "tap btnDecline");
        // The acceptance saved during the Iran-region run shows up at this run's start: consent is
        // given to every ad network and no npa extra is added.
        Assert.Contains("UnityAds: metadata gdpr.consent = true", accepted);
        Assert.Contains("Chartboost: consent YesBehavioral", accepted);
        Assert.DoesNotContain("AdMob: request extra npa = 1", accepted);
        Assert.Contains("[WidgetPrivacyPolicy]", From(accepted, "screen"));
        Assert.Contains("Application.OpenURL: http://127.0.0.1/privacy.html", From(accepted, "tap btnFullPrivacyPolicy"));
        // This decline is what the next run's start must reflect.
        Assert.Contains("Firebase event gdpr_consent: gdpr_consent=0", From(accepted, "tap btnDecline"));

        // With the decline saved, a plain start reports consent refused to each network and
        // requests npa = 1.
        string declined = GameRun.Play(data, "wait 12");
        Assert.Contains("UnityAds: metadata gdpr.consent = false", declined);
        Assert.Contains("Chartboost: consent NoBehavioral", declined);
        Assert.Contains("AdMob: request extra npa = 1", declined);
    }

    [Fact]
    public void PushPlayerIdReachesTheAccountAndOnlyListedTagsAreSent()
    {
        // A notice scheduled an hour ahead on a phone set to German still carries a send time the push service reads.
        var culture = Thread.CurrentThread.CurrentCulture;
        // Under de-DE the current culture formats dates in German conventions; the send_after
        // posted below must still parse under the invariant culture as about an hour ahead.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        // PostDelayedMessage is private and static, so it is reached through reflection; the 3600
        // matches the 3500–3700 s window asserted below.
        typeof(OneSignalManager).GetMethod("PostDelayedMessage", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "p", "t", "c", 3600 });
        // The thread's culture is put back so that the code after this call runs under its usual
        // culture.
        Thread.CurrentThread.CurrentCulture = culture;
        var at = DateTime.Parse((string)OneSignal.PostedNotifications.Last()["send_after"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        Assert.InRange((at - DateTime.UtcNow).TotalSeconds, 3500, 3700);

        string data = GameRun.NewPlayer();
        string first = File.ReadAllText(Path.Combine(data, "output.txt"));
        // The push player id saved on the phone must be the same one the server account stores as
        // notif_id.
        string id = (string)Prefs(data)["onesignal_player_id"];
        Assert.Equal(id, (string)GameRun.Account(data)["notif_id"]);
        // The first start's log shows the session and tutorial-finished tags sent to the push
        // service.
        Assert.Contains("OneSignal: tag sessions = 1", first);
        Assert.Contains("OneSignal: tag tut_finished = 1", first);

        // PG_Clicked is not among the database's push tags: analytics only.
        string run = GameRun.Play(data, "wait 12", "tap WidgetHome/btnZenrilorGames", "wait 1");
        Assert.Contains("Firebase event PG_Clicked: PG_Clicked=1", run);
        Assert.DoesNotContain("OneSignal: tag PG_Clicked", run);
        // A notification posted during this run is addressed to exactly this player's id.
        Assert.Contains("\"include_player_ids\":[\"" + id + "\"]", run);
    }

    [Fact]
    public void AnalyticsTagsPersistBetweenRuns()
    {
        string data = GameRun.NewPlayer();
        // The start made by NewPlayer counts as session 1.
        Assert.Contains("Firebase event sessions: sessions=1", File.ReadAllText(Path.Combine(data, "output.txt")));
        string stored = (string)Prefs(data)["ZenrilorAnalytics"];
        // The stored value does not show tag names in readable form, unlike the -Decipher copy
        // read below.
        Assert.DoesNotContain("sessions", stored);

        // The kept tut_finished tag sends the second start to the hangar; sessions counts on.
        string run = GameRun.Play(data, "wait 12", "screen");
        Assert.Contains("Firebase event sessions: sessions=2", run);
        Assert.Contains("[WidgetHome]", run);
        // The readable copy confirms that the counter was saved as 2 and not only logged.
        Assert.Equal(2, (int)JObject.Parse((string)Prefs(data)["ZenrilorAnalytics-Decipher"])["sessions"]);

        // A tag set as a bool reads back as one.
        UnityEngine.Application.persistentDataPath = GameRun.NewFolder();
        // A fresh folder with the cipher set again gives the bool round trip saved prefs of its
        // own.
        GameRun.UseCipher(GameRun.Password);
        ZenrilorAnalytics.SetTag("rate_us", true);
        Assert.True(ZenrilorAnalytics.GetTag<bool>("rate_us", false));
    }

    [Fact]
    public void SavedArabicLanguageShapesTextOnlyWhereTheStoreRegionAllowsIt()
    {
        // A label in a dynamic font (no bitmap font) is translated while a language swaps its fonts.
        var go = new UnityEngine.GameObject("Lang");
        // The object stays inactive while its components are added, so no Awake runs, and Init is
        // called by hand once the font pair and the %OK% text are listed.
        go.SetActive(false);
        GameManager.Me = go.AddComponent<GameManager>();
        var lang = go.AddComponent<GameLang>();
        lang.Fonts.Add(new GameLang.LangFont { SrcFont = go.AddComponent<UIFont>(), DesFont = go.AddComponent<UIFont>() });
        lang.StTexts.Add(new GameLang.LangText("%OK%") { Value = "OK" });
        var label = go.AddComponent<UILabel>();
        label.text = "%OK%";
        lang.Init();
        // The key is replaced by its value even though the label uses a dynamic font rather than
        // one of the swapped UIFonts.
        Assert.Equal("OK", label.text);

        // The tutorial in Arabic types its first message in joined forms, from the right.
        string data = GameRun.NewFolder();
        // With the language given by the --lang flag, the first tutorial message must print in
        // joined presentation forms in display order.
        Assert.Matches("lblMain: [^\n]*ﺎﻬﻳﺃ ﺎﺒﺣﺮﻣ\r?\n", GameRun.PlayWith(data, "--lang ar", null, "wait 26", "screen"));
        var prefs = Prefs(data);
        // Writing override_lang into the prefs file makes it a saved choice, so the next run gets
        // Arabic without the flag.
        prefs["override_lang"] = "ar";
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), prefs.ToString());

        string run = GameRun.Play(data, "wait 12", "tap GUITop/btnProfile", "wait 1", "tap WidgetSetting/btnChangeName", "wait 1",
            "type WidgetChangeName/txtInput سلام عليكم", "wait 0.5", "tap WidgetChangeName/btnOK", "wait 1", "tap WidgetSetting/btnSettings",
            "tap contSetting/btnResolution", "wait 0.5", "screen");
        string screen = From(run, "screen");
        // The name is shown shaped for display, while the account keeps it exactly as typed.
        Assert.Contains("lblPlayerName: ﻢﻜﻴﻠﻋ ﻡﻼﺳ", screen);
        Assert.Contains("lblMainText: .ﺮﻴﻴﻐﺘﻟﺍ ﺍﺬﻫ ﻖﻴﺒﻄﺘﻟ ﺔﺒﻌﻠﻟﺍ ﻞﻴﻐﺸﺗ ﺪﻋﺃ", screen);
        Assert.Equal("سلام عليكم", (string)GameRun.Account(data)["name"]);

        // An Iran-region store keeps its own language whatever was saved.
        string iran = GameRun.PlayWith(data, "--store CafeBazaar", null, "wait 12", "tap GUITop/btnProfile", "wait 1", "tap WidgetSetting/btnSettings",
            "tap contSetting/btnResolution", "wait 0.5", "screen");
        // Under the Iran-region store, the same saved choice leaves the name unshaped and the
        // notice in English.
        Assert.Contains("lblPlayerName: سلام عليكم", From(iran, "screen"));
        Assert.Contains("lblMainText: Restart the game to apply this change.", From(iran, "screen"));
    }
}
