using UnityEngine;

/// <summary>
/// A unit on the ground or the sea: anti-air guns and ships. It stays where it was placed and
/// fires at the nearest enemy aircraft within its missile range and above its angle limit.
/// </summary>
public class AIGroundForce : AIForce
{
    public void ResetFromDataBase(Pilot pilot, InstrumentProps props)
    {
        ResetFromDataBase(FORCE_KIND.Ground, pilot, props);
        Speed = 0;
        transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Angles are measured from straight up, so 90 covers the whole sky and 180 everything.
    /// </summary>
    protected override void Act(float dt)
    {
        if (WeaponCheckDue())
            UseWeapons(NearestEnemy(MyProps.MslRange), transform.up);
    }

    public override void OnDead(Pilot killer, Instrument killerIns, int missileIndex)
    {
        base.OnDead(killer, killerIns, missileIndex);
        SpecialEffects.Me.ShowFXOn(SpecialEffects.EffectName.ExplosionHuge, transform);
        gameObject.SetActive(false);
    }
}
