/*
 * Button handler that opens its configured section with empty data.
 */
using UnityEngine;

public class GUISectionButton : MonoBehaviour 
{
	public SECTION CorrespondingSection = SECTION.Home;

	public void GoToCorrespondingSection()
	{
		GUIManager.GoToSection(CorrespondingSection, "");
	}
}
