/*
 * Holds the widgets of one on-screen target marker; Initialize caches the widget, resets the scale
 * to one and clears the lock effect.
 */
using UnityEngine;

public class GUITarget : MonoBehaviour {
	/// <summary>
	/// Null until Initialize runs.
	/// </summary>
	internal UIWidget wdgMe;
	public UISprite icnMain;
	public GUIIconLock effLock;
	public UILabel lblDistant;
	public UILabel lblName;
	public UISprite icnLocked;
	public UISprite icnGrad;
	public UIProgressBar prgsHealth;

	public void Initialize() {
		wdgMe = GetComponent<UIWidget>();
		transform.localScale = Vector3.one;
		effLock.Percent = 0;
	}
}
