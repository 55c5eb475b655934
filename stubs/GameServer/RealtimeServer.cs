// Stand-in for the game's realtime match server (its Socket.IO server): TCP on 127.0.0.1, one JSON object per
// line each way, {"ev":"<event>","data":{...}}; the SocketIO client stand-in (stubs/SocketIO) speaks it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

class RealtimeServer
{
    const int TeamSize = 4; // the strike-begin table shows at most 4 allies and 4 enemies
    static readonly int[] Teams = { 0, 4 }; // operation 4 needs teams 0 and 4 (MissionManager: 4 - team)

    class Peer { public TcpClient Tcp; public StreamWriter Out; public string Id; public Match Match; }

    class Match
    {
        public string Id, Key;
        public int Op;
        public DateTime Deadline;
        public List<Peer> Humans = new List<Peer>();
        public List<string> Entries = new List<string>();
    }

    readonly object gate = new object();
    readonly List<Match> waiting = new List<Match>();
    int matchNo;

    public void Start(int port)
    {
        // Loopback only, so clients on other machines cannot connect.
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("Realtime server on 127.0.0.1:{0}", port);
        new Thread(() =>
        {
            while (true)
            {
                var tcp = listener.AcceptTcpClient();
                new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
        new Thread(() =>
        {
            while (true)
            {
                Thread.Sleep(100);
                lock (gate)
                    foreach (var m in waiting.Where(m => DateTime.UtcNow >= m.Deadline).ToList())
                        Begin(m);
            }
        }) { IsBackground = true }.Start();
    }

    void Serve(TcpClient tcp)
    {
        var peer = new Peer { Tcp = tcp, Out = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true } };
        Send(peer, "connected", new JObject());
        try
        {
            var reader = new StreamReader(tcp.GetStream(), Encoding.UTF8);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var msg = JObject.Parse(line);
                if ((string)msg["ev"] != "pos")
                    Console.WriteLine("rt <- {0}", line);
                lock (gate)
                    OnEvent(peer, (string)msg["ev"], msg["data"] as JObject ?? new JObject());
            }
        }
        catch (Exception e) { Console.WriteLine("rt: " + e.Message); }
        lock (gate)
            Leave(peer);
        tcp.Close();
    }

    void OnEvent(Peer peer, string ev, JObject data)
    {
        switch (ev)
        {
            case "requestMatch":
                Leave(peer);
                peer.Id = (string)data["id"];
                string key = data["game"] + "/" + data["operation"];
                int op = int.Parse((string)data["operation"]);
                int capacity = op == 4 ? TeamSize : TeamSize * Teams.Length;
                var m = waiting.FirstOrDefault(w => w.Key == key && w.Humans.Count < capacity);
                if (m == null)
                {
                    // The first requester's timeout, 3 seconds when absent, sets the deadline, and
                    // later joiners do not extend it.
                    float timeout = float.Parse(((string)data["timeout"] ?? "3").Replace(',', '.'), CultureInfo.InvariantCulture);
                    m = new Match { Id = "match-" + (++matchNo), Key = key, Op = op, Deadline = DateTime.UtcNow.AddSeconds(timeout) };
                    waiting.Add(m);
                }
                m.Humans.Add(peer);
                m.Entries.Add((string)data["playerData"]);
                peer.Match = m;
                if (m.Humans.Count == capacity)
                    Begin(m);
                break;
            case "startMatch":
            case "pos":
                if (peer.Match != null)
                    foreach (var p in peer.Match.Humans.ToList())
                        Send(p, ev, data);
                break;
            case "respawn":
            case "shot":
                if (peer.Match != null)
                    foreach (var p in peer.Match.Humans.Where(p => p != peer).ToList())
                        Send(p, ev, data);
                break;
        }
    }

    // Assigns teams (humans alternate, all on team 0 in operation 4, one team each in the free battle, operation 3),
    // fills each team with bots and tells each human.
    void Begin(Match m)
    {
        waiting.Remove(m);
        int[] teams = m.Op == 3 ? Enumerable.Range(0, TeamSize * Teams.Length).ToArray() : Teams;
        int size = m.Op == 3 ? 1 : TeamSize;
        var count = new Dictionary<int, int>();
        foreach (int t in teams)
            count[t] = 0;
        var players = new List<JObject>();
        for (int i = 0; i < m.Humans.Count; i++)
        {
            var pd = JObject.Parse(m.Entries[i].Replace("'", "\"").Replace("\\", "\""));
            int team = m.Op == 4 ? teams[0] : teams[i % teams.Length];
            pd["team"] = team;
            count[team]++;
            players.Add(pd);
        }
        int botNo = 0;
        foreach (int t in teams)
            for (; count[t] < size; count[t]++, botNo++)
                players.Add(new JObject { ["id"] = "bot-" + m.Id + "-" + botNo, ["name"] = "Bot " + botNo, ["team"] = t, ["league"] = 0, ["fighter"] = 0, ["slot1"] = 0, ["slot2"] = 5, ["slot3"] = 10 });
        string playersData = string.Concat(players.Select(p => p.ToString(Formatting.None).Replace("\"", "'") + "#"));
        // The first human still in the match is named host.
        var info = new JObject { ["matchId"] = m.Id, ["host"] = m.Humans[0].Id, ["operation"] = m.Op, ["playersData"] = playersData };
        foreach (var p in m.Humans)
            Send(p, "requestMatch", info);
    }

    void Leave(Peer peer)
    {
        var m = peer.Match;
        if (m == null)
            return;
        int i = m.Humans.IndexOf(peer);
        m.Humans.RemoveAt(i);
        m.Entries.RemoveAt(i);
        if (m.Humans.Count == 0)
            waiting.Remove(m);
        peer.Match = null;
    }

    static void Send(Peer peer, string ev, JObject data)
    {
        string line = new JObject { ["ev"] = ev, ["data"] = data }.ToString(Formatting.None);
        try
        {
            lock (peer)
                peer.Out.WriteLine(line);
        }
        catch (Exception e) { Console.WriteLine("rt: send to {0} failed: {1}", peer.Id, e.Message); }
    }
}
