/*
 * Mid-mission ammo shop with a slider for each of three missile slots plus support and
 * anti-missile. Each slider handler turns its value into an even pack count, shows the resulting
 * ammo, stores the count and gold cost in that weapon's fields, and then recomputes the total. The
 * buy button sends one purchase per weapon with a positive count. Outside Strike mode the handlers
 * do nothing, which leaves the stored counts as they were.
 */
using UnityEngine;

public class WidgetPauseAmmo : MenuWidget
{

    UIWidget CenterContainer;
    
    public UILabel lblPrevGoldAmount;

    public UISprite icnTurret;
    public UISlider sldTurret;
    public UILabel lblTurretAmmo;
    int AmmoTurret;
    int AmmoCostTurret;

    public UISprite icnMissile1;
    public UISlider sldMissile1;
    public UILabel lblMissile1Ammo;
    int AmmoMissile1;
    int AmmoCostMissile1;

    public UISprite icnMissile2;
    public UISlider sldMissile2;
    public UILabel lblMissile2Ammo;
    int AmmoMissile2;
    int AmmoCostMissile2;

    public UISlider sldSupport;
    public UILabel lblSupportAmmo;
    int AmmoSupport;
    int AmmoCostSupport;

    public UISlider sldAntiMissile;
    public UILabel lblAntiMissileAmmo;
    int AmmoAntiMissile;
    int AmmoCostAntiMissile;

    public UILabel lblGoldAmount;

    public Color EnoughColor;
    public Color NotEnoughColor;

    int TotalBuyGold;

    // Use this for initialization
    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        // The three slot icons take their sprite numbers from the missiles in the player's slots 1
        // to 3.
        icnTurret.spriteName = string.Format("Missile {0}", CommonDB.Missiles[Player.Slot1UID].SprNo);
        icnMissile1.spriteName = string.Format("Missile {0}", CommonDB.Missiles[Player.Slot2UID].SprNo);
        icnMissile2.spriteName = string.Format("Missile {0}", CommonDB.Missiles[Player.Slot3UID].SprNo);

        lblPrevGoldAmount.text = string.Format("{0:N0}", GameManager.Client.gold);
    }

    /// <summary>
    /// Zeroes each slider and reruns its handler so the stored counts, costs and total follow.
    /// Outside Strike mode the handlers return early and the old values remain.
    /// </summary>
    public void Reset()
    {
        sldTurret.value = 0.00f; sldTurret_Changed();

        sldMissile1.value =  0.00f; sldMissile1_Changed();

        sldMissile2.value =  0.00f; sldMissile2_Changed();

        sldSupport.value =  0.00f; sldSupport_Changed();

        sldAntiMissile.value =  0.00f; sldAntiMissile_Changed();
    }
    public void sldTurret_Changed()
    {
        if (GameManager.GameMode != GameMODE.Strike)
        {
            return;
        }
        SliderChanged(Player.Slot1UID, sldTurret, lblTurretAmmo, out AmmoTurret, out AmmoCostTurret);
    }
    public void sldMissile1_Changed()
    {
        if (GameManager.GameMode != GameMODE.Strike)
        {
            return;
        }
        SliderChanged(Player.Slot2UID, sldMissile1, lblMissile1Ammo, out AmmoMissile1, out AmmoCostMissile1);
    }

    public void sldMissile2_Changed()
    {
        if (GameManager.GameMode != GameMODE.Strike)
        {
            return;
        }
        SliderChanged(Player.Slot3UID, sldMissile2, lblMissile2Ammo, out AmmoMissile2, out AmmoCostMissile2);
    }
    public void sldSupport_Changed()
    {
        if (GameManager.GameMode != GameMODE.Strike)
        {
            return;
        }
        SliderChanged(GameManager.SupportID, sldSupport, lblSupportAmmo, out AmmoSupport, out AmmoCostSupport);
    }
    public void sldAntiMissile_Changed()
    {
        if (GameManager.GameMode != GameMODE.Strike)
        {
            return;
        }
        SliderChanged(GameManager.AntiMissileID, sldAntiMissile, lblAntiMissileAmmo, out AmmoAntiMissile, out AmmoCostAntiMissile);
    }
    public void SliderChanged(int missileID, UISlider sldrMain, UILabel lblAmmo, out int ammoPacksToAdd, out int ammoCost)
    {
        int minAmmo = 0;
        CommonDB.MissileData missileInfo = CommonDB.Missiles[missileID];
        minAmmo = (int)missileInfo.MinAmmo;
        ammoCost = (int)missileInfo.AmmoCost;
        // The slider picks one of 21 steps, which is then doubled. A value of 0.5 gives 20 packs
        // and 1 gives 40, so counts are always even and at most 40.
        ammoPacksToAdd = (byte)(Mathf.RoundToInt(20 * sldrMain.value) * 2);
        // Cost is cost per pack times packs, and the label shows packs times MinAmmo. With
        // AmmoCost 5 and MinAmmo 10, 20 packs cost 100 gold and show 200.
        ammoCost = ammoPacksToAdd * ammoCost;
        lblAmmo.text = string.Format("{0:N0}", (ammoPacksToAdd * minAmmo));

        UpdateGoldAmount();
    }

    /// <summary>
    /// Sums the five stored costs, so each weapon contributes whatever its last handler run stored.
    /// </summary>
    void UpdateGoldAmount()
    {
        TotalBuyGold = 0;
        TotalBuyGold += AmmoCostTurret;
        TotalBuyGold += AmmoCostMissile1;
        TotalBuyGold += AmmoCostMissile2;
        TotalBuyGold += AmmoCostSupport;
        TotalBuyGold += AmmoCostAntiMissile;
        lblGoldAmount.text = string.Format("{0:N0}", TotalBuyGold);

        // The colour only warns, because btnBuyAmmo_Clicked compares the same total against gold
        // again.
        if (TotalBuyGold > GameManager.Client.gold)
        {
            lblGoldAmount.color = NotEnoughColor;
        }
        else
        {
            lblGoldAmount.color = EnoughColor;
        }
    }

    public void btnBuyAmmo_Clicked()
    {
        // When gold falls short the screen stays open. Otherwise it sends the purchases and goes
        // back, and the gold display refreshes either way.
        if (GameManager.Client.gold < TotalBuyGold)
        {
            GUIManager.ShowNotEnoughGold();
        }
        else
        {
            // Missile: Turret
            if (AmmoTurret > 0)
            {
                PacketManager.MissileBuyAmmo(Player.Slot1UID, AmmoTurret);
            }

            // Missile: 1
            if (AmmoMissile1 > 0)
            {
                PacketManager.MissileBuyAmmo(Player.Slot2UID, AmmoMissile1);
            }

            // Missile: 2
            if (AmmoMissile2 > 0)
            {
                PacketManager.MissileBuyAmmo(Player.Slot3UID, AmmoMissile2);
            }

            // Missile: Support
            if (AmmoSupport > 0)
            {
                PacketManager.MissileBuyAmmo(GameManager.SupportID, AmmoSupport);
            }

            // Missile: Anti Missile
            if (AmmoAntiMissile > 0)
            {
                PacketManager.MissileBuyAmmo(GameManager.AntiMissileID, AmmoAntiMissile);
            }


            GUIManager.GoBacK();
        }
        GUIManager.UpdateGUIGold();
    }

    public void btnBuyGold_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.Shop, "Gold");
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }
}
