// Stand-in for the Socket.IO client component: talks to the realtime server stand-in (stubs/GameServer) over TCP,
// one JSON object per line, {"ev":"<event>","data":{...}}; reads on a worker thread, runs handlers in Update.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name;
        public JSONObject data;

        public SocketIOEvent(string name, JSONObject data)
        {
            this.name = name;
            this.data = data;
        }
    }

    public class SocketIOComponent : MonoBehaviour
    {
        // Only host and port are used.
        public string url = "ws://127.0.0.1:8901/socket.io/?EIO=4&transport=websocket";

        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        readonly ConcurrentQueue<SocketIOEvent> inbox = new ConcurrentQueue<SocketIOEvent>();
        TcpClient tcp;
        StreamWriter writer;

        /// <summary>
        /// Only explicit calls connect here, whereas the library component also connects in Start
        /// when autoConnect is set.
        /// </summary>
        public void Connect()
        {
            Close();
            var uri = new Uri(url);
            var client = new TcpClient();
            tcp = client;
            new Thread(() => Read(client, uri.Host, uri.Port)) { IsBackground = true }.Start();
        }

        void Read(TcpClient client, string host, int port)
        {
            try
            {
                client.Connect(host, port);
                var stream = client.GetStream();
                if (client == tcp)
                    writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
                var reader = new StreamReader(stream, Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null && client == tcp)
                {
                    var msg = JObject.Parse(line);
                    inbox.Enqueue(new SocketIOEvent((string)msg["ev"], new JSONObject(msg["data"])));
                }
            }
            catch (Exception e)
            {
                if (client == tcp)
                    Debug.Log("SocketIO: " + e.Message);
            }
        }

        public void Close()
        {
            var old = tcp;
            tcp = null;
            if (old != null)
                old.Close();
            writer = null;
            while (inbox.TryDequeue(out _)) { }
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            if (!handlers.ContainsKey(ev))
                handlers[ev] = new List<Action<SocketIOEvent>>();
            handlers[ev].Add(callback);
        }

        public void Emit(string ev, JSONObject data)
        {
            var w = writer;
            if (w == null)
                return;
            try
            {
                lock (w)
                    w.WriteLine(new JObject { ["ev"] = ev, ["data"] = data.Token }.ToString(Formatting.None));
            }
            catch (Exception e) { Debug.Log("SocketIO: " + e.Message); }
        }

        /// <summary>
        /// Only events the server sends reach handlers here, whereas the library component also
        /// raises open, close and error.
        /// </summary>
        void Update()
        {
            while (inbox.TryDequeue(out var e))
                if (handlers.TryGetValue(e.name, out var list))
                    foreach (var h in list.ToArray())
                    {
                        try { h(e); }
                        catch (Exception ex) { Debug.LogError("SocketIO handler " + e.name + ": " + ex); }
                    }
        }
    }
}
