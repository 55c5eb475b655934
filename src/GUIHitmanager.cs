using UnityEngine;

public class GUIHitmanager : MonoBehaviour
{
	public static GUIHitmanager Me;

	public GUIHitEffect[] HitEffects;

	public GameObject BloodFade;

	public void HitTurret()
	{
		GUIHitEffect[] hitEffects = HitEffects;
		// The first inactive effect is used. If all are showing, this hit adds no crack but still
		// shakes the camera.
		foreach (GUIHitEffect gUIHitEffect in hitEffects)
		{
			if (!gUIHitEffect.gameObject.activeInHierarchy)
			{
				gUIHitEffect.gameObject.SetActive(value: true);
				gUIHitEffect.HitTurret();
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
		// The effects are enabled and then disabled so each one runs Awake and caches its
		// components before the first hit.
		GUIHitEffect[] hitEffects = HitEffects;
		foreach (GUIHitEffect gUIHitEffect in hitEffects)
		{
			gUIHitEffect.gameObject.SetActive(value: true);
		}
		GUIHitEffect[] hitEffects2 = HitEffects;
		foreach (GUIHitEffect gUIHitEffect2 in hitEffects2)
		{
			gUIHitEffect2.gameObject.SetActive(value: false);
		}
	}

	private void OnEnable()
	{
		BloodFade.SetActive(value: false);
	}

	private void Update()
	{
		if (GameManager.GameMode == GameMODE.Strike && Player.Me.Hitpoint < 0.3f * Player.Me.MyProps.MaxHitpoint && !BloodFade.activeInHierarchy)
		{
			BloodFade.SetActive(value: true);
		}
	}
}
