/*
 * Runs the online match over a Socket.IO connection: static methods emit events, and handlers
 * registered on the first Connect fill MatchInfo and pass other players' positions and shots to
 * their AI aircraft. A matchmaking request is queued by StartMatchMaking and sent from Update only
 * after the server's "connected" event. Update also times the silence since this client's own data
 * was echoed back, showing a no-connection notice after 5 s and ending the mission after 15 s. All
 * state is static, and Me points at the last instance to run Awake.
 */
using System.Globalization;
using Newtonsoft.Json.Linq;
using SocketIO;
using UnityEngine;

public class RealtimeManager : MonoBehaviour
{
	/// <summary>
	/// Details of the current match, set by the "requestMatch" event; PlayersData comes from
	/// "startMatch".
	/// </summary>
	public static class MatchInfo
	{
		public static string MatchId = "";
		public static int OperationUID = -1;
		public static bool IamHost = false;
		public static string PlayersData = "";
	}

	public static RealtimeManager Me;
	static SocketIOComponent socketIO;
	
	/// <summary>
	/// Set by StartMatchMaking and cleared once the request is sent, so a request made before the
	/// connection is up waits for it.
	/// </summary>
	static bool StartMatchMaked;
	/// <summary>
	/// Keeps repeated Connect calls from registering every handler again, which would run each
	/// event twice.
	/// </summary>
	static bool EventsLoaded;
	public static bool Connected;

	private void Awake()
	{
		Me = this;
		socketIO = GetComponent<SocketIOComponent>();
		Connected = false;
		EventsLoaded = false;
		StartMatchMaked = false;
	}

	public static void Connect()
	{
		socketIO.Connect();
		Me.Events();
	}

	public static void Disconnect()
	{
		socketIO.Close();
		Connected = false;
		// Clearing the queued request keeps it from being sent after a later reconnect.
		StartMatchMaked = false;
	}

	static int ReqOpUID;

	public static void StartMatchMaking(int opUID)
	{
		StartMatchMaked = true;
		ReqOpUID = opUID;
	}

	/// <summary>
	/// Time this client's own pos or shot was last echoed back; the watchdog in Update measures
	/// silence from here.
	/// </summary>
	static float LastDataRecievedTime;

	private void Update()
	{
		if (!Connected)
			return;

		if (StartMatchMaked)
		{
			RequestMatch(ReqOpUID);
			StartMatchMaked = false;
		}

		// The watchdog runs only while the player is alive in an online Strike mission, and
		// unscaled time keeps it counting when the time scale changes.
		if(GameManager.GameMode == GameMODE.Strike && !Player.Me.IsDead && MissionManager.IsOnlineOperation)
			if(Time.unscaledTime - LastDataRecievedTime > 5)
			{
				PacketManager.Me.NoConnection.Show();

				if (Time.unscaledTime - LastDataRecievedTime > 15)
				{
					MissionManager.Me.StartCoroutine(MissionManager.Me.EndMission(END_REASON.LostConnection,END_CAM.FarCamera,0));
				}
			}
	}

