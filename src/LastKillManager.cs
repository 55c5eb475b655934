/*
 * Plays a short slow-motion replay of a kill through a separate camera. Other code calls the
 * static StartEffect through the instance stored in Awake. StartEffect picks one of three shots at
 * random and places the camera. It also picks one curve from each FOV and angle array, sets an end
 * time on the unscaled clock and shows the camera. While that end time is ahead, FixedUpdate
 * drives the game speed from a curve and keeps re-aiming the camera. After it passes, FixedUpdate
 * hides the camera and restores normal speed.
 */
using System;
using UnityEngine;

public class LastKillManager : MonoBehaviour
{
	public static LastKillManager Me;

	public Camera LastKillCamera;
	public AnimationCurve CameraAnimation;
	public AnimationCurve TimeScaleAnimation;
	public AnimationCurve[] CameraFOVAnimations;
	public AnimationCurve[] CameraXAngleAnimations;
	public AnimationCurve[] CameraYAngleAnimations;
	public float AnimationDuration;
	float AnimationEndTime;
	float InitFixedDeltaTime;
	float InitCameraFOV;
	enum Effect { BackOfPlane, FrontPos, EnemyPlayer };
	Instrument GoalBody;
	Effect MyEffect;
	int FOVIdx;
	int XAngleIdx;
	int YAngleIdx;
	public float MaxAngle = 5f;

	void Awake()
	{
		Me = this;
		// Base physics step that gets scaled during the replay, e.g. a time scale of 0.25 gives a
		// step of 0.005.
		InitFixedDeltaTime = 0.02f;
		InitCameraFOV = LastKillCamera.fieldOfView;
		// Unscaled time is never negative, so FixedUpdate stays in its idle branch until
		// StartEffect sets a real end time.
		AnimationEndTime = -1f;
	}

	void OnDisable()
	{
		// Disabling the manager mid-replay would otherwise leave the whole game slowed.
		Time.timeScale = 1f;
	}

	void FixedUpdate()
	{
		if (AnimationEndTime > Time.unscaledTime)
		{
			// Progress runs from 0 to 1 over the replay: with duration 2 and end time 10, at time
			// 9.5 it is 1 - 0.5/2 = 0.75.
			float animProgress = 1f - (AnimationEndTime - Time.unscaledTime) / AnimationDuration;
			Time.timeScale = TimeScaleAnimation.Evaluate(animProgress);
			// Scaling the step with the time scale keeps the number of physics steps per real
			// second unchanged.
			Time.fixedDeltaTime = InitFixedDeltaTime * Time.timeScale;
		}
		else{
			if (LastKillCamera.gameObject.activeInHierarchy)
			{
				LastKillCamera.gameObject.SetActive(false);
				// The replay is over: normal game speed and physics step come back.
				Time.timeScale = 1f;
				Time.fixedDeltaTime = InitFixedDeltaTime;
			}
			return;
		}

		float animProgress2 = 1f - (AnimationEndTime - Time.unscaledTime) / AnimationDuration;
		switch (MyEffect)
		{
			case Effect.BackOfPlane:
				LastKillCamera.transform.position = Player.Me.PlayerCamera.transform.position;
				LastKillCamera.transform.rotation = Quaternion.LookRotation(GoalBody.transform.position - LastKillCamera.transform.position);
				LastKillCamera.fieldOfView = Player.Me.FighterCamera.fieldOfView * CameraFOVAnimations[FOVIdx].Evaluate(animProgress2);
				// Curve values times MaxAngle give a wobble in degrees around the aim, e.g. 0.5 ×
				// 5 = 2.5°.
				LastKillCamera.transform.Rotate(CameraXAngleAnimations[XAngleIdx].Evaluate(animProgress2) * MaxAngle, CameraYAngleAnimations[YAngleIdx].Evaluate(animProgress2) * MaxAngle, 0, Space.Self);
				break;
			case Effect.FrontPos:
				// This shot keeps the position chosen at start and only turns to follow the
				// target.
				LastKillCamera.transform.LookAt(GoalBody.transform.position);
				LastKillCamera.fieldOfView = Player.Me.FighterCamera.fieldOfView * CameraFOVAnimations[FOVIdx].Evaluate(animProgress2);
				LastKillCamera.transform.Rotate(CameraXAngleAnimations[XAngleIdx].Evaluate(animProgress2) * MaxAngle, CameraYAngleAnimations[YAngleIdx].Evaluate(animProgress2) * MaxAngle, 0, Space.Self);
				break;
			case Effect.EnemyPlayer:
				// The camera sits 30 units past the target, on the line from a point 50 units
				// behind the player, so the target stays between camera and player.
				LastKillCamera.transform.position = GoalBody.transform.position + (GoalBody.transform.position - (Player.Me.transform.position - Player.Me.transform.forward * 50f)).normalized * 30f;
				LastKillCamera.transform.rotation = Quaternion.LookRotation(GoalBody.transform.position - LastKillCamera.transform.position);
				LastKillCamera.fieldOfView = Player.Me.FighterCamera.fieldOfView * CameraFOVAnimations[FOVIdx].Evaluate(animProgress2);
				LastKillCamera.transform.Rotate(CameraXAngleAnimations[XAngleIdx].Evaluate(animProgress2) * MaxAngle, CameraYAngleAnimations[YAngleIdx].Evaluate(animProgress2) * MaxAngle, 0, Space.Self);
				break;
		}
	}

	public static void StartEffect(Instrument goalBody)
	{
		// The integer Range excludes its maximum, giving 0, 1 or 2 to match the three shots.
		Me.MyEffect = (Effect)UnityEngine.Random.Range(0, 3);

		ZenrilorDebug.Log(Me.MyEffect.ToString());

		Me.GoalBody = goalBody;
		var lastKillCamera = Me.LastKillCamera;
		// The unscaled clock is used so the slow motion doesn't stretch the replay's length.
		Me.AnimationEndTime = Time.unscaledTime + Me.AnimationDuration;
		switch (Me.MyEffect)
		{
			case Effect.BackOfPlane:
				lastKillCamera.transform.position = Player.Me.FighterCamera.transform.position;
				lastKillCamera.transform.rotation = Quaternion.LookRotation(goalBody.transform.position - lastKillCamera.transform.position);
				break;
			case Effect.FrontPos:
				// The camera is placed ahead of the target by its speed times 1 to 5, plus up to
				// 20 units of random offset, never below it.
				lastKillCamera.transform.position = goalBody.transform.position
													+ goalBody.transform.forward * goalBody.Speed * (UnityEngine.Random.Range(1f, 5f))
													+ new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(-1f, 1f)) * 20f;
				lastKillCamera.transform.rotation = Quaternion.LookRotation(goalBody.transform.position - lastKillCamera.transform.position);
				break;
			case Effect.EnemyPlayer:
				lastKillCamera.transform.position = goalBody.transform.position 
													+ (goalBody.transform.position - (Player.Me.transform.position - Player.Me.transform.forward * 50f)).normalized * 30;
				lastKillCamera.transform.rotation = Quaternion.LookRotation(goalBody.transform.position - lastKillCamera.transform.position);
				break;
		}

		// Each curve array needs at least one entry, since FixedUpdate indexes it with the chosen
		// value.
		Me.FOVIdx = UnityEngine.Random.Range(0, Me.CameraFOVAnimations.Length);
		Me.XAngleIdx = UnityEngine.Random.Range(0, Me.CameraXAngleAnimations.Length);
		Me.YAngleIdx = UnityEngine.Random.Range(0, Me.CameraYAngleAnimations.Length);
		lastKillCamera.gameObject.SetActive(true);
	}
}
