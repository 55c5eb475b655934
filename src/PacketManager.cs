/*
 * Keeps one static first-in-first-out queue of server requests, and this component's Update sends
 * them one at a time, so each request waits until every earlier one has been answered or dropped.
 * Game actions first change the local GameManager.Client fields and then queue a request, usually
 * through the ClientUpdate overloads, which save to PlayerPrefs and PUT the chosen MongoClient
 * keys. Replies come back through ServerManager.SendRequest into the handler built in Update. That
 * handler removes the head packet and hands its callback the body, or null on failure. Several
 * callbacks queue further packets, so a follow-up request always lands behind anything queued in
 * the meantime.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The static methods can queue requests at any time, but requests are only sent while an instance
/// is active and receiving Update calls.
/// </summary>
public class PacketManager : MonoBehaviour
{
    /// <summary>
    /// Decides what a failed reply does to the screen: Online failures open the NoConnection panel,
    /// while Offline failures are only logged.
    /// </summary>
    public enum PacketType
    {
        Offline,
        Online,
    }

    /// <summary>
    /// One queued request with its reply handler; it stays at the head of PacketQueue until the
    /// handler built in Update removes it.
    /// </summary>
    public class Packet
    {
        /// <summary>
        /// HTTP method passed to ServerManager.SendRequest; this file uses "GET" and "PUT".
        /// </summary>
        public string Kind;
        public PacketType PType;
        /// <summary>
        /// Server path that each caller builds from ids and numbers with string.Format.
        /// </summary>
        public string Url;
        /// <summary>
        /// Passed to SendRequest unchanged; ClientUpdate uses it to carry the purchase details from
        /// ShopBuyItem and leaves it null otherwise.
        /// </summary>
        public string ExtraInfo;
        /// <summary>
        /// Receives the reply body after a 200, or null after a failed reply when Retry is false;
        /// may itself be null.
        /// </summary>
        public Action<string> Callback;
        /// <summary>
        /// Request body fields, or null for requests that send none.
        /// </summary>
        public Dictionary<string, object> JsonDic;
        /// <summary>
        /// When true, a failed reply leaves the packet at the head so it is sent again after
        /// TimeOut; every packet built in this file passes false or takes the default.
        /// </summary>
        public bool Retry;

        public Packet(string kind, PacketType ptype, string url, string extraInfo, Dictionary<string, object> jsonDic, Action<string> callback, bool retry = false)
        {
            Kind = kind;
            PType = ptype;
            Url = url;
            Callback = callback;
            JsonDic = jsonDic;
            Retry = retry;
            ExtraInfo = extraInfo;
        }


    }

    /// <summary>
    /// Set in Awake to the instance that most recently woke.
    /// </summary>
    public static PacketManager Me = null;

    /// <summary>
    /// Seconds Update waits after sending the head packet before sending that same packet again if
    /// no reply has removed it.
    /// </summary>
    public float TimeOut = 10;
    public int RetryCount = 5;
    /// <summary>
    /// Counts down each frame; at zero or below the head packet is sent. A success or a dropped
    /// failure sets it back to zero, so the next packet goes out on a following frame.
    /// </summary>
    private float Timer = 0;
    /// <summary>
    /// Number of sends of the current head packet; reset to zero whenever a packet leaves the
    /// queue.
    /// </summary>
    private int Retry = 0;

    /// <summary>
    /// Static, so packets queued before Awake or from other objects are kept; it holds only Packet
    /// objects, which are read back with a cast.
    /// </summary>
    private static Queue PacketQueue = new Queue();

    /// <summary>
    /// Row count requested in the leader_board path.
    /// </summary>
    private static int MaxLeaderBoardUsers = 100;

    /// <summary>
    /// Shown on any failed reply to an Online packet, whether or not the packet is then dropped.
    /// </summary>
    public GUINoConnection NoConnection;


    private void Awake()
    {
        Me = this;
    }

    /// <summary>
    /// Sends only the head packet, and sends it again every TimeOut seconds until a reply removes
    /// it; packets behind it are not sent meanwhile. Example with TimeOut 10: the head goes out at
    /// once and Timer becomes 10. With no reply, it is sent a second time about ten seconds later.
    /// </summary>
    private void Update()
    {
        if (PacketQueue.Count != 0)
        {
            if (Timer <= 0)
            {
                Packet packet = PacketQueue.Peek() as Packet;
                ZenrilorDebug.Log("ReqUrl: " + packet.Url + "\n", DebugMODE.ExtendedDebug);

                ServerManager.SendRequest(packet.Kind, packet.Url, packet.ExtraInfo, packet.JsonDic, delegate (int code, string body)
                {
                    // A packet sent again after the time-out is answered once; a later reply is dropped.
                    if (PacketQueue.Count == 0 || PacketQueue.Peek() != packet)
                        return;

                    // The packet is removed before its callback runs. The callback therefore sees
                    // the queue without it, and an exception in the callback cannot leave it at
                    // the head.
                    if (code == 200)
                    {
                        ZenrilorDebug.Log("code[" + code + "] ReqUrl :" + packet.Url + "\n" + body + "\n", DebugMODE.ExtendedDebug);

                        PacketQueue.Dequeue();
                        Retry = 0;
                        Timer = 0;

                        if (packet.Callback != null)
                            packet.Callback(body);
                    }
                    else
                    {
                        ZenrilorDebug.Log($"Is User Offline? {packet.Kind}:{packet.Url} {packet.ExtraInfo} {packet.PType.ToString()}");
                        ZenrilorDebug.LogError( "code[" + code + "] ReqUrl: " + packet.Url + "\n" + body + "\n",DebugMODE.ExtendedDebug);

                        // The panel appears on every failed Online reply, including replies to
                        // packets kept for another try.
                        if (packet.PType == PacketType.Online)
                        {
                            NoConnection.Show();
                        }

                        // A packet with Retry false is dropped at once and its callback gets null.
                        // A packet with Retry true stays at the head with Timer still running, so
                        // it is sent again after TimeOut.
                        if (!packet.Retry)
                        {
                            PacketQueue.Dequeue();
                            Retry = 0;
                            Timer = 0;

                            if (packet.Callback != null)
                                packet.Callback(null);
                        }
                    }
                });
                Timer = TimeOut;
                Retry++;
            }
            // Runs every frame while the queue is not empty, including the frame that just sent,
            // so Timer already sits slightly below TimeOut after a send.
            Timer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Only appends; nothing is sent until Update reaches this packet.
    /// </summary>
    public static void AddPacket(Packet packet)
    {
        PacketQueue.Enqueue(packet);
    }


    /// <summary>
    /// Updates the local avatar and the screen first, then sends only the avatar_no field.
    /// </summary>
    public static void ClientChangeAvatar(int avatarNo)
    {
        GameManager.Client.avatar_no = avatarNo;
        GUIManager.UpdatePlayerAvatar();
        ClientUpdate("avatar_no");
    }

    /// <summary>
    /// The name goes through GUIManager.Unmark before it is stored, so both the stored and the sent
    /// value are the unmarked text.
    /// </summary>
    public static void ClientChangeName(string newName)
    {
        GameManager.Client.name = GUIManager.Unmark(newName);
        GUIManager.UpdatePlayerNameGUI();
        ClientUpdate("name");
    }

    /// <summary>
    /// Fetches changes queued on the server for this client, applies them locally, then sends the
    /// whole client back. A failed request (null) or "none" leaves everything as it is. "locked"
    /// shows the locked start message instead.
    /// </summary>
    public static void ClientLaterUpdate()
    {
        AddPacket(new Packet("GET", PacketType.Offline, string.Format("later/{0}", GameClient.MainId), null, null, delegate (string body)
        {
            if (body == null || body == "none")
                return;

            if (body == "locked")
            {
                StartMessage.Show(StartMessage.START_MSG.Locked);
                return;
            }

            // The reply must hold later_set, later_add and later_support as strings. When all
            // three are empty, nothing is applied or sent.
            Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(body);
            if (dic["later_set"] == "" && dic["later_add"] == "" && dic["later_support"] == "")
                return;

            // Absolute values are applied before relative ones, so a key present in both ends at
            // the set value plus the added amount.
            LaterCalc(dic["later_set"], false);
            LaterCalc(dic["later_add"], true);
            LaterSupport(dic["later_support"]);

            // ClientUpdate with no keys sends every MongoClient field, so the server receives the
            // result of the changes just applied.
            GameManager.Client.UpdateLocalClient();
            ClientUpdate();

        }, false));

    }

    /// <summary>
    /// Applies a JSON object whose values read "type$value" to matching MongoClient keys. With
    /// relative true, int and float values are added to the stored number; otherwise they replace
    /// it. Example: {"gold":"int$50"} with a stored gold of 120 leaves 170 when relative and 50
    /// when not.
    /// </summary>
    private static void LaterCalc(string set, bool relative)
    {

        Dictionary<string, string> changes = JsonConvert.DeserializeObject<Dictionary<string, string>>(set);
        // Null when the JSON text is the literal null; nothing changes in that case.
        if (changes == null)
            return;


        foreach (KeyValuePair<string, string> pair in changes)
        {
            string key = pair.Key;

            // Quotes are stripped before splitting, and each value must contain a '$' so that
            // index 1 exists. Any text after a second '$' is not used.
            string type = pair.Value.Replace("\"", "").Split(new char[] { '$' })[0];
            string val = pair.Value.Replace("\"", "").Split(new char[] { '$' })[1];

            // Keys the local client does not already have are skipped, and so are types other than
            // string, int and float.
            if (GameManager.Client.MongoClient.ContainsKey(pair.Key))
            {
                switch (type)
                {
                    case "string":
                        GameManager.Client.MongoClient[key] = val;
                        break;

                    case "int":
                        if (relative)
                            GameManager.Client.MongoClient[key] = int.Parse(val) + int.Parse(GameManager.Client.MongoClient[key].ToString());
                        else
                            GameManager.Client.MongoClient[key] = int.Parse(val);
                        break;

                    case "float":
                        if (relative)
                            GameManager.Client.MongoClient[key] = float.Parse(val, CultureInfo.InvariantCulture) + float.Parse(GameManager.Client.MongoClient[key].ToString());
                        else
                            GameManager.Client.MongoClient[key] = float.Parse(val, CultureInfo.InvariantCulture);

                        break;
                }
            }
        }
    }

    /// <summary>
    /// An empty answer changes nothing. Otherwise the answer is saved and SupportSent is reset to
    /// 0.
    /// </summary>
    private static void LaterSupport(string supportAnswer)
    {
        if (supportAnswer == "")
            return;

        PlayerPrefs.SetString("SupportAnswer", supportAnswer);
        PlayerPrefs.SetInt("SupportSent", 0);
    }

    /// <summary>
    /// Loads another client's record into loadedClient and reports the raw reply through func. A
    /// reply starting with "locked" is passed on without touching loadedClient. Otherwise only keys
    /// loadedClient already has are copied. On a failed request the body is null, StartsWith
    /// throws, and the catch reports null to func.
    /// </summary>
    public static void ClientLoad(string clientId, GameClient loadedClient, Action<string> func)
    {
        AddPacket(new Packet("GET", PacketType.Online, string.Format("client_id/{0}", clientId), null, null, delegate (string body)
        {
            try
            {
                if (body.StartsWith("locked")) //this happens for clients you are battling
                {
                    if (func != null)
                        func(body);
                    return;
                }

                Dictionary<string, object> res = JsonConvert.DeserializeObject<Dictionary<string, object>>(body);
                foreach (string key in res.Keys)
                {
                    if (loadedClient.MongoClient.ContainsKey(key))
                    {
                        loadedClient.MongoClient[key] = res[key];
                    }
                }


                loadedClient.UpdateLocalClient();
                if (func != null)
                    func(body);
            }
            catch (Exception)
            {
                if (func != null)
                    func(null);
            }

        }, false));
    }

    /// <summary>
    /// Sends the id list and sort options in the PUT body and expects a bare JSON array of users
    /// back. The array is wrapped as {"users":...} so it can be read through a dictionary, where
    /// Json.NET returns it as a JArray. A null body turns into {"users":}, which fails to parse, so
    /// func receives null. A reply that is not an array also yields null.
    /// </summary>
    public static void ClientMultiLoad(JArray userIds, string detail, string sortBy, int ascending, Action<JArray> func)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["userIds"] = userIds;
        dic["detail"] = detail;
        dic["sortBy"] = sortBy;
        dic["ascending"] = ascending;

        AddPacket(new Packet("PUT", PacketType.Online, string.Format("clients"), null, dic, delegate (string body)
        {
            JArray array = null;

            try
            {
                body = string.Format("{{\"users\":{0}}}", body);
                Dictionary<string, object> res = JsonConvert.DeserializeObject<Dictionary<string, object>>(body);
                array = res["users"] as JArray;
                if (func != null)
                    func(array);
            }
            catch (Exception e)
            {
                ZenrilorDebug.LogError("Unable To Load Multi Clients! " + e.Message);
                if (func != null)
                    func(array);
            }
        }, false));


    }

    /// <summary>
    /// PUTs the whole local MongoClient to client; callBack gets the raw reply, or null on failure.
    /// </summary>
    public static void ClientNew(Action<string> callBack)
    {
        AddPacket(new Packet("PUT", PacketType.Offline, "client", null, GameManager.Client.MongoClient, callBack));
    }

    /// <summary>
    /// Restores an account from its number and password. The pair is turned into the username form,
    /// ClientNoToInvID(client_no) followed by "-" and the password, and the player's own account is
    /// refused locally. The server reply then replaces the local client's fields.
    /// </summary>
    public static void ClientRestore(int client_no, int password)
    {
        string inv_id = string.Format("{0}-{1}", GameClient.ClientNoToInvID(client_no), password);

        if (GameClient.MainUsername == inv_id)
        {
            GUIManager.GoBacK();
            GUIManager.ShowToast(GameDic.tr(Dic.inv_my_code), 1);
            return;
        }

        Dictionary<string, object> dic = new Dictionary<string, object>();
        AddPacket(new Packet("PUT", PacketType.Online, string.Format("client_restore/{0}/{1}", client_no, inv_id), null, dic, delegate (string body)
        {
            // A failed request does nothing and shows nothing; "none" means no account matched.
            if (body == null)
                return;

            if (body == "none")
            {
                GUIManager.ShowToast(GameDic.tr(Dic.restore_incorrect_id), 1);
                return;
            }
            // All values are read as strings. The reply must include _id, client_un and client_no,
            // and client_no must parse as an int.
            Dictionary<string, string> info = JsonConvert.DeserializeObject<Dictionary<string, string>>(body);

            // Fields are first copied into a fresh GameClient so that only keys that type defines
            // are taken; its MongoClient then replaces the current one.
            GameClient client = new GameClient(false);
            foreach (string key in info.Keys)
            {
                if (client.MongoClient.ContainsKey(key))
                    client.MongoClient[key] = info[key];
            }
            client.UpdateLocalClient();

            GameManager.Client.MongoClient = client.MongoClient;

            GameManager.Client.UpdateLocalClient();
            GameManager.Client.SaveToPrefs();

            // The main identity changes only after the new fields are saved, and
            // MainClientLoadFinished runs after the new id is in place.
            GameClient.MainId = info["_id"];
            GameClient.MainUsername = info["client_un"];
            GameClient.MainNo = int.Parse(info["client_no"]);

            GameManager.Me.MainClientLoadFinished();
            GUIManager.GoBacK();
            GUIManager.ShowToast(GameDic.tr(Dic.restart_to_take_effect), 1);
        }));
    }

    /// <summary>
    /// Every ClientUpdate overload ends in the three-argument form: a missing callback becomes
    /// null, and missing keys mean all keys. This one passes an empty delegate rather than null.
    /// </summary>
    public static void ClientUpdate()
    {
        ClientUpdate(delegate (string body) { });
    }

    public static void ClientUpdate(params string[] keys)
    {
        ClientUpdate(null, null, keys);
    }

    public static void ClientUpdate(Action<string> callBack)
    {
        ClientUpdate(null, callBack);
    }

    public static void ClientUpdate(Action<string> callBack, params string[] keys)
    {
        ClientUpdate(null, callBack, keys);
    }

    public static void ClientUpdate(string extraInfo, Action<string> callBack)
    {
        ClientUpdate(extraInfo, callBack, null);
    }

    /// <summary>
    /// Saves locally before queuing, so the change stays in PlayerPrefs even if the PUT fails. With
    /// keys null or empty, every MongoClient field is sent. Otherwise each listed key must exist
    /// and appear only once, since Dictionary.Add throws on a repeated key. Example:
    /// ClientUpdate("gold", "xp") sends a body of just gold and xp to client_id/{MainId}.
    /// </summary>
    public static void ClientUpdate(string extraInfo, Action<string> callBack, params string[] keys)
    {
        GameManager.Client.SaveToPrefs();

        Dictionary<string, object> dic = new Dictionary<string, object>();

        if (keys == null || keys.Length == 0)
        {
            foreach (var item in GameManager.Client.MongoClient.Keys)
            {
                dic.Add(item, GameManager.Client.MongoClient[item]);
            }
        }
        else
        {
            foreach (var item in keys)
            {
                // A missing key is logged, but it is still read on the next line.
                if (!GameManager.Client.MongoClient.ContainsKey(item))
                    UnityEngine.Debug.LogError("Client Dont Have Key : " + item);
                dic.Add(item, GameManager.Client.MongoClient[item]);
            }
        }

        string path = string.Format("client_id/{0}", GameClient.MainId);

        AddPacket(new Packet("PUT", PacketType.Offline, path, extraInfo, dic, delegate (string body)
        {
            // The try also covers callBack, so its exceptions are logged here instead of reaching
            // the reply handler in Update.
            try
            {
                // The saved ClientId preference is removed whenever the server answers "none" to
                // this update.
                if (body == "none")
                {
                    PlayerPrefs.DeleteKey("ClientId");
                }

                if (callBack != null)
                    callBack(body);
            }
            catch (Exception e)
            {
                ZenrilorDebug.LogError("Client Update Callback Error: " + e.Message + "\n" + e.StackTrace);
            }

        }));

    }

    /// <summary>
    /// Fetches files/{dbName}; callback gets the raw body, or null if the request failed.
    /// </summary>
    public static void GetCommonDB(string dbName, Action<string> callback)
    {
        AddPacket(new Packet("GET", PacketType.Offline, string.Format("files/{0}", dbName), null, null, callback));
    }

    /// <summary>
    /// debugValue is placed in the URL path as given, and the reply is ignored.
    /// </summary>
    public static void DebugOnServer(string debugValue)
    {

        AddPacket(new Packet("GET", PacketType.Offline, string.Format("debug/{0}", debugValue), null, null, delegate (string body)
        {
        }));
    }

    /// <summary>
    /// Splits the reply into lines and copies every line after the first two into eventData. A null
    /// body throws, and so does a one-line reply, which makes the array size negative; the catch
    /// only logs either case.
    /// </summary>
    public static void EventLoad()
    {
        AddPacket(new Packet("GET", PacketType.Offline, string.Format("events"), null, null, delegate (string body)
        {

            try
            {
                string[] s = body.Split('\n');
                string[] eventData = new string[s.Length - 2];

                for (int i = 2; i < s.Length; i++)
                {
                    eventData[(i - 2)] = s[i];
                }

            }
            catch (Exception e)
            {
                ZenrilorDebug.Log(e.Message, DebugMODE.ExtendedDebug);
            }

        }));
    }

    /// <summary>
    /// Equips the fighter locally and sends only fighter_id.
    /// </summary>
    public static void FighterEquipt(int fighterID)
    {
        GameManager.Client.fighter_id = fighterID;
        ClientUpdate("fighter_id");
    }

    /// <summary>
    /// Spends the fighter's upgrade cost, grants the XP that CommonDB.GoldToXP gives for that gold,
    /// then sends the three changed fields.
    /// </summary>
    public static void FighterUpgrade(int fighterID)
    {
        int gold = CommonDB.Fighters[fighterID].UpgradeCost;
        GameClient.ClientFighter fighter = GameManager.Client.fighters_data[fighterID];
        fighter.Level++;

        GameManager.Client.xp += CommonDB.GoldToXP(gold);
        GameManager.Client.gold -= gold;

        ClientUpdate("fighters_data", "xp", "gold");
    }

    /// <summary>
    /// Asks for oppCnt opponents near mm_score. The bare JSON array reply is wrapped as {"ids":...}
    /// as in ClientMultiLoad. oppIds receives null when the request failed or the reply did not
    /// parse.
    /// </summary>
    public static void FindOpponents(int mm_score, int oppCnt, Action<JArray> oppIds)
    {
        AddPacket(new Packet("GET", PacketType.Online, string.Format("find_opp/{0}/{1}/{2}", GameClient.MainId, mm_score, oppCnt), null, null, delegate (string body)
        {
            JArray array = null;
            try
            {
                body = string.Format("{{\"ids\":{0}}}", body);
                Dictionary<string, object> res = JsonConvert.DeserializeObject<Dictionary<string, object>>(body);
                array = res["ids"] as JArray;

                if (oppIds != null)
                    oppIds(array);
            }
            catch (Exception e)
            {
                ZenrilorDebug.LogError("Unable To Load Clients! " + e.Message);
                if (oppIds != null)
                    oppIds(array);
            }
        }));
    }

    /// <summary>
    /// Requests board leaderBoardNo, limited to MaxLeaderBoardUsers rows, with this client's id
    /// last in the path; callBack gets the raw body or null.
    /// </summary>
    public static void LeaderBoard(int leaderBoardNo, Action<string> callBack)
    {
        AddPacket(new Packet("GET", PacketType.Online, string.Format("leader_board/{0}/{1}/{2}", leaderBoardNo, MaxLeaderBoardUsers, GameClient.MainId), null, null, callBack));
    }

    /// <summary>
    /// Each pack costs AmmoCost gold and adds MinAmmo rounds, both truncated to int. Example: 3
    /// packs with AmmoCost 200 and MinAmmo 50 spend 600 gold, add 150 rounds and grant
    /// GoldToXP(600) XP.
    /// </summary>
    public static void MissileBuyAmmo(int missileID, int AmmoPacks)
    {
        CommonDB.MissileData c_missile = CommonDB.Missiles[missileID];
        int gold = AmmoPacks * (int)c_missile.AmmoCost;

        GameClient.ClientMissile missile = GameManager.Client.missiles_data[missileID];
        missile.Ammo += AmmoPacks * (int)c_missile.MinAmmo;
        GameManager.Client.gold -= gold;
        GameManager.Client.xp += CommonDB.GoldToXP(gold);

        ClientUpdate("missiles_data", "gold", "xp");
    }

    /// <summary>
    /// Slots 1 to 3 are set. Any other slotNo changes nothing, but all three slot fields are still
    /// sent.
    /// </summary>
    public static void MissileEquipt(int missileNo, int slotNo)
    {
        switch (slotNo)
        {
            case 1:
                GameManager.Client.missile_slot_1 = missileNo;
                break;

            case 2:
                GameManager.Client.missile_slot_2 = missileNo;
                break;

            case 3:
                GameManager.Client.missile_slot_3 = missileNo;
                break;
        }

        ClientUpdate("missile_slot_1", "missile_slot_2", "missile_slot_3");
    }

    /// <summary>
    /// Marks the missile unlocked and subtracts its unlock price, truncated to int.
    /// </summary>
    public static void MissileUnlock(int missileID)
    {
        CommonDB.MissileData c_missile = CommonDB.Missiles[missileID];
        GameManager.Client.missiles_data[missileID].Unlocked = 1;
        GameManager.Client.gold -= (int)c_missile.UnlockPrice;

        ClientUpdate("missiles_data", "gold");
    }

    /// <summary>
    /// Works out the mission's rewards, writes them into the out parameters, adds them to the local
    /// client, then queues the client update followed by a game_over report.
    /// </summary>
    public static void MissionFinished(END_REASON endReason, out int score, out int gold, out int leaguePrize,
                                       out int missile1Ammo, out int missile2Ammo, out int missile3Ammo,
                                       out int supportAmmo, out int antiMissileAmmo)
    {

        GameClient client = GameManager.Client;

        // The league comes from the score before this mission's score is added. Both the victory
        // prize and league_no in game_over therefore use the league the player started in.
        int leagueNo = CommonDB.TrophyToLeague(client.score);

        //score
        score = MissionManager.MissionScore;
        //gold
        gold = MissionManager.CalcGold4Score(MissionManager.OperationUID);
        //league prize
        leaguePrize = 0;
        // Only a victory adds the league prize; every other end reason leaves it at 0.
        if (endReason == END_REASON.Victory)
            leaguePrize = CommonDB.Leagues[leagueNo].PrizeMoney;
        //Calculate Missiles Ammo
        TotMissileAmount(Player.Slot1UID, out missile1Ammo);
        // Each call fills its out value with the ammo earned for that missile in this mission, and
        // that amount is added to the stored ammo below.
        TotMissileAmount(Player.Slot2UID, out missile2Ammo);
        TotMissileAmount(Player.Slot3UID, out missile3Ammo);
        TotMissileAmount(GameManager.SupportID, out supportAmmo);
        TotMissileAmount(GameManager.AntiMissileID, out antiMissileAmmo);

        //Client Add Score, Gold, Missiles
        client.score += score;
        client.gold += (gold + leaguePrize);
        client.missiles_data[Player.Slot1UID].Ammo += missile1Ammo;
        client.missiles_data[Player.Slot2UID].Ammo += missile2Ammo;
        client.missiles_data[Player.Slot3UID].Ammo += missile3Ammo;
        client.missiles_data[GameManager.SupportID].Ammo += supportAmmo;
        client.missiles_data[GameManager.AntiMissileID].Ammo += antiMissileAmmo;
        // Endless stores the last completed wave, one below the wave number reached. Online
        // operations adjust mm_score instead.
        if (MissionManager.OperationUID == (int)OPERATION_TYPE.Endless)
        {
            client.wave = (MissionManager.WaveNo - 1);
        }
        else if (MissionManager.IsOnlineOperation)
        {
            // Many deaths lower the matchmaking score by one and few deaths raise it by one; a
            // middle band leaves it unchanged, and the result is clamped to 0..100. Example with
            // MMScoreDown 5 and MMScoreUp 2: 6 deaths give -1, 1 death gives +1, and 3 deaths
            // leave it as it is.
            if (Player.Me.MyOnlinePlayer.Deaths >= CommonDB.MMScoreDown)
            {
                //decrease mm
                client.mm_score--;
            }
            else if (Player.Me.MyOnlinePlayer.Deaths < CommonDB.MMScoreUp)
            {
                //increase mm
                client.mm_score++;
            }
            client.mm_score = Mathf.Clamp(client.mm_score, 0, 100);
        }
        //Update Client
        ClientUpdate(delegate (string code)
        {
            // Runs when the client update's reply arrives, or with null if it failed. game_over is
            // therefore queued after the update in either case and reads the client values already
            // changed above.
            Dictionary<string, object> score_data = new Dictionary<string, object>();

            score_data["_id"] = GameClient.MainId;

            score_data["name"] = client.name;
            score_data["trophy"] = (int)client.score;
            score_data["mm_score"] = (int)client.mm_score;
            score_data["wave"] = (int)client.wave;
            score_data["xp"] = (int)client.xp;
            // league_no carries the league's Category rather than the league index.
            score_data["league_no"] = (int)CommonDB.Leagues[leagueNo].Category;
            score_data["avatar_no"] = client.avatar_no;

            AddPacket(new Packet("PUT", PacketType.Offline, "game_over", null, score_data, null));
        }

        , "gold", "score", "mm_score", "missiles_data", "wave");
    }

    /// <summary>
    /// Sets additionalAmmo to what MissionManager.CalcGold4Missiles gives for this missile, and
    /// returns the stored ammo plus that amount.
    /// </summary>
    private static int TotMissileAmount(int missileID, out int additionalAmmo)
    {
        additionalAmmo = MissionManager.Me.CalcGold4Missiles(missileID);
        return GameManager.Client.missiles_data[missileID].Ammo + additionalAmmo;
    }

    /// <summary>
    /// Spends one energy unit by moving energy_time forward one recharge interval. Current energy
    /// is the whole number of intervals since energy_time, capped at capacity. When energy is full,
    /// energy_time is first pulled up to exactly full, so time past the cap is not kept. Example
    /// with recharge 300, capacity 5, now 10000 and energy_time 5000: 16.67 is capped to 5,
    /// energy_time becomes 8500 and then 8800, leaving 4 units.
    /// </summary>
    public static void MissionStart()
    {
        int requiredEnergy = (int)Mathf.Min((GameManager.CurrentTimeRough - GameManager.Client.energy_time) / CommonDB.EnergyRecharge, CommonDB.EnergyCapacity(CommonDB.XPtoLevel(GameManager.Client.xp)));
        if (requiredEnergy == CommonDB.EnergyCapacity(CommonDB.XPtoLevel(GameManager.Client.xp)))
        {
            GameManager.Client.energy_time = GameManager.CurrentTimeRough - (int)CommonDB.EnergyRecharge * requiredEnergy;
        }

        GameManager.Client.energy_time += (int)CommonDB.EnergyRecharge;

        ClientUpdate("energy_time");
    }

    /// <summary>
    /// Sets the mission to level 1 and subtracts its cost, truncated to int.
    /// </summary>
    public static void MissionUnlock(int missionNo)
    {
        GameManager.Client.missions_data[missionNo].Level = 1;
        GameManager.Client.gold -= (int)CommonDB.Missions[missionNo].Cost;

        ClientUpdate("missions_data", "gold");
    }

    /// <summary>
    /// Measures the round trip with a Stopwatch and sets GameManager.ServerClientTimeDifference
    /// from the server's time. The first step takes client time minus server time in seconds, less
    /// half the round trip (milliseconds times 0.0005). The second subtracts the seconds since
    /// CommonDB.BeginingOfTime, less the full round trip. Each term is truncated to int on its own.
    /// </summary>
    public static void Ping(Action<bool> callBack)
    {
        Stopwatch timer = Stopwatch.StartNew();

        AddPacket(new Packet("GET", PacketType.Offline, "ping", null, null, (body) =>
        {
            timer.Stop();
            // A failed request leaves serverTime at the local clock, so only the round-trip
            // correction remains in the first term, and callBack receives false.
            DateTime serverTime = DateTime.Now;

            if (body != null)
            {
                // The body must be a date and time that DateTime.Parse accepts; it is converted to
                // local time before the comparison.
                serverTime = DateTime.Parse(body).ToLocalTime();
            }

            // Example: with a 400 ms round trip and the client clock 10 s ahead, this term is 10 -
            // 0.2 = 9.8, stored as 9.
            GameManager.ServerClientTimeDifference = (int)((DateTime.Now - serverTime).TotalSeconds - timer.ElapsedMilliseconds * .0005f);
            GameManager.ServerClientTimeDifference -= (int)((DateTime.Now - CommonDB.BeginingOfTime).TotalSeconds - timer.ElapsedMilliseconds * .001f);

            if (callBack != null)
                callBack(body != null);
        }));
    }

    /// <summary>
    /// Reports a finished ad with the network, country, league index and level; there is no
    /// callback.
    /// </summary>
    public static void ShopAdFinished(ADSystem adNetwork)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        GameClient client = GameManager.Client;

        dic["network"] = adNetwork.ToString();
        dic["country"] = CommonDB.CountryCode;
        dic["league"] = CommonDB.TrophyToLeague(client.score);
        dic["level"] = CommonDB.XPtoLevel(client.xp);

        AddPacket(new Packet("PUT", PacketType.Offline, "ad_finished", null, dic, null));
    }

    /// <summary>
    /// Only the SpinWheel reason grants anything: kind -1 means gold and any other kind is a
    /// missile index. Gold and missiles_data are sent whatever the reason.
    /// </summary>
    public static void ShopAdReward(ADReason reason, int kind, int amount)
    {
        if (reason == ADReason.SpinWheel)
        {
            if (kind == -1) //gold
                GameManager.Client.gold += amount;
            else
                GameManager.Client.missiles_data[kind].Ammo += amount;
        }

        ClientUpdate("gold", "missiles_data");
    }

    /// <summary>
    /// Grants a completed purchase locally, then sends every client field, with itemType, itemId
    /// and token passed as extraInfo.
    /// </summary>
    public static void ShopBuyItem(IAPManager.ItemType itemType, int itemId, string token)
    {
        GameClient client = GameManager.Client;

        int goldAmount = 0;
        float price = 0;

        switch (itemType)
        {
            // Gold items add GoldAmount and record the price. For every other type, goldAmount and
            // price stay 0, and the analytics calls below receive those zeros.
            case IAPManager.ItemType.Gold:
                goldAmount = (int)CommonDB.BuyGoldItems[itemId].GoldAmount;
                client.gold += goldAmount;
                price = CommonDB.BuyGoldItems[itemId].Price;

                break;

            case IAPManager.ItemType.Pack:
                // Each pack sets its own bit in pack_flags with OR, so bits from earlier packs are
                // kept. The Master pack sets only its bit and grants nothing here.
                switch (itemId)
                {
                    //Starter
                    case 0:
                        client.pack_flags |= 0x2;

                        GameManager.Client.missiles_data[2].Unlocked = 1;
                        GameManager.Client.missiles_data[2].Ammo += 1000;

                        GameManager.Client.missiles_data[7].Unlocked = 1;
                        GameManager.Client.missiles_data[7].Ammo += 100;

                        GameManager.Client.missiles_data[12].Unlocked = 1;
                        GameManager.Client.missiles_data[12].Ammo += 400;

                        GameManager.Client.missiles_data[15].Ammo += 100;
                        GameManager.Client.missiles_data[16].Ammo += 15;

                        GameManager.Client.xp += CommonDB.GoldToXP(52250);

                        break;
                    //Basic
                    case 1:
                        client.pack_flags |= 0x4;

                        GameManager.Client.missiles_data[4].Unlocked = 1;
                        GameManager.Client.missiles_data[4].Ammo += 1500;

                        GameManager.Client.missiles_data[9].Unlocked = 1;
                        GameManager.Client.missiles_data[9].Ammo += 200;

                        GameManager.Client.missiles_data[14].Unlocked = 1;
                        GameManager.Client.missiles_data[14].Ammo += 600;

                        GameManager.Client.missiles_data[15].Ammo += 250;
                        GameManager.Client.missiles_data[16].Ammo += 50;

                        GameManager.Client.xp += CommonDB.GoldToXP(285000);

                        break;
                    //Master
                    case 2:
                        client.pack_flags |= 0x8;

                        break;
                    //Advcance
                    case 3:
                        client.pack_flags |= 0x10;

                        GameManager.Client.missiles_data[1].Unlocked = 1;
                        GameManager.Client.missiles_data[1].Ammo += 600;

                        GameManager.Client.missiles_data[6].Unlocked = 1;
                        GameManager.Client.missiles_data[6].Ammo += 100;

                        GameManager.Client.missiles_data[11].Unlocked = 1;
                        GameManager.Client.missiles_data[11].Ammo += 200;

                        GameManager.Client.missiles_data[15].Ammo += 75;
                        GameManager.Client.missiles_data[16].Ammo += 10;

                        GameManager.Client.fighters_data[11].Level = 1;
                        GameManager.Client.fighters_data[12].Level = 1;
                        GameManager.Client.fighters_data[13].Level = 1;

                        GameManager.Client.gold += 10000;

                        GameManager.Client.xp += CommonDB.GoldToXP(153400);

                        break;

                    //Shark
                    case 4:
                        client.pack_flags |= 0x20;

                        GameManager.Client.missiles_data[2].Unlocked = 1;
                        GameManager.Client.missiles_data[2].Ammo += 800;

                        GameManager.Client.missiles_data[7].Unlocked = 1;
                        GameManager.Client.missiles_data[7].Ammo += 150;

                        GameManager.Client.missiles_data[12].Unlocked = 1;
                        GameManager.Client.missiles_data[12].Ammo += 300;

                        GameManager.Client.missiles_data[15].Ammo += 100;
                        GameManager.Client.missiles_data[16].Ammo += 15;

                        GameManager.Client.fighters_data[14].Level = 1;
                        GameManager.Client.fighters_data[15].Level = 1;
                        GameManager.Client.fighters_data[16].Level = 1;

                        GameManager.Client.gold += 30000;

                        GameManager.Client.xp += CommonDB.GoldToXP(407000);

                        break;

                    //Elite
                    case 5:
                        client.pack_flags |= 0x40;

                        GameManager.Client.missiles_data[4].Unlocked = 1;
                        GameManager.Client.missiles_data[4].Ammo += 1000;

                        GameManager.Client.missiles_data[9].Unlocked = 1;
                        GameManager.Client.missiles_data[9].Ammo += 150;

                        GameManager.Client.missiles_data[14].Unlocked = 1;
                        GameManager.Client.missiles_data[14].Ammo += 400;

                        GameManager.Client.missiles_data[15].Ammo += 150;
                        GameManager.Client.missiles_data[16].Ammo += 30;

                        GameManager.Client.fighters_data[17].Level = 1;
                        GameManager.Client.fighters_data[18].Level = 1;
                        GameManager.Client.fighters_data[19].Level = 1;

                        GameManager.Client.gold += 50000;

                        GameManager.Client.xp += CommonDB.GoldToXP(1190000);

                        break;
                }
                break;

            // Test and Subscription change nothing locally, but the update is still sent.
            case IAPManager.ItemType.Test:
                break;

            case IAPManager.ItemType.Subscription:
                break;
        }

        ClientUpdate(string.Format("extra=iap&itemType={0}&itemId={1}&token={2}", itemType, itemId, token),
            delegate (string body)
            {

        });

        IAPManager.Me.GoldEffect.SetActive(true);

        // The iap_item preference is removed after the update has been queued, and Save flushes
        // PlayerPrefs.
        PlayerPrefs.DeleteKey("iap_item");
        PlayerPrefs.Save();
        GUIManager.Me.wdgHome.UpdateGUIInfo();

        ZenrilorAnalytics.SetTag("iap_buy", 1);
        ZenrilorAnalytics.AddTag(itemType.ToString(), goldAmount);
        ZenrilorAnalytics.TagBuyItem(price, string.Format("{0}[{1}]", itemType.ToString(), itemId));
    }

    /// <summary>
    /// reward is set to 0 first and then filled by CommonDB.DailyReward for the current league and
    /// reward day.
    /// </summary>
    public static void ShopDailyReward(out int reward)
    {
        reward = 0;
        CommonDB.DailyReward(CommonDB.TrophyToLeague(GameManager.Client.score), GameManager.Client.reward_day, out reward);

        GameManager.Client.gold += reward;
        // reward_day cycles through 0..4: day 4 becomes 5, which resets it to 0.
        GameManager.Client.reward_day++;
        if (GameManager.Client.reward_day > 4)
            GameManager.Client.reward_day = 0;
        // The next reward time and the push notification both fall DailyRewardInterval from now.
        GameManager.Client.reward_finish = GameManager.CurrentTimeRough + CommonDB.DailyRewardInterval;

        OneSignalManager.PostDelayedMessage(GameManager.Client.notif_id, GameDic.tr(Dic.notif_prize_title), GameDic.tr(Dic.notif_prize_content), CommonDB.DailyRewardInterval);

        ClientUpdate("reward_day", "reward_finish", "gold");
    }

    /// <summary>
    /// Sets energy_time to capacity recharge intervals in the past, which MissionStart reads as
    /// full. Example with recharge 300 and capacity 5: energy_time becomes now minus 1500.
    /// </summary>
    public static void ShopFillenergy()
    {
        GameManager.Client.energy_time = GameManager.CurrentTimeRough - (int)CommonDB.EnergyRecharge * CommonDB.EnergyCapacity(CommonDB.XPtoLevel(GameManager.Client.xp));
        ClientUpdate("energy_time", "gold");
    }

    /// <summary>
    /// Compares codes in lower case. The code the client last redeemed is refused as used, and any
    /// code other than CommonDB.GiftCode is refused as incorrect. A match adds GiftGold, stores the
    /// code and sends only gold and gift_code.
    /// </summary>
    public static void ShopGiftRedeem(string giftcode)
    {
        giftcode = giftcode.ToLower();
        var client = GameManager.Client;

        if (client.gift_code.ToLower() == giftcode)
        {
            GUIManager.ShowToast(GameDic.tr(Dic.gift_used), 1);
            return;
        }

        if (giftcode != CommonDB.GiftCode.ToLower())
        {
            GUIManager.ShowToast(GameDic.tr(Dic.gift_incorrect), 1);
            return;
        }

        GUIManager.ShowToast(string.Format(GameDic.tr(Dic.gift_success), CommonDB.GiftGold), 1);
        client.gold += (int)CommonDB.GiftGold;
        client.gift_code = giftcode.ToLower();


        ZenrilorAnalytics.AddTag("shop_gift_gold", CommonDB.GiftGold);
        ClientUpdate("gold", "gift_code");
        GUIManager.UpdateGUIGold();
        GUIManager.GoBacK();
    }

    /// <summary>
    /// Redeems another player's invite number once per client. -1, an earlier redeem and the
    /// player's own number are all refused locally. Otherwise the server is asked, and gold is
    /// added and inv_redeem set only after a reply other than null or "none".
    /// </summary>
    public static void ShopInvRedeem(int inviteID)
    {
        if (inviteID == -1)
        {
            GUIManager.ShowToast(GameDic.tr(Dic.inv_incorrect_id), 1);
            return;
        }

        var client = GameManager.Client;


        if (client.inv_redeem)
        {
            GUIManager.ShowToast(GameDic.tr(Dic.inv_used_before), 1);
            return;
        }

        if (inviteID == GameClient.MainNo)
        {
            GUIManager.ShowToast(GameDic.tr(Dic.inv_my_code), 1);
            return;
        }

        Dictionary<string, object> dic = new Dictionary<string, object>();
        AddPacket(new Packet("PUT", PacketType.Online, string.Format("client_inv/{0}/{1}", inviteID, CommonDB.InviteRedeemGold), null, dic, delegate (string body)
        {
            if (body == null)
                return;

            if (body == "none")
            {
                GUIManager.ShowToast(GameDic.tr(Dic.inv_incorrect_id), 1);
                return;
            }

            GUIManager.ShowToast(string.Format(GameDic.tr(Dic.inv_success), CommonDB.InviteRedeemGold), 1);
            client.inv_redeem = true;
            client.gold += (int)CommonDB.InviteRedeemGold;
            // Sends only gold and inv_redeem. The client captured here is the one that was current
            // when the redeem began.
            ClientUpdate("gold", "inv_redeem");

            ZenrilorAnalytics.AddTag("shop_inv_gold", CommonDB.InviteRedeemGold);
        }));

    }

}
