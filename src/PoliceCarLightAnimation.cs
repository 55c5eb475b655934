/*
 * Sets the attached light's intensity each frame from a curve sampled at phase-shifted,
 * speed-scaled time, then scaled by AmountMltplyr.
 */
using UnityEngine;

public class PoliceCarLightAnimation : MonoBehaviour {

	public float PhaseDiff;

	public AnimationCurve Curve;

	public float SpeedMltplyr;
	public float AmountMltplyr;

	Light light;

	void Start () {
		light = GetComponent<Light> ();
	}
	
	void Update () {
		light.intensity = Curve.Evaluate ((Time.time - PhaseDiff)*SpeedMltplyr)*AmountMltplyr;
	}
}
