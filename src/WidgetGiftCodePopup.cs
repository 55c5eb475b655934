/*
 * Fades in a popup that can open the gift channel or switch to the gift code entry popup.
 */
using UnityEngine;

public class WidgetGiftCodePopup : MenuWidget {

    UIWidget CenterContainer;

    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
    }

    public void btnTelegram_Clicked()
    {
        // Only the two values tested here open a channel; any other CommonDB.GiftChannel value
        // makes the button do nothing.
        if (CommonDB.GiftChannel == "Telegram")
        {
            AndroidPlugin.ShowTelegramChannel();
        }
        else if (CommonDB.GiftChannel == "Instagram")
        {
            AndroidPlugin.ShowInstagramChannel();
        }
    }

    public void btnRedeem_Clicked()
    {
        // GoBacK runs first, so this popup closes before the GiftCode popup opens.
        GUIManager.GoBacK();
        GUIManager.ShowPopupMessage(POPUP.GiftCode, "");
    }

    void Update()
    {
        base.Update();

        CenterContainer.alpha = ShowPercent;
    }
}
