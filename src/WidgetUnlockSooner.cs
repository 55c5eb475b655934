/*
 * Confirmation dialog for spending gold to unlock something early. SetData reads the kind, price,
 * id and prompt and colours the price by whether the player can afford it. btnUnlock_Clicked
 * either sends the unlock or shows the not-enough-gold message, and refreshes the open section and
 * subsection either way.
 */
using UnityEngine;

public class WidgetUnlockSooner : MenuWidget
{
    public UILabel lblSpendAmount;
    public UILabel lblMain;

    public Color EnoughColor, NotEnoughColor;

    string UnlockKind;
    int SpendGoldAmount, UnlockID;

    UIWidget CenterContainer;

    void Start()
    {
        CenterContainer = transform.Find("Center Container").gameObject.GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        UnlockKind = widgetData[0];
        // Fields are read in the order kind, price, id, text; int.Parse throws on a non-numeric
        // price or id.
        SpendGoldAmount = int.Parse(widgetData[1]);
        UnlockID = int.Parse(widgetData[2]);
        lblMain.text = widgetData[3];

        lblSpendAmount.text = string.Format("{0:N0}", SpendGoldAmount);

        if (GameManager.Client.gold >= SpendGoldAmount) lblSpendAmount.color = EnoughColor;
        else lblSpendAmount.color = NotEnoughColor;
    }



    public void btnUnlock_Clicked()
    {
        if (SpendGoldAmount > GameManager.Client.gold)
        {
            GUIManager.GoBacK();

            GUIManager.ShowNotEnoughGold();
        }
        else
        {
            // A kind other than "Missile" or "Mission" sends no packet but still closes the dialog
            // and refreshes the gold.
            if (UnlockKind == "Missile")
            {
                PacketManager.MissileUnlock(UnlockID);
            }
            else if(UnlockKind == "Mission")
            {
                PacketManager.MissionUnlock(UnlockID);
            }

            GUIManager.GoBacK();

            GUIManager.UpdateGUIGold();
        }

        GUIManager.CurrentSection.SectionWidget.UpdateGUIInfo();

        if (GUIManager.CurrentSubSection != null) GUIManager.CurrentSubSection.SubSectionWidget.UpdateGUIInfo();
    }

    void Update()
    {
        base.Update();

        CenterContainer.alpha = ShowPercent;
    }
}
