/*
 * Popup for buying ammo for one missile type. SetData reads the missile id from the first data
 * field, picks the icon and title by id range, and resets the slider. SliderChanged turns the
 * slider position into a pack count, a cost and an ammo total, and colours the cost against the
 * player's gold. The buy button closes the popup, then either sends the purchase or shows the
 * not-enough-gold notice.
 */
using UnityEngine;
using AdvancedInspector;

public class WidgetBuyAmmo : MenuWidget 
{
	public UISprite icnMain;
	public UISprite icnSupport;
	public UISprite icnAntiMissile;
	public UILabel lblTitle;
	public UILabel lblGoldAmount;
	public UISlider sldrMain;
	public UILabel lblAmmo;
	public Color EnoughColor;
	public Color NotEnoughColor;
	
	private UIWidget CenterContainer;
	private int MissileID;
	private byte AmmoPacksToAdd = 0;
	private int TotalBuyGold = 0;
	
	void Start () 
	{
		CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
	}

	protected override void SetData(string serializedData)
	{
		base.SetData(serializedData);
		MissileID = int.Parse(widgetData[0]);

		var md = CommonDB.Missiles[MissileID];

		// Ids up to 14 use the main icon. Ids up to 4 get the ammo title and the rest the missile
		// title. An id that matches no branch leaves the icons and title as they were.
		if (MissileID <= 14)
		{
			icnMain.gameObject.SetActive(true);
			icnSupport.gameObject.SetActive(false);
			icnAntiMissile.gameObject.SetActive(false);

			icnMain.spriteName = "Missile " + md.SprNo;

			if (MissileID <= 4)
			{
				lblTitle.text = string.Format(GameDic.tr(Dic.ammo_title), md.Name);
			}
			else
			{
				lblTitle.text = string.Format(GameDic.tr(Dic.missile_title), md.Name);
			}
		}
		else if (MissileID == GameManager.SupportID)
		{
			icnMain.gameObject.SetActive(false);
			icnSupport.gameObject.SetActive(true);
			icnAntiMissile.gameObject.SetActive(false);

			lblTitle.text = string.Format(GameDic.tr(Dic.ammo_title), md.Name);
		}
		else if (MissileID == GameManager.AntiMissileID)
		{
			icnMain.gameObject.SetActive(false);
			icnSupport.gameObject.SetActive(false);
			icnAntiMissile.gameObject.SetActive(true);

			lblTitle.text = string.Format(GameDic.tr(Dic.buy_title), md.Name);
		}
		
		sldrMain.value = 0;
		// Calling SliderChanged after the reset makes the labels show the smallest purchase.
		SliderChanged();
	}

	public void SliderChanged()
	{
		int minAmmo = 0;
		int ammoCost = 0;
		
		var md = CommonDB.Missiles[MissileID];
		
		minAmmo = md.MinAmmo;
		ammoCost = md.AmmoCost;
		
		
		// Near zero buys one pack. Otherwise the count is even, from 2 to 40: a value of 0.25
		// gives RoundToInt(5.75) = 6, so 12 packs.
		if (sldrMain.value < 0.01)
		{
			AmmoPacksToAdd = 1;
		}
		else
		{
			AmmoPacksToAdd = (byte)(Mathf.RoundToInt(sldrMain.value * 19 + 1) * 2);
		}

		// For example, 12 packs at a cost of 50 give 600 gold, and the ammo label shows 12 times
		// MinAmmo.
		TotalBuyGold = AmmoPacksToAdd * ammoCost;

		lblAmmo.text = string.Format("{0:N0}", AmmoPacksToAdd * minAmmo);
		lblGoldAmount.text = string.Format("{0:N0}", TotalBuyGold);

		if (TotalBuyGold > GameManager.Client.gold)
			lblGoldAmount.color = NotEnoughColor;
		else
			lblGoldAmount.color = EnoughColor;
	}


	public void btnBuyAmmo_Clicked()
	{
		// The popup closes before the gold check, so both paths leave it.
		GUIManager.GoBacK();

		if (GameManager.Client.gold < TotalBuyGold)
		{
			GUIManager.ShowNotEnoughGold();
		}
		else
		{
			PacketManager.MissileBuyAmmo(MissileID, AmmoPacksToAdd);

			// Only the view that is currently visible is refreshed.
			if (GUIManager.Me.MissileShowcase.gameObject.activeInHierarchy)
			{
				GUIManager.Me.MissileShowcase.UpdateGUIInfo();
			}
			else
			{
				GUIManager.Me.wdgHome.UpdateGUIInfo();
			}
		}

		GUIManager.UpdateGUIGold();
	}

	void Update()
	{
		// MenuWidget.Update is not virtual. This method hides it, so it must call it to keep the
		// show queue running.
		base.Update();

		CenterContainer.alpha = ShowPercent;
	}
}
