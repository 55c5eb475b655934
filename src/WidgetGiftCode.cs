/*
 * Reads a gift code from an input label and sends it for redemption, fading its centre container
 * with ShowPercent.
 */
using UnityEngine;

public class WidgetGiftCode : MenuWidget {

    public UILabel lblInput;

    UIWidget CenterContainer;

    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
    }

    public void btnRedeem_Clicked()
    {
        string givenCode = lblInput.text;
        // Line breaks and edge spaces are removed and the code is lowercased, so " AbC" followed
        // by a line break is sent as "abc".
        givenCode = givenCode.Replace("\n", "");
        PacketManager.ShopGiftRedeem(givenCode.Trim().ToLower());
    }

    void Update()
    {
        base.Update();

        CenterContainer.alpha = ShowPercent;
    }
}
