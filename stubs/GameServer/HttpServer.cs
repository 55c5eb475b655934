// Stand-in for the game's HTTP server (http://{ip}:80/api/{project}/...) and its website's games/{project}.php.
// Accounts live in <data>/accounts.json: {"next_no":n,"accounts":{"<client_id>":{...}},"ads":{"<network>":n}}.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

class HttpServer
{
    // A blank 1x1 white PNG, handed out for images that are not in the files folder.
    static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");
    // A blank 8x8 gray JPEG padded by eight empty comment segments past 512,000 bytes, handed out for terrain
    // textures (Lv{n}-{p}.jpg): the game keeps fetching smaller ones and its levels load only larger ones.
    static readonly byte[] BlankTerrain = new byte[] { 0xFF, 0xD8 }
        .Concat(Enumerable.Repeat(new byte[] { 0xFF, 0xFE, 0xFF, 0xFF }.Concat(new byte[65533]), 8).SelectMany(c => c))
        .Concat(Convert.FromBase64String("/9sAQwABAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEB/8AACwgACAAIAQERAP/EABQAAQAAAAAAAAAAAAAAAAAAAAD/xAAUEAEAAAAAAAAAAAAAAAAAAAAA/9oACAEBAAAAPwA//9k=")).ToArray();

    readonly string dataFile, filesDir, host;
    readonly JObject db;
    readonly Random rnd = new Random();
    JObject Accounts => (JObject)db["accounts"];

    public HttpServer(string dataDir, string filesDir, string host)
    {
        Directory.CreateDirectory(dataDir);
        dataFile = Path.Combine(dataDir, "accounts.json");
        this.filesDir = filesDir;
        this.host = host;
        db = File.Exists(dataFile) ? JObject.Parse(File.ReadAllText(dataFile))
            : new JObject { ["next_no"] = 1, ["accounts"] = new JObject(), ["ads"] = new JObject() };
    }

    public void Start(int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        listener.Start();
        Console.WriteLine("HTTP server on 127.0.0.1:{0}, files {1}, data {2}", port, filesDir, dataFile);
        // One thread takes requests in turn, so a slow reply holds up every later one, and because
        // it is not a background thread it keeps the process alive.
        new Thread(() =>
        {
            while (true)
            {
                var ctx = listener.GetContext();
                try { Handle(ctx); }
                catch (Exception e) { Console.WriteLine(e); Reply(ctx, 500, Encoding.UTF8.GetBytes(e.Message)); }
            }
        }).Start();
    }

