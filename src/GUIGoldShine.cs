/*
 * Animates each gold shine sprite from the curve at the same index, driving its alpha and uniform
 * scale, and spins it 90 degrees per second.
 */
using UnityEngine;

public class GUIGoldShine : MonoBehaviour 
{
	
	public UISprite[] GoldShines;
	public AnimationCurve[] ShineCurves;
	void Start () 
	{
		
	}

	void Update()
	{
		for (int i=0; i<GoldShines.Length; ++i) {
			// ShineCurves must have at least as many entries as GoldShines.
			float newValue = ShineCurves[i].Evaluate(Time.time);
			GoldShines[i].alpha = newValue;
			GoldShines[i].transform.localScale = new Vector3(newValue, newValue, newValue);
			GoldShines[i].transform.Rotate(0, 0, Time.deltaTime * 90);
		}
	}
}
