/*
 * Routes player damage to screen effects: HitTurret starts the first idle effect from the pool and
 * sets camera shake, HitMissile sets stronger shake, and Update turns the blood fade on below 30%
 * health.
 */
using UnityEngine;

public class GUIHitmanager : MonoBehaviour
{
	public static GUIHitmanager Me;

	public GUIHitEffect[] HitEffects;

	public GameObject BloodFade;

	public void HitTurret()
	{
		// If every effect is active, no new mark appears but the shake still applies.
		foreach (GUIHitEffect hitEffect in HitEffects)
		{
			if (!hitEffect.gameObject.activeInHierarchy)
			{
				hitEffect.gameObject.SetActive(true);
				hitEffect.HitTurret();
				break;
			}
		}
		Player.Me.CamHitNoise = 0.006f;
	}

	public void HitMissile()
	{
		Player.Me.CamHitNoise = 0.02f;
	}

	private void Awake()
	{
		Me = this;
		// Turning each effect on then off runs its Awake before first use.
		foreach (GUIHitEffect hitEffect in HitEffects)
		{
			hitEffect.gameObject.SetActive(true);
		}
		foreach (GUIHitEffect hitEffect in HitEffects)
		{
			hitEffect.gameObject.SetActive(false);
		}
	}

	private void OnEnable()
	{
		BloodFade.SetActive(false);
	}

	private void Update()
	{
		if (GameManager.GameMode == GameMODE.Strike && Player.Me.Hitpoint < 0.3f * Player.Me.MyProps.MaxHitpoint && !BloodFade.activeInHierarchy)
		{
			BloodFade.SetActive(true);
		}
	}
}
