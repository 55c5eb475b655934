using UnityEngine;

/// <summary>
/// Base of every unit that fights: the player and each AI unit. Holds who flies it, its data,
/// health and speed, and reports hits and deaths to the mission.
/// </summary>
public abstract class Instrument : MonoBehaviour
{
    // A pilot from the start: the mission compares each new AI's team with the player's, which may spawn later.
    internal Pilot MyPilot = new Pilot("", "", 0, PILOT.Player);
    internal InstrumentProps MyProps;
    internal FORCE_KIND Kind;
    internal bool IsDead;
    internal float Hitpoint;
    internal float Speed;
    internal float Acceleration;
    internal OnlinePlayer MyOnlinePlayer;

    /// <summary>
    /// Revives the unit with full hit points. Speed is left to the caller, which knows the model.
    /// </summary>
    public virtual void ResetFromDataBase(FORCE_KIND kind, Pilot pilot, InstrumentProps props)
    {
        Kind = kind;
        MyPilot = pilot;
        MyProps = props;
        Hitpoint = props.MaxHitpoint;
        Acceleration = 0;
        IsDead = false;
    }

    public virtual void ApplyDamage(Pilot hitter, Instrument hitterIns, float damage, int missileIndex)
    {
        if (IsDead)
            return;
        Hitpoint -= damage;
        // Only the local player's hits give score and pop the HUD reticle.
        if (hitter != null && Player.Me != null && hitter == Player.Me.MyPilot)
            MissionManager.PlayerHitSth(damage);
        if (Hitpoint <= 0)
            Kill(hitter, hitterIns, missileIndex);
    }

    /// <summary>
    /// A dead unit cannot die twice, so each death reaches the mission once.
    /// </summary>
    public void Kill(Pilot killer, Instrument killerIns, int missileIndex)
    {
        if (!IsDead)
            OnDead(killer, killerIns, missileIndex);
    }

    public virtual void OnDead(Pilot killer, Instrument killerIns, int missileIndex)
    {
        IsDead = true;
        Hitpoint = 0;
        // Runs on the mission object, which stays active while this unit is switched off.
        MissionManager.Me.StartCoroutine(MissionManager.Me.SomeOneIsDead(MyPilot, killer, this, killerIns, missileIndex));
    }
}
