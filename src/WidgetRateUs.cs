/*
 * Asks the player to rate the game, filling the prompt with the game name. Rate records a
 * "rate_us" tag, opens the platform rating page and closes the widget. Later records a
 * "rate_us_delay" tag of 30 and closes it.
 */
using UnityEngine;

public class WidgetRateUs : MenuWidget
{
    private UIPanel MyPanel;
    public UILabel lblLikegame;
    // Use this for initialization
    private void Start()
    {
        MyPanel = GetComponent<UIPanel>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        // The translated prompt is a format template, and its first placeholder receives
        // CommonDB.GameName.
        lblLikegame.text = string.Format(GameDic.tr(Dic.like_this_game), CommonDB.GameName);
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
        MyPanel.alpha = ShowPercent;
    }

    public void btnRate_Clicked()
    {
        ZenrilorAnalytics.SetTag("rate_us", 1);
        AndroidPlugin.RateUs();
        GUIManager.GoBacK();
    }

    public void btnLater_Clicked()
    {
        ZenrilorAnalytics.SetTag("rate_us_delay", 30);
        GUIManager.GoBacK();
    }
}
