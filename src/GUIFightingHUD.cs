/*
 * Runs the combat HUD in Strike mode: an eased aim reticle, one icon per AI unit, a goal arrow, a
 * secondary-ready label, lock beeps and a hit marker. Awake pools icons cloned from hidden
 * samples, and Update reuses them by index against MissionManager's force arrays.
 * ShowGUITargetOnAI places and colours one icon and sets the beep flags, which Update clears first
 * each frame and reads afterward to choose a sound. Update also feeds lock progress to guiDFC, and
 * the static Me lets PlayerHitSth flash the hit reticle.
 */
using System;
using UnityEngine;

public class GUIFightingHUD : MonoBehaviour
{
	public float Reticle2LerpSpeed = 2f;

	/// <summary>
	/// Set in Awake; PlayerHitSth reads it, so this HUD must have awakened first.
	/// </summary>
	public static GUIFightingHUD Me;

	public UISprite icnReticle1;

	public UISprite icnReticle2;

	public GUIDFC guiDFC;

	public GUITarget SampleAirTarget;

	public GUITarget SampleGroundTarget;

	public UILabel lblSecondaryReady;

	public Color colLocked;

	public Color colSecLocked;

	public Color colNotLocked;

	public Color colSupport;

	public AnimationCurve BlinkCurve;

	public AnimationCurve curvNameScale;

	public AnimationCurve curvNameAlpha;

	public UITexture texGoalIndic;

	public AudioSource AudDirectBeep;

	public AudioSource AudNoDirectBeep;

	/// <summary>
	/// Update indexes these by the positions in MissionManager's force arrays, so those arrays must
	/// not be longer than GameManager's maximum counts.
	/// </summary>
	private GUITarget[] iconAirTargets = new GUITarget[GameManager.MaxAIAirCount];

	private GUITarget[] iconGroundTargets = new GUITarget[GameManager.MaxAIGroundCount];

	private Vector2 DFCGUIRelative = Vector2.zero;

	private float IndicPosX = 0.5f;

	private float IndicPosY = 0.5f;

	/// <summary>
	/// Per-frame flags: DirectBeep when any enemy is fully locked, NoDirectBeep when an enemy lock
	/// is building.
	/// </summary>
	private bool DirectBeep;

	private bool NoDirectBeep;

	private void Awake()
	{
		Me = this;
		// Clones copy the inactive state, so each icon stays hidden until ShowGUITargetOnAI
		// activates it.
		SampleAirTarget.gameObject.SetActive(false);
		SampleGroundTarget.gameObject.SetActive(false);
		for (int i = 0; i < iconAirTargets.Length; i++)
		{
			iconAirTargets[i] = UnityEngine.Object.Instantiate(SampleAirTarget.gameObject, transform).GetComponent<GUITarget>();
			iconAirTargets[i].Initialize();
		}
		for (int j = 0; j < iconGroundTargets.Length; j++)
		{
			iconGroundTargets[j] = UnityEngine.Object.Instantiate(SampleGroundTarget.gameObject, transform).GetComponent<GUITarget>();
			iconGroundTargets[j].Initialize();
		}
		lblSecondaryReady.alpha = 0f;
		lblSecondaryReady.gameObject.SetActive(true);
		guiDFC.gameObject.SetActive(true);
		icnReticle1.transform.localScale = Vector3.zero;
		icnReticle1.gameObject.SetActive(true);
		icnReticle2.gameObject.SetActive(true);
	}

