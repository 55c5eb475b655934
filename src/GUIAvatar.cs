/*
 * Forwards a click, with this avatar's index, to the profile settings avatar change.
 */
using UnityEngine;

public class GUIAvatar : MonoBehaviour 
{
	internal byte MyIndex;
	public void Clicked() {
		GUIManager.Me.ProfileSetting.btnChangeAvatar_Clicked(MyIndex);
	}
}
