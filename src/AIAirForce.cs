using UnityEngine;

/// <summary>
/// An aircraft that is not the local player. A bot (PILOT.AI) patrols, engages the nearest enemy
/// and evades missiles on its own; a wingman keeps a support position beside the player until an
/// enemy comes in range. A remote human (PILOT.Human) follows GoalPos and fires when Shoot is
/// called from the network.
/// </summary>
public class AIAirForce : AIForce
{
    public AIFighter MyFighter;
    public Transform[] SparkPositions;

    internal SupportPosition MySupportPos;
    internal Vector3 GoalPos;

    Instrument Target;
    bool Engaging;
    float StateEnd, EvadeTime, EvadeEnd, EvadeSide;
    Vector3 PatrolPos;

    public void ResetFromDataBase(Pilot pilot, InstrumentProps props)
    {
        ResetFromDataBase(FORCE_KIND.Air, pilot, props);
        MyFighter.SetSkin(props.UID);
        MyFighter.NormalSpeed = (float)CommonDB.Fighters[props.UID].Speed * 0.1f;
        Speed = MyFighter.NormalSpeed;
        GoalPos = transform.position;
        // A new aircraft faces the player: enemies come at it and wingmen fly along with it.
        transform.rotation = Quaternion.LookRotation(Player.Me.transform.position - transform.position);
        Target = null;
        Engaging = true;
        StateEnd = Time.time + props.EngageDur;
        EvadeTime = Time.time + props.EvadeIntrvl;
        EvadeEnd = 0;
        // Wingmen of an offline mission take the first free place beside the player.
        if (!MissionManager.IsOnlineOperation && pilot.Team == Player.Me.MyPilot.Team)
            foreach (SupportPosition pos in Player.Me.SupportPositions)
                if (pos.Occupy(this))
                    break;
    }

    protected override void Act(float dt)
    {
        if (MyPilot.PilotMode == PILOT.Human)
        {
            // Network positions come a few times a second; the gap is closed within half a second.
            Vector3 toGoal = GoalPos - transform.position;
            if (toGoal.sqrMagnitude > 1f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(toGoal), MyFighter.SatRotationSpeed * dt);
            transform.position = Vector3.MoveTowards(transform.position, GoalPos, Mathf.Max(Speed, toGoal.magnitude * 2f) * dt);
            return;
        }

        InstrumentProps p = MyProps;
        // Patrol and engage take turns for PatrolDur and EngageDur seconds.
        if (Time.time > StateEnd)
        {
            Engaging = !Engaging;
            StateEnd = Time.time + (Engaging ? p.EngageDur : p.PatrolDur);
            PatrolPos = Player.Me.transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-0.2f, 0.2f), Random.Range(-1f, 1f)) * 300f;
        }

        bool check = WeaponCheckDue();
        if (check)
        {
            Target = NearestEnemy(MySupportPos != null ? p.MslRange : Mathf.Infinity);
            if (p.CanEvade && Time.time >= EvadeTime && IsTracked())
            {
                EvadeTime = Time.time + p.EvadeIntrvl;
                EvadeEnd = Time.time + 2f;
                EvadeSide = Random.Range(0, 2) * 2 - 1;
                Evade();
            }
        }

        Vector3 goal;
        float desSpeed = MyFighter.NormalSpeed;
        if (Time.time < EvadeEnd)
            goal = transform.position + (transform.right * EvadeSide + transform.forward) * 100f;
        else if (MySupportPos != null && Target == null)
        {
            // Aims a little ahead of the support place, matching the player's speed and closing
            // the distance along the way.
            goal = MySupportPos.transform.position + Player.Me.transform.forward * 50f;
            float behind = Vector3.Dot(MySupportPos.transform.position - transform.position, transform.forward);
            desSpeed = Mathf.Max(0.5f * MyFighter.NormalSpeed, Player.Me.Speed + Mathf.Clamp(behind * 0.5f, -10f, 20f));
        }
        else if (Target != null && (Engaging || MySupportPos != null))
            goal = Target.transform.position;
        else
            goal = PatrolPos;
        Fly(goal, desSpeed, dt);

        if (check && !IsDead)
            UseWeapons(Target, transform.forward);
    }

    /// <summary>
    /// Turns toward goal at most SatRotationSpeed degrees per second, climbs away from the ground,
    /// levels under the ceiling and turns back at the edge of the map.
    /// </summary>
    void Fly(Vector3 goal, float desSpeed, float dt)
    {
        Vector3 pos = transform.position;
        Vector3 dir = goal - pos;
        float ground = LevelManager.Me.TerrainY(pos);
        float edge = LevelManager.Me.TerrainSize;
        if (Mathf.Abs(pos.x) > edge || Mathf.Abs(pos.z) > edge)
            dir = new Vector3(-pos.x, 0, -pos.z);
        if (pos.y < ground + 30f)
            dir.y = dir.magnitude;
        else if (pos.y > LevelManager.Me.MaxAltitude && dir.y > 0)
            dir.y = 0;
        if (dir.sqrMagnitude > 1f)
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), MyFighter.SatRotationSpeed * dt);
        Acceleration = Mathf.Clamp(desSpeed - Speed, -MyFighter.BrakeAcc, MyFighter.Acceleration);
        Speed += Acceleration * dt;
        transform.position += transform.forward * Speed * dt;
        if (transform.position.y < ground)
            Kill(null, null, -1);
    }

    bool IsTracked()
    {
        foreach (GameObject missileObj in GameObject.FindGameObjectsWithTag("Missile"))
            if (missileObj.GetComponent<AbstractMissile>().GoalBody == this)
                return true;
        return false;
    }

    /// <summary>
    /// Drops flares: every missile homing on this aircraft loses its goal, as the player's do.
    /// </summary>
    void Evade()
    {
        foreach (GameObject missileObj in GameObject.FindGameObjectsWithTag("Missile"))
        {
            AbstractMissile missile = missileObj.GetComponent<AbstractMissile>();
            if (missile.GoalBody == this)
                missile.GoalBody = null;
        }
        SpecialEffects.Me.ShowFXOn(SpecialEffects.EffectName.Flare, transform, transform.forward * Speed);
    }

    /// <summary>
    /// A shot reported by the network; slots as PlayerWeapons sends them: 1 gun, 2 primary
    /// missile, 3 secondary missile, 4 flares. target may be null.
    /// </summary>
    public void Shoot(Instrument target, int slot)
    {
        if (slot == 1)
            FireTurret(target);
        else if (slot == 2)
            FireMissile(target, MyProps.MissileID);
        else if (slot == 3)
            FireMissile(target, MyProps.Missile4ID);
        else if (slot == 4)
            Evade();
    }

    public override void OnDead(Pilot killer, Instrument killerIns, int missileIndex)
    {
        base.OnDead(killer, killerIns, missileIndex);
        if (MySupportPos != null)
            MySupportPos.UnOccupy();
        SpecialEffects.Me.ShowFXOn(SpecialEffects.EffectName.ExplosionBig, transform);
        gameObject.SetActive(false);
    }
}
