/*
 * Pulses two splash sprites' alpha from one curve over game time, the second sampled two seconds
 * ahead, and spins them in opposite directions by one degree per second.
 */
using UnityEngine;

public class GUIUpgradeIcon : MonoBehaviour 
{
    public AnimationCurve Curve;
    public float AlphaMultiplayer = 1;

    public UISprite Splash1;
    public UISprite Splash2;

	void Start () 
    {
	
	}
	
	void Update () 
    {
        Splash1.alpha = Curve.Evaluate(Time.time) * AlphaMultiplayer;
        Splash1.transform.Rotate(0, 0, Time.deltaTime, Space.Self);

        Splash2.alpha = Curve.Evaluate(Time.time + 2) * AlphaMultiplayer;
        Splash2.transform.Rotate(0, 0, -1 * Time.deltaTime, Space.Self);
        
	}
}
