/*
 * Rename dialog. Loading data fills the input and both labels with the current name and focuses
 * the input. OK sends the input label's text and closes the dialog. Each frame, OK is enabled only
 * while the name label holds 1 to 20 characters.
 */
using UnityEngine;
using AdvancedInspector;

public class WidgetChangeName : MenuWidget
{
	public UIInput txtInput;
	public UILabel lblName;
	public UILabel lblInput;
	public UIButton btnOK;

	private UIWidget CenterContainer;

	void Start ()
	{
		CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
	}

	protected override void SetData(string serializedData)
	{
		base.SetData(serializedData);

		lblInput.text = GameManager.Client.name;
		// The displayed name goes through GUIManager.LangFix; the input label keeps the name as it
		// is.
		lblName.text = GUIManager.LangFix(GameManager.Client.name);

		txtInput.value = GameManager.Client.name;

		txtInput.isSelected = true;
	}

	public void btnOK_Clicked()
	{
		PacketManager.ClientChangeName(lblInput.text);
		GUIManager.GoBacK();
	}

	void Update()
	{
		base.Update();

		if (0 < lblName.text.Length && lblName.text.Length <= 20)
			btnOK.isEnabled = true;
		else
			btnOK.isEnabled = false;

		CenterContainer.alpha = ShowPercent;
	}
}
