/*
 * Shows the league the player has just reached, with its icon, name and prize, and plays the
 * panel's sound when the widget receives its data. Start caches the panel and hides the rank
 * effect. SetData turns the effect back on each time the widget is shown, and Update ties the
 * panel's alpha to the inherited ShowPercent.
 */
using UnityEngine;

public class WidgetRankUp : MenuWidget
{
    private UIPanel MyPanel;
    public ParticleSystem effRank;
    public UISprite icnLeague;
    public UILabel lblLeaguePrize;
    public UILabel lblLeagueName;

    // Use this for initialization
    private void Start()
    {
        MyPanel = GetComponent<UIPanel>();
        effRank.gameObject.SetActive(false);
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        // The league is worked out from the client's current score each time the widget opens. Its
        // Category fills the translated icon template, and PrizeMoney is shown with group
        // separators, so 25000 becomes "25,000".
        int myNewLeague = CommonDB.TrophyToLeague(GameManager.Client.score);
        var myLeague = CommonDB.Leagues[myNewLeague];

        effRank.gameObject.SetActive(true);
        icnLeague.spriteName = string.Format(GameDic.tr(Dic.rank_icon), myLeague.Category);
        lblLeaguePrize.text = string.Format("{0:N0}", myLeague.PrizeMoney);
        lblLeagueName.text = myLeague.Name;

        GetComponent<AudioSource>().Play();
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
        MyPanel.alpha = ShowPercent;
    }

    public void btnOK_Clicked()
    {
        GUIManager.GoBacK();
    }
}
