/*
 * Floating virtual joystick: a press moves the pad's centre under the nearest new finger, and the
 * CenterTouchPos setter makes the knob and background follow. Update measures that finger's offset
 * from the centre, normalizes it by the pixel radius taken from Limit and maps it through
 * Distribution. AxisX and AxisY then ease toward that result. The background shows at full alpha
 * while touched and fades out after release. Outside Strike the axes are zero.
 */
using UnityEngine;

public class GUIMoveTouchPadDy : MonoBehaviour
{
	public float XScale = 1;
	public float YScale = 1;
	public float Sharpness = 1;
// Objects and variables you should change
	public UnityEngine.Camera GUICamera;
	public UnityEngine.Transform JoyStick;
	public UIWidget Background;
	public UnityEngine.Transform Limit;
	public AnimationCurve Distribution;
	
// Please don't change objects and variables beneath.
	internal float AxisX;
	internal float AxisY;

	internal bool SprintHold;

	internal float NewAxisX;
	internal float NewAxisY;

	private Vector2 AxisDelta = Vector2.zero;

	private Vector2 _CenterTouchPos;
	/// <summary>
	/// Setting the centre also moves the knob and background to it in world space, two units in
	/// front of GUICamera.
	/// </summary>
	private Vector2 CenterTouchPos {
		get {
			return _CenterTouchPos;
		} 
		set {
			_CenterTouchPos = value;
			JoyStick.transform.position = Background.transform.position = 
				GUICamera.ScreenToWorldPoint(new Vector3(_CenterTouchPos.x, _CenterTouchPos.y, 2));
		}
	}
	private int FingerID = -1;
	private float PxRadiusWalk = 1;
	private float Sensitivity;
	private float SprintHudAlpha;

	void Start()
	{
		// The radius is measured from the centre set in OnEnable, before any press moves it; a
		// Limit 100 pixels to the right gives a Sensitivity of 0.01.
		PxRadiusWalk = ((Vector2)GUICamera.WorldToScreenPoint(Limit.position) - CenterTouchPos).x;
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
		// The background stays hidden until the first press.
		Background.alpha = 0;
	}

	void Update () 
	{

		if (IsTouched)
		{
			Background.alpha = 1;
			
			Vector2 CurTouchPos = Vector2.zero;
			foreach (Touch touch in Input.touches) {
				if (touch.fingerId == FingerID){
					CurTouchPos = touch.position;
					break;
				}
			}
			
			AxisDelta = CurTouchPos - CenterTouchPos;
			Vector2 NewTouchPos = CurTouchPos;
			// Only the knob is clamped to the radius; AxisDelta keeps the full offset.
			if ((NewTouchPos - CenterTouchPos).sqrMagnitude > PxRadiusWalk * PxRadiusWalk)
			{
				NewTouchPos = (NewTouchPos - CenterTouchPos).normalized * PxRadiusWalk + CenterTouchPos;
			}
			AxisDelta *= Sensitivity;

			NewAxisX = Distribution.Evaluate( AxisDelta.x );
			NewAxisY = Distribution.Evaluate( AxisDelta.y );

			JoyStick.position = GUICamera.ScreenToWorldPoint(new Vector3(NewTouchPos.x, NewTouchPos.y, 2));
		}
		else
		{
			// Fades at 2 per second, so a full background disappears half a second after release.
			Background.alpha = Mathf.Max(Background.alpha - 2 * Time.deltaTime, 0);
		}

		if (GameManager.GameMode == GameMODE.Strike) {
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
		
		float Closest = 1e9f;
		foreach (Touch touch in Input.touches) {
			if (touch.phase.Equals(TouchPhase.Began)) {
				float SqrMagnitude = (touch.position - CenterTouchPos).sqrMagnitude;
				if ( SqrMagnitude <  Closest ) {
					Closest = SqrMagnitude;
					FingerID = touch.fingerId;
					// The centre jumps to the touch only on press, so each new press starts with
					// zero offset.
					if ( IsTouched ) {
						CenterTouchPos = touch.position;
					}
				}
			}
		}
		// On release the centre keeps the last press position; the knob returns there and the
		// target axes drop to zero.
		if (!IsTouched) {
			NewAxisX = NewAxisY = 0;
			JoyStick.position = GUICamera.ScreenToWorldPoint(new Vector3(CenterTouchPos.x, CenterTouchPos.y, 2));
		}
	}
	

	
}
