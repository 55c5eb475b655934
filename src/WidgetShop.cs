/*
 * Renders the in-app purchase shop, with gold packs and special packs, and forwards each buy
 * button to IAPManager with its item type and index. Start fills gold amounts once, SetData
 * scrolls to the requested section and swaps price fonts for one market region, and UpdatePrices
 * writes prices, sale badges and sold-out marks from CommonDB.BuyGoldItems. Entries 0 to 6 of that
 * array drive the gold widgets and entries 7 to 12 drive the special-pack widgets. Update fades
 * the container and refreshes everything whenever the inherited UpdateOnSecond flag is set.
 */
using UnityEngine;

public class WidgetShop : MenuWidget
{
    public bool DebugScroll;
    public UIFont fontPriceEn;

    [Header("Gold Packs")]
    public UILabel[] lblGoldPrices;
    public UILabel[] lblGoldAmounts;
    public UILabel[] lblGoldPreSales;
    public UISprite[] icnGoldSales;
    public UILabel[] lblGoldSalePrcnts;

    [Header("Special Packs")]
    public UILabel[] lblPackPrices;
    public UILabel[] lblPackPreSales;
    public UISprite[] icnPackSales;
    public UILabel[] lblPackSalePrcnts;
    public UISprite[] icnPackSoldOuts;

    public UIScrollBar scrBottom;

    public float GoldScrollPos = 0.025f;
    public float SpecialSuggest = 0.925f;

    private int SaleFinishTime;
    public UILabel lblSaleFinishTime;

    public Color EnoughColor;
    public Color NotEnoughColor;

    private UIWidget CenterContainer;
    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();

        // lblGoldAmounts
        for (int g = 0; g < lblGoldAmounts.Length; g++)
        {
            // Gold amounts come from the first lblGoldAmounts.Length entries of BuyGoldItems,
            // indexed the same way as the gold labels.
            lblGoldAmounts[g].text = string.Format("{0:N0}", (int)CommonDB.BuyGoldItems[g].GoldAmount);
        }
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        // "Gold" and "Special" jump the bottom scroll bar to preset positions. Any other value
        // leaves the scroll where it was.
        if (serializedData == "Gold")
        {
            scrBottom.value = GoldScrollPos;
        }
        else if (serializedData == "Special")
        {
            scrBottom.value = SpecialSuggest;
        }

        // In this one market region, both the price labels and the old-price labels of every pack
        // switch to the English price font. Pack slots with no price label are skipped.
        if ((int)GameDic.Store.Region == (int)MarketRegion.CafeBazaar)
        {
            for (int g = 0; g < lblGoldPrices.Length; g++)
            {
                lblGoldPreSales[g].bitmapFont = fontPriceEn;
                lblGoldPrices[g].bitmapFont = fontPriceEn;
            }

            for (int p = 0; p < lblPackPrices.Length; p++)
            {
                if (lblPackPrices[p] == null)
                    continue;
                lblPackPreSales[p].bitmapFont = fontPriceEn;
                lblPackPrices[p].bitmapFont = fontPriceEn;
            }
        }
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();

        UpdatePrices();

