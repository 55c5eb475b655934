/*
 * Handles in-app purchases through an Android plugin. Start adds a country-tier suffix to the gold
 * and pack product names, joins every name into one comma list, and initializes the plugin when a
 * store RSAKey is set. Purchases are launched with a payload of item type and index. A finished
 * purchase is read back from PlayerPrefs and passed to PacketManager.ShopBuyItem, and each new buy
 * request first checks for such a stored purchase.
 */
using System;

using UnityEngine;

public class IAPManager : MonoBehaviour
{
    public static string TestPack = "ac_test_pack";
    public enum ItemType { Test, Gold, Pack, Subscription }
    /// <summary>
    /// The array index is the itemId used by BuyMarketItem; Start rewrites these names in place.
    /// </summary>
    public static string[] GoldItemNames = new string[] { "ac_g1_small", "ac_g2_medium", "ac_g3_large", "ac_g4_exlarge", "ac_g5_huge", "ac_g6_exhuge", "ac_g7_tremendous" };
    public static string[] PackItemNames = new string[] { "ac_p1_ammo", "ac_p2_ammo", "ac_p3_ammo", "ac_p1_fight", "ac_p2_fight", "ac_p3_fight" };
    public static string[] AccountItemNames = new string[] { "ac_monthly", "ac_yearly" };
    
    public GameObject GoldEffect;
    
    public const string PREFIX = "ac_";
    public static IAPManager Me = null;

    //---------------------------------------------------
    void Awake()
    {
        Me = this;
    }
    //---------------------------------------------------
    void Start()
    {
        ZenrilorDebug.Log("IAP Country Tier: " + CommonDB.IAPCountryTier);
        string allitems = "";
        for (int i = 0; i < GoldItemNames.Length; i++)
        {
            // Tier 0 keeps the base names, while tier 2 turns ac_g1_small into ac_g1_small_t2; the
            // static arrays are rewritten, so the suffix must be added only once.
            if(CommonDB.IAPCountryTier > 0)
                GoldItemNames[i] = string.Format("{0}_t{1}", GoldItemNames[i], CommonDB.IAPCountryTier);
            allitems += string.Format("{0},", GoldItemNames[i]);
        }
        for (int i = 0; i < PackItemNames.Length; i++)
        {
            if (CommonDB.IAPCountryTier > 0)
                PackItemNames[i] = string.Format("{0}_t{1}", PackItemNames[i], CommonDB.IAPCountryTier);
            allitems += string.Format("{0},", PackItemNames[i]);
        }
        foreach (string item in AccountItemNames)
            allitems += string.Format("{0},", item);

        // Every earlier name ends with a comma, so patchItem closes the list, which ends in
        // ac_yearly,patchItem.
        allitems += "patchItem";
        ZenrilorDebug.Log(allitems);
        if(GameDic.Store.RSAKey != "")
            AndroidPlugin.InitIAP(GameDic.Store.RSAKey, GameDic.Store.IABIntent, GameDic.Store.IABPackage, CommonDB.BundleID, allitems);
    }

    //---------------------------------------------------
    public void onMarketItemsRefreshFinished(string allSKUs)
    {
    }
    //----------------------------------------------------------------
    public static void BuyMarketItem(ItemType itemType, int itemId)
    {
        // A purchase still stored in PlayerPrefs is processed first, and in that case this request
        // is not launched.
        if (RecoverShopItems())
            return;
        string lProduct = "";
        switch (itemType)
        {
            case ItemType.Test:
                lProduct = TestPack;
                break;
            case ItemType.Gold:
                lProduct = GoldItemNames[itemId];
                break;
            case ItemType.Pack:
                lProduct = PackItemNames[itemId];
                break;
        }
        // The payload is the enum name and the index, such as Gold,3; onBuyMarketItemFinished
        // parses it back with Enum.Parse and int.Parse.
        string payload = string.Format("{0},{1}", itemType, itemId);
        AndroidPlugin.CallPluginFunc("launchPurchaseFlow", new object[] { lProduct, payload });
        ZenrilorAnalytics.AddTag(lProduct + "_Cliked", 1);
    }

    public static bool RecoverShopItems()
    {
        return Me.onBuyMarketItemFinished();
    }

    private bool onBuyMarketItemFinished()
    {
        // The stored value has the form payload;token, with payload as type,index. Returns true
        // when one is found, after passing it to PacketManager.ShopBuyItem and closing the shop
        // popup if that popup is current.
        if (PlayerPrefs.HasKey("iap_item"))
        {
            string purChase = PlayerPrefs.GetString("iap_item");
            string payload = purChase.Split(';')[0];
            string token = purChase.Split(';')[1];

            ItemType lItemType = (ItemType)Enum.Parse(typeof(ItemType), payload.Split(',')[0]);
            int lItemID = int.Parse(payload.Split(',')[1]);
            ZenrilorDebug.Log("Purchase Finished ... Payload = " + payload);
            PacketManager.ShopBuyItem(lItemType, lItemID, token);
            if (GUIManager.CurrentPopup != null && GUIManager.CurrentPopup.Popup == POPUP.Shop)
                GUIManager.GoBacK();

            return true;
        }
        return false;
    }

    public static void BuySubsItem(int itemId)
    {
        string lProduct = AccountItemNames[itemId];
        // Uses the same type,index payload form; any current popup is closed after the flow is
        // launched.
        string payload = string.Format("{0},{1}", ItemType.Subscription, itemId);

        AndroidPlugin.CallPluginFunc("launchSubsFlow", new object[] { lProduct, payload });
        if (GUIManager.CurrentPopup != null)
            GUIManager.GoBacK();

        ZenrilorAnalytics.AddTag("SubsItem_Clicked", 1);
    }
    public void onSubsUpdateFinished()
    {
        if (PlayerPrefs.HasKey("subs_item"))
        {
            string purChase = PlayerPrefs.GetString("subs_item");
            string payload = purChase.Split(';')[0];
            string token = purChase.Split(';')[1];
            int lItemID = int.Parse(payload.Split(',')[1]);
            ZenrilorDebug.Log("Subscription Finished ... Payload = " + payload);
        }
    }
    public void onUnexpectedErrorInStore(string payload)
    {
        // The payload must be a decimal integer or int.Parse throws; codes up to 20 report the
        // unexpected-error message, and higher codes are ignored.
        int code = int.Parse(payload);
        if(code <= 20)
            UnsuccessfulBuy(GameDic.tr(Dic.unexpected_error));
    }
    public static void UnsuccessfulBuy(string title)
    {
        // Closes the current popup or section through GoBack, then shows title as a one-second
        // toast.
        GUIManager.GoBacK();
        GUIManager.ShowToast(title, 1);
    }
}
