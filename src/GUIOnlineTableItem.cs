/*
 * One scoreboard row bound to an OnlinePlayer: SetPlayer shows the name and a zero score, and
 * RefreshScore later shows that player's kills.
 */
using UnityEngine;

public class GUIOnlineTableItem : MonoBehaviour
{
	public UILabel lblName;
	public UILabel lblScore;

	private OnlinePlayer MyPlayer;

	public void SetPlayer(OnlinePlayer onlinePlayer) {
		MyPlayer = onlinePlayer;
		lblName.text = GUIManager.LangFix(onlinePlayer.sharedData.name);
		SetScore(0);
		gameObject.SetActive(true);
	}

	public void SetScore(int score)
	{
		lblScore.text = string.Format("{0:N0}", score);
	}

	public void RefreshScore()
	{
		// Rows that were never given a player are left unchanged.
		if (MyPlayer != null) SetScore(MyPlayer.Kills);
	}

	void Update() {

	}
}
