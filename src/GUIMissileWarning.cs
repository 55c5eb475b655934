/*
 * Blinking missile alert. ShowAlert and HideAlert switch this object and all its widgets together.
 * While the object is active, Update flips every widget between two colours each BlinkDuration
 * seconds.
 */
using UnityEngine;

public class GUIMissileWarning : MonoBehaviour {

	public float BlinkDuration;
	public UIWidget[] wdgAll;
	public Color colBlink1;
	public Color colBlink2;

	private float BlinkTimer;
	private int Blink;

	public void Awake()
	{
		// The alert starts hidden, so Update does not run until ShowAlert.
		HideAlert();
	}

	public void ShowAlert()
	{
		gameObject.SetActive(true);
		foreach (UIWidget w in wdgAll)
		{
			w.gameObject.SetActive(true);
		}
	}

	public void HideAlert()
	{
		gameObject.SetActive(false);
		foreach (UIWidget w in wdgAll) 
		{
			w.gameObject.SetActive(false);
		}
	}

	void Update () {
		BlinkTimer -= Time.deltaTime;
		if (BlinkTimer < 0) {
			BlinkTimer = BlinkDuration;
			// Toggles between 0 and 1; 1 picks colBlink2.
			Blink = 1 - Blink;
			Color cBlink = colBlink1;
			if (Blink == 1) {
				cBlink = colBlink2;
			}
			foreach (UIWidget w in wdgAll) 
			{
				w.color = cBlink;
			}
		}
	}
}