	private void Update()
	{
		DirectBeep = false;
		NoDirectBeep = false;
		if (GameManager.GameMode != GameMODE.Strike)
		{
			return;
		}
		float deltaTime = Time.deltaTime;
		// A point 100 units along the turret's forward, projected to screen pixels, marks where
		// the turret aims.
		Vector3 aimPoint = Player.Me.PlayerCamera.WorldToScreenPoint(Player.Me.MyWeapons.Turret.transform.position + Player.Me.MyWeapons.Turret.transform.forward * 100f);
        // Giving both opposite anchors one relative value pins the reticle at that screen
        // fraction; the lerp eases it toward the aim point.
        icnReticle2.leftAnchor.relative = icnReticle2.rightAnchor.relative = Mathf.Lerp(icnReticle2.rightAnchor.relative, aimPoint.x / Screen.width, Reticle2LerpSpeed * deltaTime);
        icnReticle2.topAnchor.relative = icnReticle2.bottomAnchor.relative = Mathf.Lerp(icnReticle2.topAnchor.relative, aimPoint.y / Screen.height, Reticle2LerpSpeed * deltaTime);
		for (int i = 0; i < MissionManager.Me.AIAirForces.Length; i++)
		{
			AIForce airForce = MissionManager.Me.AIAirForces[i];
			GUITarget airIcon = iconAirTargets[i];
			if (airForce == null || airForce.IsDead)
			{
				if (airIcon.gameObject.activeInHierarchy)
				{
					airIcon.gameObject.SetActive(false);
				}
			}
			else
			{
				ShowGUITargetOnAI(airIcon, airForce, isAir: true);
			}
		}
		for (int j = 0; j < MissionManager.Me.AIGroundForces.Length; j++)
		{
			AIForce groundForce = MissionManager.Me.AIGroundForces[j];
			GUITarget groundIcon = iconGroundTargets[j];
			if (groundForce == null || groundForce.IsDead)
			{
				if (groundIcon.gameObject.activeInHierarchy)
				{
					groundIcon.gameObject.SetActive(false);
				}
			}
			else
			{
				ShowGUITargetOnAI(groundIcon, groundForce, isAir: false);
			}
		}
		// Timer over interval, capped at 1, is the reload fraction; the label blinks once it
		// passes 0.99.
		if (Mathf.Min(1f, PlayerWeapons.Me.SecMissileTimer / PlayerWeapons.Me.SecInterval) > 0.99f)
		{
			lblSecondaryReady.alpha = BlinkCurve.Evaluate(Time.time);
		}
		else
		{
			lblSecondaryReady.alpha = 0f;
		}
		// A full lock wins: its beep plays and the other stops. The building-lock beep plays only
		// without a full lock, and both stop when neither flag is set; a sound already playing
		// keeps running.
		if (DirectBeep && !AudDirectBeep.isPlaying)
		{
			AudDirectBeep.Play();
			AudNoDirectBeep.Stop();
		}
		else if (NoDirectBeep && !DirectBeep && !AudNoDirectBeep.isPlaying)
		{
			AudDirectBeep.Stop();
			AudNoDirectBeep.Play();
		}
		else if (!DirectBeep && !NoDirectBeep)
		{
			AudDirectBeep.Stop();
			AudNoDirectBeep.Stop();
		}
		// For a live ground lock ShowPercent keeps its previous value.
		if (Player.Me.LockedEnemy == null || Player.Me.LockedEnemy.IsDead)
		{
			guiDFC.ShowPercent = 0f;
		}
		else if (Player.Me.LockedEnemy.Kind == FORCE_KIND.Air)
		{
			Vector3 lockedPoint = Player.Me.PlayerCamera.WorldToScreenPoint(Player.Me.LockedEnemy.transform.position);
			DFCGUIRelative = Vector2.Lerp(DFCGUIRelative, new Vector2(lockedPoint.x / Screen.width, lockedPoint.y / Screen.height), deltaTime);
			guiDFC.wdgMe.leftAnchor.relative = (guiDFC.wdgMe.rightAnchor.relative = DFCGUIRelative.x);
			guiDFC.wdgMe.topAnchor.relative = (guiDFC.wdgMe.bottomAnchor.relative = DFCGUIRelative.y);
			// Ramps from 0 to 1 between LockDuration and LockDuration plus DFCStartDuration: with
			// 2 and 1, LockTimePassed 2 gives 0, 2.5 gives 0.5, 3 gives 1.
			guiDFC.ShowPercent = Mathf.Clamp01((Player.Me.LockedEnemy.LockTimePassed - Player.Me.LockDuration - Player.Me.DFCStartDuration) / Player.Me.DFCStartDuration + 1f);
		}
		float indicRadius = 0.25f;
		// With no candidate enemy the arrow keeps its last position and alpha.
		if (MissionManager.IsOnlineOperation || MissionManager.RemainingEnemies == 0)
		{
			texGoalIndic.alpha = 0f;
		}
		else if (Player.Me.CandidatedEnemyTrans != null)
		{
			Vector3 goalPoint = Player.Me.PlayerCamera.WorldToScreenPoint(Player.Me.CandidatedEnemyTrans.position);
			// For points behind the camera (z < 0) the offset from centre is mirrored, so the arrow
			// points toward the side the target is on.
			float indicX = Mathf.Sign(goalPoint.z) * (goalPoint.x / Screen.width - 0.5f);
			float indicY = Mathf.Sign(goalPoint.z) * (goalPoint.y / Screen.height - 0.5f);
			float offsetLength = Mathf.Sqrt(indicX * indicX + indicY * indicY);
			// The offset keeps its direction but is capped at indicRadius: (0.3, 0.4), length 0.5,
			// becomes (0.15, 0.2), placed at (0.65, 0.7).
			indicX = indicX / offsetLength * Mathf.Min(offsetLength, indicRadius) + 0.5f;
			indicY = indicY / offsetLength * Mathf.Min(offsetLength, indicRadius) + 0.5f;
			IndicPosX = Mathf.Lerp(IndicPosX, indicX, 5f * Time.deltaTime);
			IndicPosY = Mathf.Lerp(IndicPosY, indicY, 5f * Time.deltaTime);
			texGoalIndic.leftAnchor.relative = texGoalIndic.rightAnchor.relative = IndicPosX;
			texGoalIndic.topAnchor.relative = texGoalIndic.bottomAnchor.relative = IndicPosY;
			// Behind the camera the arrow is fully shown; in front it fades in from the radius to
			// twice it, so it vanishes as the target nears the centre.
			if (goalPoint.z < 0f)
			{
				texGoalIndic.alpha = 1f;
			}
			else
			{
				texGoalIndic.alpha = Mathf.Clamp01(offsetLength / indicRadius - 1f);
			}
		}
        icnReticle1.transform.localScale = Vector3.Lerp(icnReticle1.transform.localScale, Vector3.zero, 8f * deltaTime);
		icnReticle1.alpha = Mathf.Lerp(icnReticle1.alpha, 0f, 8f * deltaTime);
	}

