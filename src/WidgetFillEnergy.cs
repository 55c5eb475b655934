/*
 * Asks whether to spend gold to refill energy and shows the cost from widgetData[0] in the enough
 * or not-enough colour. It then either charges gold and sends the refill request, or offers a
 * reward video instead.
 */
using UnityEngine;

public class WidgetFillEnergy : MenuWidget {

    public UILabel lblSpendAmount;
    public Color EnoughColor;
    public Color NotEnoughColor;

    int SpendGoldAmount;

    UIWidget CenterContainer;

    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        SpendGoldAmount = int.Parse(widgetData[0]);
        lblSpendAmount.text = string.Format("{0:N0}", SpendGoldAmount);

        // Equal gold counts as enough, which matches the strict greater-than test in
        // btnChargeAll_Clicked; with gold 100 and cost 100 the label uses EnoughColor.
        if ((int)GameManager.Client.gold >= SpendGoldAmount)
        {
            lblSpendAmount.color = EnoughColor;
            return;
        }

        lblSpendAmount.color = NotEnoughColor;
    }

    public void btnChargeAll_Clicked()
    {
        if (SpendGoldAmount > GameManager.Client.gold)
        {
            GUIManager.GoBacK();
            GUIManager.ShowNotEnoughGold();
        }
        else
        {
            GameManager.Client.gold -= (int)CommonDB.FillEnergyCost;

            PacketManager.ShopFillenergy();
            GUIManager.GoBacK();
            GUIManager.UpdateGUIGold();

            ZenrilorAnalytics.AddTag("FillEnergy", SpendGoldAmount);
        }

        // This runs on both branches, so the section and any open subsection redraw after the
        // purchase or after the not-enough prompt.
        GUIManager.CurrentSection.SectionWidget.UpdateGUIInfo();

        if (GUIManager.CurrentSubSection != null)
        {
            GUIManager.CurrentSubSection.SubSectionWidget.UpdateGUIInfo();
        }
    }

    public void btnTapsell_Clicked()
    {
        GUIManager.GoBacK();
        VideoADManager.ShowRewardVideo(ADReason.Energy);
    }

    void Update()
    {
        base.Update();

        CenterContainer.alpha = ShowPercent;
    }
}
