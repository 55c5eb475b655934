/*
 * Two-page consent prompt. SetData opens on the first page, and the more-info and back buttons
 * swap pages. Accept and decline store the consent tag as 1 or 0 before going back.
 */
using UnityEngine;

public class WidgetPrivacyPolicy : MenuWidget
{
    public GameObject objFirstPage;
    public GameObject objSecondPage;
    UIWidget CenterContainer;


    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }


    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        objFirstPage.SetActive(true);
        objSecondPage.SetActive(false);
    }

    public void btnMoreInfo_Clicked()
    {
        objFirstPage.SetActive(false);
        objSecondPage.SetActive(true);
    }

    public void btnBack_Clicked()
    {
        objFirstPage.SetActive(true);
        objSecondPage.SetActive(false);
    }

    public void btnFullPrivacyPolicy_Clicked()
    {
        Application.OpenURL(GameDic.Store.PrivacyPolicyURL);
    }

    public void btnAccept_Clicked()
    {
        ZenrilorAnalytics.SetTag("gdpr_consent", 1);
        GUIManager.GoBacK();
        
        // When the widget was opened with spinWheel as its first data item, the spin wheel popup
        // follows either answer.
        if (widgetData[0] == "spinWheel")
        {
            GUIManager.ShowPopupMessage(POPUP.Spinwheel, "");
        }
    }

    public void btnDecline_Clicked()
    {
        // Either answer moves the tag off the -1 default that the load screen's ad check treats as
        // unanswered.
        ZenrilorAnalytics.SetTag("gdpr_consent", 0);
        GUIManager.GoBacK();
        
        if (widgetData[0] == "spinWheel")
        {
            GUIManager.ShowPopupMessage(POPUP.Spinwheel, "");
        }
    }

    void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }

}
