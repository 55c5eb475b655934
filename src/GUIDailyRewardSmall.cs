/*
 * Small daily-reward button. UpdateGuiInfo shows either a countdown to reward_finish or a ready
 * label. While the ready label is shown, Update pulses its colour and wobbles the box icon. A tap
 * opens the daily reward popup only once the reward time has passed.
 */
using UnityEngine;

public class GUIDailyRewardSmall : MonoBehaviour
{
	
	public UISprite icnBox;
	public UILabel lblRewardTime;
	public UILabel lblRewardIsReady;
	
	public AnimationCurve ClosedBoxScaleCurve;
	public AnimationCurve ClosedBoxRotCurve;
	public float AnimSpeedMltplyr;
	public float AnimScaleAmountMltplyr;
	public float AnimRotAmountMltplyr;
	
	public Color colDefault;
	public Color colWarning;
	public AnimationCurve WarningCurve;
	public float WarningSpeedMltplyr;
	
	void Start () 
	{
		
	}

	void Update()
	{
		// Animation runs only while the ready label is shown, and UpdateGuiInfo decides that.
		if ( lblRewardIsReady.gameObject.activeInHierarchy)
		{
			lblRewardIsReady.color = Color.Lerp(colDefault, colWarning, WarningCurve.Evaluate(Time.time * WarningSpeedMltplyr));
			
			icnBox.transform.localScale = new Vector3(1, 1, 1) * ClosedBoxScaleCurve.Evaluate(Time.time * AnimSpeedMltplyr) * AnimScaleAmountMltplyr;
			icnBox.transform.localEulerAngles = new Vector3(0, 0, ClosedBoxRotCurve.Evaluate(Time.time * AnimSpeedMltplyr) * AnimRotAmountMltplyr);
		}
	}
	
	public void UpdateGuiInfo()
	{
		// Seconds left; zero or negative means the reward is ready.
		int timeToNextChance = GameManager.Client.reward_finish - GameManager.CurrentTimeRough;
		if (timeToNextChance <= 0)
		{
			lblRewardIsReady.gameObject.SetActive(true);
			lblRewardTime.gameObject.SetActive(false);
		}
		else
		{
			lblRewardIsReady.gameObject.SetActive(false);
			lblRewardTime.gameObject.SetActive(true);
			
			// Splits the seconds into hours, minutes and seconds; 3725 gives 01:02:05. Hours above
			// 99 print with more than two digits.
			int hours = timeToNextChance / 3600;
			int minutes = (timeToNextChance - hours * 3600) / 60;
			int seconds = timeToNextChance - hours * 3600 - minutes * 60;
			lblRewardTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);	
		}
	}
	
	public void btnMain_Clicked()
	{
		// Repeats the readiness test of UpdateGuiInfo against the current time at tap, so an
		// outdated display cannot open the popup early.
		if (GameManager.Client.reward_finish - GameManager.CurrentTimeRough <= 0)
		{
			GUIManager.ShowPopupMessage(POPUP.DailyRewardPopup, "");
		}
	}
}
