/*
 * One kill-feed entry: Initialize activates it, sets killer and victim names, colours each side by
 * whether its team matches the player's, and picks a missile sprite or "none" for a negative
 * index. Update eases the item toward DesPos and scales it by curveScale over its lifetime.
 */
using UnityEngine;

public class GUIKillItem : MonoBehaviour
{
	public UILabel lblKiller;

	public UISprite gradKiller;

	public UILabel lblKilled;

	public UISprite gradKilled;

	public UISprite iconMissile;

	public Color colOurTeam;

	public Color colEnemyTeam;

	public float Duration = 10f;

	public AnimationCurve curveScale;

	private float StartTime;

	internal Vector3 DesPos;

	private Vector3 vecUnity = new Vector3(1f, 1f, 1f);

	private void Update()
	{
		// Unscaled time lets the kill feed expire during a pause. At progress > 1, 10 seconds by
		// default, the item hides itself.
		float progress = (Time.unscaledTime - StartTime) / Duration;
		if (progress > 1f)
		{
			gameObject.SetActive(false);
		}
		transform.localPosition = Vector3.Lerp(transform.localPosition, DesPos, 5f * Time.deltaTime);
		transform.localScale = vecUnity * curveScale.Evaluate(progress);
	}

	public void Initialize(int killerTeam, string killerName, int killedTeam, string killedName, int missileIndex)
	{
		gameObject.SetActive(true);
		if (missileIndex < 0)
		{
			iconMissile.spriteName = "none";
		}
		else
		{
			iconMissile.spriteName = $"Missile {CommonDB.Missiles[missileIndex].SprNo}";
		}
		lblKiller.text = killerName;
		lblKilled.text = killedName;
		gradKiller.color = ((Player.Me.MyPilot.Team == killerTeam) ? colOurTeam : colEnemyTeam);
		gradKilled.color = ((Player.Me.MyPilot.Team == killedTeam) ? colOurTeam : colEnemyTeam);
		StartTime = Time.unscaledTime;
		// The origin becomes both position and target, so the entry appears in place until DesPos
		// is moved.
		transform.localPosition = Vector3.zero;
		DesPos = transform.localPosition;
	}
}
