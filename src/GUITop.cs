/*
 * Top bar showing energy, its refill time and buttons for gold, energy and profile. Update
 * refreshes every half second. Each refresh recomputes the energy fill from the current and
 * maximum pips. It plays the energy effect when the fill changed, except on the first refresh
 * after enabling. Then it shows "full" or the time left until the next pip.
 */
using UnityEngine;

public class GUITop : MonoBehaviour 
{
    
    public UISprite     icnAvatar;
    public UISprite     prgEnergy;
    public UILabel      lblEnergyRemainingTime;
    public UILabel      lblFull;
    public UILabel      lblPlayerName;
    public UILabel      lblPlayerLevel;
    public UILabel      lblPlayerXp;
    public UIProgressBar prgsXP;
    public UIProgressBar prgsTrophy;
    public GameObject    effXP;
    public UILabel      lblTrophy;
    public UISprite      icnLeague;
    public GameObject    effTrophy;
    public UILabel      lblGold;
    public GameObject   GoldIncreaseEffect; 

    public GameObject EnergyEffect;

    /// <summary>
    /// The first fill update after enabling is the jump to the current value, so it plays no
    /// effect.
    /// </summary>
    private bool JustEnabled = true;



    float Timer;

    float PrevEnergyFillAmount;




    void Start () 
    {
        
    }

    void OnEnable()
    {
        JustEnabled = true;
        
    }

    void UpdateGUIInfo()
    {

        // The old fill is kept to tell whether energy changed since the last refresh.
        PrevEnergyFillAmount = prgEnergy.fillAmount;

        int iCurPip = CommonDB.EnergyCurrentAmount();
        int iMaxPip = CommonDB.EnergyCapacity(GameManager.Client.xp);

        // Three of five pips gives a fill of 0.6.
        prgEnergy.fillAmount = (float)iCurPip / (float)iMaxPip;

        // Changes under one percent count as no change.
        if (Mathf.Abs(PrevEnergyFillAmount - prgEnergy.fillAmount) > 0.01f)
        {
            if (JustEnabled == true)
            {
                JustEnabled = false;
            }
            else
            {
                EnergyEffect.SetActive(true);
            }
        }
        // Cleared on every refresh, so only the first refresh after enabling is silent.
        JustEnabled = false;

        if (iCurPip == iMaxPip)
        {
            lblFull.gameObject.SetActive(true);
            lblEnergyRemainingTime.gameObject.SetActive(false);
        }
        else
        {
            lblFull.gameObject.SetActive(false);
            lblEnergyRemainingTime.gameObject.SetActive(true);

            // Time left is one recharge period minus the time spent into the current pip. With
            // recharge 300, energy_time 1000, now 1700 and 2 pips, 1700 − 1000 − 600 = 100 has
            // passed, so 200 seconds show.
            lblEnergyRemainingTime.text = GUIManager.TimeToStringEn( 
                (int)CommonDB.EnergyRecharge - ((int)GameManager.CurrentTimeRough - GameManager.Client.energy_time - iCurPip * (int)CommonDB.EnergyRecharge)
                , "");
        }
    }

    public void btnPlus_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.Shop, "Gold");
    }

    public void btnEnergy_Clicked()
    {
        int iCurPip = CommonDB.EnergyCurrentAmount();
        int iMaxPip = CommonDB.EnergyCapacity(GameManager.Client.xp);

        // The refill popup, with its cost, only opens when energy is below capacity.
        if (iCurPip < iMaxPip)
        {
            GUIManager.ShowPopupMessage(POPUP.FillEnergy, string.Format("{0}",
                        (int)CommonDB.FillEnergyCost));
        }
    }

    public void btnProfile_Clicked()
    {
        GUIManager.GoToSection(SECTION.Profile, "");
    }

    void Update()
    {
        


        // Timer starts at 0, so the first Update refreshes at once and then every 0.5 seconds.
        if (Timer <= 0)
        {
            Timer = 0.5f;
            UpdateGUIInfo();
        }
        
        Timer -= Time.deltaTime;

    }
    
}
