using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class FightTests
{
    // Home (daily reward and gift popups closed), Operations, the endless map with its preselected region's popup closed.
    static readonly string[] ToMap = { "wait 8", "back", "wait 1", "back", "wait 1", "screen", "tap WidgetHome/btnStartMissionOrBuyFighter",
        "wait 1", "tap operationButtons1/BtnMain", "wait 1.5", "back", "wait 1" };

    // The first region started from the map; the intro is over and the strike screen is on.
    static string[] Sortie(params string[] then) =>
        ToMap.Concat(new[] { "tap MissionButtons0", "wait 1", "tap WidgetEndlessInfo/btnStartMission", "wait 12" }).Concat(then).ToArray();


    static int Number(string screen, string label) => int.Parse(Regex.Match(screen, label + @": ([\d,]+)").Groups[1].Value.Replace(",", ""));


    // An endless sortie with the gun held until a kill, a later wave and a score of the player's own show, then left from the
    // pause menu (J38, J43). The wingmen are called only once the player has scored: called before, they often shoot the enemy
    // down before it crosses the gun's line. A pass can miss, so a sortie in which the player has not scored within 60 s is left
    // and flown again with a new player, at most five times.
    static readonly Lazy<(string data, string[] screens)> GunRun = new Lazy<(string, string[])>(() =>
    {
        Func<string, bool> scored = o => Regex.IsMatch(o, "lblScores0: [1-9]");
        for (int sortie = 1; ; sortie++)
        {
            string data = GameRun.NewPlayer();
            var s = GameRun.Screens(GameRun.PlayUntil(data, Sortie("press btnGun", "screen"),
                o => scored(o) ? new[] { "press btnSupport", "wait 5", "screen" } : new[] { "wait 5", "screen" },
                o => scored(o) ? o.Contains("lblKilled: Falcon") && Regex.IsMatch(GameRun.Screens(o).Last(), "lblWaves: Wave [2-9]") : GameRun.Screens(o).Length > 13, 40,
                "release btnGun", "release btnSupport", "back", "wait 1", "tap WidgetPause/btnExit", "wait 12", "screen"));
            if (sortie == 5 || scored(s[s.Length - 2])) return (data, s);
        }
    });

    [Fact]
    public void EndlessRegionUnlocksWithGoldOrRefusesWithoutAndStartsWaves()
    {
        string data = GameRun.NewPlayer();
        string output = GameRun.Play(data, ToMap.Concat(new[] {
            "tap MissionButtons6", "wait 1", "tap WidgetEndlessInfo/btnStartMission", "tap WidgetEndlessInfo/btnUnlockSooner", "wait 0.5", "screen",
            "back", "wait 1", "tap MissionButtons1", "wait 1", "tap WidgetEndlessInfo/btnUnlockSooner", "wait 1", "screen",
            "tap WidgetEndlessInfo/btnStartMission", "wait 25", "screen" }).ToArray());
        var s = GameRun.Screens(output);
        int gold = Number(s[0], "lblGold");
        // Open Sea (15,000 gold) is locked: no start, and the unlock is refused.
        Assert.Contains("! tap WidgetEndlessInfo/btnStartMission: not on screen", output);
        Assert.Contains("Not enough gold.", s[1]);
        // The map lists the seven endless regions only, no career sortie.
        Assert.Contains("lblName: Open Sea", s[1]);
        Assert.DoesNotContain("lblName: Sortie", s[1]);
        Assert.Contains("lblOperationName: Green Valley", s[2]);
        Assert.Contains("lblUnlockGoldAmount: 500", s[2]);
        Assert.Contains("[WidgetStrike]", s[3]);
        Assert.Contains("lblWaves: Wave 1", s[3]);
        Assert.Contains("lblName: Falcon", s[3]);
        var account = GameRun.Account(data);
        Assert.Equal(gold - 500, (int)account["gold"]);
        Assert.StartsWith(";L1;", (string)account["missions_data"]);
    }

    [Fact]
    public void EndlessGoesOnFromTheBestWaveWithAntiAirUnits()
    {
        string data = GameRun.NewPlayer();
        // The best wave so far, set by an operator as a later update the next start applies.
        GameRun.Operator(data, new JObject { ["later_set"] = new JObject { ["wave"] = "int$9" }.ToString() }.ToString());
        var s = GameRun.Screens(GameRun.Play(data, Sortie("wait 3", "screen")));
        Assert.Contains("lblWaves: Wave 10", s[1]);
        Assert.Contains("lblName: Kestrel", s[1]);
        Assert.Contains("lblName: Hawk", s[1]);
        Assert.Contains("lblName: Flak Gun", s[1]);
    }

    [Fact]
    public void KillsCountInScoreAndKillFeedAndTheWaveRises()
    {
        // In-process HUD: a goal behind the camera on the right is pointed to on the right, and an ally's marker keeps its lock effect hidden.
        lock (GameRun.Engine)
        {
            GameManager.GameMode = GameMODE.Strike;
            EngineLoop.Frame();
            var hud = GameRun.Part<GUIFightingHUD>();
            hud.icnReticle1 = GameRun.Part<UISprite>(); hud.icnReticle2 = GameRun.Part<UISprite>(); hud.lblSecondaryReady = GameRun.Part<UILabel>();
            hud.guiDFC = GameRun.Part<GUIDFC>(); hud.texGoalIndic = GameRun.Part<UITexture>();
            hud.AudDirectBeep = GameRun.Part<AudioSource>(); hud.AudNoDirectBeep = GameRun.Part<AudioSource>();
            Player.Me = GameRun.Part<Player>();
            Player.Me.PlayerCamera = GameRun.Part<Camera>();
            GameRun.Set(Player.Me, "MyWeapons", PlayerWeapons.Me = GameRun.Part<PlayerWeapons>());
            PlayerWeapons.Me.Turret = PlayerWeapons.Me.transform;
            MissionManager.Me = GameRun.Part<MissionManager>();
            GameRun.Set(MissionManager.Me, "AIAirForces", new AIAirForce[0]);
            GameRun.Set(MissionManager.Me, "AIGroundForces", new AIGroundForce[0]);
            CommonDB.Operations = new[] { (CommonDB.OperationData)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(CommonDB.OperationData)) };
            typeof(MissionManager).GetField("EnemySpawned", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, 1);
            var goal = new GameObject("goal").transform;
            goal.position = new Vector3(100, 0, -100);
            GameRun.Set(Player.Me, "CandidatedEnemyTrans", goal);
            for (int i = 0; i < 60; i++) GameRun.Call(hud, "Update");
            Assert.True(hud.texGoalIndic.leftAnchor.relative > 0.6f);
            var ally = GameRun.Part<AIGroundForce>();
            ally.transform.position = goal.position;
            var marker = GameRun.Part<GUITarget>();
            marker.effLock = GameRun.Part<GUIIconLock>();
            marker.effLock.gameObject.AddComponent<UISprite>();
            marker.effLock.curvScale = AnimationCurve.Linear(0, 0, 1, 1);
            GameRun.Set(marker, "wdgMe", GameRun.Part<UIWidget>());
            GameRun.Call(hud, "ShowGUITargetOnAI", marker, ally, false);
            Assert.False(marker.effLock.gameObject.activeSelf);
            GameManager.GameMode = GameMODE.Hangar;
        }
        var s = GunRun.Value.screens;
        var fight = s.Skip(1).Take(s.Length - 2).ToArray();
        Assert.Contains(fight, f => f.Contains("lblKilled: Falcon"));
        Assert.True(Number(fight.Last(), "lblScores0") > Number(fight[0], "lblScores0"));
        Assert.Matches(@"lblWaves: Wave [2-9]", fight.Last());
        Assert.Contains("lblWaves: Wave 1", fight[0]);
    }

    [Fact]
    public void LeavingTheMissionShowsAndSavesScoreGoldAmmoAndWave()
    {
        var (data, s) = GunRun.Value;
        string fight = s[s.Length - 2], end = s.Last();
        int score = Number(fight, "lblScores0");
        int wave = int.Parse(Regex.Match(fight, @"lblWaves: Wave (\d+)").Groups[1].Value);
        Assert.Contains("[WidgetStrikeEnded]", end);
        Assert.Contains("lblTitle: Back to hangar", end);
        Assert.Contains("lblScore: " + score.ToString("N0"), end);
        var account = GameRun.Account(data);
        Assert.Equal(score, (int)account["score"]);
        Assert.Equal(wave - 1, (int)account["wave"]);
        Assert.Equal(Number(s[0], "lblGold") + Number(end, "lblPrize"), (int)account["gold"]);
        // Gun rounds fired are saved with the salvage added to what is left.
        Assert.Contains("lblMissile1: +", end);
    }

    [Fact]
    public void SteeringFiringAndFlaresWorkAndTheMissileAlertShows()
    {
        // In-process: a look pad drag at the default smoothing, and a stick held at 0.5 with a scale of 2, settle.
        lock (GameRun.Engine)
        {
            GameManager.GameMode = GameMODE.Strike;
            EngineLoop.Frame();
            var look = GameRun.Part<GUILookTouchPad>();
            look.curve = AnimationCurve.Linear(0, 0, 100, 100);
            EngineLoop.Touches.Add(new Touch { fingerId = 0, position = new Vector2(480, 270), phase = TouchPhase.Began });
            GameRun.Call(look, "OnPress", true);
            for (int i = 1; i <= 10; i++) { EngineLoop.Touches[0] = new Touch { position = new Vector2(480 + i, 270) }; GameRun.Call(look, "Update"); }
            EngineLoop.Touches.Clear();
            Assert.Equal(2f, (float)GameRun.Get(look, "AxisX"), 3);
            foreach (var pad in new MonoBehaviour[] { GameRun.Part<GUIMoveTouchPad>(), GameRun.Part<GUIMoveTouchPadDy>() })
            {
                if (pad is GUIMoveTouchPadDy dy) dy.Background = GameRun.Part<UISprite>();
                GameRun.Set(pad, "XScale", 2f); GameRun.Set(pad, "Sharpness", 10f); GameRun.Set(pad, "NewAxisX", 0.5f);
                for (int i = 0; i < 100; i++) GameRun.Call(pad, "Update");
                Assert.Equal(1f, (float)GameRun.Get(pad, "AxisX"), 2);
            }
            GameManager.GameMode = GameMODE.Hangar;
        }
        var s = GameRun.Screens(GameRun.Play(GameRun.NewPlayer(), Sortie(new[] { "screen", "steer 0 3", "wait 3", "steer 0 0", "screen",
            "press btnGun", "wait 2", "release btnGun", "press btnMissile", "wait 2", "release btnMissile", "screen", "tap WidgetStrike/btnAnimissileEndless", "press btnAntiMissile" }
            .Concat(GameRun.Repeat(76, "wait 0.5", "screen")).ToArray())));
        Assert.Contains("lblSpeed: 180", s[1]);
        Assert.Contains("lblHealth: 1,000", s[1]);
        Assert.True(Number(s[2], "lblAltitude") > Number(s[1], "lblAltitude") + 20);
        Assert.Contains("lblName: Falcon", s[2]);
        var ammo = Regex.Matches(s[3], @"lblAmount: ([\d,]+)").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value.Replace(",", ""))).ToArray();
        Assert.True(ammo[0] < 1000 && ammo[1] < 20);
        Assert.DoesNotContain("not on screen", s[3]);
        Assert.Contains(s.Skip(4), x => x.Contains("lblAlert: Missile alert"));
        // The enemies shoot back.
        Assert.Contains(s.Skip(4), x => x.Contains("lblHealth: ") && Number(x, "lblHealth") < 1000);
        // Flares held: one every 3 s, each turning away the missiles homing on the player.
        Assert.Contains(s.Skip(4), x => x.Contains("lblAntiMissileCnt: ") && Number(x, "lblAntiMissileCnt") < 9);
        // A gun hit's spark sounds at its own low volume (most are silent), not at full volume.
        var fx = new UnityEngine.GameObject("SpecialEffects");
        fx.SetActive(false);
        var effects = fx.AddComponent<SpecialEffects>();
        foreach (var f in typeof(SpecialEffects).GetFields().Where(f => f.FieldType == typeof(SpecialEffectSample)))
            f.SetValue(effects, new UnityEngine.GameObject(f.Name).AddComponent<UnityEngine.AudioSource>().gameObject.AddComponent<SpecialEffectSample>());
        fx.SetActive(true);
        var enemy = new UnityEngine.GameObject("Enemy");
        enemy.SetActive(false);
        enemy.AddComponent<AIAirForce>().SparkPositions = new[] { enemy.transform };
        Assert.True(effects.ShowFXOn(SpecialEffects.EffectName.TurretSpark, enemy.transform).GetComponent<UnityEngine.AudioSource>().volume <= 0.5f);
    }

    [Fact]
    public void DivingIntoTheGroundWarnsOfLowAltitudeAndEndsInDefeat()
    {
        string data = GameRun.NewPlayer();
        var s = GameRun.Screens(GameRun.Play(data, Sortie(new[] { "steer 0 -10" }.Concat(GameRun.Repeat(50, "wait 0.5", "screen")).ToArray())));
        Assert.Contains(s, x => x.Contains("lblAlert: Low altitude"));
        Assert.Contains("[WidgetStrikeEnded]\n  lblTitle: Defeat", s.Last());
        Assert.Equal(0, (int)GameRun.Account(data)["wave"]);
    }
}
