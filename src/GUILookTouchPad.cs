/*
 * Touch look pad that turns a finger drag into per-frame look axes. OnPress records which finger
 * began the press and where. Each Update measures that finger's movement since the last frame,
 * scales it by sensitivity, reshapes it through curve and stores the result in AxisX and AxisY.
 * When the pad is not pressed, or outside Strike mode, both axes are zero.
 */
using UnityEngine;

public class GUILookTouchPad : MonoBehaviour
{
// Objects and variables you should change
	public UnityEngine.Camera GUICamera;
	public float Sensitivity = 2;
	public float Smoothing = 0.1f;

	public AnimationCurve curve;
	
// Please don't change objects and variables beneath.
	internal float AxisX;
	internal float AxisY;
	/// <summary>
	/// Extra multiplier on top of Sensitivity, applied to both axes.
	/// </summary>
	internal float SettingSensitivity = 1;
	
	private Vector2 AxisDelta = Vector2.zero;
	private Vector2 PrevTouchPos = Vector2.zero;
	private int FingerID = -1;

	void Start()
	{
		// Normalizes to a 960-pixel-wide screen; on a 1920-pixel-wide screen a Sensitivity of 2
		// becomes 1.
		Sensitivity *= 960f / Screen.width;
	}

	internal bool IsTouched;
	internal bool FireHold;
	void OnEnable()
	{
		FireHold = false;
		AxisX = 0;
		AxisY = 0;
		AxisDelta = Vector2.zero;
		IsTouched = false;
		FingerID = -1;
	}

	void Update () 
	{

		if (IsTouched)
		{
			Vector2 CurTouchPos = Vector2.zero;
			foreach (Touch touch in Input.touches) {
				if (touch.fingerId == FingerID) {
					CurTouchPos = touch.position;
					break;
				}
			}

			// The delta is measured from the previous frame, not from the press start, so a still
			// finger gives zero.
			AxisDelta = CurTouchPos - PrevTouchPos;
			AxisDelta = Vector2.Scale(AxisDelta,
				new Vector2(SettingSensitivity * Sensitivity,
				            SettingSensitivity * Sensitivity));

			// The factor is clamped to 1, so a Smoothing below 1 follows the drag directly; a
			// Smoothing above 1 gives real smoothing.
			AxisX = Mathf.Lerp(AxisX, SensitivityFunction(AxisDelta.x), 1 / Smoothing);
			AxisY = Mathf.Lerp(AxisY, SensitivityFunction(AxisDelta.y), 1 / Smoothing);
			
			PrevTouchPos = CurTouchPos;
		}
		else
		{
			AxisX = 0;
			AxisY = 0;
		}
		

		// This check comes after the touch math, so the axes stay zero outside Strike even while
		// dragging.
		if (GameManager.GameMode != GameMODE.Strike) {
			AxisX = 0;
			AxisY = 0;
		}
	}

	
	private void OnPress(bool pressed) 
	{
		IsTouched = pressed;
		
		foreach (Touch touch in Input.touches) {
			// If several touches are in the began phase, the last one in the list takes the finger
			// slot.
			if (touch.phase.Equals(TouchPhase.Began)) {
				FingerID = touch.fingerId;
				PrevTouchPos = touch.position;
			}
		}
	}

	/// <summary>
	/// The curve shapes only the magnitude and the sign is put back afterwards, so curve only needs
	/// values for non-negative input.
	/// </summary>
	private float SensitivityFunction(float Axis) {
		return Mathf.Sign(Axis) * curve.Evaluate(Mathf.Abs(Axis));
	}
}
