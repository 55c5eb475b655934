/*
 * Serializable entry that pairs a popup id with its widget, a name and the popup to return to.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupStruct 
{
	public POPUP Popup;
	public MenuWidget PopupWidget;
	public string Name = "";
	public POPUP BackPopup = POPUP.None;
}
