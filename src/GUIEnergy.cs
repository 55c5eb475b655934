/*
 * Pulses one of two glow sprites: the full glow at curve speed when current energy equals the
 * XP-based capacity, otherwise the fill glow at half speed.
 */
using UnityEngine;

public class GUIEnergy : MonoBehaviour {

	public AnimationCurve curve;
	public float SpeedMltplyr;
	public float AmountMltplyr;

	public UISprite sprGlowFull;
	public UISprite sprGlowFill;

	void Update() {
		// This is exact equality; any amount other than capacity counts as filling.
		if (CommonDB.EnergyCurrentAmount() == CommonDB.EnergyCapacity(GameManager.Client.xp)) {
			sprGlowFull.alpha = curve.Evaluate(Time.time * SpeedMltplyr) * AmountMltplyr;
			sprGlowFill.alpha = 0;
		} else {
			sprGlowFill.alpha = curve.Evaluate(Time.time * SpeedMltplyr * 0.5f) * AmountMltplyr;
			sprGlowFull.alpha = 0;
		}
	}
}
