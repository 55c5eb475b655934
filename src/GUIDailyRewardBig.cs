/*
 * Daily reward screen: Reset lists each day's reward for the player's league, sets the progress
 * bar and then claims the reward; btnOK_Clicked goes back.
 */
using UnityEngine;

public class GUIDailyRewardBig : MonoBehaviour {

	public UILabel 		lblRewardAmount;
	public UIProgressBar	prgReward;
	public UILabel[]        lblRewards;

	public UILabel lblGather;
	public UILabel lblOK;
	public AnimationCurve ClosedBoxScaleCurve;
	public AnimationCurve ClosedBoxRotCurve;
	public float AnimSpeedMltplyr;
	public float AnimScaleAmountMltplyr;
	public float AnimRotAmountMltplyr;

	void Start () 
	{
	
	}

	public void Reset() 
	{
		lblRewardAmount.gameObject.SetActive(false);
		lblGather.gameObject.SetActive(true);
		lblOK.gameObject.SetActive(false);

		byte index = 0;
		foreach(UILabel lbl in lblRewards) 
		{
			int reward;
			// The label index doubles as the reward day index, so lblRewards must be ordered by
			// day.
			CommonDB.DailyReward(CommonDB.TrophyToLeague(GameManager.Client.score), index, out reward);
			lbl.text = string.Format("{0:N0}", reward);
			++index;
		}

		// Shows the day as a fraction of four plus a small offset; reward_day 2 gives 0.51.
		prgReward.value = GameManager.Client.reward_day / 4.0f + 0.01f;
		
		// The claim runs through Invoke by method name, so renaming btnQuestionMark_Clicked breaks
		// it without a compile error.
		Invoke ("btnQuestionMark_Clicked", 0);
	}

	public void btnQuestionMark_Clicked() {
		int reward;
		// PacketManager returns the granted amount through the out parameter; the amount is shown
		// and then gold is redrawn.
		PacketManager.ShopDailyReward(out reward);
		lblRewardAmount.text = string.Format("{0:N0}", reward);
		lblRewardAmount.gameObject.SetActive(true);
		GUIManager.UpdateGUIGold();
		lblGather.gameObject.SetActive(false);
		lblOK.gameObject.SetActive(true);
	}

	public void btnOK_Clicked() {
		GUIManager.GoBacK();
	}
}
