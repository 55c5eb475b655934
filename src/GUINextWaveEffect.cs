/*
 * Shows a next-wave banner. Show sets the icon and text, records the start time and activates the
 * object. Update drives glow, alpha and scale from curves over the scaled elapsed time and hides
 * the banner once that time passes 5.
 */
using UnityEngine;

public class GUINextWaveEffect : MonoBehaviour
{
	public UISprite icnGlow;
	public UISprite icnMain;
	public UILabel lblText;

	public AnimationCurve GlowCurve;
	public AnimationCurve AlphaCurve;
	public AnimationCurve ScaleCurve;
	public float SpeedMltplyr;
	public float AmountMltplyr;

	public bool IsActive;

	private float StartTime;

	public enum NextWaveID
	{
		Endless,


	}

	public class NextWaveEffect
	{
		public NextWaveID ID;
		public string Text;

		public NextWaveEffect(NextWaveID id, string text) 
		{
			ID = id;
			Text = text;
		}
	}

	public void Show(NextWaveID id, string text)
	{
		string spriteName = "";
		// Only Endless has an icon; any other ID gets an empty sprite name.
		if (id == NextWaveID.Endless) spriteName = "icon Star 2";
		icnMain.spriteName = spriteName;
		lblText.text = text;
		StartTime = RealTime.time;
		gameObject.SetActive(true);
		IsActive = true;
	}


	void Update() {

		float CurTime = RealTime.time;

		// The limit is in curve time: with a SpeedMltplyr of 2, the banner hides after 2.5
		// seconds.
		if (((CurTime - StartTime) * SpeedMltplyr) > 5) {
			gameObject.SetActive(false);
			IsActive = false;
		}

		// The curves are still applied on the frame the object hides.
		icnGlow.alpha = GlowCurve.Evaluate((CurTime - StartTime) * SpeedMltplyr) * AmountMltplyr;
		icnMain.alpha = AlphaCurve.Evaluate((CurTime - StartTime) * SpeedMltplyr) * AmountMltplyr;
		icnMain.transform.localScale = new Vector3(1, 1, 1) * ScaleCurve.Evaluate((CurTime - StartTime) * SpeedMltplyr) * AmountMltplyr;

	}
}
