/*
 * When ShowText is called, copies the UIInput on this object into a label, passing it through
 * GUIManager.LangFix.
 */
using UnityEngine;

public class GUIInput : MonoBehaviour 
{

	public UILabel ShowLable;
	private UIInput Input;
	
	void Start ()
	{
		Input = GetComponent<UIInput>();
	}

	public void ShowText () {
		string strPlayerName = Input.value;
		ShowLable.text = GUIManager.LangFix(strPlayerName);
	} 
	
}