	private void Events()
	{
		if (EventsLoaded)
			return;
		EventsLoaded = true;

		socketIO.On("connected", (e) =>
		{
			Connected = true;
		});

		socketIO.On("requestMatch", (e) =>
		{
            WidgetOnlineSearch.Connecting = true;

            MatchInfo.MatchId = ToString(e.data["matchId"]);
			MatchInfo.IamHost = ToString(e.data["host"]) == GameClient.MainId;
			MatchInfo.OperationUID = int.Parse(ToString(e.data["operation"]));

			// Only the host builds the final roster: it loads opponent details, fills bot entries
			// from them and emits "startMatch" with the result.
			if (MatchInfo.IamHost)
			{
				string newPlayersData = "";
        
				// Entries are serialized SharedPlayerData joined by '#'; empty pieces, such as the
				// one after a trailing '#', are skipped below.
				string[] playersData = ToString(e.data["playersData"]).Split('#');

				PacketManager.FindOpponents(GameManager.Client.mm_score,8, (JArray oppIds) =>
				{
					PacketManager.ClientMultiLoad(oppIds, "name score fighter_id missile_slot_1 missile_slot_2 missile_slot_3", "score", -1, (JArray oppDetails) =>
					{
						// j counts non-empty entries only, so the n-th player pairs with the n-th
						// loaded opponent, and players past the loaded list get null details.
						int j = 0;

						foreach(string pd in playersData)
						{
							if (!string.IsNullOrEmpty(pd))
							{
								SharedPlayerData spd = new SharedPlayerData(pd);

								System.Collections.Generic.Dictionary<string, string> jsonObject = null;
								if (oppDetails != null && j < oppDetails.Count)
									jsonObject = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(oppDetails[j].ToString());
								j++;

								// Only ids starting with "bot-" take the loaded opponent data;
								// other players pass through as parsed.
								if (spd.id.StartsWith("bot-"))
									CommonDB.FillOnlineBot(MatchInfo.OperationUID, jsonObject, spd,GameManager.Client.mm_score);

								// Re-serialized with a trailing '#' so receivers can split it the
								// same way.
								newPlayersData += spd.Serialize() + "#";
							}
						}

                        int rankNo = CommonDB.TrophyToLeague(GameManager.Client.score);

                        var dic = new System.Collections.Generic.Dictionary<string, string>();
                        dic["match"] = MatchInfo.MatchId;
						dic["operation"] = MatchInfo.OperationUID.ToString();
                        // IronMountain always uses level 6. Otherwise, with rankNo 3 the level is
                        // 0–2 (the max is exclusive). Rank 0 or 1 gives 0, and ranks above 6 clamp
                        // to 5.
                        if (MatchInfo.OperationUID == (int)OPERATION_TYPE.IronMountain)
                        {
                            dic["lvlNo"] = "6";
                        } else
                            dic["lvlNo"] = Mathf.Clamp(UnityEngine.Random.Range(0, rankNo), 0, 5).ToString();
				
						dic["playersData"] = newPlayersData;

						socketIO.Emit("startMatch", new JSONObject(dic));
					});
				});

			}
		});

		socketIO.On("startMatch", (e) =>
		{
			MatchInfo.PlayersData = ToString(e.data["playersData"]); 

            // The silence clock gives the level's loading and briefing 20 s before it counts.
            LastDataRecievedTime = Time.unscaledTime + 20;
            GUIManager.GoBacK();

			PacketManager.MissionStart();
			
			// The scene argument is operation and level joined by '#', for example "3#2".
			GUIManager.GoToSection(SECTION.LoadScene, ToString(e.data["operation"]) + "#" + ToString(e.data["lvlNo"]));

		});

		socketIO.On("pos", (e) =>
		{
			string playerId = ToString(e.data["id"]);

			// Our own echoed position only refreshes the watchdog; any other id becomes the
			// GoalPos of the live AI aircraft flown by that player.
			if (playerId == GameClient.MainId)
			{
				LastDataRecievedTime = Time.unscaledTime;
				return;
			}

			foreach (AIAirForce item in MissionManager.Me.AIAirForces)
			if (item != null && item.gameObject.activeInHierarchy && !item.IsDead)
				if (item.MyPilot.id == playerId)
				{
					string[] xyz = ToString(e.data["xyz"]).Split(',');

					// Invariant culture matches SendPos, so "1.5,2,3" parses the same under any
					// locale.
					item.GoalPos = new Vector3(float.Parse(xyz[0], CultureInfo.InvariantCulture), float.Parse(xyz[1], CultureInfo.InvariantCulture), float.Parse(xyz[2], CultureInfo.InvariantCulture));
				}
		});

		socketIO.On("shot", (e) =>
		{
			string playerId = ToString(e.data["id"]);

			if (playerId == GameClient.MainId)
			{
				LastDataRecievedTime = Time.unscaledTime;
				return;
			}

			foreach (AIAirForce item in MissionManager.Me.AIAirForces)
				if (item != null && item.gameObject.activeInHierarchy && !item.IsDead)
					if (item.MyPilot.id == playerId)
					{
						Instrument target = null;
						string targetId = ToString(e.data["target"]);

						// The target is the local player if the ids match, otherwise the last live
						// AI aircraft with that id, and it stays null when none matches.
						if (Player.Me.MyPilot.id == targetId)
						{
							target = Player.Me;
						}
						else
						{
							foreach (AIAirForce t in MissionManager.Me.AIAirForces)
								if (t != null && t.gameObject.activeInHierarchy && !t.IsDead)
									if (t.MyPilot.id == targetId)
									{
										target = t;
									}
						}

						item.Shoot(target, int.Parse(ToString(e.data["slot"])));
					}
		});
	}

	public static void RequestMatch(int operationUID)
	{
		var dic = new System.Collections.Generic.Dictionary<string, string>();
		dic["game"] = ServerManager.ProjectName;
		dic["operation"] = operationUID.ToString();
		dic["id"] = GameClient.MainId;
		dic["mmscore"] = GameManager.Client.mm_score.ToString();
		// A random 2 to 5 s timeout written in invariant culture, so the decimal point is never a
		// comma.
		dic["timeout"] = Random.Range(2f, 5f).ToString(CultureInfo.InvariantCulture);
		dic["playersCnt"] = "1";

        int rankNo = CommonDB.TrophyToLeague(GameManager.Client.score);

        dic["playerData"] = new SharedPlayerData(GameClient.MainId,
			GUIManager.Unmark(GameManager.Client.name),
			rankNo,
			GameManager.Client.fighter_id,
			GameManager.Client.missile_slot_1,
			GameManager.Client.missile_slot_2,
			GameManager.Client.missile_slot_3)
			.Serialize();

		socketIO.Emit("requestMatch", new JSONObject(dic));
	}

	public static void SendPos(string id, Vector3 pos)
	{
		var dic = new System.Collections.Generic.Dictionary<string, string>();
		dic["id"] = id;
		dic["match"] = MatchInfo.MatchId;
		dic["xyz"] = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", pos.x, pos.y, pos.z);

		socketIO.Emit("pos", new JSONObject(dic));
	}

	public static void SendShot(string id, int slotNo, string targetId)
	{
		var dic = new System.Collections.Generic.Dictionary<string, string>();
		dic["id"] = id;
		dic["match"] = MatchInfo.MatchId;
		dic["slot"] = slotNo.ToString();
		dic["target"] = targetId;
		socketIO.Emit("shot", new JSONObject(dic));
	}

	public static void SendRespawn(string id)
	{
		// Resetting the watchdog here keeps time spent dead from counting as silence once the
		// player is alive again.
		LastDataRecievedTime = Time.unscaledTime;

		var dic = new System.Collections.Generic.Dictionary<string, string>();
		dic["id"] = id;
		dic["match"] = MatchInfo.MatchId;

		socketIO.Emit("respawn", new JSONObject(dic));
	}

	static string ToString(JSONObject a)
	{
		// Serialized JSON strings come back quoted, so stripping double quotes leaves the bare
		// value; quotes inside the value are removed too.
		return a.ToString().Replace("\"", "");
	}
}
