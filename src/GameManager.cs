/*
 * Starts up and sequences the game. Init sets Me, keeps each MainGameObject across scene loads and
 * disables all but the server manager. Start checks the build version, then loads or creates the
 * client, and MainClientLoadFinished either opens the tutorial mission or loads the Hangar scene.
 * Update polls the pending async scene load for the current section and fills the progress bars.
 * When a load finishes it calls HangarLoadingIsDone or MissionLoadingIsDone, which switch
 * GameMode, widgets, music and the audio listener, and the hangar path also shows popups and
 * fetches terrain textures.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Newtonsoft.Json;

public class GameManager : MonoBehaviour
{
	public static GameManager Me;

	public int Version;
	[Header("MUST BE OFF BEFORE RELEASE")]
	public DebugMODE DebugMode;
	public bool OldGUI;

	public GameDic Dic;

	public VideoADManager AdManager;
	public GUIManager GUImanager;

	[Header("Optimization -----------------------------------")]
	public int TurretCheckPerFixedUpdate = 2;
	public int MissileCheckPerFixedUpdate = 10;
	public int SupportWeaponCheckPerFixedUpdate = 20;
	public int EnemyWeaponCheckPerFixedUpdate = 10;

	// Data --------------------------
	[Header("Packets -----------------------------------")]
	public int LoadPacketCnt = 10;
	public float LoadPacketsWeight = 0.5f;
	public float AsyncOpsWeight = 0.5f;

	public static GameClient Client;
	public static GameClient Opponent;

	// Game -----------------------
	public float GUIVolume = 0.5f;
	[Header("Game ------------------------------")]
	public static MainGameObject[] MainGameObjects;
	internal MissionManager MM;
	internal GameObject StrikeTimeParent;
	public static bool IsOnSplashScreen = true;
	public float WaitAtSplash = 2f;

	public const int MaxAIAirCount = 10;
	public const int MaxAIGroundCount = 10;
	public const int MaxSupportCount = 3;
	public const int AntiMissileID = 15;
	public const int SupportID = 16;
	public const int TotalTeamCount = 8;

	public static int ServerClientTimeDifference = 0;

	public static int CurrentTimeRough
	{
		// Whole seconds of unscaled time since startup, shifted by ServerClientTimeDifference.
		get { return (int)Time.unscaledTime - ServerClientTimeDifference; }
	}

	public static int VIPEndTime = 0;

	public static GameMODE GameMode = GameMODE.Hangar;

	int prevLeague;

	public void Init()
	{
		Application.targetFrameRate = 60;
		Me = this;

		Dic.Init();
		AdManager.Init();

		// FindObjectsOfTypeAll also returns inactive objects, so disabled MainGameObjects are
		// found too.
		MainGameObjects = Resources.FindObjectsOfTypeAll <MainGameObject>();
		foreach (MainGameObject o in MainGameObjects)
		{
			DontDestroyOnLoad(o.gameObject);
			switch (o.MyKind)
			{
			case MainGameObject.KIND.MissionManager:
				MM = o.GetComponent <MissionManager>();
				break;
			case MainGameObject.KIND.StrikeTimeParent:
				StrikeTimeParent = o.gameObject;
				break;
			}
		}
		// Disable all
		foreach (MainGameObject o in MainGameObjects)
			if (o.MyKind != MainGameObject.KIND.ServerManager)
				o.gameObject.SetActive(false);

		// With OldGUI, the old home widget and top bar replace the new ones in GUImanager and in
		// the Home section entry, and every UISprite using atlasNew moves to atlasOld.
		if (OldGUI)
		{
			GUImanager.TopWidget.gameObject.SetActive(false);
			GUImanager.wdgHome.gameObject.SetActive(false);

			// OldGUI
			GUImanager.wdgHome = GUImanager.wdgHomeOld;
			GUImanager.TopWidget = GUImanager.TopWidgetOld;

			foreach (SectionStruct o in GUImanager.SectionStructs)
				if (o.Section == SECTION.Home)
					o.SectionWidget = GUImanager.wdgHomeOld;

			foreach (UnityEngine.Object o in Resources.FindObjectsOfTypeAll(typeof(UISprite)))
				if ((o as UISprite).atlas == atlasNew)
					(o as UISprite).atlas = atlasOld;
		}
	}

	public void EnableMainGameObjects()
	{
		foreach (MainGameObject o in MainGameObjects)
			o.gameObject.SetActive(true);
		// StrikeTimeParent is disabled again right after, so mission-only objects stay hidden
		// until MissionLoadingIsDone.
		StrikeTimeParent.SetActive(false);
	}

	void Start()
	{
		// A build below MinVersion returns here, so no client is made and loading never goes on;
		// below RecomandedVersion only an optional upgrade message appears.
		if (Version < CommonDB.MinVersion)
		{
			return;
		}
		else if (Version < CommonDB.RecomandedVersion)
		{
			StartMessage.Show(StartMessage.START_MSG.OptionalUpgrade);
		}

		ZenrilorDebug.Log("Game Manager Started!");
		ZenrilorDebug.Log(SystemInfo.operatingSystem);

		Client = new GameClient(false);

		// HasKey is read before LoadFromPrefs, so the branch tells whether a client existed before
		// this run.
		bool didLogIn = PlayerPrefs.HasKey("ClientId");
		Client.LoadFromPrefs();
		if (didLogIn)
		{
			ZenrilorDebug.Log("Client : " + GameClient.MainId);
			PacketManager.ClientUpdate();
			// Invoke calls MainClientLoadFinished by name, so renaming that method silently breaks
			// this call.
			Invoke("MainClientLoadFinished", 1f);
		}
		else
		{
			// MainClientLoadFinished waits for the callback, so the new id and name are filled in first.
			PacketManager.ClientNew(delegate (string body)
			{
				try
				{
					Dictionary <string, string> result = JsonConvert.DeserializeObject <Dictionary <string, string>>(body);
					GameClient.MainId = result["client_id"];
					GameClient.MainUsername = result["client_un"];
					GameClient.MainNo = int.Parse(result["client_no"].ToString());
				}
				catch (Exception e)
				{
					ZenrilorDebug.Log("Can not Create New Client: " + e.Message);
				}

				// Finishing is scheduled even when parsing the reply failed.
				Invoke("MainClientLoadFinished", 1f);
			});
		}

		NGUITools.soundVolume = GUIVolume;

		if (DebugMode != DebugMODE.Release)
		{
			// Non-release debug modes skip the splash wait.
			WaitAtSplash = 0f;
		}
	}

	public void MainClientLoadFinished()
	{
		ZenrilorDebug.Log("Finalizing Client Data!");

		// The name is stripped by Unmark only when that changes it, and the next line sends the
		// name to the server in either case.
		if (Client.name != GUIManager.Unmark(Client.name))
			Client.name = GUIManager.Unmark(Client.name);

		PacketManager.ClientUpdate("name");
		GUIManager.FillInitInfo();

		// This flag lets the splash branch in Update finish once the hangar scene has loaded too.
		Me.AllDataGatheredFromServer = true;
		ZenrilorAnalytics.Initialize();
		AdManager.InitADSystems();
		ZenrilorAnalytics.AddTag("sessions", 1);

		ZenrilorAnalytics.SetTag("version", Me.Version);
		ZenrilorAnalytics.SetTag("store", GameDic.Store.EnumStore.ToString());

		// prevLeague is the baseline HangarLoadingIsDone compares against to show the rank-up
		// popup.
		prevLeague = CommonDB.TrophyToLeague(Client.score);

		// Players who never finished the tutorial and have under 1000 score go straight into the
		// tutorial (mission 15) instead of the hangar; the parameter is "operation#mission".
		if (ZenrilorAnalytics.GetTag<int>("tut_finished", 0) == 0 && Client.score < 1000)
		{
			int operUID = (int)OPERATION_TYPE.Career;
			int missionNo = 15;

			GUIManager.GoToSection(SECTION.LoadScene, string.Format("{0}#{1}", operUID, missionNo));
			// The tutorial path never loads the hangar, so the splash bar is forced full and the
			// splash flag is cleared here.
			GUIManager.Me.SplashScreen.SetPercent(1f);
			IsOnSplashScreen = false;
		}
		else
		{
			Me.LoadHangar();
		}

	}

	// ---------------------

	bool FirstTimeMainBase = true;

	/// <summary>
	/// Each pending operation is cleared by its done handler, so completion is handled once per
	/// load.
	/// </summary>
	void Update()
	{
		if (GUIManager.CurrentSection == null)
			return;

		switch (GUIManager.CurrentSection.Section)
		{
		case SECTION.SplashScreen:
			if (AllDataGatheredFromServer && AsyncOpHangar != null && AsyncOpHangar.isDone)
			{
				GUIManager.Me.SplashScreen.SetPercent(1f);

				// WaitAtSplash counts down only after both conditions hold; at 2 the full bar
				// stays for about two seconds.
				if (WaitAtSplash < 0)
				{
					// Loading Hangar is Done
					IsOnSplashScreen = false;
					HangarLoadingIsDone();
				}
				else
				{
					WaitAtSplash -= Time.deltaTime;
				}
			}
			else
			{
				float async = 0f;
				if (AsyncOpHangar != null)
					async = AsyncOpHangar.progress;
				
				// With 5 of 10 packets, both weights at 0.5 and hangar progress 0.9, this gives
				// 0.25 + 0.225 = 0.475; with every packet counted, the bar tops out at 0.75 until
				// completion sets it to 1.
				GUIManager.Me.SplashScreen.SetPercent((float)LoadPacketNo / LoadPacketCnt * LoadPacketsWeight + async * 0.5f * AsyncOpsWeight);	
			}
			break;
		case SECTION.LoadScene:


			// A pending hangar load is served before a pending level load.
			if (AsyncOpHangar != null)
			{
				if (AsyncOpHangar.isDone)
				{
					HangarLoadingIsDone();
				}
				else
				{
					GUIManager.Me.LoadMissionScreen.SetPercent(AsyncOpHangar.progress);
				}
			}
			else if (AsyncOpLevel != null)
			{
				if (AsyncOpLevel.isDone)
				{
					MissionLoadingIsDone();
				}
				else
				{
					GUIManager.Me.LoadMissionScreen.SetPercent(AsyncOpLevel.progress);
				}
			}
			break;

		}
	}



	AsyncOperation AsyncOpHangar;

	[System.NonSerialized]
	public bool AllDataGatheredFromServer;

	public void LoadHangar()
	{
		AsyncOpHangar = SceneManager.LoadSceneAsync("Hangar");
		Resources.UnloadUnusedAssets();
	}

	// ----------

	AsyncOperation AsyncOpLevel;
	internal int LoadPacketNo = 0;

	public void LoadMission(int operationUID, int missionNo)
	{
		CommonDB.MissionData m = CommonDB.Missions[missionNo];
		MissionManager.OperationUID = operationUID;
		MissionManager.MissionNo = missionNo;

		// The scene name comes from the mission's SceneNo, so SceneNo 3 loads "Level 3"; the
		// operation and mission numbers are set on MissionManager before the load starts.
		AsyncOpLevel = SceneManager.LoadSceneAsync(string.Format("Level {0}", m.SceneNo));
		Resources.UnloadUnusedAssets();
	}

	// -------------------

	// Global Textures

	[Header("BuildTime -------------------------")]
	public Material MatEngine;
	public UIAtlas atlasNew, atlasOld;

	Coroutine coLoadTex;

	/// <summary>
	/// The first return to the hangar shows the gift-code popup from the second session on, offers
	/// the daily reward when due, and restores purchases. Later returns check for a league change
	/// and may ask for a rating.
	/// </summary>
	void HangarLoadingIsDone()
	{
		SoundManager.SetListenerParent(transform);

		RealtimeManager.Disconnect();
		StrikeTimeParent.SetActive(false);

		MatEngine.SetFloat("_Scroll2X", 0f);

		if (FirstTimeMainBase)
		{
			if (ZenrilorAnalytics.GetTag<int>("sessions", 0) > 1)
			{
				if (CommonDB.GiftCode != "none" && Client.gift_code != CommonDB.GiftCode)
				{
					GUIManager.ShowPopupMessage(POPUP.GiftCodePopup, "");
				}
			}

			// The daily reward popup appears once CurrentTimeRough has reached reward_finish.
			if (Client.reward_finish - CurrentTimeRough <= 0)
			{
				GUIManager.ShowPopupMessage(POPUP.DailyRewardPopup, "");
			}

			IAPManager.RecoverShopItems();
			PacketManager.ClientLaterUpdate();
			FirstTimeMainBase = false;
		}
		else
		{
			int league = CommonDB.TrophyToLeague(Client.score);
			if (prevLeague != league)
			{
				GUIManager.ShowPopupMessage(POPUP.RankUp, "");
			}
			prevLeague = league;

			// From 3 sessions on, while rate_us is 0, each return lowers rate_us_delay until it
			// hits 0, then the popup shows on every return; a delay of 2 first shows on the third
			// return.
			if (ZenrilorAnalytics.GetTag<int>("rate_us", 0) == 0 && ZenrilorAnalytics.GetTag<int>("sessions", 0) >= 3)
			{
				int rate_us_delay = ZenrilorAnalytics.GetTag<int>("rate_us_delay", 0);
				if (rate_us_delay <= 0)
				{
					GUIManager.ShowPopupMessage(POPUP.RateUs, "");
				}
				else
				{
					ZenrilorAnalytics.SetTag("rate_us_delay", rate_us_delay - 1);
				}
			}
		}

		GameManager.GameMode = GameMODE.Hangar;

		GUIManager.Me.TopWidget.gameObject.SetActive(true);
		HangarManager.Me.gameObject.SetActive(true);
		AsyncOpHangar = null;
		GUIManager.Me.LoadMissionScreen.SetPercent(100);
		GUIManager.GoToSection(SECTION.Home);
		SoundManager.PlayHangarMusic();
		// coLoadTex keeps a second download coroutine from starting while one is running.
		if (coLoadTex == null)
			coLoadTex = StartCoroutine(LoadTerrainTexture());
	}

	void MissionLoadingIsDone()
	{
		MatEngine.SetFloat("_Scroll2X", 300f);

		GUIManager.Me.TopWidget.gameObject.SetActive(false);
		StrikeTimeParent.gameObject.SetActive(true);
		AsyncOpLevel = null;
		GUIManager.Me.LoadMissionScreen.SetPercent(100);
		// In missions the audio listener follows the player camera; in the hangar it follows this
		// GameManager.
		SoundManager.SetListenerParent(Player.Me.PlayerCamera.transform);
		SoundManager.PlayMissionMusic();

		StartCoroutine(ShowStrikeMenu());
	}

	IEnumerator LoadTerrainTexture()
	{
		// Expected files are Lv2 to Lv6, parts 0 to 3, and a file under 500 KB counts as missing.
		for (int playerNo = 1; playerNo < 6; playerNo++)
		{
			for (int partNo = 0; partNo < 4; partNo++)
			{
				string texName = string.Format("Lv{0}-{1}.dat", playerNo + 1, partNo);
				string path = string.Format("{0}/{1}", Application.persistentDataPath, texName);
				FileInfo f = new FileInfo(path);
				if (!f.Exists || f.Length < (500 * 1024))
				{
					// The file is requested as .jpg but saved under its .dat name.
					string url = string.Format("http://{0}/api/{1}/files/{2}?p={3}", ServerManager.IPAddress, ServerManager.ProjectName.ToLower(), texName.Replace(".dat", ".jpg"), ServerManager.PortNo);
					ZenrilorDebug.Log("Start Download Texture: " + url);

					UnityWebRequest wwwTex = UnityWebRequest.Get(url);
					yield return wwwTex.SendWebRequest();

					try
					{
						if (!wwwTex.isNetworkError && !wwwTex.isHttpError)
						{

							ZenrilorDebug.Log("Texture Downloaded: " + texName);
							File.WriteAllBytes(path, wwwTex.downloadHandler.data);
						}
						else
						{
							Debug.LogError(wwwTex.error);
						}

					}
					catch (Exception e)
					{
						ZenrilorDebug.LogError(e.Message);
					}
					wwwTex.Dispose();

					// The coroutine stops after the first missing file, whether or not that
					// download worked, and clears coLoadTex so the next hangar visit fetches the next.
					coLoadTex = null;
					yield break;
				}
			}
		}

		coLoadTex = null;
		yield return null;
	}

	/// <summary>
	/// Two seconds after the level loads, the strike intro section opens and the mission is
	/// started.
	/// </summary>
	IEnumerator ShowStrikeMenu()
	{
		yield return new WaitForSeconds(2f);
		GUIManager.GoToSection(SECTION.StrikeBegin);
		MissionManager.Me.InitMission();
		yield return null;
	}
}
