// Stand-in for the game's servers: starts the HTTP game server and the realtime match server on 127.0.0.1.
// Usage: GameServer.exe [--data <folder>] [--files <src/Resources>] [--http-port 80] [--rt-port 8901]
//                       [--cipher <password> (or env CIPHER_PASSWORD)] [--host <address the website hands out>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

// Cipher.cs (linked from src) reads its password from here.
public class ServerManager
{
    public static ServerManager Me = new ServerManager();
    public string CipherPassword;
}

static class Program
{
    static void Main(string[] args)
    {
        var opt = new Dictionary<string, string>();
        for (int i = 0; i + 1 < args.Length; i += 2)
            opt[args[i].TrimStart('-')] = args[i + 1];
        string Get(string key, string def) => opt.TryGetValue(key, out var v) ? v : def;

        string exeDir = AppDomain.CurrentDomain.BaseDirectory;
        ServerManager.Me.CipherPassword = Get("cipher", Environment.GetEnvironmentVariable("CIPHER_PASSWORD"));
        var http = new HttpServer(Get("data", Path.Combine(exeDir, "data")), Get("files", FindResources(exeDir)), Get("host", "127.0.0.1"));
        http.Start(int.Parse(Get("http-port", "80")));
        new RealtimeServer().Start(int.Parse(Get("rt-port", "8901")));
        Thread.Sleep(Timeout.Infinite);
    }

    // The repo's src/Resources, found by walking up from the exe's folder.
    static string FindResources(string dir)
    {
        for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources")))
                return Path.Combine(d.FullName, "src", "Resources");
        return Path.Combine(dir, "../../src/Resources");
    }
}
