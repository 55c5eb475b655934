/*
 * Loading screen between the hangar and missions. SetData hides all mode artwork, shows the one
 * named by the first data item, resets the progress bar and arms a single load. Update starts the
 * hangar or mission load once ShowPercent passes 0.99. On hangar loads, a count of missions
 * started may lead to an interstitial ad.
 */
using UnityEngine;

public class WidgetLoadScene : MenuWidget 
{

    public GameObject objHangar;
    public GameObject objStory;
    public GameObject objEndless;
    public GameObject objTeamOnline;
    public GameObject objBaseOnline;
    public GameObject objFreeOnline;

    public UIProgressBar progress;
    public UILabel lblTipOfTheDay;

    /// <summary>
    /// Kept on this instance across loads. Only a hangar load that finds it at the configured count
    /// resets it.
    /// </summary>
    int MissionPlayCounter = 0;
    UIPanel MyPanel;
    bool LoadLevel;
    void Start()
    {
        gameObject.SetActive(true);
        MyPanel = GetComponent<UIPanel>();
        lblTipOfTheDay.text = CommonDB.TipOfTheDays[Random.Range(0, CommonDB.TipOfTheDays.Length)];

        objHangar.SetActive(false);
        objStory.SetActive(false);
        objEndless.SetActive(false);
        objTeamOnline.SetActive(false);
        objBaseOnline.SetActive(false);
        objFreeOnline.SetActive(false);
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        progress.value = 0.01f;
        LoadLevel = true;
        
        objHangar.SetActive(false);
        objStory.SetActive(false);
        objEndless.SetActive(false);
        objTeamOnline.SetActive(false);
        objBaseOnline.SetActive(false);
        objFreeOnline.SetActive(false);

        Player.Me.AudJet.Stop();

        switch (widgetData[0])
        {
            case "Hangar":
                objHangar.SetActive(true);
                // With the count set to 3, the third mission start brings it to 3 and the next
                // hangar load resets it. The ad also needs the purchase tag at 0 and the consent
                // tag moved off its -1 default.
                if(MissionPlayCounter >= CommonDB.ADConfig.IntADMissionCount)
                {
                    MissionPlayCounter = 0;
                    if (ZenrilorAnalytics.GetTag<int>("iap_buy", 0) == 0 && ZenrilorAnalytics.GetTag<int>("gdpr_consent", -1) != -1)
                    {
                        VideoADManager.ShowInterstitial();
                        return;
                    }    
                }
                break;

            case "0":
                objStory.SetActive(true);
                MissionPlayCounter++;
                break;

            case "1":
                objEndless.SetActive(true);
                MissionPlayCounter++;
                break;

            case "2":
                objTeamOnline.SetActive(true);
                MissionPlayCounter++;
                break;

            // Mode 3 shows the free online artwork and mode 4 shows the base online one.
            case "3":
                objFreeOnline.SetActive(true);
                MissionPlayCounter++;
                break;

            case "4":
                objBaseOnline.SetActive(true);
                MissionPlayCounter++;
                break;
        }
    }

    public void SetPercent(float percent)
    {
        // Floors the value at 0.01 so the bar never reads empty.
        progress.value = Mathf.Min(Mathf.Max(0.01f, percent), 100);

    }

    void Update()
    {
        base.Update();
        if(LoadLevel && ShowPercent > 0.99f)
        {
            switch (widgetData[0])
            {
                case "Hangar":
                    GameManager.Me.LoadHangar();
                    break;

                default:
                    // Any other first item must parse as an int mission number, and the second
                    // item must parse as an int too.
                    GameManager.Me.LoadMission(int.Parse(widgetData[0]), int.Parse(widgetData[1]));
                    break;
            }
            // Cleared after the first load call so each SetData starts exactly one load.
            LoadLevel = false;
        }
    }
}