        // The remaining sale time is SaleFinishTime minus the rough current time, formatted by
        // GUIManager.TimeToString.
        lblSaleFinishTime.text = GUIManager.TimeToString(SaleFinishTime - GameManager.CurrentTimeRough, "");
    }

    public void UpdatePrices()
    {
        SaleFinishTime = 0;

        bool HasNewSale = false;

        for (int i = 0; i < CommonDB.BuyGoldItems.Length; i++)
        {
            float Price = (float)CommonDB.BuyGoldItems[i].Price;
            float PrevPrice = (float)CommonDB.BuyGoldItems[i].InitPrice;

            // A pack counts as on sale whenever its current price differs from its initial price.
            bool isSale = Price != PrevPrice;
            // The discount is rounded up to the next multiple of 5. For an initial price of 10 and
            // a price of 8.2, (1.8 × 20) / 10 = 3.6, which rounds up to 4 and gives 20%.
            int SalePercent = Mathf.CeilToInt((((PrevPrice - Price) * 20) / PrevPrice)) * 5;

            // pack_flags is read as the PackFlags bit set that marks which fighter packs the
            // player has already bought.
            var flags = (GameClient.PackFlags)(int)GameManager.Client.pack_flags;

            // Find Sprites
            UILabel lblPrice = null;

            UISprite icnSale = null;
            UILabel lblPreSale = null;
            UILabel lblSaleNum = null;

            UISprite icnSoldOut = null;
            if (0 <= i && i <= 6) // Gold Packs
            {
                // Only gold-pack sales set HasNewSale, which later switches the global sale
                // indicator on or off.
                if (isSale)
                    HasNewSale = true;

                lblPrice = lblGoldPrices[i];

                icnSale = icnGoldSales[i];
                lblPreSale = lblGoldPreSales[i];
                lblSaleNum = lblGoldSalePrcnts[i];
            }
            else if ((i >= 7) && (i <= 12)) // Special Packs
            {
                // Special packs start at entry 7, so entry 7 maps to widget slot 0 and entry 12 to
                // slot 5.
                int iSpecialPack = i - 7;
                lblPrice = lblPackPrices[iSpecialPack];

                icnSale = icnPackSales[iSpecialPack];
                lblPreSale = lblPackPreSales[iSpecialPack];
                lblSaleNum = lblPackSalePrcnts[iSpecialPack];

                icnSoldOut = icnPackSoldOuts[iSpecialPack];
                if (icnPackSoldOuts[iSpecialPack] != null)
                {
                    icnSoldOut.gameObject.SetActive(false);
                    // Only slots 3 to 5, the fighter packs, can show as sold out. Each one checks
                    // its own bit in pack_flags, and the other slots keep the icon hidden.
                    switch (iSpecialPack)
                    {
                        case 3:
                            if ((flags & GameClient.PackFlags.FightrPck1_Sold) == GameClient.PackFlags.FightrPck1_Sold)
                                icnSoldOut.gameObject.SetActive(true);
                            break;
                        case 4:
                            if ((flags & GameClient.PackFlags.FightrPck2_Sold) == GameClient.PackFlags.FightrPck2_Sold)
                                icnSoldOut.gameObject.SetActive(true);
                            break;
                        case 5:
                            if ((flags & GameClient.PackFlags.FightrPck3_Sold) == GameClient.PackFlags.FightrPck3_Sold)
                                icnSoldOut.gameObject.SetActive(true);
                            break;
                    }
                }
            }

            // write values
            if (lblPrice != null)
            {
                // Prices are shown 0.01 below their stored value, so a stored 5 reads as 4.99
                // through the translated price template.
                lblPrice.text = string.Format(GameDic.tr(Dic.price), Price - 0.01f);
            }
            if (icnSale != null)
            {
                if (isSale)
                {
                    icnSale.gameObject.SetActive(true);
                    // The struck-through old price takes the same 0.01 off as the price.
                    lblPreSale.text = string.Format(GameDic.tr(Dic.price), PrevPrice - 0.01f);
                    lblSaleNum.text = string.Format("{0:N0}", SalePercent);
                }
                else
                {
                    icnSale.gameObject.SetActive(false);
                }
            }
        }

        // This runs after every entry has been processed, so the indicator reflects all the gold
        // packs together.
        GUIManager.Me.SaleGUI.SetActive(HasNewSale);
    }

    /// <summary>
    /// The buy request is followed at once by a GUI refresh, which recalculates prices and sold-out
    /// marks from the data as it stands at that moment.
    /// </summary>
    private void btnMainClicked(IAPManager.ItemType MyType, int ItemId)
    {
        IAPManager.BuyMarketItem(MyType, ItemId);
        UpdateGUIInfo();
    }

    public void btnBuyGoldSmall_Clicked()
    {
        btnMainClicked(IAPManager.ItemType.Gold, 0);
    }

    public void btnBuyGoldMedium_Clicked()
    {
        btnMainClicked(IAPManager.ItemType.Gold, 1);
    }
    public void btnBuyGoldLarge_Clicked()
    {
        btnMainClicked(IAPManager.ItemType.Gold, 2);
    }
    public void btnBuyGoldExLarge_Clicked()
    {
        btnMainClicked(IAPManager.ItemType.Gold, 3);
    }
    public void btnBuyGoldHuge_Clicked()
    {
        btnMainClicked(IAPManager.ItemType.Gold, 4);
    }
    public void btnBuyGoldExHuge_Clicked()
    {
        btnMainClicked(IAPManager.ItemType.Gold, 5);
    }
    public void btnBuyGoldUnblv_Clicked()
    {
        btnMainClicked(IAPManager.ItemType.Gold, 6);
    }

    public void btnBuyAmmo1_Clicked()
    {
        btnMainClicked(IAPManager.ItemType.Pack, 0);
    }
    public void btnBuyAmmo2_Clicked()
    {
        btnMainClicked(IAPManager.ItemType.Pack, 1);
    }
    public void btnBuyAmmo3_Clicked()
    {
        btnMainClicked(IAPManager.ItemType.Pack, 2);
    }
    public void btnBuyFighter1_Clicked()
    {
        btnMainClicked(IAPManager.ItemType.Pack, 3);
    }
    public void btnBuyFighter2_Clicked()
    {
        btnMainClicked(IAPManager.ItemType.Pack, 4);
    }
    public void btnBuyFighter3_Clicked()
    {
        btnMainClicked(IAPManager.ItemType.Pack, 5);
    }

    void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;

        if (DebugScroll)
        {
            Debug.Log(scrBottom.value);
        }

        // When UpdateOnSecond is set, prices and the countdown are rebuilt on that frame.
        if (UpdateOnSecond)
        {
            UpdateGUIInfo();
        }
    }
}
