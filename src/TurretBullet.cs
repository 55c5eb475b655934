/*
 * Fire, called on a template, spawns an active clone carrying the shot's data, plays a pitched
 * sound and schedules destruction after LifeTime. Each clone moves forward every physics step and,
 * in Strike mode, tests hits every TurretCheckPerFixedUpdate steps. AI rounds test only their goal
 * body; player rounds test living AI units of other teams. A hit shows feedback, applies damage
 * and destroys the round.
 */
using UnityEngine;

public class TurretBullet : MonoBehaviour
{
	public float LifeTime = 1f;

	public float Speed = 100f;

	public float HitRadius = 10f;

	private float Damage = 10f;

	private int TurretId;

	private Instrument GoalBody;

	private bool PlayerFiredMe;

	private int FixedUpdateChecker;

	private Pilot SenderPilot;

	private Instrument SenderInstrument;

	public void Fire(Pilot senderPilot, Instrument senderInstrument, int turretId, float damage, float initSpeed, Vector3 pos, Quaternion quat, Instrument goalBody, bool playerFiredMe)
	{
		TurretBullet bullet = Instantiate(gameObject, pos, quat).GetComponent<TurretBullet>();
		bullet.TurretId = turretId;
		// initSpeed adds to the prefab speed: 100 plus 50 gives 150.
		bullet.Speed += initSpeed;
		bullet.GoalBody = goalBody;
		bullet.Damage = damage;
		bullet.PlayerFiredMe = playerFiredMe;
		bullet.SenderPilot = senderPilot;
		bullet.SenderInstrument = senderInstrument;
		bullet.gameObject.SetActive(true);
		FixedUpdateChecker = 0;
		AudioSource audioSource = bullet.GetComponent<AudioSource>();
		if (audioSource != null)
		{
			audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
			audioSource.Play();
		}
		Destroy(bullet.gameObject, LifeTime);
	}

	private void FixedUpdate()
	{
		float fixedDeltaTime = Time.fixedDeltaTime;
		transform.position += transform.forward * Speed * fixedDeltaTime;
		if (GameManager.GameMode != GameMODE.Strike)
		{
			return;
		}
		FixedUpdateChecker++;
		// With an interval of 3, hits are tested on steps 3, 6, 9; at Speed 100 and 0.02 s steps
		// the round moves 6 units between tests.
		if (FixedUpdateChecker % GameManager.Me.TurretCheckPerFixedUpdate != 0)
		{
			return;
		}
		if (!PlayerFiredMe)
		{
			CheckBodyForHit(GoalBody);
			return;
		}
		foreach (AIAirForce aiAirForce in MissionManager.Me.AIAirForces)
		{
			// The first hit ends the search, so a round damages at most one unit.
			if (aiAirForce != null && !aiAirForce.IsDead && aiAirForce.MyPilot.Team != SenderPilot.Team && CheckBodyForHit(aiAirForce))
			{
				return;
			}
		}
		foreach (AIGroundForce aiGroundForce in MissionManager.Me.AIGroundForces)
		{
			if (aiGroundForce != null && !aiGroundForce.IsDead && aiGroundForce.MyPilot.Team != SenderPilot.Team && CheckBodyForHit(aiGroundForce))
			{
				break;
			}
		}
	}

	private bool CheckBodyForHit(Instrument goalBody)
	{
		if (goalBody != null && (transform.position - goalBody.transform.position).sqrMagnitude < HitRadius * HitRadius)
		{
			HitGoalBody(goalBody);
			return true;
		}
		return false;
	}

	public void HitGoalBody(Instrument goalBody)
	{
		// The player sees cracked glass; others get a spark moving at 80% of their speed.
		if (goalBody.GetComponent<Player>() != null)
		{
			GUIHitmanager.Me.HitTurret();
		}
		else
		{
			SpecialEffects.Me.ShowFXOn(SpecialEffects.EffectName.TurretSpark, goalBody.transform, goalBody.transform.forward * goalBody.Speed * 0.8f);
		}
		goalBody.ApplyDamage(SenderPilot, SenderInstrument, Damage, TurretId);
		Destroy(gameObject);
	}
}
