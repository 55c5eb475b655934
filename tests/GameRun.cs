using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;

// Runs the game as the README does: the server stand-in (started once for the test run, unless one
// already listens on port 80 and GAME_SERVER_DATA names its data folder) and the start on a script.
public static class GameRun
{
    public const string Password = "aircombat";
    public static readonly string Root = FindRoot();
    static string serverData = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
    public static string ServerData => serverData;
    static Process server;
    static readonly object serverGate = new object();

    static string FindRoot()
    {
        foreach (var start in new[] { Environment.GetEnvironmentVariable("PWD") ?? ".", AppDomain.CurrentDomain.BaseDirectory })
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "src/Game.csproj"))) return d.FullName;
        return null;
    }

    static bool Listening(int port)
    {
        try { using (var c = new TcpClient("127.0.0.1", port)) return true; } catch (SocketException) { return false; }
    }

    public static Process Mono(string args) => Process.Start(new ProcessStartInfo("mono", args)
    { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true });

    static void EnsureServer()
    {
        // Two games started at once ask together; one server starts.
        lock (serverGate)
        {
            if (server != null || (Listening(80) && serverData != null)) return;
            serverData = NewFolder();
            server = Mono($"stubs/GameServer/bin/Debug/GameServer.exe --data {serverData} --files src/Resources --cipher {Password}");
            server.OutputDataReceived += (s, e) => { };
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            // The test runner unloads the tests' domain when it is done; the server goes with it.
            AppDomain.CurrentDomain.DomainUnload += (s, e) => { try { server.Kill(); } catch (InvalidOperationException) { } };
            for (int i = 0; i < 100 && !Listening(80); i++) Thread.Sleep(100);
        }
    }

    public static string NewFolder()
    {
        string d = Path.Combine(Path.GetTempPath(), "aircombat-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(d);
        return d;
    }

    // Starts the game on a data folder, types the commands and returns what it printed.
    public static string Play(string data, params string[] commands) => PlayWith(data, "", null, commands);

    // The same with more start options, and a look at each printed line as it comes.
    public static string PlayWith(string data, string options, Action<string> onLine, params string[] commands)
    {
        string script = Path.Combine(data, "script.txt");
        File.WriteAllLines(script, commands);
        return Run(data, options + " --script " + script, (line, p) => onLine?.Invoke(line));
    }

    // Typed on the game's input instead: the commands, then `then` of the output so far again until
    // that output passes `done` (at most `most` times), then `after`; a run that waits on the game, not the clock.
    public static string PlayUntil(string data, string[] commands, Func<string, string[]> then, Func<string, bool> done, int most, params string[] after)
    {
        var sofar = new System.Text.StringBuilder();
        return Run(data, "", (line, p) =>
        {
            sofar.AppendLine(line);
            if (line != "> wait 0") return;
            string o = sofar.ToString();
            bool stop = --most == 0 || done(o);
            foreach (var c in stop ? after : then(o).Concat(new[] { "wait 0" })) p.StandardInput.WriteLine(c);
            if (stop) p.StandardInput.Close();
        }, commands.Concat(then("")).Concat(new[] { "wait 0" }).ToArray());
    }

    static string Run(string data, string options, Action<string, Process> onLine, params string[] typed)
    {
        EnsureServer();
        var p = Mono($"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Host.exe")} --data {data} --password {Password} {options}");
        foreach (var c in typed) p.StandardInput.WriteLine(c);
        var errors = new System.Text.StringBuilder();
        p.ErrorDataReceived += (s, e) => { lock (errors) errors.AppendLine(e.Data); };
        p.BeginErrorReadLine();
        var output = new System.Text.StringBuilder();
        for (string line; (line = p.StandardOutput.ReadLine()) != null; output.AppendLine(line)) onLine(line, p);
        p.WaitForExit();
        File.WriteAllText(Path.Combine(data, "output.txt"), output.ToString());
        lock (errors) File.WriteAllText(Path.Combine(data, "errors.txt"), errors.ToString());
        return output.ToString();
    }

    // The screen prints of a run's output, each from its "> screen" on.
    public static string[] Screens(string output) => output.Split(new[] { "> screen" }, StringSplitOptions.None).Skip(1).ToArray();

    // The commands n times over.
    public static string[] Repeat(int n, params string[] commands) => Enumerable.Repeat(commands, n).SelectMany(c => c).ToArray();

    // A new player's first start (the tutorial) and second start, which ends on the hangar's Home screen.
    public static string NewPlayer()
    {
        string data = NewFolder();
        Play(data, "wait 10");
        return data;
    }

    // The account the server stand-in keeps for this data folder's player (found by its ClientUN).
    public static JObject Account(string data)
    {
        string un = (string)JObject.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")))["ClientUN"];
        foreach (var a in ((JObject)JObject.Parse(File.ReadAllText(Path.Combine(serverData, "accounts.json")))["accounts"]).Properties())
            if ((string)a.Value["client_un"] == un) return (JObject)a.Value;
        return null;
    }

    // A player's hangar start with the daily reward and gift code popups closed first.
    public static string Home(string data, params string[] commands) =>
        Play(data, new[] { "wait 8", "back", "wait 1", "back", "wait 1" }.Concat(commands).ToArray());

    // The game's cipher with a password, as the game's ServerManager holds it.
    public static void UseCipher(string password)
    {
        var go = new GameObject("ServerManager");
        go.SetActive(false);
        ServerManager.Me = go.AddComponent<ServerManager>();
        ServerManager.Me.CipherPassword = password;
    }

    // The phone's stored player with one value set, as a player who played earlier has it.
    public static void SetClient(string data, string key, long value)
    {
        UseCipher(Password);
        string file = Path.Combine(data, "PlayerPrefs.json");
        var prefs = JObject.Parse(File.ReadAllText(file));
        var client = JObject.Parse(Cipher.Decrypt((string)prefs["ClientData"]));
        client[key] = value;
        prefs["ClientData"] = Cipher.Encrypt(client.ToString());
        File.WriteAllText(file, prefs.ToString());
    }

    // What an operator sets on a player's account through the server (the account update the server merges).
    public static void Operator(string data, string json)
    {
        string id = ((JProperty)Account(data).Parent).Name;
        using (var web = new System.Net.WebClient())
            web.UploadString("http://127.0.0.1/api/aircombat/client_id/" + id + "?p=1", "PUT", json);
    }

    // In-process game parts, one test at a time: a component on an inactive object (no engine messages),
    // a method or field of it reached by name.
    public static readonly object Engine = new object();
    const System.Reflection.BindingFlags Any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
    public static T Part<T>() where T : Component { var go = new GameObject(typeof(T).Name); go.SetActive(false); return go.AddComponent<T>(); }
    public static void Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, Any).Invoke(o, args);
    public static object Get(object o, string field) => o.GetType().GetField(field, Any).GetValue(o);
    public static void Set(object o, string field, object value) => o.GetType().GetField(field, Any).SetValue(o, value);
}
