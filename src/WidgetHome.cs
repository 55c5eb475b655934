/*
 * Drives the hangar home screen. It shows the selected fighter's stats and purchase state, the
 * three missile slots, ammo counts, the daily reward countdown and the special prize state, and
 * routes its buttons to sections and popups. CurrentFighterID is the shared state: SetData seeds
 * it from the equipped fighter, and the next and previous buttons cycle it. UpdateGUIInfo reads
 * every display value for it, and the start-or-buy button applies the same three-way ownership
 * test. Update slides the edge containers, eases the fighter selector strip and pins the special
 * prize icon over its hangar object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WidgetHome : MenuWidget
{
    UIWidget TopContainer;
    UIWidget LeftContainer;
    UIWidget RightContainer;
    UIWidget BottomContainer;
    UIWidget CenterContainer;

    int InitValueTop;
    int InitValueLeft;
    int InitValueRight;
    int InitValueBottom;

    public GameObject SpecialPrizeAlert;

    public GameObject NewSupportMessage;

    public UILabel lblDailyReward;

    [Header("Slots")]
    public GUISlot Slot1;
    public GUISlot Slot2;
    public GUISlot Slot3;

    public UILabel lblAntiMissile;
    public UILabel lblSupport;

    [Header("Fighter Properties")]
    public UILabel lblFighterName;
    public UILabel lblSpeed;
    public UILabel lblHealth;
    public UILabel lblRadar;

    public UIProgressBar prgSpeed;
    public UIProgressBar prgHealth;
    public UIProgressBar prgRadar;

    [Header("Start Mission")]
    public UILabel lblStartMission;
    public UILabel lblFighterPrice;
    public UISprite iconLock;
    public Color colEnoughGold;
    public Color colNotEnoughGold;

    public Color colAmmo;
    public Color colLowAmmo;
    public Color colNoAmmo;



    public UISprite iconPlaneSelector;
    float DesPlaneSelPos;
    public UIWidget planeSelectContainer;
    public UISprite[] iconPlaneSelectors;

    public UISprite iconSpecialPrize;
    public GameObject objSPReady;
    public GameObject objSPNotReady;

    internal int CurrentFighterID;

    void Start()
    {
        TopContainer = transform.Find("Top Container").GetComponent<UIWidget>();
        LeftContainer = transform.Find("Left Container").GetComponent<UIWidget>();
        RightContainer = transform.Find("Right Container").GetComponent<UIWidget>();
        BottomContainer = transform.Find("Bottom Container").GetComponent<UIWidget>();
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();

        InitValueTop = TopContainer.bottomAnchor.absolute;
        InitValueLeft = LeftContainer.rightAnchor.absolute;
        InitValueRight = RightContainer.leftAnchor.absolute;
        InitValueBottom = BottomContainer.topAnchor.absolute;
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        RealtimeManager.Disconnect();

        // 0 counts as unset, so after browsing to fighter 0 the next SetData replaces it with the
        // equipped fighter, while any other browsed id is kept.
        if (CurrentFighterID == 0)
            CurrentFighterID = GameManager.Client.fighter_id;

        GUIManager.Me.TopWidget.gameObject.SetActive(true);

        GUIManager.UpdateGUITrophy(true);
        GUIManager.UpdateGUIXP(true);
        GUIManager.UpdateGUIGold();

        // Restores normal time speed whatever Time.timeScale was left at.
        Time.timeScale = 1;

        VideoADManager.ReloadALLSystems();
        VideoADManager.CheckRewardVideoAvailable();
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();

        VideoADManager.CheckRewardVideoAvailable();

        // Remaining seconds are clamped at zero and split into h:m:s, so 3725 s gives 01:02:05. D2
        // is only a minimum width, so 100 hours or more shows three digits.
        int second_left = Mathf.Max(0, GameManager.Client.reward_finish - GameManager.CurrentTimeRough);
        int h = second_left / 3600;
        int m = (second_left - h * 3600) / 60;
        int s = (second_left - h * 3600 - m * 60);
        lblDailyReward.text = string.Format("{0:D2}:{1:D2}:{2:D2}", h, m, s);

        // The same slot value indexes both the client's missile data, for ammo, and
        // CommonDB.Missiles, for the sprite number and MinAmmo.
        GameClient.ClientMissile cmSlot1 = GameManager.Client.missiles_data[(int)GameManager.Client.missile_slot_1];
        CommonDB.MissileData cdbSlot1 = CommonDB.Missiles[(int)GameManager.Client.missile_slot_1];

        GameClient.ClientMissile cmSlot2 = GameManager.Client.missiles_data[(int)GameManager.Client.missile_slot_2];
        CommonDB.MissileData cdbSlot2 = CommonDB.Missiles[(int)GameManager.Client.missile_slot_2];

        GameClient.ClientMissile cmSlot3 = GameManager.Client.missiles_data[(int)GameManager.Client.missile_slot_3];
        CommonDB.MissileData cdbSlot3 = CommonDB.Missiles[(int)GameManager.Client.missile_slot_3];

        // The sprite name is "Missile " plus SprNo, so SprNo 7 gives "Missile 7".
        Slot1.SetData(string.Format("Missile {0}", cdbSlot1.SprNo), (int)cmSlot1.Ammo, (int)cdbSlot1.MinAmmo);
        Slot2.SetData(string.Format("Missile {0}", cdbSlot2.SprNo), (int)cmSlot2.Ammo, (int)cdbSlot2.MinAmmo);
        Slot3.SetData(string.Format("Missile {0}", cdbSlot3.SprNo), (int)cmSlot3.Ammo, (int)cdbSlot3.MinAmmo);

        GameClient.ClientMissile cmAM = GameManager.Client.missiles_data[GameManager.AntiMissileID];
        GameClient.ClientMissile cmSUP = GameManager.Client.missiles_data[GameManager.SupportID];

        GameClient.ClientFighter cfFighter = GameManager.Client.fighters_data[CurrentFighterID];
        CommonDB.FighterData cdbFighter = CommonDB.Fighters[CurrentFighterID];

        lblAntiMissile.text = string.Format("{0:N0}", (int)cmAM.Ammo);
        lblSupport.text = string.Format("{0:N0}", (int)cmSUP.Ammo);


        lblFighterName.text = cdbFighter.Name;

        HangarManager.Me.UpdateFighterModels();

        lblSpeed.text = string.Format("{0:N0}", (float)cdbFighter.Speed);
        lblHealth.text = string.Format("{0:N0}", (float)cdbFighter.Health);
        lblRadar.text = string.Format("{0:N0}", (float)cdbFighter.Radar);

        // Each stat is divided by a fixed divisor to fill its bar, so Health 3000 against the
        // divisor 6000 fills half.
        prgHealth.value = cdbFighter.Health / 6000f;
        prgSpeed.value = cdbFighter.Speed / 210f;
        prgRadar.value = cdbFighter.Radar / 3f;

        // All three purchase indicators are hidden first, then exactly one is shown. An owned
        // fighter (Level above 0) shows start mission. An unowned fighter shows a lock when the
        // previous fighter is also unowned, and otherwise its price.
        lblStartMission.gameObject.SetActive(false);
        lblFighterPrice.gameObject.SetActive(false);
        iconLock.gameObject.SetActive(false);

        if (cfFighter.Level == 0)
        {
            GameClient.ClientFighter cfPrevFighter = GameManager.Client.fighters_data[CurrentFighterID - 1];

            if (cfPrevFighter.Level == 0)
            {
                iconLock.gameObject.SetActive(true);
            }
            else
            {
                lblFighterPrice.gameObject.SetActive(true);
                lblFighterPrice.text = string.Format("{0:N0}", (int)cdbFighter.UpgradeCost);

                // A cost equal to the gold counts as affordable, which matches the buy check in
                // btnStartMissionOrBuyFighter_Clicked.
                if (cdbFighter.UpgradeCost > (int)GameManager.Client.gold)
                {
                    lblFighterPrice.color = colNotEnoughGold;
                }
                else
                {
                    lblFighterPrice.color = colEnoughGold;
                }
            }

        }
        else
        {
            lblStartMission.gameObject.SetActive(true);
        }

        // The selector icon jumps straight to the fighter's marker, while the strip's target x is
        // clamped to -640..-120. Id 5 gives -200, id 1 gives -40 raised to -120, and id 20 gives
        // -800 lowered to -640.
        iconPlaneSelector.transform.localPosition = iconPlaneSelectors[CurrentFighterID].transform.localPosition;
        DesPlaneSelPos = Mathf.Clamp(CurrentFighterID * -40f, -640f, -120);

        // The spin is ready once more than SpinWheelInterval has passed since the stored
        // LastWheelSpin, which reads 0 when nothing is stored.
        if (GameManager.CurrentTimeRough - PlayerPrefs.GetInt("LastWheelSpin", 0) > (int)(CommonDB.SpinWheelInterval))
        {
            objSPReady.SetActive(true);
            objSPNotReady.SetActive(false);
        }
        else
        {
            objSPReady.SetActive(false);
            objSPNotReady.SetActive(true);
        }
    }

    void Update()
    {
        base.Update();

        // At ShowPercent 1 each container sits at the offsets recorded in Start. At 0 both of its
        // anchors shift outward by the recorded value, moving it off its edge.
        TopContainer.bottomAnchor.absolute = (int)(InitValueTop * ShowPercent);
        TopContainer.topAnchor.absolute = (int)(InitValueTop * (ShowPercent-1));

        LeftContainer.leftAnchor.absolute = (int)(InitValueLeft * (ShowPercent - 1));
        LeftContainer.rightAnchor.absolute = (int)(InitValueLeft * ShowPercent);
        RightContainer.leftAnchor.absolute = (int)(InitValueRight * ShowPercent);
        RightContainer.rightAnchor.absolute = (int)(InitValueRight * (ShowPercent - 1));
        BottomContainer.topAnchor.absolute = (int)(InitValueBottom * ShowPercent);
        BottomContainer.bottomAnchor.absolute = (int)(InitValueBottom * (ShowPercent - 1));

        CenterContainer.alpha = ShowPercent;

        // Lerping by 10 * deltaTime covers that share of the remaining distance each frame, about
        // a sixth at 60 fps, so the strip eases toward DesPlaneSelPos.
        planeSelectContainer.transform.localPosition = Vector3.Lerp(planeSelectContainer.transform.localPosition, new Vector3(DesPlaneSelPos, 0, 0), 10 * Time.deltaTime);

        if (HangarManager.Me != null)
        {
            // The prize's world position becomes fractions of the screen size, 0 to 1 while on
            // screen, which then feed the relative anchors. Setting both anchors of an axis to the
            // same fraction pins the icon at that point at its own size.
            Vector3 prizeScreenPos = HangarManager.Me.HangCamera.Me.WorldToScreenPoint(HangarManager.Me.TransSpecialPrize.position);
            prizeScreenPos = new Vector3(prizeScreenPos.x / Screen.width, prizeScreenPos.y / Screen.height, prizeScreenPos.z);

            // A non-positive z means the point is behind the camera, so the icon keeps its last
            // position.
            if (prizeScreenPos.z > 0)
            {
                iconSpecialPrize.leftAnchor.relative = iconSpecialPrize.rightAnchor.relative = prizeScreenPos.x;
                iconSpecialPrize.topAnchor.relative = iconSpecialPrize.bottomAnchor.relative = prizeScreenPos.y;
            }
        }

        if (UpdateOnSecond)
        {
            UpdateGUIInfo();
        }

    }

    public void btnZenrilorGames_Clicked()
    {
        ZenrilorAnalytics.AddTag("PG_Clicked", 1);
        GUIManager.ShowPopupMessage(POPUP.OurGames, "");
    }

    public void btnSpecialPrize_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.Spinwheel, "");
    }

    public void btnSpecialSuggest_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.Shop, "Special");
    }

    public void btnLeaderBoard_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.Ranking, "");
    }

    public void btnMissileSlot1_Clicked()
    {
        // The slot buttons differ only in their data: the slot number followed by 0#4, 5#9 or
        // 10#14. These match the slot, first-index and last-index fields that
        // WidgetEquipmentsShowcase.SetData parses.
        GUIManager.GoToSection(SECTION.Missiles, "1#0#4");
    }

    public void btnMissileSlot2_Clicked()
    {
        GUIManager.GoToSection(SECTION.Missiles, "2#5#9");
    }

    public void btnMissileSlot3_Clicked()
    {
        GUIManager.GoToSection(SECTION.Missiles, "3#10#14");
    }

    public void btnSupport_Clicked()
    {
        // The ammo popup receives the missile id as a string.
        GUIManager.ShowPopupMessage(POPUP.BuyAmmo, "" + GameManager.SupportID);
    }

    public void btnAntiMissile_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.BuyAmmo, "" + GameManager.AntiMissileID);
    }

    public void btnPrivacyPolicy_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.PrivacyPolicy, "");
    }

    /// <summary>
    /// Repeats the ownership test from UpdateGUIInfo. A locked fighter shows a toast naming the
    /// previous fighter. An affordable fighter is bought and opens the BuyFighter section, and an
    /// owned one opens Operations.
    /// </summary>
    public void btnStartMissionOrBuyFighter_Clicked()
    {
        GameClient.ClientFighter cfFighter = GameManager.Client.fighters_data[CurrentFighterID];
        CommonDB.FighterData cdbFighter = CommonDB.Fighters[CurrentFighterID];

        if (cfFighter.Level == 0)
        {
            GameClient.ClientFighter cfPrevFighter = GameManager.Client.fighters_data[CurrentFighterID - 1];
            CommonDB.FighterData cdbPrevFighter = CommonDB.Fighters[CurrentFighterID - 1];

            if (cfPrevFighter.Level == 0)
            {
                GUIManager.ShowToast(string.Format(GameDic.tr(Dic.buy_prev_first), cdbPrevFighter.Name), 2);
            }
            else
            {
                if (GameManager.Client.gold < (int)cdbFighter.UpgradeCost)
                {
                    GUIManager.ShowNotEnoughGold();
                }
                else
                {
                    PacketManager.FighterUpgrade(CurrentFighterID);
                    UpdateGUIInfo();

                    GUIManager.GoToSection(SECTION.BuyFighter, "" + CurrentFighterID);
                }
            }

        }
        else
        {
            // With no energy left, the top bar's energy button handler runs instead of starting a
            // mission.
            if (CommonDB.EnergyCurrentAmount() <= 0)
            {
                GUIManager.Me.TopWidget.btnEnergy_Clicked();
            }
            else
            {
                // A FighterEquipt request is sent only when the fighter differs from the client's
                // current fighter_id.
                if (GameManager.Client.fighter_id != CurrentFighterID)
                {
                    PacketManager.FighterEquipt(CurrentFighterID);
                }

                GUIManager.ShowPopupMessage(POPUP.Operations, "");
            }
        }
    }

    /// <summary>
    /// Next and previous wrap around the fighter list; with four fighters, next from 3 gives 0 and
    /// previous from 0 gives 3.
    /// </summary>
    public void btnNextFighter_Clicked()
    {
        CurrentFighterID++;
        if (CurrentFighterID > CommonDB.Fighters.Length - 1) CurrentFighterID = 0;

        UpdateGUIInfo();
    }
    public void btnPrevFighter_Clicked()
    {
        CurrentFighterID--;
        if (CurrentFighterID < 0) CurrentFighterID = CommonDB.Fighters.Length - 1;

        UpdateGUIInfo();
    }
}
