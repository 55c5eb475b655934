/*
 * Drives the game through scripted command lists and checks the printed screens and the saved
 * account for offline play: the tutorial, career select, the mission intro, pause and buying ammo.
 * Each run gets a data folder from GameRun and plays a list of commands. GameRun.Screens splits
 * the output so that s[i] is the print of the i-th "screen" command. The account is then read back
 * from the server data. Two tests also build components in-process and step the engine directly,
 * checking the time scale or the typed text.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Offline missions: the tutorial, the career screen, the mission intro, pause and in-mission ammo.
public class MissionTests
{
    /// <summary>
    /// Tapping this widget moves the tutorial past its current message, so the tutorial run repeats
    /// it once for each message it has to get through.
    /// </summary>
    const string Msg = "tap WidgetStrike/MissionIncomingMessage";

    // The screen prints of a run, one per "screen" command.

    // A new player's second start: closes the first-arrival popups on Home, opens endless mission 0.
    static readonly string[] ToEndless = { "wait 8", "back", "wait 0.5", "back", "wait 0.5", "tap WidgetHome/btnStartMissionOrBuyFighter",
        "wait 1", "tap operationButtons1/BtnMain", "wait 2", "tap WidgetEndlessInfo/btnStartMission" };

    [Fact]
    public void TutorialShowsMessagesSpawnsEnemyAsksNameAndEndsInVictory()
    {
        string data = GameRun.NewFolder();
        // The five screen commands give s[0] to s[4]: the intro, the first message, the lock-on
        // after steering, the kill together with the name prompt, and the victory panel after the
        // name is typed.
        var s = GameRun.Screens(GameRun.Play(data, "wait 10", "screen", "wait 16", "screen", Msg, "wait 0.5", Msg,
            "steer 3 3", "wait 0.5", "steer 0 0", "wait 2", Msg, "wait 0.5", Msg, "wait 0.5", Msg, "wait 2", "screen",
            Msg, "wait 2", "press WidgetStrike/btnMissile", "wait 0.2", "release WidgetStrike/btnMissile",
            "press WidgetStrike/btnGun", "wait 4", "release WidgetStrike/btnGun", "wait 8", Msg, "wait 0.5", "screen",
            "type WidgetChangeName/txtInput Maverick", "tap WidgetChangeName/btnOK", "wait 0.5", Msg, "wait 12", "screen"));
        Assert.Contains("[WidgetStrikeBegin]", s[0]);
        Assert.Contains("lblMain: Welcome, pilot!", s[1]);
        Assert.Contains("lblMain: Locked!", s[2]);
        Assert.Contains("lblDistant:", s[2]);
        Assert.Contains("lblKilled: Falcon", s[3]);
        Assert.Contains("lblMissionObjective: Return to base", s[3]);
        Assert.Contains("[WidgetChangeName]", s[3]);
        Assert.Contains("lblTitle: Victory", s[4]);
        Assert.Contains("lblKills: 1", s[4]);
        var account = GameRun.Account(data);
        Assert.Equal("Maverick", (string)account["name"]);
        Assert.True((int)account["score"] > 0);
        // The last kill's slow-motion replay, run to its end, gives back normal speed and physics step.
        var cam = new GameObject("LastKillCamera").AddComponent<Camera>();
        var replay = new GameObject("LastKillManager");
        // Adding the component while the object is inactive defers Unity's Awake and OnEnable
        // until SetActive(true), so the camera, duration and curves are already set when it
        // starts.
        replay.SetActive(false);
        var lk = replay.AddComponent<LastKillManager>();
        lk.LastKillCamera = cam;
        lk.AnimationDuration = 0.3f;
        // A flat curve at 0.25 keeps slow motion for the whole 0.3 s effect, so the 1 and 0.02
        // asserted below can only come from the effect restoring them when it ends.
        lk.TimeScaleAnimation = AnimationCurve.Linear(0, 0.25f, 1, 0.25f);
        lk.CameraFOVAnimations = lk.CameraXAngleAnimations = lk.CameraYAngleAnimations = new[] { AnimationCurve.Linear(0, 1, 1, 1) };
        replay.SetActive(true);
        var enemy = new GameObject("Enemy").AddComponent<Player>();
        enemy.transform.position = new Vector3(0, 0, 100);
        Player.Me = new GameObject("Player").AddComponent<Player>();
        Player.Me.PlayerCamera = Player.Me.FighterCamera = cam;
        LastKillManager.StartEffect(enemy);
        EngineLoop.Run(1);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime);
    }

    [Fact]
    public void CareerSelectOpensEmptyAndBackReturnsHome()
    {
        string data = GameRun.NewPlayer();
        // Take(7) stops ToEndless just before its operationButtons1 tap, so this run taps
        // operationButtons0 (career) instead.
        var s = GameRun.Screens(GameRun.Play(data, ToEndless.Take(7).Concat(new[] { "tap operationButtons0/BtnMain", "wait 1", "screen",
            "back", "wait 1", "screen" }).ToArray()));
        // Labels print indented under their widget's header, so a header followed by a non-blank
        // character or by the end of the print means the career list shows no labels.
        Assert.Matches(@"\[WidgetCareerSelectMission\]\r?\n(\S|$)", s[0]);
        Assert.DoesNotContain("[WidgetHome]", s[0]);
        Assert.Contains("[WidgetHome]", s[1]);
    }

    [Fact]
    public void MissionIntroTypesOperationThenStrikeScreen()
    {
        // In-process: a text set again while the last one still types goes on one character a tick, not two.
        lock (GameRun.Engine)
        {
            // The engine is shared in-process, so these direct frame steps run under its lock;
            // after both SetText calls and both frames, exactly one character is expected.
            GameDic.Lang = GameRun.Part<GameLang>();
            var label = new GameObject("lblDescription").AddComponent<UILabel>();
            var typing = label.gameObject.AddComponent<GUITypeWrite>();
            typing.Delay = 0;
            typing.SetText("Endless War");
            EngineLoop.Frame();
            typing.SetText("Endless War");
            EngineLoop.Frame();
            Assert.Equal("E", label.text);
        }
        string data = GameRun.NewPlayer();
        // ToEndless ends by starting the mission, so s[0] falls 7 s in, during the intro, and s[1]
        // 15 s in, once the strike screen has replaced it.
        var s = GameRun.Screens(GameRun.Play(data, ToEndless.Concat(new[] { "wait 7", "screen", "wait 8", "screen" }).ToArray()));
        Assert.Contains("[WidgetStrikeBegin]", s[0]);
        Assert.Contains("lblMainText: Endless War", s[0]);
        Assert.DoesNotContain("[WidgetStrike]", s[0]);
        Assert.Contains("[WidgetStrike]", s[1]);
        Assert.Contains("lblWaves: Wave 1", s[1]);
        Assert.DoesNotContain("[WidgetStrikeBegin]", s[1]);
    }

    [Fact]
    public void PauseStopsTimeResumeGoesOnAndExitReachesHangar()
    {
        string data = GameRun.NewFolder();
        // The waits and message taps bring the player into flight; "back" then opens the pause
        // menu, and s[0] and s[1] are taken 2 s apart while paused.
        var s = GameRun.Screens(GameRun.Play(data, "wait 26", Msg, "wait 0.5", Msg, "steer 0 30", "wait 1", "steer 0 0",
            "back", "wait 0.5", "screen", "wait 2", "screen", "tap WidgetPause/btnResume", "wait 1", "screen",
            "back", "wait 0.5", "tap WidgetPause/btnExit", "wait 10", "screen", "tap WidgetStrikeEnded/btnToHangar", "wait 8", "screen"));
        // Reads the printed altitude up to the next whitespace; if the label is absent, this gives
        // an empty string.
        string Alt(string screen) => Regex.Match(screen, @"lblAltitude: (\S+)").Groups[1].Value;
        Assert.Contains("[WidgetPause]", s[0]);
        Assert.Contains("[WidgetPause]", s[1]);
        // An unchanged altitude across the paused 2 s shows that time stopped, and a different one
        // after resuming shows that it runs again.
        Assert.Equal(Alt(s[0]), Alt(s[1]));
        Assert.DoesNotContain("[WidgetPause]", s[2]);
        Assert.NotEqual(Alt(s[1]), Alt(s[2]));
        Assert.Contains("lblTitle: Back to hangar", s[3]);
        Assert.Contains("[WidgetHome]", s[4]);
    }

    [Fact]
    public void PauseBuysAmmoWithEnoughGoldElseOpensShop()
    {
        string data = GameRun.NewPlayer();
        string[] all = { "sldTurret", "sldMissile1", "sldMissile2", "sldSupport", "sldAntiMissile" };
        // s[0] prices all five sliders at full and s[1] follows the buy that falls short. After
        // back, every slider except the turret and the first missile is set to zero, so s[2]
        // prices a smaller order and s[3] buys it.
        var s = GameRun.Screens(GameRun.Play(data, ToEndless.Concat(new[] { "wait 14", "tap WidgetStrike/btnPaused", "wait 0.5",
            "tap WidgetPause/btnBuyAmmo", "wait 0.5" }).Concat(all.Select(n => $"slide WidgetPauseAmmo/{n} 1"))
            .Concat(new[] { "screen", "tap WidgetPauseAmmo/btnBuyAmmo", "wait 1", "screen", "back", "wait 1" })
            .Concat(all.Skip(2).Select(n => $"slide WidgetPauseAmmo/{n} 0"))
            .Concat(new[] { "screen", "tap WidgetPauseAmmo/btnBuyAmmo", "wait 2", "screen" }).ToArray()));
        // Strips the thousands commas before parsing, so "4,700" becomes 4700.
        int Gold(string screen, string label) => int.Parse(Regex.Match(screen, label + @": ([\d,]+)").Groups[1].Value.Replace(",", ""));
        int gold = Gold(s[0], "lblPrevGoldAmount");
        // The full order costs more than the gold held before buying, and that is why its buy is
        // sent to the shop.
        Assert.True(Gold(s[0], "lblGoldAmount") > gold);
        // Short of gold: the gold shop or, by chance, the wheel of fortune opens instead.
        Assert.Matches(@"\[(WidgetShop|WidgetWheelOfFortune)\]", s[1]);
        Assert.Contains("lblTurretAmmo: 4,000", s[2]);
        int cost = Gold(s[2], "lblGoldAmount");
        Assert.DoesNotContain("[WidgetPauseAmmo]", s[3]);
        Assert.Contains("lblAmount: 5,000", s[3]);
        var account = GameRun.Account(data);
        // The saved gold must drop by exactly the price shown in s[2].
        Assert.Equal(gold - cost, (int)account["gold"]);
        Assert.StartsWith("A5000,", (string)account["missiles_data"]);
    }
}
