using UnityEngine;

/// <summary>
/// Base of the AI units. The player's lock-on owns LockTimePassed and the HUD owns IsInsight; the
/// unit itself aims and fires the weapons its InstrumentProps give it.
/// </summary>
public abstract class AIForce : Instrument
{
    public TurretBullet SampleBullet;
    public AbstractMissile SampleMissile;

    internal float LockTimePassed;
    internal float SecLockTimePassed;
    internal bool IsInsight;

    float TurretTime, MissileTime, Missile4Time, BurstEnd;
    int FixedUpdateChecker;

    /// <summary>
    /// Each weapon waits one full interval before its first shot, so a fresh wave does not fire at
    /// once. Activates the clone, as it comes from an inactive sample.
    /// </summary>
    public override void ResetFromDataBase(FORCE_KIND kind, Pilot pilot, InstrumentProps props)
    {
        base.ResetFromDataBase(kind, pilot, props);
        LockTimePassed = 0;
        SecLockTimePassed = 0;
        IsInsight = false;
        TurretTime = Time.time + props.TurrIntrvl;
        MissileTime = Time.time + props.MslIntrvl;
        Missile4Time = Time.time + props.Msl4Intrvl;
        BurstEnd = 0;
        // The clone carries its own weapon templates; they stay off, only their copies fly.
        SampleBullet.gameObject.SetActive(false);
        SampleMissile.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    protected void FixedUpdate()
    {
        if (IsDead || GameManager.GameMode != GameMODE.Strike)
            return;
        float dt = Time.fixedDeltaTime;
        // The secondary-missile mark fades by itself; 5 seconds after a salvo it is gone.
        SecLockTimePassed = Mathf.Max(0, SecLockTimePassed - dt);
        Act(dt);
    }

    /// <summary>
    /// Moves the unit and uses its weapons, once per physics step in Strike mode while alive.
    /// </summary>
    protected abstract void Act(float dt);

    /// <summary>
    /// Bots think about weapons only every Nth step: wingmen on the support count, others on the
    /// enemy count. Network-driven units fire only when told to.
    /// </summary>
    protected bool WeaponCheckDue()
    {
        FixedUpdateChecker++;
        int n = MyPilot.Team == Player.Me.MyPilot.Team ? GameManager.Me.SupportWeaponCheckPerFixedUpdate : GameManager.Me.EnemyWeaponCheckPerFixedUpdate;
        return MyPilot.PilotMode == PILOT.AI && FixedUpdateChecker % n == 0;
    }

    /// <summary>
    /// The nearest living unit of another team within range: the player or an AI aircraft, and for
    /// an aircraft also a unit on the ground or the sea (the fleets of a naval battle).
    /// </summary>
    protected Instrument NearestEnemy(float range)
    {
        Instrument best = null;
        float bestSqr = range * range;
        Consider(Player.Me, ref best, ref bestSqr);
        foreach (AIAirForce ai in MissionManager.Me.AIAirForces)
            Consider(ai, ref best, ref bestSqr);
        if (Kind == FORCE_KIND.Air)
            foreach (AIGroundForce ground in MissionManager.Me.AIGroundForces)
                Consider(ground, ref best, ref bestSqr);
        return best;
    }

    void Consider(Instrument ins, ref Instrument best, ref float bestSqr)
    {
        if (ins == null || ins == this || ins.IsDead || !ins.gameObject.activeInHierarchy || ins.MyPilot.Team == MyPilot.Team)
            return;
        float sqr = (ins.transform.position - transform.position).sqrMagnitude;
        if (sqr < bestSqr)
        {
            best = ins;
            bestSqr = sqr;
        }
    }

    /// <summary>
    /// Fires each weapon whose interval has passed while the target is inside its range and its
    /// angle from axis. The gun fires a one-second burst after each interval, and never beyond the
    /// distance its bullets live to cover.
    /// </summary>
    protected void UseWeapons(Instrument target, Vector3 axis)
    {
        if (target == null)
            return;
        InstrumentProps p = MyProps;
        Vector3 toTarget = target.transform.position - transform.position;
        float dist = toTarget.magnitude;
        float angle = Vector3.Angle(axis, toTarget);
        float gunReach = Mathf.Min(p.TurrRange, (SampleBullet.Speed + Speed) * SampleBullet.LifeTime);
        if (p.HasTurret && dist < gunReach && angle < p.TurrAngle)
        {
            if (Time.time >= TurretTime)
            {
                TurretTime = Time.time + p.TurrIntrvl;
                BurstEnd = Time.time + 1f;
            }
            if (Time.time < BurstEnd)
                FireTurret(target);
        }
        if (p.HasMissile && Time.time >= MissileTime && dist < p.MslRange && angle < p.MslAngle)
        {
            MissileTime = Time.time + p.MslIntrvl;
            FireMissile(target, p.MissileID);
        }
        if (p.Has4Missile && Time.time >= Missile4Time && dist < p.MslRange && angle < p.MslAngle)
        {
            Missile4Time = Time.time + p.Msl4Intrvl;
            FireMissile(target, p.Missile4ID);
        }
    }

    /// <summary>
    /// Aims where the target will be when the bullet arrives, with a one-degree spread; with no
    /// target the bullet flies straight ahead and hits nothing.
    /// </summary>
    protected void FireTurret(Instrument target)
    {
        int id = MyProps.TurretID;
        float bulletSpeed = SampleBullet.Speed + Speed;
        Vector3 aim = transform.forward;
        if (target != null)
        {
            Vector3 targetPos = target.transform.position;
            float flight = (targetPos - transform.position).magnitude / bulletSpeed;
            aim = targetPos + target.transform.forward * target.Speed * flight - transform.position;
        }
        Quaternion rot = Quaternion.LookRotation(aim) * Quaternion.Euler(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
        SampleBullet.Fire(MyPilot, this, id, CommonDB.Missiles[id].Damage, Speed, transform.position + aim.normalized * 5f, rot, target, false);
    }

    protected void FireMissile(Instrument target, int missileID)
    {
        Quaternion rot = target == null ? transform.rotation : Quaternion.LookRotation(target.transform.position - transform.position);
        AbstractMissile missile = Instantiate(SampleMissile.gameObject, transform.position + rot * Vector3.forward * 5f, rot).GetComponent<AbstractMissile>();
        missile.FireMissile(MyPilot, this, Speed, target, this, missileID);
    }

    /// <summary>
    /// Smoke is attached once, when the unit first drops below half its hit points.
    /// </summary>
    public override void ApplyDamage(Pilot hitter, Instrument hitterIns, float damage, int missileIndex)
    {
        bool wasHealthy = Hitpoint >= 0.5f * MyProps.MaxHitpoint;
        base.ApplyDamage(hitter, hitterIns, damage, missileIndex);
        if (wasHealthy && !IsDead && Hitpoint < 0.5f * MyProps.MaxHitpoint)
            SpecialEffects.Me.PutFXOn(SpecialEffects.EffectName.SmokeBlack, transform);
    }
}