	public static void PlayerHitSth()
	{
		Me.icnReticle1.transform.localScale = Vector3.one;
		Me.icnReticle1.alpha = 1f;
	}

	/// <summary>
	/// Air units are projected from their fighter's position, ground units from their own
	/// transform.
	/// </summary>
	private void ShowGUITargetOnAI(GUITarget iconTarget, AIForce aiForce, bool isAir)
	{
		Vector3 screenPoint = Vector3.zero;
		if (isAir)
		{
			screenPoint = Player.Me.PlayerCamera.WorldToScreenPoint(((AIAirForce)aiForce).MyFighter.transform.position);
		}
		else
		{
			screenPoint = Player.Me.PlayerCamera.WorldToScreenPoint(aiForce.transform.position);
		}
		aiForce.IsInsight = false;
		bool isAlly = aiForce.MyPilot.Team == Player.Me.MyPilot.Team;
		// Allied units have their lock effect hidden; only enemies show it and their lock progress.
		if (isAlly && iconTarget.effLock.gameObject.activeInHierarchy)
		{
			iconTarget.effLock.gameObject.SetActive(false);
		}
		else if (!isAlly)
		{
			if (!iconTarget.effLock.gameObject.activeInHierarchy)
			{
				iconTarget.effLock.gameObject.SetActive(true);
			}
			// Lock progress as a fraction of LockDuration, unclamped, so it can exceed 1.
			iconTarget.effLock.Percent = aiForce.LockTimePassed / Player.Me.LockDuration;
		}
		// Positive z means in front of the camera; otherwise the icon stays active but is parked
		// off screen at -1.
		if (screenPoint.z > 0f)
		{
			iconTarget.prgsHealth.value = aiForce.Hitpoint / aiForce.MyProps.MaxHitpoint;
			if (!iconTarget.gameObject.activeInHierarchy)
			{
				iconTarget.gameObject.SetActive(true);
			}
			float relX = screenPoint.x / Screen.width;
			float relY = screenPoint.y / Screen.height;
			float distance = (aiForce.transform.position - Player.Me.transform.position).magnitude;
			// Radar range of the player's fighter times 100 gives the icon display distance in
			// world units.
			CommonDB.FighterData fighterData = CommonDB.Fighters[Player.Me.MyOnlinePlayer.sharedData.fighter];
			iconTarget.wdgMe.leftAnchor.relative = (iconTarget.wdgMe.rightAnchor.relative = relX);
			iconTarget.wdgMe.topAnchor.relative = (iconTarget.wdgMe.bottomAnchor.relative = relY);
			iconTarget.lblDistant.text = Dist2string(distance);
			iconTarget.lblName.text = aiForce.MyPilot.Name;
			if (0.05f < relX && relX < 0.95f && 0.05f < relY && relY < 0.95f)
			{
				aiForce.IsInsight = true;
			}
			if (distance < (float)fighterData.Radar * 100f)
			{
				if (!iconTarget.icnMain.gameObject.activeInHierarchy)
				{
					iconTarget.icnMain.gameObject.SetActive(true);
				}
			}
			else if (iconTarget.icnMain.gameObject.activeInHierarchy)
			{
				iconTarget.icnMain.gameObject.SetActive(false);
			}
			// 1 at the radar edge and larger when closer: radar 20 at distance 1000 gives 2.
			float radarRatio = (float)fighterData.Radar * 100f / distance;
			iconTarget.lblName.transform.localScale = Vector3.one * curvNameScale.Evaluate(radarRatio);
			iconTarget.lblName.alpha = curvNameAlpha.Evaluate(radarRatio);
			if (isAlly)
			{
				if (iconTarget.icnLocked.gameObject.activeInHierarchy)
				{
					iconTarget.icnLocked.gameObject.SetActive(false);
				}
				iconTarget.icnGrad.color = iconTarget.lblName.effectColor = iconTarget.icnMain.color = iconTarget.lblDistant.color = colSupport;
				iconTarget.icnGrad.alpha = 0.8f;
			}
			else
			{
				iconTarget.icnGrad.color = iconTarget.lblName.effectColor = colLocked;
				iconTarget.icnGrad.alpha = 0.8f;
				// Below a full lock an enemy shows the secondary-lock colour, or else the
				// not-locked colour with the distance blinking while a lock builds within
				// LockRange.
				if (aiForce.LockTimePassed < Player.Me.LockDuration)
				{
					if (iconTarget.icnLocked.gameObject.activeInHierarchy)
					{
						iconTarget.icnLocked.gameObject.SetActive(false);
					}
					if (aiForce.SecLockTimePassed > 0f)
					{
						iconTarget.icnMain.color = colSecLocked;
						iconTarget.lblDistant.color = colSecLocked;
					}
					else
					{
						iconTarget.icnMain.color = colNotLocked;
						iconTarget.lblDistant.color = colNotLocked;
						iconTarget.lblDistant.alpha = 1f;
						if (aiForce.LockTimePassed > 0.01f)
						{
							NoDirectBeep = true;
							iconTarget.lblDistant.alpha = BlinkCurve.Evaluate(Time.time);
						}
						Vector3 offset = aiForce.transform.position - Player.Me.transform.position;
						if (offset.sqrMagnitude > Player.Me.MyWeapons.LockRange * Player.Me.MyWeapons.LockRange)
						{
							iconTarget.lblDistant.alpha = 1f;
						}
					}
				}
				else
				{
					DirectBeep = true;
					iconTarget.icnMain.color = colLocked;
					iconTarget.lblDistant.color = colLocked;
					if (!iconTarget.icnLocked.gameObject.activeInHierarchy)
					{
						iconTarget.icnLocked.gameObject.SetActive(true);
					}
				}
			}
		}
		else
		{
			iconTarget.wdgMe.leftAnchor.relative = (iconTarget.wdgMe.rightAnchor.relative = -1f);
			iconTarget.wdgMe.topAnchor.relative = (iconTarget.wdgMe.bottomAnchor.relative = -1f);
		}
	}

	private string Dist2string(float dist)
	{
		// N0 rounds to a whole number with the current culture's group separators, so 12345.6
		// shows as 12,346 under en-US.
		return $"{dist:N0}";
	}
}
