/*
 * Shows the player's own invite code, shares it in an invite message and redeems a friend's code,
 * fading its centre container with ShowPercent.
 */
using UnityEngine;

public class WidgetInviteCode : MenuWidget {

    public UILabel lblMyCode;
    string InviteCode = "-";
    public UILabel lblInput;
    public UILabel lblMainContent;

    UIWidget CenterContainer;

    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        // The code comes from GameClient.MainNo through ClientNoToInvID and is displayed in upper
        // case.
        InviteCode = GameClient.ClientNoToInvID(GameClient.MainNo).ToUpper();
        lblMyCode.text = InviteCode;

        lblMainContent.text = string.Format(GameDic.tr(Dic.inv_main_content), CommonDB.InviteRedeemGold);
    }

    public void btnInviteFriend_Clicked()
    {
        AndroidPlugin.InviteFriends(string.Format(GameDic.tr(Dic.inv_content), CommonDB.GameName, InviteCode, CommonDB.BundleID));
    }

    public void btnRedeem_Clicked()
    {
        string givenCode = lblInput.text;
        givenCode = givenCode.Replace("\n", "");
        // Input is stripped of line breaks, trimmed and lowercased before InvID2ClientNo turns it
        // back into a client number, so the letter case typed does not matter; the widget then
        // goes back.
        PacketManager.ShopInvRedeem(GameClient.InvID2ClientNo(givenCode.Trim().ToLower()));

        GUIManager.GoBacK();
    }

    void Update()
    {
        base.Update();

        CenterContainer.alpha = ShowPercent;
    }
}
