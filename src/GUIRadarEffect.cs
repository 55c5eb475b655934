/*
 * Animates a radar sweep from the moment the object is enabled. The radar sprite spins at Speed
 * degrees per second. Each dot's alpha follows Curve, shifted by its Degree entry, so Degree needs
 * at least as many entries as Dots.
 */
using UnityEngine;

public class GUIRadarEffect : MonoBehaviour {

	public UISprite Radar;
	public UISprite[] Dots;
	public float[] Degree;
	public AnimationCurve Curve;
	public float Speed;

	private float StartTime;

	// Use this for initialization
	void Start () 
	{
	}
	
	void OnEnable () 
	{
		StartTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () 
	{
		int i = 0;
		foreach (var dot in Dots)
		{
			dot.alpha = Curve.Evaluate(Time.time - StartTime + Degree[i]);
			i++;
		}
		
		Radar.transform.localEulerAngles = new Vector3(0, 0, (Time.time - StartTime) * Speed);
	}
}
