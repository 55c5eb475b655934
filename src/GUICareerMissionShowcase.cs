/*
 * Shows one missile's stats on a career showcase card and lets the player equip it or buy ammo for
 * it. Initialize stores the missile and slot, fills the fixed stats from CommonDB.Missiles, then
 * calls UpdateGUI. UpdateGUI reads the client's missile data to set the lock icon, the equipped
 * state and the ammo count. Both buttons branch on the lock state: a locked missile opens the
 * unlock popup; otherwise one button equips through PacketManager and the other opens the ammo
 * popup. Both then refresh the surrounding MissileShowcase.
 */
using UnityEngine;

public class GUICareerMissionShowcase : MonoBehaviour {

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

	/// <summary>
	/// Slot passed to PacketManager.MissileEquipt; set only by Initialize.
	/// </summary>
	internal int SlotNo;
	internal int MissileID;

	private bool _Equipted;  
	/// <summary>
	/// Setting this only toggles the marker; UpdateGUI sets the marker from the slots without
	/// using this property.
	/// </summary>
	public bool Equipt { 
		get {
			return _Equipted;
		}
		set {
			_Equipted = value;
			objEquipted.SetActive(value);
		}
	}

	void Start () {
	
	}

	public void UpdateGUI ()
	{
		if (CommonDB.MissileCondition(MissileID) == CommonDB.ItemCondition.Locked) {
			icnLock.gameObject.SetActive(true);
		} else {
			icnLock.gameObject.SetActive(false);
		}

		GameClient.ClientMissile missileData = GameManager.Client.missiles_data[MissileID];

		// Equipped means the missile sits in any of the three slots; then the marker shows and the
		// equip button hides, otherwise the reverse.
		if (GameManager.Client.missile_slot_1 == MissileID
		    || GameManager.Client.missile_slot_2 == MissileID
		    || GameManager.Client.missile_slot_3 == MissileID)
		{
			// Equipted
			objEquipted.SetActive(true);
			btnEquipt.gameObject.SetActive(false);
		}
		else
		{
			// Not Equipt
			objEquipted.SetActive(false);
			btnEquipt.gameObject.SetActive(true);
		}

		lblAmmo.text = string.Format("{0:N0}", missileData.Ammo);
	}

	public void Initialize(int missileID, int slotNo) {
		this.SlotNo = slotNo;
		this.MissileID = missileID;
		GameClient.ClientMissile missileData =  GameManager.Client.missiles_data[missileID];
		CommonDB.MissileData database = CommonDB.Missiles[missileID];

		lblName.text = database.Name;
		icnMain.spriteName = string.Format("Missile {0}", database.SprNo);
		objEquipted.SetActive(false);
		lblDamage.text = string.Format("{0:N0}", database.Damage);
		lblSpeed.text = string.Format("{0:N0}", database.Speed);
		// The rate is 60 divided by ReloadDur; for example, a ReloadDur of 2 shows 30.
		lblRate.text = string.Format("{0:N0}", (SafeFloat)60f / (float)database.ReloadDur);
		// A Tracking value below 1 shows a dash instead of a number.
		if (database.Tracking < 1)
			lblTracking.text = "-";
		else
			lblTracking.text = string.Format("{0:N0}", database.Tracking);
		lblAmmoCost.text = string.Format("{0:N0}", database.AmmoCost);

		// UpdateGUI runs last so the lock, equip and ammo state reflect the IDs just stored.
		UpdateGUI();
	}

	public void btnEquipt_Clicked()
	{
		// equip
		if (CommonDB.MissileCondition(MissileID) == CommonDB.ItemCondition.Locked) {
			// UNLOCK NOW!
			
			string strLeague = CommonDB.Leagues[CommonDB.TrophyToLeague(CommonDB.Missiles[MissileID].UnlockScore)].Name;
			string strTrophy = string.Format(GameDic.tr(Dic.league_needed), CommonDB.Missiles[MissileID].UnlockScore, strLeague);
			
			// The popup payload is one '#'-separated string: unlock price, missile ID, then the
			// league-requirement text.
			GUIManager.ShowPopupMessage(POPUP.UnlockSooner, string.Format("Missile#{0}#{1}#{2}",
				CommonDB.Missiles[MissileID].UnlockPrice, MissileID, strTrophy));
			
		} else {
			// EQUIPT!
			PacketManager.MissileEquipt(MissileID, SlotNo);
		}
		// This refresh runs on both branches, so the showcase updates even when only the popup
		// opened.
		GUIManager.Me.MissileShowcase.UpdateGUIInfo();
	}
	public void btnBuyAmmo_Clicked()
	{
		if (CommonDB.MissileCondition(MissileID) == CommonDB.ItemCondition.Locked) {
			// UNLOCK NOW!
			
			string strLeague = CommonDB.Leagues[CommonDB.TrophyToLeague(CommonDB.Missiles[MissileID].UnlockScore)].Name;
			string strTrophy = string.Format(GameDic.tr(Dic.league_needed), CommonDB.Missiles[MissileID].UnlockScore, strLeague);
			
			GUIManager.ShowPopupMessage(POPUP.UnlockSooner, string.Format("Missile#{0}#{1}#{2}",
				CommonDB.Missiles[MissileID].UnlockPrice, MissileID, strTrophy));
		} else {
			// The ammo popup receives only the missile ID, as text.
			GUIManager.ShowPopupMessage(POPUP.BuyAmmo, string.Format("{0}", MissileID));
		}
		GUIManager.Me.MissileShowcase.UpdateGUIInfo();
	}
}