    void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
        // parts[1], the project, is never read, so every project shares the one account store
        // here.
        string[] parts = req.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
        Console.WriteLine("{0} {1} {2}", req.HttpMethod, req.Url.PathAndQuery, body.Length > 200 ? body.Substring(0, 200) + "..." : body);
        object answer = null;
        if (parts.Length == 2 && parts[0] == "games" && parts[1].EndsWith(".php"))
            answer = ServerManager.Me.CipherPassword == null ? null : Cipher.Encrypt(host);
        else if (parts.Length >= 3 && parts[0] == "api")
            lock (db) answer = Route(req.HttpMethod + " " + parts[2], parts.Skip(3).ToArray(), body, req.QueryString["extra"] == "iap" ? req.QueryString : null);
        if (answer == null)
            Reply(ctx, 404, Encoding.UTF8.GetBytes("not found"));
        else
            Reply(ctx, 200, answer as byte[] ?? Encoding.UTF8.GetBytes(answer.ToString()));
    }

    static void Reply(HttpListenerContext ctx, int code, byte[] bytes)
    {
        ctx.Response.StatusCode = code;
        ctx.Response.ContentType = bytes.Length > 8 && bytes[0] == 0x89 ? "image/png" : "text/plain; charset=utf-8";
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }

    // Answers a request to api/{project}/{route}/{args...}; null means 404.
    object Route(string route, string[] a, string body, System.Collections.Specialized.NameValueCollection iap)
    {
        JObject acc;
        switch (route)
        {
            case "GET ping":
                return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);

            case "GET files":
                string path = Path.Combine(filesDir, Path.GetFileName(a[0]));
                if (File.Exists(path))
                    return File.ReadAllBytes(path);
                if (System.Text.RegularExpressions.Regex.IsMatch(a[0], @"^Lv\d+-\d+\.jpg$"))
                    return BlankTerrain;
                return a[0].EndsWith(".jpg") || a[0].EndsWith(".png") ? BlankPng : null;

            case "PUT client":
                string id = Guid.NewGuid().ToString("N").Substring(0, 24);
                int no = (int)db["next_no"];
                db["next_no"] = no + 1;
                acc = JObject.Parse(body == "" ? "{}" : body);
                acc["client_un"] = InvId(no) + "-" + rnd.Next(1000, 10000);
                acc["client_no"] = no;
                Accounts[id] = acc;
                Save();
                return new JObject { ["client_id"] = id, ["client_un"] = acc["client_un"], ["client_no"] = no }.ToString(Formatting.None);

            case "PUT client_id":
                // "-" is the id the game sends before its new account arrives: "none" would drop that account.
                if (a[0] == "-")
                    return "ok";
                acc = Accounts[a[0]] as JObject;
                if (acc == null)
                    return "none";
                Merge(acc, JObject.Parse(body == "" ? "{}" : body));
                if (iap != null)
                {
                    if (acc["iap"] == null)
                        acc["iap"] = new JArray();
                    ((JArray)acc["iap"]).Add(new JObject { ["itemType"] = iap["itemType"], ["itemId"] = iap["itemId"], ["token"] = iap["token"], ["time"] = DateTime.UtcNow });
                }
                Save();
                return "ok";

            case "GET later":
                acc = Accounts[a[0]] as JObject;
                if (acc == null)
                    return "none";
                if ((bool?)acc["locked"] == true)
                    return "locked";
                var later = new JObject();
                foreach (string key in new[] { "later_set", "later_add", "later_support" })
                {
                    later[key] = (string)acc[key] ?? "";
                    acc.Remove(key);
                }
                if (later.Properties().All(p => (string)p.Value == ""))
                    return "none";
                Save();
                return later.ToString(Formatting.None);

            case "PUT client_restore":
                var found = ByNo(a[0]);
                if (found.Value == null || (string)found.Value["client_un"] != a[1])
                    return "none";
                var flat = new JObject { ["_id"] = found.Key };
                foreach (var p in found.Value.Properties().Where(p => p.Value is JValue && p.Value.Type != JTokenType.Null))
                    flat[p.Name] = p.Value;
                return flat.ToString(Formatting.None);

            case "PUT client_inv":
                acc = ByNo(a[0]).Value;
                if (acc == null)
                    return "none";
                acc["inv_cnt"] = ((int?)acc["inv_cnt"] ?? 0) + 1;
                // The inviter gets the gold through later/{id} at its next start (the game adds later_add).
                var add = JObject.Parse((string)acc["later_add"] ?? "{}");
                add["gold"] = "int$" + (int.Parse(((string)add["gold"] ?? "int$0").Split('$')[1]) + int.Parse(a[1]));
                acc["later_add"] = add.ToString(Formatting.None);
                Save();
                return "ok";

            // Any account other than the caller's is a candidate, ranked only by distance from mm,
            // with a missing mm_score counted as 0; for example, with mm 100, scores of 90 and 130
            // come out in that order.
            case "GET find_opp":
                int mm = int.Parse(a[1]);
                return new JArray(Accounts.Properties().Where(p => p.Name != a[0])
                    .OrderBy(p => Math.Abs(((int?)p.Value["mm_score"] ?? 0) - mm))
                    .Take(int.Parse(a[2])).Select(p => p.Name)).ToString(Formatting.None);

            case "PUT clients":
                var q = JObject.Parse(body);
                string sortBy = (string)q["sortBy"];
                var users = (q["userIds"] as JArray ?? new JArray()).Select(t => (string)t).Where(u => Accounts[u] != null).Select(u =>
                {
                    var o = new JObject { ["_id"] = u };
                    foreach (string f in ((string)q["detail"] ?? "").Split(' '))
                        if (Accounts[u][f] is JValue v && v.Type != JTokenType.Null)
                            o[f] = v;
                    return o;
                });
                users = (int?)q["ascending"] == -1 ? users.OrderByDescending(o => (double?)o[sortBy] ?? 0) : users.OrderBy(o => (double?)o[sortBy] ?? 0);
                return new JArray(users).ToString(Formatting.None);

            case "GET leader_board":
                string by = a[0] == "1" ? "wave" : "score";
                var rows = Accounts.Properties().OrderByDescending(p => (int?)p.Value[by] ?? 0).ToList();
                int rank = rows.FindIndex(p => p.Name == a[2]);
                var board = new JArray(new JObject { ["myRank"] = rank < 0 ? -1 : rank + 1 });
                foreach (var p in rows.Take(int.Parse(a[1])))
                    board.Add(new JObject
                    {
                        ["name"] = ((string)p.Value["name"] ?? "").Replace(",", ""),
                        ["score"] = (int?)p.Value[by] ?? 0,
                        ["xp"] = (int?)p.Value["xp"] ?? 0,
                        ["league_no"] = (int?)p.Value["league_no"] ?? 0,
                        ["avatar_no"] = (int?)p.Value["avatar_no"] ?? 0,
                    });
                return board.ToString(Formatting.None);

            case "PUT game_over":
                var over = JObject.Parse(body);
                acc = Accounts[(string)over["_id"] ?? ""] as JObject;
                if (acc == null)
                    return "none";
                over.Remove("_id");
                Merge(acc, over);
                Save();
                return "ok";

            case "PUT ad_finished":
                string network = (string)JObject.Parse(body)["network"] ?? "";
                db["ads"][network] = ((int?)db["ads"][network] ?? 0) + 1;
                Save();
                return "ok";
        }
        return null;
    }

    System.Collections.Generic.KeyValuePair<string, JObject> ByNo(string no)
    {
        var p = Accounts.Properties().FirstOrDefault(x => (string)x.Value["client_no"] == no);
        return new System.Collections.Generic.KeyValuePair<string, JObject>(p?.Name, p?.Value as JObject);
    }

    static void Merge(JObject acc, JObject from)
    {
        foreach (var p in from.Properties())
            acc[p.Name] = p.Value;
    }

    void Save()
    {
        File.WriteAllText(dataFile, db.ToString());
    }

    // The game's invite code of a client number (GameClient.ClientNoToInvID).
    static string InvId(int no)
    {
        var s = new int[6];
        for (int i = 5; i >= 0; i--, no /= 36)
            s[i] = i == 0 ? no : no % 36;
        var c = new int[7];
        c[0] = (s[5] + 2) % 36;
        c[1] = (s[4] + 5) % 36;
        c[2] = (7 * s[4] + s[3] + 20) % 36;
        c[3] = (2 * s[3] + s[1] + 7 * s[4] + 16) % 36;
        c[4] = (s[4] + s[3] + s[2] + 8) % 36;
        c[5] = (s[0] + s[3] + 2 * s[4] + 51) % 36;
        c[6] = (c[5] + c[0] + 4 * c[1] + c[2] + 3 * c[3] + 6 * c[4]) % 36;
        return new string(c.Select(x => "0123456789abcdefghijklmnopqrstuvwxyz"[x]).ToArray());
    }
}
