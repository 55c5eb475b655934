/*
 * Maps a press on this button to the InputControls flag chosen by SlotNo, which stays set while
 * pressed; slot 6 sets UserAccBrake to 1 or 0.
 */
using UnityEngine;

public class GUIUseMissile : MonoBehaviour
{

	public int SlotNo;

	void OnPress(bool pressed) {
		// A SlotNo outside 1 to 6 does nothing.
		switch (SlotNo) {
		case 1:
			InputControls.TurretButtonDown = pressed;
			break;
		case 2:
			InputControls.PrimMissileButtonDown = pressed;
			break;
		case 3:
			InputControls.SecMissileButtonDown = pressed;
			break;
		case 4:
			InputControls.CallSupport = pressed;
			break;
		case 5:
			InputControls.AntiMissile = pressed;
			break;
		case 6:
			if (pressed)
				InputControls.UserAccBrake = 1;
			else
				InputControls.UserAccBrake = 0;
			break;
		}

	}
}
