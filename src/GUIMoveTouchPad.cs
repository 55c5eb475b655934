/*
 * Fixed-centre virtual joystick for movement. OnEnable records the pad's screen centre, Start
 * derives the walk radius in pixels from the Limit transform, and OnPress picks the newly touching
 * finger nearest that centre. Each Update turns that finger's offset into normalized axes through
 * Distribution and draws the knob clamped to the radius. It then eases AxisX and AxisY toward the
 * scaled result. Release sets the target to zero and recentres the knob.
 */
using UnityEngine;

public class GUIMoveTouchPad : MonoBehaviour
{
	public float XScale = 1;
	public float YScale = 1;
	public float Sharpness = 1;
// Objects and variables you should change
	public UnityEngine.Camera GUICamera;
	public UnityEngine.Transform JoyStick;
	public UnityEngine.Transform Limit;
	public AnimationCurve Distribution;
	
// Please don't change objects and variables beneath.
	internal float AxisX;
	internal float AxisY;

	internal float NewAxisX;
	internal float NewAxisY;

	private Vector2 AxisDelta = Vector2.zero;

	private Vector2 CenterTouchPos;
	private int FingerID = -1;

	private float PxRadiusWalk = 1;
	private float Sensitivity;

	void Start()
	{
		// Uses the CenterTouchPos set in OnEnable, which runs before Start; only the horizontal
		// offset counts, so Limit must sit to the side of the centre.
		PxRadiusWalk = ((Vector2)GUICamera.WorldToScreenPoint(Limit.position) - CenterTouchPos).x;
		// With a 100-pixel radius, a touch 50 pixels to the right gives an AxisDelta.x of 0.5.
		Sensitivity = 1 / PxRadiusWalk;
	}

	internal bool IsTouched;
	void OnEnable()
	{
		AxisX = AxisY = 0;
		NewAxisX = NewAxisY = 0;
		AxisDelta = Vector2.zero;
		IsTouched = false;
		FingerID = -1;
		CenterTouchPos = (Vector2)GUICamera.WorldToScreenPoint(transform.position);
	}

	void Update () 
	{

		if (IsTouched)
		{
			Vector2 CurTouchPos = Vector2.zero;
			foreach (Touch touch in Input.touches) {
				if (touch.fingerId == FingerID){
					CurTouchPos = touch.position;
					break;
				}
			}
			
			AxisDelta = CurTouchPos - CenterTouchPos;
			Vector2 NewTouchPos = CurTouchPos;
			// Only the drawn knob is clamped; AxisDelta keeps the full offset, so a touch 150
			// pixels out with a 100-pixel radius passes 1.5 to Distribution.
			if ((NewTouchPos - CenterTouchPos).sqrMagnitude > PxRadiusWalk * PxRadiusWalk)
			{
				NewTouchPos = (NewTouchPos - CenterTouchPos).normalized * PxRadiusWalk + CenterTouchPos;
			}
			AxisDelta *= Sensitivity;

			NewAxisX = Distribution.Evaluate( AxisDelta.x );
			NewAxisY = Distribution.Evaluate( AxisDelta.y );

			// A Z of 2 places the knob two units in front of GUICamera.
			JoyStick.position = GUICamera.ScreenToWorldPoint(new Vector3(NewTouchPos.x, NewTouchPos.y, 2));
		}

		// With Sharpness 10 at 60 frames per second, each frame closes about a sixth of the gap;
		// outside Strike the axes snap to zero.
		if (GameManager.GameMode == GameMODE.Strike) {
			// The axis eases toward the scaled target, so it settles at XScale times the stick.
			AxisX = Mathf.Lerp(AxisX, NewAxisX * XScale, Sharpness * Time.deltaTime);
			AxisY = Mathf.Lerp(AxisY, NewAxisY * YScale, Sharpness * Time.deltaTime);
		} else {
			AxisX = 0;
			AxisY = 0;
		}
	}

	
	private void OnPress(bool pressed) 
	{
		IsTouched = pressed;
		
		// Among began-phase touches, the one nearest the centre wins, starting from this large
		// bound.
		float Closest = 1e9f;
		foreach (Touch touch in Input.touches) {
			if (touch.phase.Equals(TouchPhase.Began)) {
				float SqrMagnitude = (touch.position - CenterTouchPos).sqrMagnitude;
				if ( SqrMagnitude <  Closest ) {
					Closest = SqrMagnitude;
					FingerID = touch.fingerId;
				}
			}
		}

		// On release the target drops to zero, so AxisX and AxisY ease back to rest instead of
		// jumping.
		if (!IsTouched) {
			NewAxisX = NewAxisY = 0;
			JoyStick.position = GUICamera.ScreenToWorldPoint(new Vector3(CenterTouchPos.x, CenterTouchPos.y, 2));
		}
	}
	
}
