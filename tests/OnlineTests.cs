using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

// Online matches (J35, J39, J40): the realtime stand-in makes the match, players fly, shoot, die and respawn.
public class OnlineTests
{
    // From the hangar's Home screen, the Operations popup and an online operation's button, then the commands.
    static string[] Online(int op, params string[] then) =>
        new[] { "wait 12", "tap WidgetHome/btnStartMissionOrBuyFighter", "wait 1", $"tap operationButtons{op}/BtnMain" }.Concat(then).ToArray();

    static string Name(string output) => Regex.Match(output, "lblMyName: (.+)").Groups[1].Value.Trim();

    // A screen print every second for the given seconds.
    static string[] Screens(int seconds) => GameRun.Repeat(seconds, "screen", "wait 1");

    // The distances the fighting HUD shows to the named pilot, one for each screen print in the battle.
    static int[] Distances(string output, string name) => GameRun.Screens(output)
        .Select(s => Regex.Match(s, "lblDistant: (\\d+)\\s+lblName: " + name + "\\s")).Where(m => m.Success)
        .Select(m => int.Parse(m.Groups[1].Value)).ToArray();

    [Fact]
    public void TwoPlayersAreMatchedAndSeeEachOthersFlight()
    {
        // A bot filled in at the top match-making score gets a league that exists.
        string db = File.ReadAllText(Path.Combine(GameRun.Root, "src/Resources/CommonDB.info"));
        CommonDB.Leagues = CommonDB.DBFindSection(db, "Leagues").Rows.Select(r => new CommonDB.LeagueData(r)).ToArray();
        CommonDB.Operations = CommonDB.DBFindSection(db, "Operations").Rows.Select(r => new CommonDB.OperationData(r)).ToArray();
        CommonDB.Fighters = CommonDB.DBFindSection(db, "Fighters").Rows.Select(r => new CommonDB.FighterData(r)).ToArray();
        CommonDB.DefaultUserRow = CommonDB.DBFindSection(db, "Default Client").Rows[0];
        var bot = new SharedPlayerData(false);
        for (int i = 0; i < 20; i++)
        {
            CommonDB.FillOnlineBot(2, null, bot, 100);
            Assert.InRange(bot.league, 0, CommonDB.Leagues.Length - 1);
        }
        // A position sent from a phone set to German reaches the wire as three numbers with decimal points.
        var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var go = new UnityEngine.GameObject("Realtime");
        go.AddComponent<SocketIO.SocketIOComponent>().url = "ws://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port + "/";
        go.AddComponent<RealtimeManager>();
        RealtimeManager.Connect();
        var peer = listener.AcceptTcpClient();
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        for (int i = 0; i < 50 && peer.Available == 0; i++, System.Threading.Thread.Sleep(50))
            RealtimeManager.SendPos("me", new UnityEngine.Vector3(1.5f, -2.25f, 300.5f));
        System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        Assert.Equal("1.5,-2.25,300.5", (string)JObject.Parse(new StreamReader(peer.GetStream()).ReadLine())["data"]["xyz"]);
        // A match's start sets the silence clock to count from now, not thousands of seconds ahead.
        var silence = typeof(RealtimeManager).GetField("LastDataRecievedTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        silence.SetValue(null, -1f);
        new StreamWriter(peer.GetStream()) { AutoFlush = true }.WriteLine("{\"ev\":\"startMatch\",\"data\":{\"playersData\":\"\",\"operation\":\"2\",\"lvlNo\":\"0\"}}");
        for (int i = 0; i < 100 && (float)silence.GetValue(null) == -1f; i++, System.Threading.Thread.Sleep(20))
            UnityEngine.EngineLoop.Frame();
        Assert.InRange((float)silence.GetValue(null) - UnityEngine.Time.unscaledTime, 0, 60);
        RealtimeManager.Disconnect();
        listener.Stop();

        var players = new[] { Task.Run(() => GameRun.NewPlayer()), Task.Run(() => GameRun.NewPlayer()) }.Select(t => t.Result).ToArray();
        // A fires gun and missiles from the time the two fly at each other (and pays to fly on when shot down); B only flies.
        var a = Task.Run(() => GameRun.Play(players[0], Online(2, new[] { "wait 10" }.Concat(Screens(6))
            .Concat(new[] { "press WidgetStrike/btnMissile", "press WidgetStrike/btnGun" })
            .Concat(GameRun.Repeat(34, "wait 1", "tap WidgetWaiting4Spawn/btnSpawnedPaid")).ToArray())));
        var b = Task.Run(() => GameRun.Play(players[1], Online(2, new[] { "wait 10" }.Concat(Screens(40)).ToArray())));
        string outA = a.Result, outB = b.Result, nameA = Name(outA), nameB = Name(outB);

        // Both levels loaded into the team battle, each with the other in the score table.
        Assert.Contains("lblOurTicket: 10", outA);
        Assert.Contains("lblOurTicket: 10", outB);
        Assert.Contains("lblName: " + nameB, outA);
        Assert.Contains("lblName: " + nameA, outB);
        // Head on, B sees A close in at both speeds: 144 units in 4 s (B flying alone, 72).
        var d = Distances(outB, nameA);
        Assert.True(d[0] - d[4] > 108, string.Join(" ", d));
    }

    [Fact]
    public void DeathOffersAPaidRespawnAtOnceAndAFreeOneAfterTheCountdown()
    {
        // With less gold than the price the paid respawn is refused and the gold kept.
        var ui = new UnityEngine.GameObject("UI Root");
        ui.SetActive(false);
        GUIManager.Me = ui.AddComponent<GUIManager>();
        var toast = new UnityEngine.GameObject("Toast");
        toast.transform.SetParent(ui.transform);
        GUIManager.Me.ToastScreen = toast.AddComponent<WidgetToast>();
        GUIManager.Me.ToastScreen.lblMainText = toast.AddComponent<UILabel>();
        GameManager.Client = new GameClient(true);
        var w = GameRun.Part<WidgetWaiting4Spawn>();
        GameRun.Set(w, "RespawnCost", 200);
        w.btnSpawnedPaid_Clicked();
        Assert.Equal(0, (int)GameManager.Client.gold);

        string data = GameRun.NewPlayer();
        // Diving into the ground (or shot down), the pilot waits for the free respawn, then pays for the next ones.
        string output = GameRun.Play(data, Online(2, new[] { "steer 0 -5" }
            .Concat(GameRun.Repeat(60, "wait 1", "screen", "tap WidgetWaiting4Spawn/btnSpawnedFree"))
            .Concat(GameRun.Repeat(50, "wait 1", "screen", "tap WidgetWaiting4Spawn/btnSpawnedPaid", "tap WidgetWaiting4Spawn/btnSpawnedFree")).ToArray()));

        // The first death: 5 s for free (the print comes up to a second after it), or 200 gold now; the free button is not there while counting.
        Assert.Matches("\\[WidgetWaiting4Spawn\\]\\s+lblRespawnPrice: 200\\s+lblRespawnTimer: [45]", output);
        Assert.Matches("lblRespawnTimer: \\d[^>]*\\s+> tap WidgetWaiting4Spawn/btnSpawnedFree\\s+! tap WidgetWaiting4Spawn/btnSpawnedFree: not on screen", output);
        // After the countdown the free respawn, later a paid one at a doubled price (a countdown that runs out first is
        // respawned free, to pay at the next death): each puts the pilot back in the battle.
        Assert.Matches("> tap WidgetWaiting4Spawn/btnSpawnedFree\\s+> wait 1\\s+> screen\\s+\\[WidgetStrike\\]\\s+lblSpeed: \\d+\\s+lblAltitude: \\d+\\s+lblHealth: 1,000", output);
        Assert.Matches("lblRespawnPrice: (400|800|1,600)[^>]*\\s+> tap WidgetWaiting4Spawn/btnSpawnedPaid\\s+> tap WidgetWaiting4Spawn/btnSpawnedFree\\s+![^\\n]*\\s+> wait 1\\s+> screen\\s+\\[WidgetStrike\\]", output);
    }

    [Fact]
    public void LosingTheRealtimeServerEndsTheMatchAsLostConnection()
    {
        string data = GameRun.NewPlayer();
        // Turning away from the enemy; shot down, the pilot pays to fly on (a respawn restarts the link's clock).
        string output = PlayAndLoseServer(data, new[] { "wait 12", "screen" }.Concat(Online(2, new[] { "steer 1 0" }
            .Concat(GameRun.Repeat(70, "wait 1", "screen", "tap WidgetWaiting4Spawn/btnSpawnedPaid")).ToArray()).Skip(1)).ToArray());
        // The gold Home shows (with the day's reward) before the match.
        int gold = int.Parse(Regex.Match(output, "lblGold: ([\\d,]+)").Groups[1].Value.Replace(",", ""));

        Assert.Contains("[WidgetStrikeEnded]", output);
        Assert.Contains("lblTitle: Connection lost", output);
        // The match's end reached the game server, with the gold paid for respawns.
        var account = GameRun.Account(data);
        Assert.NotNull(account["trophy"]);
        int paid = Regex.Matches(output, "lblRespawnPrice: ([\\d,]+)[^>]*\\s+> tap WidgetWaiting4Spawn/btnSpawnedPaid\\r?\\n(?!!)")
            .Cast<Match>().Sum(m => int.Parse(m.Groups[1].Value.Replace(",", "")));
        Assert.Equal(gold - paid, (int)account["gold"]);
    }

    [Fact]
    public void TheFirstTeamToTenKillsEndsTheMatchAndItsResultReachesTheAccount()
    {
        string data = GameRun.NewPlayer();
        // Firing gun and missiles from the time the battle shows, paying to fly on when shot down.
        string output = GameRun.Play(data, new[] { "wait 12", "screen" }.Concat(Online(2, new[] { "wait 16", "press WidgetStrike/btnMissile", "press WidgetStrike/btnGun" }
            .Concat(GameRun.Repeat(36, "wait 5", "screen", "tap WidgetWaiting4Spawn/btnSpawnedPaid")).ToArray()).Skip(1)).ToArray());
        int N(string s) => int.Parse(s.Replace(",", "").Replace("+", ""));
        var end = Regex.Match(output, "\\[WidgetStrikeEnded\\]\\s+lblTitle: (\\w+)\\s+lblKills: \\d+\\s+lblDeaths: (\\d+)\\s+lblScore: ([\\d,]+)\\s+lblPrize: ([\\d,]+)(\\s+lblLeaguePrize: ([+\\d,]+))?");
        // The kills table, our team (the player first) then theirs, as the last screen shows it.
        int[] kills = Regex.Matches(output, "^lblName: .+\\s+lblScore: (\\d+)", RegexOptions.Multiline).Cast<Match>().Select(m => N(m.Groups[1].Value)).Reverse().Take(8).Reverse().ToArray();

        // The team whose pilots together reached ten kills won, and the match ended with that result (kills in the
        // 2.5 s before the end screen still count).
        Assert.True(end.Success, output);
        Assert.Contains(end.Groups[1].Value, new[] { "Victory", "Defeat" });
        int winners = kills.Skip(end.Groups[1].Value == "Victory" ? 0 : 4).Take(4).Sum();
        Assert.True(winners >= 10 && winners >= kills.Sum() - winners, string.Join(" ", kills));
        // The end reached the account: score, prize less the paid respawns, and the match-making score by deaths.
        var account = GameRun.Account(data);
        int deaths = N(end.Groups[2].Value), paid = Regex.Matches(output, "lblRespawnPrice: ([\\d,]+)[^>]*\\s+> tap WidgetWaiting4Spawn/btnSpawnedPaid\\r?\\n(?!!)")
            .Cast<Match>().Sum(m => N(m.Groups[1].Value));
        int gold = N(Regex.Match(output, "lblGold: ([\\d,]+)").Groups[1].Value);
        Assert.Equal(N(end.Groups[3].Value), (int)account["trophy"]);
        Assert.Equal(gold - paid + N(end.Groups[4].Value) + (end.Groups[6].Success ? N(end.Groups[6].Value) : 0), (int)account["gold"]);
        Assert.Equal(deaths == 0 ? 1 : 0, (int)account["mm_score"]);
    }

    [Fact]
    public void InTheNavalStrikeTheFirstFleetSunkEndsTheMatch()
    {
        string data = GameRun.NewPlayer();
        // The naval strike wants the Hawk: bought first. The pilot then flies on and respawns for free while the fleets
        // fight until a screen shows the match ended (at most 120 rounds of 10 s).
        var screens = GameRun.Screens(GameRun.PlayUntil(data,
            new[] { "wait 8", "back", "wait 1", "back", "wait 1", "tap WidgetHome/btnNextFighter", "tap WidgetHome/btnStartMissionOrBuyFighter",
                "wait 4", "back", "wait 1", "tap WidgetHome/btnStartMissionOrBuyFighter", "wait 1", "tap operationButtons4/BtnMain", "wait 15" },
            o => new[] { "screen", "tap WidgetWaiting4Spawn/btnSpawnedFree", "wait 10" }, o => o.Contains("[WidgetStrikeEnded]"), 120));
        // Both fleets whole at the start.
        Assert.Contains("lblOurNavyPrc: 100%\n  lblOppNavyPrc: 100%", screens.First(x => x.Contains("lblOurNavyPrc")).Replace("\r", ""));
        // The bots sank one fleet, ship by ship, and only that ends this match.
        Assert.Matches("\\[WidgetStrikeEnded\\]\\s+lblTitle: (Victory|Defeat)", screens.Last());
    }

    [Fact]
    public void ShotsReachTheOtherPlayerAndTheOtherPlayersShotsShootTheGameDown()
    {
        string data = GameRun.NewPlayer();
        var server = RealtimeServer(out int port);
        var shotsFromGame = new System.Collections.Generic.List<JObject>();
        string output;
        // The other player on the wire, as the other game speaks it: it asks for the same match once the game has asked,
        // starts the match if it hosts, and answers each of the game's positions by flying just above it and firing
        // its gun at it.
        using (var peer = new TcpClient("127.0.0.1", port))
        {
            var writer = new StreamWriter(peer.GetStream()) { AutoFlush = true };
            void Send(string ev, JObject d) { lock (writer) writer.WriteLine(new JObject { ["ev"] = ev, ["data"] = d }.ToString(Formatting.None)); }
            var listen = Task.Run(() =>
            {
                var reader = new StreamReader(peer.GetStream());
                for (string line; (line = reader.ReadLine()) != null;)
                {
                    var msg = JObject.Parse(line);
                    var d = (JObject)msg["data"];
                    if ((string)msg["ev"] == "requestMatch" && (string)d["host"] == "other")
                        Send("startMatch", new JObject { ["match"] = d["matchId"], ["operation"] = "2", ["lvlNo"] = "0", ["playersData"] = d["playersData"] });
                    else if ((string)msg["ev"] == "pos" && (string)d["id"] != "other")
                    {
                        var xyz = ((string)d["xyz"]).Split(',').Select(float.Parse).ToArray();
                        Send("pos", new JObject { ["id"] = "other", ["match"] = d["match"], ["xyz"] = $"{xyz[0]},{xyz[1] + 30},{xyz[2]}" });
                        Send("shot", new JObject { ["id"] = "other", ["match"] = d["match"], ["slot"] = "1", ["target"] = d["id"] });
                    }
                    else if ((string)msg["ev"] == "shot")
                        lock (shotsFromGame) shotsFromGame.Add(d);
                }
            });
            output = GameRun.PlayWith(data, $"--realtime ws://127.0.0.1:{port}/socket.io/", line =>
            {
                if (line == "> tap operationButtons2/BtnMain")
                    Send("requestMatch", new JObject { ["game"] = "aircombat", ["operation"] = "2", ["id"] = "other", ["timeout"] = "5",
                        ["playerData"] = "{'id':'other','name':'Other','league':0,'fighter':0,'slot1':0,'slot2':5,'slot3':10}" });
            }, Online(2, GameRun.Repeat(30, "wait 1", "press WidgetStrike/btnGun", "screen")));
        }
        server.Kill();

        // The other player's gun, fired on the game's screen by its copy, shot the game's pilot down.
        Assert.Matches("lblKiller: Other\\s+lblKilled: " + Name(output) + "\\s", output);
        // The game's gun shots reached the other player.
        lock (shotsFromGame) Assert.Contains(shotsFromGame, d => (string)d["slot"] == "1" && (string)d["id"] != "other");
    }

    // A realtime server of the test's own, which the start's realtime setting points at.
    static Process RealtimeServer(out int port)
    {
        port = 20000 + new Random().Next(10000);
        var server = GameRun.Mono($"stubs/GameServer/bin/Debug/GameServer.exe --data {GameRun.NewFolder()} " +
            $"--files src/Resources --http-port {port + 10000} --rt-port {port} --cipher {GameRun.Password}");
        server.StandardOutput.ReadLine();
        server.StandardOutput.ReadLine();
        return server;
    }

    // Plays on a realtime server of the test's own, which stops once the battle is on.
    static string PlayAndLoseServer(string data, params string[] commands)
    {
        var server = RealtimeServer(out int port);
        // The server stops five prints into the battle.
        int battle = 0;
        string output = GameRun.PlayWith(data, $"--realtime ws://127.0.0.1:{port}/socket.io/", line =>
        {
            if (line == "[WidgetStrike]" && ++battle == 5 && !server.HasExited) server.Kill();
        }, commands);
        if (!server.HasExited)
            server.Kill();
        return output;
    }
}
