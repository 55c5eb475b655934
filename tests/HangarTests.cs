/*
 * Checks the hangar home screen and what happens around it. That covers the start-up popups,
 * terrain texture fetching, browsing fighters and the free camera, the exit prompt, server-set
 * gold and locks, the loading screens of a sortie round trip and the rank-up popup. Most tests run
 * scripted game runs and read the screens and the stored account as the other test classes do. One
 * part drives GUIFreeTouch and SoundManager directly in this process. Tests that reuse
 * Home.Value.data play further starts on the same player folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class HangarTests
{
    // One player's second start (first hangar arrival: daily reward and gift popups); later starts show the gift popup only.
    static readonly Lazy<(string data, string output)> Home = new Lazy<(string, string)>(() =>
    {
        // Lazy runs this once, on first use of Home.Value, and every test that uses it shares its
        // folder and its output.
        string data = GameRun.NewPlayer();
        return (data, GameRun.Play(data, "wait 8", "screen"));
    });

    // The printed screens, one per "screen" command.

    // Home, an endless sortie started, left from the pause menu, and the results screen's way back to the hangar.
    static readonly string[] RoundTrip = { "wait 8", "back", "wait 1", "back", "wait 1", "tap WidgetHome/btnStartMissionOrBuyFighter",
        "wait 1", "tap operationButtons1/BtnMain", "wait 1.5", "tap MissionButtons0", "wait 1", "tap WidgetEndlessInfo/btnStartMission",
        "wait 0.5", "screen", "wait 13", "back", "wait 1", "tap WidgetPause/btnExit", "wait 12", "tap WidgetStrikeEnded/btnToHangar",
        "wait 0.5", "screen", "wait 6", "screen" };

    [Fact]
    public void HomeShowsFighterStatsSlotsTimersAndTopBar()
    {
        var account = GameRun.Account(Home.Value.data);
        string home = GameRun.Screens(Home.Value.output)[0];
        Assert.Contains("lblPlayerName: " + (string)account["name"], home);
        // Gold is printed with thousands separators, so the stored number is formatted with N0 to
        // match.
        Assert.Contains(string.Format("lblGold: {0:N0}", (int)account["gold"]), home);
        Assert.Contains("lblPlayerLevel: 1", home);
        Assert.Contains("lblTrophy: 0", home);
        Assert.Contains("[WidgetHome]", home);
        Assert.Matches(@"lblDailyReward: \d\d:\d\d:\d\d", home);
        // The five ammo rows in order: missile slots 1, 2 and 3, then anti-missile and support.
        Assert.Contains("lblAmount: 1,000\n  lblAmount: 20\n  lblAmount: 12\n  lblAntiMissile: 10\n  lblSupport: 3", home);
        Assert.Contains("lblFighterName: Falcon\n  lblSpeed: 180\n  lblHealth: 1,000\n  lblRadar: 4", home);
        // The hangar music plays from the first arrival on.
        var sound = new UnityEngine.GameObject("SoundManager");
        // The object is inactive while the component is added and HangarMusicClip is set, so the
        // clip is in place before the object turns active.
        sound.SetActive(false);
        sound.AddComponent<SoundManager>().HangarMusicClip = new UnityEngine.AudioClip();
        sound.SetActive(true);
        SoundManager.PlayHangarMusic();
        // After the static PlayHangarMusic call, the first AudioSource on the object must be
        // playing.
        Assert.True(sound.GetComponents<UnityEngine.AudioSource>()[0].isPlaying);
    }

    [Fact]
    public void HangarArrivalStoresATerrainTexture()
    {
        // Each arrival fetches the next missing part only (Lv2-0, then Lv2-1) and keeps the earlier; a level 2 sortie loads them.
        string data = GameRun.NewPlayer(), lv0 = Path.Combine(data, "Lv2-0.dat");
        GameRun.Play(data, "wait 8");
        byte[] tex = File.ReadAllBytes(lv0);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, tex.Take(2));
        Assert.True(tex.Length > 512000 && !File.Exists(Path.Combine(data, "Lv2-1.dat")));
        // Lv2-0's write time is kept so that the sortie run can be shown not to rewrite it.
        DateTime kept = File.GetLastWriteTimeUtc(lv0);
        // Gives 60 trophies, above the 50 the Bronze league needs, before the level 2 sortie
        // picked through MissionButtons2.
        GameRun.SetClient(data, "score", 60);
        string run = GameRun.PlayWith(data, "--debug DefaultDebug", null, "wait 8", "back", "wait 1", "tap WidgetHome/btnStartMissionOrBuyFighter",
            "wait 1", "tap operationButtons1/BtnMain", "wait 1.5", "tap MissionButtons2", "wait 1", "tap WidgetEndlessInfo/btnStartMission", "wait 10");
        Assert.Contains("files/Lv2-1.jpg", run);
        Assert.DoesNotContain("files/Lv2-0.jpg", run);
        Assert.Equal(kept, File.GetLastWriteTimeUtc(lv0));
        // Only the level logs Lv2-0 in this run; it loads the parts in order.
        Assert.Matches("(?s)Texture Downloaded: Lv2-0.dat.*Texture Downloaded: Lv2-1.dat", run);
    }

    [Fact]
    public void BrowsingFightersWrapsAndATapOpensTheFreeCamera()
    {
        // In-process: a pinch lifted while the view still eases out neither zooms on nor throws.
        lock (GameRun.Engine)
        {
            // The engine's static state, EngineLoop.Touches and GUIManager.Me, is changed here
            // under the GameRun.Engine lock.
            GUIManager.Me = GameRun.Part<GUIManager>();
            var touch = GameRun.Part<GUIFreeTouch>();
            touch.Sensitivity = 1; touch.Smoothing = 60; touch.TapDuration = 0;
            // Two fingers begin and DoPressEvent starts the pinch. Finger 1 then moves 50 px right
            // for one Update, the press ends, all touches are cleared and one last Update runs
            // with no fingers.
            EngineLoop.Touches.AddRange(new[] { new Touch { fingerId = 0, position = new Vector2(100, 100), phase = TouchPhase.Began },
                new Touch { fingerId = 1, position = new Vector2(300, 300), phase = TouchPhase.Began } });
            touch.DoPressEvent(true);
            EngineLoop.Touches[1] = new Touch { fingerId = 1, position = new Vector2(350, 300) };
            GameRun.Call(touch, "Update");
            touch.DoPressEvent(false);
            EngineLoop.Touches.Clear();
            GameRun.Call(touch, "Update");
        }
        // From the Falcon, next shows the Hawk; two taps on prev go back to the Falcon and wrap to
        // the last fighter, the Kestrel. A press and release on GUIFreeTouch is a tap: the first
        // opens the free camera without the home widget or top bar, and the second brings both
        // back.
        var s = GameRun.Screens(GameRun.Play(Home.Value.data, "wait 8", "tap WidgetHome/btnNextFighter", "wait 1.2", "screen",
            "tap WidgetHome/btnPrevFighter", "tap WidgetHome/btnPrevFighter", "wait 1.2", "screen",
            "press GUIFreeTouch", "release GUIFreeTouch", "wait 0.5", "screen", "press GUIFreeTouch", "release GUIFreeTouch", "wait 0.5", "screen"));
        Assert.Contains("lblFighterName: Hawk\n  lblSpeed: 195\n  lblHealth: 1,600", s[0]);
        Assert.Contains("lblFighterPrice: 3,000", s[0]);
        Assert.Contains("lblFighterName: Kestrel", s[1]);
        Assert.Contains("[WidgetFreeHangarCam]", s[2]);
        Assert.DoesNotContain("[WidgetHome]", s[2]);
        Assert.DoesNotContain("lblGold", s[2]);
        Assert.Contains("[WidgetHome]", s[3]);
        Assert.Contains("lblGold", s[3]);
    }

    [Fact]
    public void BackOnHomeAsksToExitAndExitQuits()
    {
        // The first back closes the gift popup, the second is Back on Home.
        string output = GameRun.Play(Home.Value.data, "wait 8", "back", "wait 1", "back", "wait 1", "screen",
            "tap WidgetExit/btnExit", "wait 3", "screen");
        var s = GameRun.Screens(output);
        Assert.Contains("[WidgetHome]", s[0]);
        Assert.Contains("[WidgetExit]", s[0]);
        Assert.Contains("Application.Quit", s[0]);
        // Only one screen prints: Quit ends the run before the second screen command, and its log
        // line falls into the first screen's print.
        Assert.Single(s);
    }

    [Fact]
    public void LaterGoldShowsInTopBarAndALockedAccountGetsTheLockedMessage()
    {
        string data = GameRun.NewPlayer();
        // Operator writes server fields for this account; the 777 gold of later_add is added at
        // the next start and shows in the top bar.
        GameRun.Operator(data, "{\"later_add\":\"{\\\"gold\\\":\\\"int$777\\\"}\"}");
        string first = GameRun.Screens(GameRun.Play(data, "wait 8", "screen"))[0];
        Assert.Contains("lblGold: 5,977", first);
        Assert.Equal(5977, (int)GameRun.Account(data)["gold"]);

        // Now the account is locked with 1,000 more gold pending. The start shows the locked
        // message and the gold stays at 5,977, so the pending gold is not added.
        GameRun.Operator(data, "{\"locked\":true,\"later_add\":\"{\\\"gold\\\":\\\"int$1000\\\"}\"}");
        string output = GameRun.Play(data, "wait 8", "screen");
        // The account's id is the key it is stored under, the name of its parent property.
        string id = ((JProperty)GameRun.Account(data).Parent).Name;
        Assert.Contains("showExitMessage(" + id + ", Your account is locked. Contact support., OK)", output);
        Assert.Contains("lblGold: 5,977", GameRun.Screens(output)[0]);
    }

    [Fact]
    public void LoadingScreenShowsOnTheWayToAMissionAndBack()
    {
        var s = GameRun.Screens(GameRun.Play(GameRun.NewPlayer(), RoundTrip));
        Assert.Contains("[WidgetLoadScene]", s[0]);
        Assert.Contains("lblTipOfTheDay", s[0]);
        // s[0] is the load into the sortie, s[1] the load back after the results screen and s[2]
        // the home it reaches; no league changed, so no rank-up popup shows.
        Assert.Contains("[WidgetLoadScene]", s[1]);
        Assert.Contains("[WidgetHome]", s[2]);
        Assert.DoesNotContain("[WidgetRankUp]", s[2]);
    }

    [Fact]
    public void ALeagueChangeShowsTheRankUpPopupOnTheNextArrival()
    {
        // The server sets 300 trophies (Gold league) at the first arrival; the next arrival notices the change.
        string data = GameRun.NewPlayer();
        GameRun.Operator(data, "{\"later_set\":\"{\\\"score\\\":\\\"int$300\\\"}\"}");
        var s = GameRun.Screens(GameRun.Play(data, RoundTrip));
        // The return to the hangar at the end of the round trip is the arrival that shows the
        // popup, with 700 as the Gold league's prize.
        Assert.Contains("[WidgetRankUp]\n  lblLeaguePrize: 700\n  lblLeagueName: Gold", s[2]);
    }
}
