/*
 * Modal message box: ShowMessage opens it and pauses the game by setting timeScale to 0, and
 * HideMessage sets it back to 1. Init must run first to set the static Me.
 */
using UnityEngine;

public class IncomingMessage : MonoBehaviour {
	public static IncomingMessage Me;
	public GUITypeWrite lblMain;
	public UILabel lblTaptoContinue;
	public AnimationCurve curvTap;
	public Vector2 adjTap;
	public void Init () {
		Me=this;
		lblMain.SetText("");
		gameObject.SetActive(false);
	}
	public static void ShowMessage(ASSISTANT assistant,string message) {
		Me.gameObject.SetActive(true);
		Time.timeScale=0;
		Me.lblMain.SetText(message);
	}
	public void HideMessage(){
		Time.timeScale=1;
		Me.gameObject.SetActive(false);
	}
	private void Update () {
		// Uses unscaled time so the tap prompt keeps pulsing while the game is paused.
		lblTaptoContinue.alpha=curvTap.Evaluate(Time.unscaledTime*adjTap.x)*adjTap.y;
	}
}
