/*
 * Fills one missile row of the showcase scroll list and handles its equip and buy-ammo buttons.
 * Initialize stores the missile and slot, writes the static stats from CommonDB.Missiles, then
 * calls UpdateGUI for the parts that change: the lock icon, whether the missile sits in any of the
 * client's three slots, and its ammo. Both buttons open an unlock popup while the missile is
 * locked. Otherwise they send the equip request or open the buy-ammo popup, and then ask the
 * showcase to refresh.
 */
using UnityEngine;

public class GUIMissileShowCaseScrollItem : MonoBehaviour 
{
    public UISprite icnMain;
    public UISprite icnLock;
    public UILabel lblName;
    public GameObject objEquipted;
    public UIButton btnEquipt;
    public UILabel lblAmmo;
    
    public UILabel lblDamage;
    public UILabel lblSpeed;
    public UILabel lblRate;
    public UILabel lblTracking;
    public UILabel lblAmmoCost;





    [HideInInspector]
    internal int SlotNo;
    [HideInInspector]
    internal int MissileID;

    private bool _Equipted;
    /// <summary>
    /// Setting this also shows or hides the equipped marker, so the field and the marker stay in
    /// step.
    /// </summary>
    public  bool Equipt { get { return _Equipted; } set { _Equipted = value; objEquipted.SetActive(value); } }




	void Start () 
	{




	}
	


    /// <summary>
    /// Needs MissileID from Initialize, since it indexes both the condition lookup and the client's
    /// missile data.
    /// </summary>
    public void UpdateGUI()
    {
        if (CommonDB.MissileCondition(MissileID) == CommonDB.ItemCondition.Locked)
        {
            icnLock.gameObject.SetActive(true);
        }
        else
        {
            icnLock.gameObject.SetActive(false);
        }
        
        GameClient.ClientMissile info = GameManager.Client.missiles_data[MissileID];


        // A missile counts as equipped if any of the three client slots holds it, whichever slot
        // this row was given.
        if ((GameManager.Client.missile_slot_1 == MissileID) || (GameManager.Client.missile_slot_2 == MissileID)
            || (GameManager.Client.missile_slot_3 == MissileID) )
        {
            objEquipted.SetActive(true);

            btnEquipt.gameObject.SetActive(false);
        }
        else
        {
            objEquipted.SetActive(false);

            btnEquipt.gameObject.SetActive(true);
        }

        lblAmmo.text = string.Format("{0:N0}", info.Ammo);

        
    }





    /// <summary>
    /// Sets the marker hidden first and then lets UpdateGUI decide it from the client's slots.
    /// </summary>
    public void Initialize(int missileID, int slotNo)
    {
        SlotNo = slotNo;
        MissileID = missileID;

        GameClient.ClientMissile clientData = GameManager.Client.missiles_data[missileID];
        CommonDB.MissileData commonData = CommonDB.Missiles[missileID];

        lblName.text = commonData.Name;

        
        
        // Select Icon

        icnMain.spriteName = string.Format("Missile {0}",  commonData.SprNo);
        
         

        objEquipted.SetActive(false);



        // Setting Data

        lblDamage.text = string.Format("{0:N0}", commonData.Damage);
        lblSpeed.text = string.Format("{0:N0}", commonData.Speed);
        // Shown as shots per minute: a ReloadDur of 0.5 seconds displays as 120.
        lblRate.text = string.Format("{0:N0}", 60f / commonData.ReloadDur);
        // Tracking values below 1 are shown as a dash instead of a number.
        if (commonData.Tracking < 1f)
        {
            lblTracking.text = "-";
        }
        else
        {
            lblTracking.text = string.Format("{0:N0}", commonData.Tracking);
        }
        lblAmmoCost.text = string.Format("{0:N0}", commonData.AmmoCost);


        
        UpdateGUI();

    }


    public void btnEquipt_Clicked()
    {
        if (CommonDB.MissileCondition(MissileID) == CommonDB.ItemCondition.Locked)
        {
            // The league name is the league that the unlock score falls into, and it is formatted
            // into the translated hint together with that score.
            string szLeagueName = CommonDB.Leagues[CommonDB.TrophyToLeague(CommonDB.Missiles[MissileID].UnlockScore)].Name;
            string szInfo = string.Format(GameDic.tr(Dic.league_needed), CommonDB.Missiles[MissileID].UnlockScore, szLeagueName);

            // The popup argument is one string whose fields are split by '#': unlock price,
            // missile id and the hint text.
            GUIManager.ShowPopupMessage(POPUP.UnlockSooner, string.Format("Missile#{0}#{1}#{2}", CommonDB.Missiles[MissileID].UnlockPrice, MissileID, szInfo));

        }
        else
        {
            PacketManager.MissileEquipt(MissileID, SlotNo);
        }
        // Runs after either branch, so the showcase is refreshed even when only a popup was
        // opened.
        GUIManager.Me.MissileShowcase.UpdateGUIInfo();

    }

    public void btnBuyAmmo_Clicked()
    {

        if (CommonDB.MissileCondition(MissileID) == CommonDB.ItemCondition.Locked)
        {
            string szLeagueName = CommonDB.Leagues[CommonDB.TrophyToLeague(CommonDB.Missiles[MissileID].UnlockScore)].Name;
            string szInfo = string.Format(GameDic.tr(Dic.league_needed), CommonDB.Missiles[MissileID].UnlockScore, szLeagueName);
            GUIManager.ShowPopupMessage(POPUP.UnlockSooner, string.Format("Missile#{0}#{1}#{2}", CommonDB.Missiles[MissileID].UnlockPrice, MissileID, szInfo));
        }
        else
        {
            // Unlocked missiles open the buy-ammo popup with just the missile id as its argument.
            GUIManager.ShowPopupMessage(POPUP.BuyAmmo, string.Format("{0}", MissileID));
        }

        GUIManager.Me.MissileShowcase.UpdateGUIInfo();
        
    }




}
