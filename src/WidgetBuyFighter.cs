/*
 * Reveal screen for a fighter. Loading data hides the top bar, turns on the hangar animation and
 * runs an intro. The intro shows the fighter's name, starts the particle effects after half a
 * second, and fades the name in before enabling the back button. Hiding turns the hangar animation
 * off.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using AdvancedInspector;

public class WidgetBuyFighter : MenuWidget 
{
	public UIButton btnBack;
	public UILabel lblMainText;
	public ParticleSystem[] startEffects;

	private Coroutine startCoroutine;
	private UIWidget MainContainer;

	void Start()
	{
		MainContainer = transform.Find("Main Container").GetComponent<UIWidget>();

		btnBack.isEnabled = false;
	}

	protected override void SetData(string serializedData)
	{
		base.SetData(serializedData);

		GUIManager.Me.TopWidget.gameObject.SetActive(false);

		// A previous intro is stopped first, so a repeated show starts it fresh.
		if (startCoroutine != null) StopCoroutine(startCoroutine);
		startCoroutine = StartCoroutine(Start_co());


		if (HangarManager.Me != null)
		{
			HangarManager.Me.objHangarAnimation.SetActive(true);
		}
	}

	IEnumerator Start_co()
	{
		btnBack.isEnabled = false;
		
		var fd = CommonDB.Fighters[int.Parse(widgetData[0])];

		lblMainText.text = fd.Name;
		
		lblMainText.alpha = 0;
		
		foreach (var se in startEffects)
		{
			se.gameObject.SetActive(false);
		}
		
		// This wait uses scaled game time, unlike MenuWidget's animation.
		yield return new WaitForSeconds(0.5f);
		
		foreach (var se in startEffects)
		{
			se.gameObject.SetActive(true);
		}
		
		while(lblMainText.alpha < 0.95f)
		{
			// Each frame closes about 3 × deltaTime of the remaining gap. The loop stops at 0.95
			// and the alpha then snaps to 1.
			lblMainText.alpha = Mathf.Lerp(lblMainText.alpha, 1, Time.deltaTime * 3f);
			
			yield return null;
		}

		lblMainText.alpha = 1;
		
		btnBack.isEnabled = true;
	}

	public override void Hide()
	{
		base.Hide();

		if (HangarManager.Me != null)
		{
			HangarManager.Me.objHangarAnimation.SetActive(false);
		}
	}

	public override void UpdateGUIInfo()
	{
		base.UpdateGUIInfo();
	}

	void Update()
	{
		base.Update();

		MainContainer.alpha = ShowPercent;
		
		if (UpdateOnSecond) UpdateGUIInfo();
	}
}
