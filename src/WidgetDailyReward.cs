/*
 * Daily reward popup that resets its reward display when data loads and fades its whole panel with
 * ShowPercent.
 */
using AdvancedInspector;
using UnityEngine;

public class WidgetDailyReward : MenuWidget
{
	public GUIDailyRewardBig GuiRewardBig;
	
	private UIPanel MyPanel;

	void Start()
	{
		MyPanel = GetComponent<UIPanel>();
	}

	protected override void SetData(string serializedData)
	{
		base.SetData(serializedData);
		GuiRewardBig.Reset();
	}

	void Update()
	{
		base.Update();

		MyPanel.alpha = ShowPercent;
	}
}
