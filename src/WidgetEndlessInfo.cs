/*
 * Info popup for an endless-mode mission. Its data string is "mission#x#y". SetData places the map
 * indicator at x,y, fills in the name, splash, star progress and unlock cost, and turns off the
 * mission icons' effects; Hide turns them back on for icons with enough score. UpdateGUIInfo runs
 * on load, once a second and after an unlock. It shows Start if the mission has a level or the
 * player's score meets its requirement, and the gold unlock button otherwise. Update slides the
 * containers and drives the indicator with ShowPercent.
 */
using UnityEngine;
using AdvancedInspector;

public class WidgetEndlessInfo : MenuWidget 
{
	public UILabel lblOperationName;
	public UILabel lblOperationDescription;
	public UIProgressBar prgsOperationPrize;
	public UITexture texSplash;
	public UIButton btnStartOperation;
	public UIButton btnUnlockSooner;
	public UILabel lblUnlockSooner;
	public UILabel lblUnlockGoldAmount;
	public Color colEnough;
	public Color colNotEnough;

	private UIWidget MainContainer;
	private UIWidget RightContainer;
	private UIWidget BottomContainer;
	private int InitValueRight;
	private int InitValueBottom;
	internal int MissionNo;

	void Start () 
	{
		MainContainer = transform.Find("Main Container").GetComponent<UIWidget>();
		RightContainer = transform.Find("Right Container").GetComponent<UIWidget>();
		BottomContainer = transform.Find("Bottom Container").GetComponent<UIWidget>();

		InitValueRight = RightContainer.leftAnchor.absolute;
		InitValueBottom = BottomContainer.topAnchor.absolute;
	}

	protected override void SetData(string serializedData)
	{
		base.SetData(serializedData);

		MissionNo = int.Parse(widgetData[0]);

		// For example, "2#120#-40" selects mission 2 and puts the indicator at (120, -40).
		GUIManager.Me.Endless.MissionIndicator.transform.localPosition = new Vector3(float.Parse(widgetData[1]), float.Parse(widgetData[2]), 0);

		var md = CommonDB.Missions[MissionNo];
		lblOperationName.text = md.Name;

		texSplash.mainTexture = GUIManager.Me.Endless.MissionButtons[MissionNo].SplashTexture;

		prgsOperationPrize.value = md.Stars;

		lblUnlockSooner.text = string.Format(GameDic.tr(Dic.unlock_sooner), md.Score);
		lblUnlockGoldAmount.text = string.Format("{0:N0}", (int)md.Cost);

		// Only the colour changes here; the button stays usable, and the gold is checked again on
		// click.
		if (GameManager.Client.gold < md.Cost)
		{
			lblUnlockGoldAmount.color = colNotEnough;
		}
		else
		{
			lblUnlockGoldAmount.color = colEnough;
		}

		foreach (var mib in GUIManager.Section<WidgetEndlessSelectMission>().MissionIcons)
		{
			mib.Effect.SetActive(false);
		}

		UpdateGUIInfo();
	}

	public override void Hide()
	{
		base.Hide();

		foreach (var mib in GUIManager.Section<WidgetEndlessSelectMission>().MissionIcons)
		{
			if (mib.EnoughScore)
			{
				mib.Effect.SetActive(true);
			}
		}
	}

	public override void UpdateGUIInfo()
	{
		base.UpdateGUIInfo();

		var mdPlayer = GameManager.Client.missions_data[MissionNo];
		var md = CommonDB.Missions[MissionNo];

		// Either condition is enough: a level above zero, or a score at least equal to the
		// mission's requirement.
		if (mdPlayer.Level > 0
		    || GameManager.Client.score >= md.Score)
		{
			btnStartOperation.gameObject.SetActive(true);
			btnUnlockSooner.gameObject.SetActive(false);
		}
		else
		{
			btnStartOperation.gameObject.SetActive(false);
			btnUnlockSooner.gameObject.SetActive(true);
		}
	}

	public void btnStartMission_Clicked()
	{
		// The start message is sent before the popup closes and the scene loads.
		PacketManager.MissionStart();

		GUIManager.GoBacK();

		// The scene is opened with "operation#mission".
		GUIManager.GoToSection(SECTION.LoadScene, string.Format("{0}#{1}", (int)OPERATION_TYPE.Endless, MissionNo));
	}

	public void btnUnlockSooner_Clicked()
	{
		var md = CommonDB.Missions[MissionNo];

		// With too little gold, the popup closes, the notice is shown and nothing is sent.
		if (GameManager.Client.gold < md.Cost)
		{
			GUIManager.GoBacK();
			GUIManager.ShowNotEnoughGold();

			return;
		}

		PacketManager.MissionUnlock(MissionNo);

		// Refreshes this popup and the endless map from the current client data.
		UpdateGUIInfo();
		GUIManager.Me.Endless.UpdateGUIInfo();
	}

	public void btnClose_Clicked()
	{
		GUIManager.GoBacK();
	}

	void Update()
	{
		base.Update();

		MainContainer.alpha = ShowPercent;

		// Same anchor scaling as the selection panel: at ShowPercent 0 the container sits one
		// offset further out.
		RightContainer.leftAnchor.absolute = (int)(InitValueRight * ShowPercent);
		RightContainer.rightAnchor.absolute = (int)(InitValueRight * (ShowPercent - 1));

		BottomContainer.topAnchor.absolute = (int)(InitValueBottom * ShowPercent);
		BottomContainer.bottomAnchor.absolute = (int)(InitValueBottom * (ShowPercent - 1));

		if (UpdateOnSecond) UpdateGUIInfo();

		// The map indicator follows this popup's show and hide animation.
		GUIManager.Me.Endless.MissionIndicator.Percent = ShowPercent;
	}
}
