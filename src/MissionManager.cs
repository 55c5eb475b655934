/*
 * Runs one mission from setup to its end screen. InitMission resets the static counters and then,
 * depending on the operation type, does one of three things: it starts a career mission, it spawns
 * the player for endless waves, or it builds the online roster from match data and spawns every
 * participant at a team slot. FixedUpdate then moves the game from StrikeBegining to Strike,
 * schedules endless waves once no enemies remain, sends the player's position online, and runs the
 * missile, boundary and altitude alerts. SomeOneIsDead takes each death report and updates
 * counters, scores, team tickets and respawns, and it may start the EndMission coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum SECTION
{
  None, SplashScreen, LoadScene, Home, FreeHangarCam, Missiles, Equipments, BuyFighter, Profile, SelectMissionCareer, SelectMissionEndless, StrikeBegin,
  MissionMenu,
  Strike,
  StrikeEnding,
  Result,
  Wait4Spawn,
  GoToHangar,
  StrikeEnd
}

/// <summary>
/// EndMission passes the member name through ToString to the StrikeEnd section, so renaming a
/// member changes the text that screen receives.
/// </summary>
public enum END_REASON { Victory, Defeat, Out, Fuel, ToHangar, LostConnection }

/// <summary>
/// EndMission's switch handles Explosion and FarCamera only, so Continue changes no camera and just
/// waits before the end section.
/// </summary>
public enum END_CAM { Explosion, FarCamera, Continue }

public struct PlayerScore : System.IComparable<PlayerScore>
{
  public OnlinePlayer MyPlayer;
  public int Score;
  /// <summary>
  /// Compares in reverse so that List.Sort puts the highest score first; scores 3 and 7 sort as 7,
  /// 3.
  /// </summary>
  public int CompareTo(PlayerScore other)
  {
    return other.Score.CompareTo(Score);
  }
}

public class MissionManager : MonoBehaviour
{
  /// <summary>
  /// SpawnNavyOnlineShip uses this as the horizontal ring radius around a team anchor. Ship height
  /// is forced to 0 separately.
  /// </summary>
  const float NavyOnlineSpawnAltitude = 75f;

  /// <summary>
  /// Assigned in Awake; static members and coroutines reach the live instance through it.
  /// </summary>
  public static MissionManager Me;
  public GUIMissileWarning guiMissileAlert, guiLowAltAlert, guiOutsideAlert;
  /// <summary>
  /// Both fractions multiply LevelManager.Me.TerrainSize. Past the warning band the outside alert
  /// shows; past the critical band the player is also turned toward the origin.
  /// </summary>
  public float OutsideWarningFrac = 1f;
  public float OutsideCriticalFrac = 1.5f;

  /// <summary>
  /// These statics outlive a single mission. InitMission resets MissionScore, SpawnPlayer resets
  /// Energy, and the endless branch reloads WaveNo from the client.
  /// </summary>
  public static SafeInt MissionScore = 0;
  public static int OperationUID = 0, MissionNo = 0;
  public static SafeFloat Energy = 1f;
  public static float EnergyAdd = 0.05f;
  public static SafeInt WaveNo = 0;

  /// <summary>
  /// Each holds the next time a check may run, not the time it last ran; a check runs once
  /// Time.time passes it, then pushes it forward.
  /// </summary>
  private float LastOutsideCheckTime, LastMissionCheckTime, LastAlertCheckTime;
  public float AlertIntrvl = 1f;
  public float MissionCheckIntrvl = 5f;
  public AIAirForce SampleAIAirForce;
  public AIGroundForce SampleAIGroundForce;
  public float FirstWaveDelay = 10f, WaveDelay = 10f;
  /// <summary>
  /// Set as soon as a wave is scheduled and cleared only when SpawnEndlessEnemies actually spawns,
  /// so the periodic empty-field check cannot queue a second wave during the delay.
  /// </summary>
  private bool NextWaveRequested;
  /// <summary>
  /// These are fixed-size slot tables. Spawn methods reuse null or dead slots and return null when
  /// every slot holds a live unit.
  /// </summary>
  internal AIAirForce[] AIAirForces = new AIAirForce[GameManager.MaxAIAirCount];
  internal AIGroundForce[] AIGroundForces = new AIGroundForce[GameManager.MaxAIGroundCount];
  private float StartMissionTime;

  /// <summary>
  /// Only the Spawn methods and the *IsDead methods change these. The Remaining* properties are
  /// differences between them.
  /// </summary>
  private static int EnemySpawned = 0, EnemyKilled = 0;
  private static int EnemyFighterSpawned = 0, EnemyFighterKilled = 0;
  private static int AllySpawned = 0, AllyKilled = 0;
  private static int AllyFighterSpawned = 0, AllyFighterKilled = 0;
  /// <summary>
  /// Starts at CommonDB.RespawnDelay for each mission and doubles on every in-mission respawn of
  /// the player.
  /// </summary>
  public static float PlayerSpawnDelay = 0;

  public static List<OnlinePlayer> OnlinePlayers = new List<OnlinePlayer>();
  public static List<PlayerScore> PlayerScores = new List<PlayerScore>();
  public static SafeInt[] TeamScore = new SafeInt[GameManager.TotalTeamCount];
  /// <summary>
  /// Reset to 0 in InitMission.
  /// </summary>
  public static int FirstPlace = 0;

  public GUIOnlineTable tblOnline;

  public static bool IsOnlineOperation
  {
    // Indexes CommonDB.Operations by the static OperationUID, so OperationUID must be set before
    // this is read.
    get { return CommonDB.Operations[OperationUID].isOnline; }
  }

  public static bool IsOfflineOperation
  {
    get { return !IsOnlineOperation; }
  }

  void Awake()
  {
    Me = this;
  }

  void Start()
  {
    // The templates are hidden so they take no part in play; SpawnAIAirForce and
    // SpawnAIGroundForce clone them with Instantiate.
    SampleAIAirForce.gameObject.SetActive(false);
    SampleAIGroundForce.gameObject.SetActive(false);
  }

  /// <summary>
  /// Sets the mode to StrikeBegining; FixedUpdate then waits for the pilot to be ready before
  /// switching to Strike. Counters are zeroed here because the Remaining* properties depend on
  /// them.
  /// </summary>
  public void InitMission()
  {
    InputControls.Initialize();

    PlayerSpawnDelay = CommonDB.RespawnDelay;
    StartMissionTime = Time.unscaledTime;
    GameManager.GameMode = GameMODE.StrikeBegining;
    EnemySpawned = 0;
    EnemyKilled = 0;
    EnemyFighterSpawned = 0;
    EnemyFighterKilled = 0;
    AllySpawned = 0;
    AllyKilled = 0;
    AllyFighterSpawned = 0;
    AllyFighterKilled = 0;

    // Setting all three to now lets each periodic check run on the first fixed step after the
    // intro ends.
    LastMissionCheckTime = Time.time;
    LastOutsideCheckTime = Time.time;
    LastAlertCheckTime = Time.time;

    MissionScore = 0;
    FirstPlace = 0;

    switch (OperationUID)
    {
      case (int)OPERATION_TYPE.Career: // Career
        Missions.StartCareer(MissionNo);
        break;

      case (int)OPERATION_TYPE.Endless: // Endless
        // For endless play only the local player exists; the first wave is scheduled later, from
        // FixedUpdate.
        SpawnPlayer(new OnlinePlayer(new SharedPlayerData(true)));
        WaveNo = GameManager.Client.wave;
        break;

      case (int)OPERATION_TYPE.Online:
      case (int)OPERATION_TYPE.HighMountain:
      case (int)OPERATION_TYPE.IronMountain:
        // Team tickets and the send-frame counter start from zero for every online match.
        for (int i = 0; i < TeamScore.Length; i++)
          TeamScore[i] = 0;
        fixedFrame = 0;

        // PlayersData holds '#'-separated player records. Empty pieces, such as one after a
        // trailing '#', are skipped.
        string[] lstOnlinePlayers = RealtimeManager.MatchInfo.PlayersData.Split('#');
        OnlinePlayers.Clear();
        int[] lstPosCount = new int[GameManager.TotalTeamCount];
        foreach (string strData in lstOnlinePlayers)
        {
          if (!string.IsNullOrEmpty(strData))
            OnlinePlayers.Add(new OnlinePlayer(new SharedPlayerData(strData)));
        }

        foreach (OnlinePlayer onlinePlayer in OnlinePlayers)
        {
          SharedPlayerData sharedData = onlinePlayer.sharedData;
          // pos is the order of arrival within a team. The first player of team 0 gets 0 and the
          // next gets 1. TeamPos accepts 0 to 6, the size of its offset table.
          onlinePlayer.pos = lstPosCount[sharedData.team];
          lstPosCount[sharedData.team]++;
          // The record whose id matches the local client becomes the player. Every other record,
          // human or bot, is driven as an AIAirForce.
          if (sharedData.id.Equals(GameClient.MainId))
            SpawnPlayer(onlinePlayer);
          else
            SpawnOnlineAIAirForce(onlinePlayer);
        }
        tblOnline.Initialize();
        CalcKillTable();

        break;

    }
        // Every operation starts on the far-camera intro. FixedUpdate returns to PlayerPref once
        // the pilot is ready.
        Player.CamView = Player.CameraView.FarCamera;
        Player.Me.FarCameraAnim.SetTrigger("Start");
        Player.Me.FarCameraAnim.SetFloat("AnimSpeed", 1);
        if (OperationUID == (int)OPERATION_TYPE.IronMountain)
        {
            // Each side gets one ground unit of type 4 at its anchor and three of type 3 on a
            // 75-unit ring at 0, 2.1 and 4.2 radians. That is four ships per side, which matches
            // the ticket limit in SomeOneIsDead. The second side's team is 4 minus the player's
            // team, so team 1 faces team 3.
            SpawnNavyOnlineShip(0, 4, CommonDB.Diffs[0 + 7].Evaluate(0), 0, 0, false, true);
            for (int i = 0; i < 3; i++)
                SpawnNavyOnlineShip(0, 3, CommonDB.Diffs[0 + 6].Evaluate(0), i * 2.1f, NavyOnlineSpawnAltitude, true, false);
            SpawnNavyOnlineShip(4 - Player.Me.MyPilot.Team, 4, CommonDB.Diffs[0 + 7].Evaluate(0), 0, 0, false, true);
            for (int i = 0; i < 3; i++)
                SpawnNavyOnlineShip(4 - Player.Me.MyPilot.Team, 3, CommonDB.Diffs[0 + 6].Evaluate(0), i * 2.1f, NavyOnlineSpawnAltitude, true, false);
            // Summed after spawning, from the Hitpoint of the player's own team's ground forces
            // only.
            MaxNavyOnlineShipHealth = 0f;
            foreach (var groundForce in Me.AIGroundForces)
            { 
                if (groundForce != null && groundForce.MyPilot.Team == Player.Me.MyPilot.Team)
                    MaxNavyOnlineShipHealth += groundForce.Hitpoint;                                        
            }
        }
    }

  /// <summary>
  /// Teams sit on a 300-unit circle around the origin at angle team*2π/TotalTeamCount, and members
  /// spread along the tangent in 50-unit steps that alternate sides. With four teams, team 1 and
  /// pos 2: the angle is about 1.571, the offset is -50, and the result is x≈50, z≈300,
  /// y=MinAltitude±10.
  /// </summary>
  private static Vector3 TeamPos(int team, int pos)
  {
    int maxPos = GameManager.TotalTeamCount;
    float R = 300;
    float offset = 50f;
    int[] OffsetColumn = new int[] { 0, 1, -1, 2, -2, 3, -3 };
    // 6.283 approximates 2π, so the teams are spaced evenly around the full circle.
    float angle = team * 6.283f / maxPos;
    offset *= OffsetColumn[pos];
    float offsetX = offset * -Mathf.Sin(angle);
    float offsetY = Random.Range(-1f, 1f) * 10;
    float offsetZ = offset * Mathf.Cos(angle);
    float posX = R * Mathf.Cos(angle) + offsetX;
    float posY = LevelManager.Me.MinAltitude + offsetY;
    float posZ = R * Mathf.Sin(angle) + offsetZ;

    return new Vector3(posX, posY, posZ);
  }

  /// <summary>
  /// Rebuilds the whole list from each OnlinePlayer's Kills and sorts it highest first before
  /// refreshing the table.
  /// </summary>
  private void CalcKillTable()
  {
    PlayerScores.Clear();
    foreach (OnlinePlayer player in OnlinePlayers)
    {
      PlayerScore plrScore;
      plrScore.MyPlayer = player;
      plrScore.Score = player.Kills;
      PlayerScores.Add(plrScore);
    }
    PlayerScores.Sort();
    tblOnline.RefreshTable();
  }

  /// <summary>
  /// Resets energy, alerts and the strike widget, then places the player at its team slot. With
  /// insideMission the call is a respawn: the camera goes back to the player, the next delay
  /// doubles (5, 10, 20 ...), and online matches announce it. Otherwise it is the initial spawn and
  /// stores the online player.
  /// </summary>
  public void SpawnPlayer(OnlinePlayer onlinePlayer, bool insideMission = false)
  {
    Energy = 1;

    guiMissileAlert.HideAlert();
    guiLowAltAlert.HideAlert();
    guiOutsideAlert.HideAlert();

    WidgetStrike.Me.ResetFromDataBase();
    Player.Me.ResetFromDataBase(onlinePlayer.sharedData, TeamPos(onlinePlayer.sharedData.team, onlinePlayer.pos));
    if (insideMission)
    {
      Player.CamView = Player.CameraView.PlayerPref;
      Player.Me.FarCameraAnim.SetTrigger("Init");
      PlayerSpawnDelay *= 2;
      if (IsOnlineOperation)
        RealtimeManager.SendRespawn(Player.Me.MyPilot.id);
    }
    else
      Player.Me.MyOnlinePlayer = onlinePlayer;
  }

  public AIAirForce SpawnOnlineAIAirForce(OnlinePlayer player)
  {
    SharedPlayerData sharedData = player.sharedData;
    int maxAIScore = (int)GameManager.Client.mm_score;
    PILOT pilotMode = PILOT.Human;
    // Only ids with the "bot-" prefix become PILOT.AI. All other remote participants are tagged
    // Human.
    if (sharedData.id.StartsWith("bot-")) pilotMode = PILOT.AI;
    CommonDB.FighterData fighterData = CommonDB.Fighters[sharedData.fighter];
    // Difficulty curves are evaluated at the client's mm_score. Radar ranges are 70 and 100 times
    // the fighter's Radar value.
    AIAirForce aiAirForce = SpawnAIAirForce(
        new Pilot(GUIManager.LangFix(sharedData.name), sharedData.id, sharedData.team, pilotMode, AI_MODE.None),
        TeamPos(sharedData.team, player.pos),
        new InstrumentProps(
            sharedData.fighter, (float)fighterData.Health,
            sharedData.slot1, sharedData.slot2, sharedData.slot3,
            0.0f, 30.0f, true, true, true, true, true,
            CommonDB.Diffs[0].Evaluate(maxAIScore),
            CommonDB.Diffs[1].Evaluate(maxAIScore),
            CommonDB.Diffs[2].Evaluate(maxAIScore),
            CommonDB.Diffs[8].Evaluate(maxAIScore),
            CommonDB.Diffs[3].Evaluate(maxAIScore),
            40, 60,
            (float)fighterData.Radar * 70,
            (float)fighterData.Radar * 100));
    aiAirForce.MyOnlinePlayer = player;
    return aiAirForce;
  }

  /// <summary>
  /// The online player is captured before the wait. After the delay the unit comes back only if the
  /// mode is still Strike, and it keeps the killed unit's pilot and props at its team slot.
  /// </summary>
  public IEnumerator RespawnOnlineAIAirForce(Instrument killedInst, float delay)
  {
    OnlinePlayer player = killedInst.MyOnlinePlayer;
    yield return new WaitForSeconds(delay);
    if (GameManager.GameMode == GameMODE.Strike)
    {
      AIAirForce aiAirForce = Me.SpawnAIAirForce(
          killedInst.MyPilot,
          TeamPos(killedInst.MyPilot.Team, player.pos),
          killedInst.MyProps);
      aiAirForce.MyOnlinePlayer = player;
    }
    yield return null;
  }

  /// <summary>
  /// The id joins team, uid and angle, so ships that share a call site differ by angle, for example
  /// "AIG-0-3-2.1". After spawning, the height is forced to 0 whatever TeamPos gave.
  /// </summary>
  public void SpawnNavyOnlineShip(int team, int uid, float health, float angle, float dist,bool hasTurret, bool hasMissile)
  {
    int maxAIScore = (int)GameManager.Client.mm_score;
    CommonDB.GroundUnitData unitData = CommonDB.GroundUnits[uid];
    AIGroundForce aiGroundForce = SpawnAIGroundForce(
        new Pilot(unitData.Name, string.Format("AIG-{0}-{1}-{2}", team, uid, angle), team, PILOT.AI, AI_MODE.None),
        TeamPos(team, 0) + new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * dist,
        new InstrumentProps(
            uid, health, 0, 5, -1,
      0.0f, 10.0f, hasTurret, hasMissile, false, false, false,
            CommonDB.Diffs[4].Evaluate(maxAIScore),
            CommonDB.Diffs[5].Evaluate(maxAIScore),
            0, 0, 0, 180, 180, 200, 300));
    aiGroundForce.transform.position = new Vector3(aiGroundForce.transform.position.x, 0, aiGroundForce.transform.position.z);
  }

  /// <summary>
  /// The wave number rises before the delay, and the banner appears halfway through it. With
  /// WaveDelay 10 the banner shows at 5 s and the enemies arrive at 10 s.
  /// </summary>
  void ContinueEndlessMission(bool firstWave)
  {
        NextWaveRequested = true;
    WaveNo++;

    if (firstWave)
    {
      StartCoroutine(ShowNextWaveEffect(FirstWaveDelay * 0.5f));
      Invoke(nameof(SpawnEndlessEnemies), FirstWaveDelay);
    }
    else
    {
      StartCoroutine(ShowNextWaveEffect(WaveDelay * 0.5f));
      Invoke(nameof(SpawnEndlessEnemies), WaveDelay);
    }
  }

  void SpawnEndlessEnemies()
  {
        // If the mission has left Strike by the time the Invoke fires, nothing spawns and
        // NextWaveRequested stays set.
        if (GameManager.GameMode != GameMODE.Strike) return;

    NextWaveRequested = false;

    RadioManager.AddRadioSound(RADIO_COMMAND.CommanderStartWave);
    RadioManager.AddRadioSound(RADIO_COMMAND.PlayerStartWave);

    float[] lstDivider = { 5, 8, 16, 20, 24, 28, 32, 36 };
    // Fighters are ceil(wave/4) capped at 8, so wave 1 gives 1, wave 9 gives 3 and wave 30 gives
    // 8. Ground units are floor(wave/10) capped at 3, so waves 1 to 9 have none and wave 10 has
    // one.
    int TotalFighters = Mathf.Min(Mathf.CeilToInt((int)WaveNo / 4f), 8);
    int TotalGrounds = Mathf.Min(Mathf.FloorToInt((int)WaveNo / 10f), 3);
    float strength = CommonDB.DifficultyMltplyr * CommonDB.DifficultyHealthMltplyr * Mathf.Pow(WaveNo, CommonDB.DifficultyPower);
    // The difficulty product is floored, reduced by 1 and clamped to 0..4. Shield and sulphur
    // levels are fixed offsets from it.
    int missileLvl = Mathf.Clamp(Mathf.FloorToInt(CommonDB.DifficultyMltplyr * CommonDB.DifficultyMissileMltplyr * Mathf.Pow(WaveNo, CommonDB.DifficultyPower)) - 1, 0, 4);
    int shieldLvl = missileLvl + 5, sulphurLvl = missileLvl + 10;
    for (int i = 0; i < TotalFighters; i++)
    {
      // Fighter i uses type floor(wave/lstDivider[i]), clamped to the template's skin count. At
      // wave 10, fighter 0 gets type 2 and fighter 1 gets type 1, so earlier fighters upgrade
      // first. The eight dividers match the cap of 8.
      int fighterUID = Mathf.Clamp(Mathf.FloorToInt((int)WaveNo / lstDivider[i]), 0, SampleAIAirForce.MyFighter.Skins.Length - 1);
      CommonDB.FighterData fighterData = CommonDB.Fighters[fighterUID];
      SpawnAIAirForce(
          new Pilot(
              fighterData.Name, string.Format("AIA{0}", Random.Range(111111, 999999)),
              (int)TEAM.Enemy, PILOT.AI, AI_MODE.None),
          EndlessAirSpawnPoint(),
          new InstrumentProps(
              fighterUID, fighterData.Health, missileLvl, sulphurLvl, 0,
                        10.0f, 20.0f, true, true, true, true, true,
              10, 30, 30, 30, 3, 30, 60,
              fighterData.Radar * 50, fighterData.Radar * 100));
    }

    int AAArtID = 0;
    // Mission 6 swaps the ground unit type from 0 to 3. Ground health scales with strength, at 20
    // times.
    if (MissionNo == 6) AAArtID = 3;
    var AAArtData = CommonDB.GroundUnits[AAArtID];
    for (int i = 0; i < TotalGrounds; i++)
    {
      SpawnAIGroundForce(
          new Pilot(
              AAArtData.Name, string.Format("AIG{0}", Random.Range(111111, 999999)),
              (int)TEAM.Enemy, PILOT.AI, AI_MODE.None),
          EndlessGroundSpawnPoint(),
          new InstrumentProps(
              AAArtID, strength * 20, missileLvl, shieldLvl, sulphurLvl,
              0.0f, 20.0f, true, true, true, false, false,
              20, 60, 120, 0, 0,
              90, 90, 500, 800));
    }
  }

  /// <summary>
  /// Puts the point ahead of the player at 0.8 to 1.2 times radar*120, near the player's height
  /// (±15), then jitters it up to ±100 per axis. The result is clamped inside the square map and
  /// between 20 above the terrain and MaxAltitude.
  /// </summary>
  Vector3 EndlessAirSpawnPoint()
  {
    CommonDB.FighterData fighterData = CommonDB.Fighters[Player.FighterUID];
    float MapRadius = LevelManager.Me.TerrainSize;
    Vector3 pos = Player.Me.transform.position + Player.Me.transform.forward * Random.Range(0.8f, 1.2f) * fighterData.Radar * 120;
    pos = new Vector3(
        pos.x,
        Player.Me.transform.position.y + Random.Range(-0.3f, 0.3f) * 50,
        pos.z);
    pos += new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * 100;
    pos = new Vector3(
        Mathf.Clamp(pos.x, -MapRadius, MapRadius),
        Mathf.Clamp(pos.y, LevelManager.Me.TerrainY(pos) + 20, LevelManager.Me.MaxAltitude),
        Mathf.Clamp(pos.z, -MapRadius, MapRadius));
    return pos;
  }

  /// <summary>
  /// Works like the air spawn point but reaches farther (radar*150) and snaps the height to the
  /// terrain.
  /// </summary>
  Vector3 EndlessGroundSpawnPoint()
  {
    CommonDB.FighterData fighterData = CommonDB.Fighters[Player.FighterUID];
    float MapRadius = LevelManager.Me.TerrainSize;
    Vector3 pos = Player.Me.transform.position + Player.Me.transform.forward * Random.Range(0.8f, 1.2f) * fighterData.Radar * 150;
    pos += new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * 100;
    pos = new Vector3(
        Mathf.Clamp(pos.x, -MapRadius, MapRadius),
        LevelManager.Me.TerrainY(pos),
        Mathf.Clamp(pos.z, -MapRadius, MapRadius));
    return pos;
  }

  /// <summary>
  /// A support ally copies the player's fighter type, health and loadout and appears 50 units
  /// behind the player.
  /// </summary>
  public AIAirForce SpawnSupport()
  {
    CommonDB.FighterData fighterData = CommonDB.Fighters[Player.FighterUID];
    return SpawnAIAirForce(
        new Pilot(
            fighterData.Name, string.Format("AIS{0}", Random.Range(111111, 999999)),
            (int)TEAM.Ally, PILOT.AI, AI_MODE.None),
        Player.Me.transform.position + Player.Me.transform.forward * -50,
        new InstrumentProps(
            Player.FighterUID, fighterData.Health, Player.Slot1UID, Player.Slot2UID, Player.Slot3UID,
                    0.0f, 30.0f, true, true, true, true, true,
            2, 5, 30, 5, 2, 30, 60, fighterData.Radar * 50, fighterData.Radar * 100));
  }

  /// <summary>
  /// Takes the first null or dead slot. A dead unit's reference is simply overwritten. Counts go to
  /// ally or enemy relative to the local player's team.
  /// </summary>
  public AIAirForce SpawnAIAirForce(Pilot pilot, Vector3 pos, InstrumentProps aiProp)
  {
    for (int i = 0; i < AIAirForces.Length; i++)
    {
      if (AIAirForces[i] == null || AIAirForces[i].IsDead)
      {
        AIAirForce newAIAirForce = GameObject.Instantiate(
            SampleAIAirForce.gameObject, pos, new Quaternion()).GetComponent<AIAirForce>();
        newAIAirForce.ResetFromDataBase(pilot, aiProp);
        AIAirForces[i] = newAIAirForce;

        if (newAIAirForce.MyPilot.Team == Player.Me.MyPilot.Team)
        {
          AllySpawned++;
          AllyFighterSpawned++;
        }
        else
        {
          EnemySpawned++;
          EnemyFighterSpawned++;
        }
        return newAIAirForce;
      }
    }
    return null;
  }

  /// <summary>
  /// Same slot reuse as SpawnAIAirForce, but ground units raise only the overall spawn counters,
  /// not the fighter ones.
  /// </summary>
  public AIGroundForce SpawnAIGroundForce(Pilot pilot, Vector3 pos, InstrumentProps aiProp)
  {
    for (int i = 0; i < AIGroundForces.Length; i++)
    {
      if (AIGroundForces[i] == null || AIGroundForces[i].IsDead)
      {
        AIGroundForce newAIGroundForce = GameObject.Instantiate(
            SampleAIGroundForce.gameObject, pos, new Quaternion()).GetComponent<AIGroundForce>();
        newAIGroundForce.ResetFromDataBase(pilot, aiProp);
        AIGroundForces[i] = newAIGroundForce;

        if (newAIGroundForce.MyPilot.Team == Player.Me.MyPilot.Team)
        {
          AllySpawned++;
        }
        else
        {
          EnemySpawned++;
        }
        return newAIGroundForce;
      }
    }
    return null;
  }

  /// <summary>
  /// A killed pilot whose PilotMode is None takes the player-death path at the end. All other
  /// deaths update the team and kind counters first.
  /// </summary>
  public IEnumerator SomeOneIsDead(Pilot killed, Pilot killer, Instrument killedIns, Instrument killerIns, int missileIndex)
  {
    if (killed.PilotMode != PILOT.None)
    {
      if (killed.Team == Player.Me.MyPilot.Team)
      {
        if (killedIns.Kind == FORCE_KIND.Air)
          AllyAirForceIsDead();
        else if (killedIns.Kind == FORCE_KIND.Ground)
          AllyGroundForceIsDead();
      }
      else
      {
        if (killedIns.Kind == FORCE_KIND.Air)
          EnemyAirForceIsDead();
        else if (killedIns.Kind == FORCE_KIND.Ground)
          EnemyGroundForceIsDead();
      }
    }

    // With a killer, the kill feed shows it, the local player scores if it was the killer, Kills
    // and Deaths are updated, and a radio line plays half the time, since Random.Range(0, 2)
    // yields 0 or 1.
    if (killer != null)
    {
      WidgetStrike.ShowKillEffect(killer.Team, killer.Name, killed.Team, killed.Name, missileIndex);
      if (killer.id == Player.Me.MyPilot.id)
      {
        PlayerKilledSth(killedIns);

      }
      if (killerIns != null && killerIns.MyOnlinePlayer != null)
        killerIns.MyOnlinePlayer.Kills++;
      if (killedIns != null && killedIns.MyOnlinePlayer != null)
        killedIns.MyOnlinePlayer.Deaths++;
      if (killer != null && killer.Team == Player.Me.MyPilot.Team && Random.Range(0, 2) == 0)
        RadioManager.AddRadioSound(RADIO_COMMAND.Kill);

      if (killed.Team == Player.Me.MyPilot.Team && killedIns.Kind == FORCE_KIND.Air && Random.Range(0, 2) == 0)
        RadioManager.AddRadioSound(RADIO_COMMAND.Death);

      if (MissionManager.IsOnlineOperation)
        {
            CalcKillTable();
            if (killed.PilotMode != PILOT.None && killedIns.Kind == FORCE_KIND.Air)
            {
                // The respawn delay grows with deaths. With RespawnDelay 5, a third death waits 15
                // s.
                StartCoroutine(RespawnOnlineAIAirForce(killedIns, CommonDB.RespawnDelay * killedIns.MyOnlinePlayer.Deaths));
            }

            if (OperationUID == (int)OPERATION_TYPE.Online || OperationUID == (int)OPERATION_TYPE.HighMountain)
            {
                // Every kill gives the killer's team a ticket. The check uses == 10, so it fires
                // on the kill that reaches exactly 10.
                if (killer != null) TeamScore[killer.Team]++;

                if (TeamScore[killer.Team] == 10)
                {
                  LastKillManager.StartEffect(killedIns);

                  END_REASON reason = killer.Team == Player.Me.MyPilot.Team ? END_REASON.Victory : END_REASON.Defeat;
                    StartCoroutine(EndMission(reason, END_CAM.FarCamera, 2.5f));
                    yield break;
                }

                if (OperationUID == (int)OPERATION_TYPE.Online)
                {
                    // The ticket effect lights on the side that just lost a ticket.
                    WidgetStrike.Me.effOurTicket.SetActive(false);
                    WidgetStrike.Me.effOppTicket.SetActive(false);
                    if (killer.Team == Player.Me.MyPilot.Team)
                        WidgetStrike.Me.effOppTicket.SetActive(true);
                    else
                        WidgetStrike.Me.effOurTicket.SetActive(true);
                }                
            }
            else if (OperationUID == (int)OPERATION_TYPE.IronMountain)
            {
                // In IronMountain only ground kills score, and 4 equals one side's whole fleet
                // spawned in InitMission.
                if (killedIns.Kind == FORCE_KIND.Ground)
                {
                    if (killer != null) TeamScore[killer.Team]++;
                    if (TeamScore[killer.Team] == 4)
                    {
                        END_REASON reason = killer.Team == Player.Me.MyPilot.Team ? END_REASON.Victory : END_REASON.Defeat;
                        StartCoroutine(EndMission(reason, END_CAM.FarCamera, 2.5f));
                        yield break;
                    }
                }
            }
        }
        else if (killedIns.Kind == FORCE_KIND.Air && killed.Team != Player.Me.MyPilot.Team && RemainingEnemyFighters == 0)
            LastKillManager.StartEffect(killedIns);
    }
    else
    {
      // With no killer, the feed lists the victim's team as the killer's team, with an empty name
      // and missile index -1.
      WidgetStrike.ShowKillEffect(killed.Team, "", killed.Team, killed.Name, -1);
    }

        if (killed.PilotMode == PILOT.None)
        {
            if (MissionManager.IsOnlineOperation)
            {
                // Online, the free camera follows the AI whose pilot is the killer, found by
                // reference. After 1 s the section changes to Wait4Spawn.
                foreach (AIAirForce aiaForce in Me.AIAirForces)
                {
                    if (aiaForce != null && aiaForce.MyPilot == killer)
                    {
                        Player.Me.FreeCamera.SetAirForce(aiaForce);
                        break;
                    }
                }
                yield return new WaitForSeconds(1);
                GUIManager.GoToSection(SECTION.Wait4Spawn);
            }
            else
            {
                // Offline, the player's death ends the mission at once as a defeat.
                StartCoroutine(EndMission(END_REASON.Defeat, END_CAM.Explosion, 0f));
            }
        }
    yield return null;
  }

  /// <summary>
  /// Fighter counters are kept apart from the overall ones so RemainingEnemyFighters can ignore
  /// ground units.
  /// </summary>
  public static void EnemyAirForceIsDead()
  {
    EnemyKilled++;
    EnemyFighterKilled++;
  }

  public static void AllyAirForceIsDead()
  {
    AllyKilled++;
    AllyFighterKilled++;
  }

  public static void EnemyGroundForceIsDead()
  {
    EnemyKilled++;
  }

  public static void AllyGroundForceIsDead()
  {
    AllyKilled++;
  }

  public static void PlayerHitSth(float damage)
  {
    // The result is rounded up, so with ScorePerDamage 0.5 a hit of 7 gives 4 points.
    int scoreGive = Mathf.CeilToInt(CommonDB.ScorePerDamage * damage);
    MissionScore += scoreGive;
    WidgetStrike.ShowPlayerHitEffect(scoreGive);
    GUIFightingHUD.PlayerHitSth();
  }

  public static void PlayerKilledSth(Instrument killedInst)
  {
    // The score scales with the victim's maximum hitpoints, not with the damage of the final blow.
    int scoreGive = Mathf.CeilToInt(CommonDB.ScorePerKill * killedInst.MyProps.MaxHitpoint);
    MissionScore += scoreGive;
    WidgetStrike.ShowPlayerKillerEffect(scoreGive);
  }

  public static int CalcGold4Score(int opUID)
  {
    // Offline, the multiplier is 1 + 0.004*(Prize-20). A prize of 70 gives 1.2 and a prize of 20
    // gives 1. The client's trophy league then selects a factor from Diffs[9].
    float OnlineMltplyr = 1.0f;
    if (IsOnlineOperation)
      OnlineMltplyr = CommonDB.OnlineScoreMltplyr;
    else if (IsOfflineOperation)
      OnlineMltplyr = 1f + 0.004f * (CommonDB.Missions[MissionNo].Prize - 20);
    int ctrophy = CommonDB.TrophyToLeague((int)GameManager.Client.score);
    return Mathf.RoundToInt((int)MissionScore * OnlineMltplyr * CommonDB.GoldPerScore * CommonDB.Diffs[9].Evaluate(ctrophy));
  }

  public int CalcGold4Missiles(int missileID)
  {
    // The multiplier uses the same prize formula as offline gold. The expression runs left to
    // right in float: score times rates, divided by the int AmmoCost, times the int MinAmmo.
    float onlineMltplyr = 1f + 0.004f * (CommonDB.Missions[MissionNo].Prize - 20);
    return Mathf.RoundToInt(
                    (int)MissionScore * onlineMltplyr * CommonDB.GoldToMissilePerScore * CommonDB.Missiles[missileID].ScoreMltplyr / (int)CommonDB.Missiles[missileID].AmmoCost * (int)CommonDB.Missiles[missileID].MinAmmo);
    }

  /// <summary>
  /// WaveNo is read after the delay. It was already incremented, so the banner shows the new wave.
  /// </summary>
  IEnumerator ShowNextWaveEffect(float delay)
  {
    yield return new WaitForSeconds(delay);
    WidgetStrike.ShowNextWaveEffect(
        GUINextWaveEffect.NextWaveID.Endless,
        string.Format(GameDic.tr(Dic.endless_wave), WaveNo));
    yield return null;
  }

  /// <summary>
  /// Counts fixed steps during online matches and is reset in InitMission.
  /// </summary>
  int fixedFrame = 0;

  [Header("fixed update intervals")]
  public int onlineIntrvl = 10;

  void FixedUpdate()
  {
    if (GameManager.GameMode == GameMODE.None) return;

    // While in StrikeBegining nothing else runs. Once the pilot is ready, online units and the
    // player snap back to their team slots before play begins.
    if (GameManager.GameMode == GameMODE.StrikeBegining)
    {
      if (Player.Me.MyPilot.IsReady)
      {

        switch (OperationUID)
        {
          case (int)OPERATION_TYPE.Endless:
            ContinueEndlessMission(true);
            break;

          case (int)OPERATION_TYPE.Online:
          case (int)OPERATION_TYPE.HighMountain:
          case (int)OPERATION_TYPE.IronMountain:
            foreach (AIAirForce aif in AIAirForces)
            {
              if (aif != null)
                aif.transform.position = TeamPos(aif.MyPilot.Team, aif.MyOnlinePlayer.pos);
            }
            Player.Me.transform.position = TeamPos(Player.Me.MyPilot.Team, Player.Me.MyOnlinePlayer.pos);
            break;
        }
        Player.Me.FarCameraAnim.SetTrigger("Init");
        GameManager.GameMode = GameMODE.Strike;
        Player.CamView = Player.CameraView.PlayerPref;
        GUIManager.GoToSection(SECTION.Strike);
      }
      return;
    }

    // The empty-field check runs at most every MissionCheckIntrvl seconds and needs no wave to be
    // pending.
    if (OperationUID == (int)OPERATION_TYPE.Endless && Time.time > LastMissionCheckTime)
    {
      LastMissionCheckTime = Time.time + MissionCheckIntrvl;
      if (RemainingEnemies == 0 && !NextWaveRequested)
        ContinueEndlessMission(false);
    }

    if (IsOnlineOperation)
    {
      fixedFrame++;
      if (fixedFrame % onlineIntrvl == 0)
      {
        if (!Player.Me.IsDead)
          RealtimeManager.SendPos(Player.Me.MyPilot.id, Player.Me.transform.position);
      }
    }

    if (Time.time > LastAlertCheckTime)
    {
      LastAlertCheckTime = Time.time + AlertIntrvl;
      // Scans every object tagged Missile once per AlertIntrvl. The alert stays on while any
      // missile has the player as its goal.
      GameObject[] lstMissile = GameObject.FindGameObjectsWithTag("Missile");
      bool playerInTrackMode = false;
      foreach (GameObject goMissile in lstMissile)
      {
        if (goMissile.GetComponent<AbstractMissile>().GoalBody == Player.Me)
        {
          guiMissileAlert.ShowAlert();
          playerInTrackMode = true;
        }
      }
      if (!playerInTrackMode) guiMissileAlert.HideAlert();
    }

    // Boundaries are a square on x and z. With TerrainSize 1000, the warning starts past 1000 and
    // the critical zone past 1500. After a warning the next check waits 7 s; after a critical hit
    // it waits 10 s and the player is turned toward the origin.
    if (Time.time > LastOutsideCheckTime)
    {
      LastOutsideCheckTime = Time.time + 0.1f;
      Vector3 pos = Player.Me.transform.position;
      float range1 = OutsideWarningFrac * LevelManager.Me.TerrainSize;
      float range2 = OutsideCriticalFrac * LevelManager.Me.TerrainSize;
      bool playerIsOutside = false;
      if (pos.x > range2 || pos.x < -range2 || pos.z > range2 || pos.z < -range2)
      {
        LastOutsideCheckTime = Time.time + 10;
        playerIsOutside = true;
        Player.Me.transform.rotation = Quaternion.LookRotation(Vector3.zero - Player.Me.transform.position);
      }
      else if (pos.x > range1 || pos.x < -range1 || pos.z > range1 || pos.z < -range1)
      {
        LastOutsideCheckTime = Time.time + 7;
        playerIsOutside = true;
      }
      if (playerIsOutside)
        guiOutsideAlert.ShowAlert();
      else
        guiOutsideAlert.HideAlert();

      float altDifference = Player.Me.transform.position.y - LevelManager.Me.TerrainY(Player.Me.transform.position);

      // Falling below the terrain kills the player with no killer.
      if (altDifference < 0) Player.Me.Kill(null, null, -1);
      // The low-altitude alert shows under 15 units of clearance and stays hidden while the
      // outside alert is active.
      if (!playerIsOutside && altDifference < 15)
      {
        guiLowAltAlert.ShowAlert();
      }
      else
        guiLowAltAlert.HideAlert();

    }
    // Energy recovers EnergyAdd per second, capped at 1. At 0.05, going from 0.5 to full takes 10
    // s.
    Energy = Mathf.Min(1f, Energy + Time.fixedDeltaTime * EnergyAdd);
  }

  /// <summary>
  /// After the delay the mode becomes StrikeEnding and AI fighters are deactivated; ground units
  /// are left as they are. Explosion hides the cockpit plane, while FarCamera plays the finish
  /// animation and shows StrikeEnding. One second later the StrikeEnd section opens with the
  /// reason's name.
  /// </summary>
  public IEnumerator EndMission(END_REASON reason, END_CAM endCam, float delay)
  {
    yield return new WaitForSeconds(delay);
    GameManager.GameMode = GameMODE.StrikeEnding;
    Player.Me.transform.rotation = new Quaternion();
    foreach (AIAirForce aiaForce in AIAirForces)
    {
      if (aiaForce != null)
      {
        aiaForce.gameObject.SetActive(false);
      }
    }

    switch (endCam)
    {
      case END_CAM.Explosion:
        Player.Me.CockpitPlane.gameObject.SetActive(false);
        break;
      case END_CAM.FarCamera:
        Player.CamView = Player.CameraView.FarCamera;
        Player.Me.FarCameraAnim.SetTrigger("Finish");
        Player.Me.FarCameraAnim.SetFloat("AnimSpeed", 1);
        GUIManager.GoToSection(SECTION.StrikeEnding);
        break;
    }
    yield return new WaitForSeconds(1);
    GUIManager.GoToSection(SECTION.StrikeEnd, reason.ToString());
    yield return null;
  }

  /// <summary>
  /// All of these are spawn-minus-kill differences and start at 0, because InitMission zeroes both
  /// sides.
  /// </summary>
  public static int RemainingEnemies { get { return EnemySpawned - EnemyKilled; } }
  public static int RemainingEnemyFighters { get { return EnemyFighterSpawned - EnemyFighterKilled; } }
  public static int RemainingSupports { get { return AllyFighterSpawned - AllyFighterKilled; } }
  public static int KilledEnemies { get { return EnemyKilled; } }
    /// <summary>
    /// Assigned only in InitMission for IronMountain.
    /// </summary>
    public static float MaxNavyOnlineShipHealth;

}
