/*
 * End-of-strike banner. Init hides the three effects, activates the object, triggers the
 * animator's start and sets the title for the end reason. ShowEffect then turns on the matching
 * effect, and AnimationFinished reports to WidgetStrikeEnded.
 */
using UnityEngine;

public class GUIStrikeEndWings : MonoBehaviour
{
	public UILabel lblTitle;
	public GameObject effHangar;
	public GameObject effVictory;
	public GameObject effDefeat;

	private Animator MyAnim;
	private END_REASON MyReason;

	void Start ()
	{
	}

	public void Init(END_REASON reason) {
		effVictory.SetActive(false);
		effHangar.SetActive(false);
		effDefeat.SetActive(false);

		gameObject.SetActive(true);
		MyAnim = GetComponent<Animator>();
		MyAnim.SetTrigger("start");
		MyReason = reason;
		// Reasons not listed keep the previous title text.
		switch(MyReason){
		case END_REASON.ToHangar: 
			lblTitle.text = GameDic.tr(Dic.to_hangar);
			break;
		case END_REASON.Victory: 
			lblTitle.text = GameDic.tr(Dic.victory);
			break;
		case END_REASON.Defeat:
			lblTitle.text = GameDic.tr(Dic.defeat);
			break;
		case END_REASON.LostConnection:
			lblTitle.text = GameDic.tr(Dic.lost_connection);
			break;
		}
	}

	public void ShowEffect() {
		// Reads the reason stored by Init, so Init must run first; a lost connection uses the
		// hangar effect.
		switch (MyReason) {
		case END_REASON.ToHangar:
		case END_REASON.LostConnection:
			effHangar.SetActive(true);
			break;
		case END_REASON.Victory:
			effVictory.SetActive(true);
			break;
		case END_REASON.Defeat:
			effDefeat.SetActive(true);
			break;
		}
	}

	public void AnimationFinished() {
		WidgetStrikeEnded.Me.WingAnimationFinished();
	}
}
