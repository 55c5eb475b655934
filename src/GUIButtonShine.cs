/*
 * Slides the shine sprite sideways along Curve over time, keeping its starting local Y and setting
 * Z to zero.
 */
using UnityEngine;

public class GUIButtonShine : MonoBehaviour
{

	public AnimationCurve Curve;
	public float Speed;
	public float Amount;
	public UISprite ShineSprite;

	float InitY;

	void Start()
	{
		InitY = ShineSprite.transform.localPosition.y;
	}

	void Update()
	{
		ShineSprite.transform.localPosition = new Vector3(Amount * Curve.Evaluate(Time.time * Speed), InitY, 0);
	}
}
