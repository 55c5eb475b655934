/*
 * Serializable property set for one unit type: identity, hit points, weapon ids, which weapons and
 * evasion it has, firing and behaviour intervals, and firing angles and ranges. The constructor
 * copies each argument into its field, with turretID, missileID and missile4ID going to TurretID,
 * MissileID and Missile4ID.
 */
using System;

[Serializable]
public class InstrumentProps
{
	public int UID;

	/// <summary>
	/// Divisor for the health fractions shown in the HUD and the 30% blood-fade threshold.
	/// </summary>
	public float MaxHitpoint;

	public int TurretID;

	public int MissileID;

	public int Missile4ID;

	public float PatrolDur;

	public float EngageDur;

	public bool HasTurret;

	public bool HasMissile;

	public bool Has4Missile;

	public bool CanEvade;

	public bool HasAA;

	public float TurrIntrvl;

	public float MslIntrvl;

	public float Msl4Intrvl;

	public float EvadeIntrvl;

	public float AAIntrvl;

	public float TurrAngle;

	public float MslAngle;

	public float TurrRange;

	public float MslRange;

	/// <summary>
	/// Arguments are positional and many adjacent ones share a type, so swapping two floats or two
	/// bools goes unnoticed.
	/// </summary>
	public InstrumentProps(int UID, float MaxHitpoint, int turretID, int missileID, int missile4ID, float PatrolDur, float EngageDur, bool HasTurret, bool HasMissile, bool Has4Missile, bool CanEvade, bool HasAA, float TurrIntrvl, float MslIntrvl, float Msl4Intrvl, float EvadeIntrvl, float AAIntrvl, float TurrAngle, float MslAngle, float TurrRange, float MslRange)
	{
		this.UID = UID;
		this.MaxHitpoint = MaxHitpoint;
		TurretID = turretID;
		MissileID = missileID;
		Missile4ID = missile4ID;
		this.PatrolDur = PatrolDur;
		this.EngageDur = EngageDur;
		this.HasTurret = HasTurret;
		this.HasMissile = HasMissile;
		this.Has4Missile = Has4Missile;
		this.CanEvade = CanEvade;
		this.HasAA = HasAA;
		this.TurrIntrvl = TurrIntrvl;
		this.MslIntrvl = MslIntrvl;
		this.Msl4Intrvl = Msl4Intrvl;
		this.EvadeIntrvl = EvadeIntrvl;
		this.AAIntrvl = AAIntrvl;
		this.TurrAngle = TurrAngle;
		this.MslAngle = MslAngle;
		this.TurrRange = TurrRange;
		this.MslRange = MslRange;
	}
}
