/*
 * Runs the player's weapons in Strike mode. ResetFromDatabase must run first. It sets the static
 * Me, caches the current jet, puts the turret on the jet's mount, loads reload times and radar
 * range from CommonDB, and clears timers, counters, inputs and particle emission. Each FixedUpdate
 * then advances per-weapon timers. If an input flag is set, ammo remains and the timer has run
 * out, it fires the turret, a primary missile, a secondary salvo, a support call or flares. Every
 * shot lowers that entry's Ammo and refreshes WidgetStrike. Online, it reports the shot with a
 * type code: 1 turret, 2 primary, 3 secondary, 4 flare.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerWeapons : MonoBehaviour
{
  /// <summary>
  /// Assigned in ResetFromDatabase rather than Awake, so it stays null until that runs.
  /// </summary>
  public static PlayerWeapons Me;

  // Turret
  public Transform Turret;
  public GameObject TurretMuzzleEffect;
  public TurretBullet SampleBullet;
  public ParticleSystem TurretShells;
  public ParticleSystem TurretBallestics;
  /// <summary>
  /// Seconds between turret shots, taken from ReloadDur of the Slot1UID entry in the same Missiles
  /// table as the missiles.
  /// </summary>
  internal float TurretInterval;
  
  // Missile
  internal float PrimInterval;
  internal float SecInterval;
  public float SupportInterval;
  public float AntMissileInterval;
  public AbstractMissile PrimMissile;
  public AbstractMissile SecMissile;
  /// <summary>
  /// Replaced in ResetFromDatabase by Radar * 100; e.g. Radar 3 gives 300 units. Compared squared
  /// in RefreshEnemyInsightList.
  /// </summary>
  internal float LockRange = 10;
  public AnimationCurve curvSecCamEffect;
  /// <summary>
  /// x scales elapsed seconds into the curve's input and y scales its output. With x = 2, the
  /// effect runs for 0.5 s.
  /// </summary>
  public Vector2 adjSecCamEffect;

  // Timer
  internal float TurretTimer;
  internal float PrimMissileTimer;
  internal float SecMissileTimer;
  internal float SupportTimer;
  internal float AntMissileTimer;
  /// <summary>
  /// Static, so it can be read without the instance; it is 0 whenever no secondary camera effect is
  /// running.
  /// </summary>
  public static float SecCamEffPercent;

  // Air force instance
  PlayerFighter _myFighter;

  #region Init the player's weapons

  public void ResetFromDatabase()
  {
    Me = this;
    _myFighter = Player.Me.MyFighter;

    var myFighterData = CommonDB.Fighters[Player.FighterUID];
    Turret.position = _myFighter.TurretPos.position;
    Turret.rotation = _myFighter.TurretPos.rotation;
    TurretInterval = CommonDB.Missiles[Player.Slot1UID].ReloadDur;
    PrimInterval = CommonDB.Missiles[Player.Slot2UID].ReloadDur;
    SecInterval = CommonDB.Missiles[Player.Slot3UID].ReloadDur;
    // e.g. Radar 2.5 gives a lock range of 250.
    LockRange = myFighterData.Radar * 100;
    // EmissionModule is a struct handle onto the particle system, so setting rateOverTime on this
    // local copy changes the system itself.
    var emission = TurretShells.emission;
    emission.rateOverTime =0;
    var emission2 = TurretBallestics.emission;
    emission2.rateOverTime =0;
    TurretMuzzleEffect.SetActive(false);
    // Timer
    TurretTimer = TurretInterval;
    PrimMissileTimer = PrimInterval;
    SecMissileTimer = 0;
    SecCamEffPercent = 0;
    SupportTimer = SupportInterval;
    AntMissileTimer = AntMissileInterval;
    // Counter
    PrimMissileIdx = 0;
    SecMissileIdx = 0;
    // Clears inputs still held from a previous session, so nothing fires on the first frame after
    // a reset.
    InputControls.TurretButtonDown = false;
    InputControls.PrimMissileButtonDown = false;
    InputControls.SecMissileButtonDown = false;
    InputControls.CallSupport = false;
    InputControls.AntiMissile = false;
    InputControls.UserAccBrake = 0;
    WidgetStrike.Me.UpdateGUIInfo();
  }
  #endregion 
  #region Action Update

  void FixedUpdate()
  {
    if (GameManager.GameMode != GameMODE.Strike)
      return;
    var dt = Time.fixedDeltaTime;
    // Support and anti-missile timers always advance. The three slot timers below advance only
    // while their slot has ammo, so an empty slot's timer stays frozen.
    SupportTimer += dt;
    AntMissileTimer += dt;
    var emission = TurretShells.emission;
    int turretMissileNo = Player.Slot1UID;
    if (GameManager.Client.missiles_data[turretMissileNo].Ammo > 0)
      TurretTimer += dt;
    int primMissileNo = Player.Slot2UID;
    if (GameManager.Client.missiles_data[primMissileNo].Ammo > 0)
      PrimMissileTimer += dt;
    int secMissileNo = Player.Slot3UID;
    if (GameManager.Client.missiles_data[secMissileNo].Ammo > 0)
      SecMissileTimer += dt;
    if (InputControls.TurretButtonDown)
    {
      if (GameManager.Client.missiles_data[turretMissileNo].Ammo > 0)
      {
        if (TurretTimer >= TurretInterval)
        {
          TurretTimer = 0;
          ShootTurret(turretMissileNo);
        }
        // The muzzle flash and shell emission run for as long as the button is held with ammo,
        // including frames between shots. A TurretInterval of 0.1 gives 10 shells per second.
        TurretMuzzleEffect.SetActive(true);
        emission.rateOverTime = 1f / TurretInterval;
      }
      else
      {
        TurretMuzzleEffect.SetActive(false);
        emission.rateOverTime = 0;
      }
    }
    else
    {
      TurretMuzzleEffect.SetActive(false);
      emission.rateOverTime = 0;
    }
    var emission2 = TurretBallestics.emission;
    // Ballistic particles copy whatever rate the shell emitter was given this step, so the two
    // start and stop together.
    emission2.rateOverTime = emission.rateOverTime;

    if (InputControls.PrimMissileButtonDown)
      if (GameManager.Client.missiles_data[primMissileNo].Ammo > 0)
        if (PrimMissileTimer >= PrimInterval)
        {
          // The timer is cleared before launching, so the next launch waits a full PrimInterval.
          PrimMissileTimer = 0;
          LaunchPrimMissile(primMissileNo);
        }
    if (InputControls.SecMissileButtonDown)
      if (GameManager.Client.missiles_data[secMissileNo].Ammo > 0)
        if (SecMissileTimer >= SecInterval)
        {
          SecMissileTimer = 0;
          LaunchSecMissile(secMissileNo);
        }
    if (InputControls.CallSupport)
      if (GameManager.Client.missiles_data[GameManager.SupportID].Ammo > 0)
        if (MissionManager.RemainingSupports < GameManager.MaxSupportCount)
          if (SupportTimer >= SupportInterval)
          {
            SupportTimer = 0;
            // The support entry's ammo is lowered here after SpawnSupport. The count check above
            // gates how many supports can be called.
            MissionManager.Me.SpawnSupport();
            GameClient.ClientMissile support = GameManager.Client.missiles_data[GameManager.SupportID];
            support.Ammo -= 1;
            WidgetStrike.Me.UpdateGUIInfo();
          }
    if (InputControls.AntiMissile)
      if (GameManager.Client.missiles_data[GameManager.AntiMissileID].Ammo > 0)
        if (AntMissileTimer >= AntMissileInterval)
        {
          AntMissileTimer = 0;
          LaunchFlare();
        }
  }
  void ShowFlaresEffect()
  {
    // Gives the flare the player's forward speed along this object's forward axis, so the effect
    // drifts with the jet.
    SpecialEffects.Me.ShowFXOn(SpecialEffects.EffectName.Flare, Player.Me.transform, transform.forward * Player.Me.Speed);
  }
  void ShootTurret(int turretMissileNo)
  {
    // Each component is in [-0.2, 0.2] and is applied as Euler degrees to the turret rotation,
    // giving a small random spread per bullet.
    var disturb = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * 0.2f;
    // The spawn point is pushed ahead of the muzzle by 1% of the bullet speed; a speed of 500 puts
    // it 5 units out.
    SampleBullet.Fire(Player.Me.MyPilot, Player.Me, Player.Slot1UID, CommonDB.Missiles[Player.Slot1UID].Damage, Player.Me.Speed, Turret.position + Turret.transform.forward * SampleBullet.Speed*0.01f, Turret.rotation * Quaternion.Euler(disturb), Player.Me.LockedEnemy, true);
    Player.Me.CamHitNoise = 0.002f;
    if (MissionManager.IsOnlineOperation) // isOnline
    {
      AIForce target = Player.Me.LockedEnemy;
      // The string "null" is sent when there is no locked enemy.
      RealtimeManager.SendShot(Player.Me.MyPilot.id, 1, target == null ? "null" : target.MyPilot.id);
    }
    GameClient.ClientMissile turret = GameManager.Client.missiles_data[turretMissileNo];
    turret.Ammo -= 1;
    WidgetStrike.Me.UpdateGUIInfo();
  }
  int PrimMissileIdx = 0;
  void LaunchPrimMissile(int primMissileNo) 
  {
    // Advanced before use, so with 2 mounts the launches go 1, 0, 1, …; with one mount the index
    // is always 0.
    PrimMissileIdx = (PrimMissileIdx + 1) % _myFighter.PrimMissilePos.Length;
    CommonDB.MissileData primMissileInfo = CommonDB.Missiles[Player.Slot2UID];
    AbstractMissile newMissile = Instantiate(PrimMissile.gameObject, _myFighter.PrimMissilePos[PrimMissileIdx].position, _myFighter.PrimMissilePos[PrimMissileIdx].rotation).GetComponent<AbstractMissile>();
    AIForce lockedEnemy = null;
    // The locked enemy is passed only once LockTimePassed reaches LockDuration; otherwise the
    // missile gets a null target.
    if (Player.Me.LockedEnemy!=null && Player.Me.LockedEnemy.LockTimePassed>= Player.Me.LockDuration)
      lockedEnemy = Player.Me.LockedEnemy;
    newMissile.FireMissile(
      Player.Me.MyPilot,
      Player.Me,
      Player.Me.Speed,
      lockedEnemy,
      Player.Me,
      Player.Slot2UID
      );
    // Hides the hangar missile at the same mount for half the reload time.
    _myFighter.PrimMissiles[PrimMissileIdx].Hide(primMissileInfo.ReloadDur * 0.5f);
    // 如果联网，多人对战
    if (MissionManager.IsOnlineOperation)
    {
      RealtimeManager.SendShot(Player.Me.MyPilot.id, 2, lockedEnemy == null ? "null" : lockedEnemy.MyPilot.id);
    }
    // 导弹数量改了
    GameClient.ClientMissile primMissile = GameManager.Client.missiles_data[primMissileNo];
    primMissile.Ammo -= 1;
    WidgetStrike.Me.UpdateGUIInfo();
  }
  int SecMissileIdx = 0;
  int SecMissileEnemyIdx = 0;  // 巡航导弹同一发射序列，瞄准的速敌机不一样
  /// <summary>
  /// Refreshes the target list once per salvo. It then fires min(ammo, 4) missiles at 0.5, 0.7, 0.9
  /// and 1.1 s, and each coroutine lowers ammo by one when it fires. The int cast truncates any
  /// fractional ammo.
  /// </summary>
  void LaunchSecMissile(int secMissileNo)
  {
    RefreshEnemyInsightList();  // 对于巡航导弹, 在发射导弹之前需要手动更新可见的可用的敌人.

    // Launch mulitipul missiles
    int missileNum = Mathf.Min((int)GameManager.Client.missiles_data[secMissileNo].Ammo, 4);
    for (int i = 0; i < missileNum; ++i)
      StartCoroutine(LaunchOneMissile(i * 0.2f + 0.5f));

    // Sec Effect
    StartCoroutine(SecMissileCamEffect());
  }
  /// <summary>
  /// normTime is elapsed seconds times adjSecCamEffect.x, so the loop needs a positive x to end and
  /// lasts 1/x seconds. It ends with the static percent reset to 0.
  /// </summary>
  IEnumerator SecMissileCamEffect()
  {
    float startTime = Time.time;
    float normTime = 0;
    SecCamEffPercent = 0;
    while (normTime < 1)
    {
      normTime = (Time.time - startTime) * adjSecCamEffect.x;
      SecCamEffPercent = curvSecCamEffect.Evaluate(normTime) * adjSecCamEffect.y;
      yield return null;
    }
    SecCamEffPercent = 0;
    yield return null;
  }
  /// <summary>
  /// Picks targets round-robin from AllInsightEnemies. The index is advanced before use, so with 3
  /// enemies shots go to 1, 2, 0, 1. With an empty list the missile gets a null target and no
  /// online report is sent.
  /// </summary>
  IEnumerator LaunchOneMissile(float delay)
  {
    yield return new WaitForSeconds(delay);
    int secMissileNo = Player.Slot3UID;
    SecMissileIdx = (SecMissileIdx + 1) % _myFighter.SecMissilePos.Length;
    CommonDB.MissileData secMissileInfo = CommonDB.Missiles[Player.Slot3UID];
    AbstractMissile newMissile = Instantiate(SecMissile.gameObject, _myFighter.SecMissilePos[SecMissileIdx].position, _myFighter.SecMissilePos[SecMissileIdx].rotation).GetComponent<AbstractMissile>();
    AIForce lockedEnemy = null;
    if (AllInsightEnemies.Count > 0)
    {
      SecMissileEnemyIdx = (SecMissileEnemyIdx + 1) % AllInsightEnemies.Count;
      // Sets the chosen enemy's SecLockTimePassed to 5.
      AllInsightEnemies[SecMissileEnemyIdx].SecLockTimePassed = 5;
      lockedEnemy = AllInsightEnemies[SecMissileEnemyIdx];
      if (MissionManager.IsOnlineOperation)
      {
        RealtimeManager.SendShot(Player.Me.MyPilot.id, 3, lockedEnemy == null ? "null" : lockedEnemy.MyPilot.id);
      }
    }
    newMissile.FireMissile(
      Player.Me.MyPilot,
      Player.Me,
      Player.Me.Speed,
      lockedEnemy,
      Player.Me,
      Player.Slot3UID
      );
    _myFighter.SecMissiles[SecMissileIdx].Hide(secMissileInfo.ReloadDur * 0.5f);
    GameClient.ClientMissile secMissile = GameManager.Client.missiles_data[secMissileNo];
    secMissile.Ammo -= 1;
    WidgetStrike.Me.UpdateGUIInfo();
    yield return null;
  }
  /// <summary>
  /// Clears GoalBody on every object tagged Missile that is aimed at the player, as
  /// PlayerFighters.Co_Roll does. It then spawns four flare effects 0.2 s apart by calling
  /// ShowFlaresEffect by name through Invoke.
  /// </summary>
  void LaunchFlare()
  {
    // Redirect all missiles
    foreach (var missileObj in GameObject.FindGameObjectsWithTag("Missile"))
    {
      var missile = missileObj.GetComponent<AbstractMissile>();
      if (missile.GoalBody == Player.Me) // null means the bullet now is not going to hit any one
        missile.GoalBody = null;
    }
    if (MissionManager.IsOnlineOperation)
      RealtimeManager.SendShot(Player.Me.MyPilot.id, 4, "");
    
    Invoke("ShowFlaresEffect", 0);
    Invoke("ShowFlaresEffect", 0.2f);
    Invoke("ShowFlaresEffect", 0.4f);
    Invoke("ShowFlaresEffect", 0.6f);
    GameClient.ClientMissile flare = GameManager.Client.missiles_data[GameManager.AntiMissileID];
    flare.Ammo -= 1;
    WidgetStrike.Me.UpdateGUIInfo();
  }
  // For secondary missile's LockDetection
  List<AIForce> AllInsightEnemies = new List<AIForce>();
  /// <summary>
  /// Rebuilds the list from live, in-sight air and ground forces on another team that are within
  /// LockRange of this object. Squared distances are compared, so no square root is needed.
  /// </summary>
  void RefreshEnemyInsightList()
  {
    AllInsightEnemies.Clear();
    foreach (var enemy in MissionManager.Me.AIAirForces)
      if (enemy != null && !enemy.IsDead && enemy.IsInsight && enemy.MyPilot.Team != Player.Me.MyPilot.Team)
        if ((enemy.transform.position - transform.position).sqrMagnitude < LockRange*LockRange)
          AllInsightEnemies.Add(enemy);
    foreach (var enemy in MissionManager.Me.AIGroundForces)
      if (enemy != null && !enemy.IsDead && enemy.IsInsight && enemy.MyPilot.Team != Player.Me.MyPilot.Team)
        if ((enemy.transform.position - transform.position).sqrMagnitude < LockRange*LockRange)
          AllInsightEnemies.Add(enemy);
  }
  #endregion
}
