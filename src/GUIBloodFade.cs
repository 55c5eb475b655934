/*
 * While in Strike mode with the player under 30% of max hitpoints, pulses this texture's alpha by
 * a time curve times missing health, capped at 0.6.
 */
using UnityEngine;

public class GUIBloodFade : MonoBehaviour
{
	public AnimationCurve curve;

	private UITexture texMain;

	private void Start()
	{
		texMain = GetComponent<UITexture>();
	}

	private void Update()
	{
		if (GameManager.GameMode == GameMODE.Strike && Player.Me.Hitpoint < 0.3f * Player.Me.MyProps.MaxHitpoint)
		{
			texMain.alpha = curve.Evaluate(Time.time) * Mathf.Clamp(1f - Player.Me.Hitpoint / Player.Me.MyProps.MaxHitpoint, 0f, 0.6f);
		}
		else
		{
			texMain.alpha = 0f;
		}
	}
}
