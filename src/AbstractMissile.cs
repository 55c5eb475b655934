/*
 * Flies a missile in two phases. FireMissile configures it from its CommonDB entry, and the
 * missile then drifts at the launcher's speed until OnlineDuration passes. MakeOnline then turns
 * on smoke, light and sound, and the missile homes on GoalBody with a random wobble. Only in
 * Strike mode, and only on every MissileCheckPerFixedUpdate-th physics step, does it test for
 * terrain impact and target proximity. A hit applies damage and effects, and the missile is
 * destroyed on a hit, on terrain, or once Lifetime has run out after it went online.
 */
using UnityEngine;

public class AbstractMissile : MonoBehaviour
{
	public ParticleSystem EffSmoke, EffLight;
	public GameObject SampleExplosion;
	public float Acceleration = 50;
	public float Lifetime = 5;
	public float OnlineDuration = 1;
	private float Damage;
	private float MaxSpeed;
	private float SatDirection;
	private float FighterSpeed;
	private float OnlineTime;
	private bool IsOnline;
	public float MisAlignAmount = 1f;
	public float ExplosionRadius = 10;
	private int MissileID = -1;
	public AudioSource AudMain, AudRelease, AudBeep;

	public GameObject[] MissileModelsNear, MissileModelsFar;

	private void Awake()
	{
		EffSmoke.gameObject.SetActive(false);
		EffLight.gameObject.SetActive(false);
	}

	/// <summary>
	/// missileID indexes CommonDB.Missiles, MissileModelsNear and MissileModelsFar, so it must be
	/// valid in all three.
	/// </summary>
	public void FireMissile(Pilot senderPilot, Instrument senderInstrument, float fighterSpeed, Instrument goalBody, Instrument sender, int missileID)
	{
		MissileID = missileID;
		CommonDB.MissileData m = CommonDB.Missiles[missileID];
		Damage = m.Damage;
		MaxSpeed = m.Speed;
		SatDirection = m.Tracking;

		MissileModelsNear[missileID].SetActive(true);

		Speed = FighterSpeed = fighterSpeed;
		// MaxSpeed is the table speed on top of the launch speed: a table speed of 200 fired at 50
		// starts at 50 and caps at 250.
		MaxSpeed += FighterSpeed;
		GoalBody = goalBody;

		OnlineTime = Time.time + OnlineDuration;
		SenderPilot = senderPilot;
		SenderInstrument = senderInstrument;
		gameObject.SetActive(true);

		// With a target the beep plays; without one, the release sound plays only when the sender
		// is a Player.
		if (AudBeep != null && goalBody != null)
		{
			AudBeep.Play();
		}
		else if (AudRelease != null && sender as Player != null)
		{
			AudRelease.Play();
		}

		ParticleSystem.EmissionModule emit = EffSmoke.emission;
		float rate = emit.rateOverTime.constant;
		// Smoke emission scales with the quality level: level 1 keeps the rate, level 3 doubles
		// it, and level 0 halves it.
		emit.rateOverTime = rate * (1 + (QualitySettings.GetQualityLevel() - 1) * 0.5f);
	}

	float Speed;
	internal Instrument GoalBody;
	Pilot SenderPilot;
	Instrument SenderInstrument;
	Vector3 MisAlignNoise = Vector3.zero;

	int FixedUpdateChecker;

	void FixedUpdate()
	{
		float dt = Time.fixedDeltaTime;

		// Only For Player Weapon
		bool CheckIt = true;
		FixedUpdateChecker++;
		// Outside Strike mode CheckIt is always false, so no terrain or proximity tests run there.
		if (GameManager.GameMode != GameMODE.Strike || (FixedUpdateChecker % GameManager.Me.MissileCheckPerFixedUpdate) != 0)
		{
			CheckIt = false;
		}

		if (IsOnline)
		{
			if (CheckIt && transform.position.y < LevelManager.Me.TerrainY(transform.position))
			{
				DestroyMissile();
				return;
			}

			// The wobble is a random walk in Euler degrees that is pulled back toward zero each
			// step, so it stays small.
			MisAlignNoise += new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * MisAlignAmount * dt;
			MisAlignNoise = Vector3.Lerp(MisAlignNoise, Vector3.zero, dt);
			// With a target, the missile turns at most SatDirection degrees per second toward it
			// plus the wobble; without one, the wobble compounds onto its heading.
			Quaternion Miss = Quaternion.Euler(MisAlignNoise);

			// Rotation Towards
			if (GoalBody != null)
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(GoalBody.transform.position - transform.position) * Miss, SatDirection * dt);
			else
				transform.rotation *= Miss;

			// Move Towards
			Speed = Mathf.Min(Speed + Acceleration * dt, MaxSpeed);
			transform.position += transform.forward * Speed * dt;

			// if close enough
			if (CheckIt && GoalBody != null)
			{
				// The test compares squared distances: with ExplosionRadius 10, the target must be
				// under 100 squared units away.
				if ((GoalBody.transform.position - transform.position).sqrMagnitude < (ExplosionRadius * ExplosionRadius))
				{
					GoalBody.ApplyDamage(SenderPilot, SenderInstrument, Damage, MissileID);
					// Effects
					if (GoalBody.GetComponent<Player>() != null)
					{
						SpecialEffects.Me.ShowFXOn(SpecialEffects.EffectName.ExplosionSmallPlayer, GoalBody.transform, GoalBody.transform.forward * GoalBody.Speed * 0.3f);
						GUIHitmanager.Me.HitMissile();
					}
					else
					{
						SpecialEffects.Me.ShowFXOn(SpecialEffects.EffectName.ExplosionSmall, GoalBody.transform, GoalBody.transform.forward * GoalBody.Speed * 0.3f);
					}
					DestroyMissile();
				}
				// Once the target is more than 90 degrees off the nose, the lock is dropped for
				// good.
				if (Vector3.Angle(transform.forward, GoalBody.transform.position - transform.position) > 90)
				{
					GoalBody = null;
				}
			}

			//at the end of Life
			if (Time.time > Lifetime + OnlineTime)
			{
				// Lifetime counts from going online, not from launch.
				DestroyMissile();
			}
		}
		else
		{
			if (Time.time > OnlineTime)
			{
				MakeOnline();
			}
			else
			{
				// Before going online the missile keeps the launcher's speed and sinks along its
				// local down at 0.4 units per second.
				transform.position += (transform.forward * FighterSpeed + transform.up * -0.4f) * dt;
			}
		}
	}

	void MakeOnline()
	{
		IsOnline = true;
		// Only active children are moved to the Default layer.
		foreach (Transform t in transform.GetComponentsInChildren<Transform>(false))
		{
			t.gameObject.layer = LayerMask.NameToLayer("Default");
		}
		EffSmoke.gameObject.SetActive(true);
		EffLight.gameObject.SetActive(true);
		AudMain.pitch = UnityEngine.Random.Range(0.5f, 1.5f);
		AudMain.Play();

		MissileModelsNear[MissileID].SetActive(false); MissileModelsFar[MissileID].SetActive(true);
	}

	void DestroyMissile()
	{
		// Detaching the smoke and stopping its emission keeps the trail visible for five seconds
		// after the missile is gone.
		EffSmoke.transform.SetParent(null);
		ParticleSystem.EmissionModule m = EffSmoke.emission;
		m.rate = 0;
		Destroy(EffSmoke.gameObject, 5);
		Destroy(gameObject);
	}

}
