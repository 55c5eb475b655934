/*
 * Ad-gated reward wheel with ten 36-degree sections, filled from CommonDB.WheelInfo. The main
 * button moves Stage from ReadyToView, where it shows an ad, to ReadyToSpin once
 * AdShowedSuccessfullty runs, and then to Spinning. Update turns the spinner down onto the chosen
 * section, saves the spin time, sends the reward and sets WheelSpinned. UpdateGUIInfo keeps
 * WheelSpinned until CommonDB.SpinWheelInterval has passed and picks which buttons and arrows are
 * visible.
 */
using UnityEngine;


public class WidgetWheelOfFortune : MenuWidget
{
    public enum STAGE{ ReadyToView, ReadyToSpin, Spinning, WheelSpinned }
    STAGE Stage;

    [System.Serializable]
    public class WheelSectionContainer
    {
        public UILabel lblValue;
        public UISprite sprMain;

        public void SetData(int kind, int reward)
        {
            lblValue.text = string.Format("{0:N0}", reward);

            // Kind -1, Gold and BronzePoint keep the section's existing sprite; any other kind
            // becomes missile sprite kind + 1, so kind 2 gives "Missile 3".
            if (kind != -1 && kind != (int)RewardType.Gold && kind != (int)RewardType.BronzePoint)  sprMain.spriteName = string.Format("Missile {0}", (kind + 1));
        }
    }

    public WheelSectionContainer[] WheelSections = new WheelSectionContainer[10];

    public UILabel lblTestMode;
    public UIButton btnMain;
    public GameObject objWinPrize, objComebakLater, objView, objSpin, objOK;
    public GameObject objPrizeParticle;
    private float RemainingAngle;
    public UISprite Spinner;

    public float RArrowX = -102, LArrowX = 102;
    public UISprite iconArrowLeft, iconArrowRight;
    public AnimationCurve curvArrow;

    public AudioSource audSpinning;
    private float SoundInterval;

    private UIPanel MyPanel;

    int PrizeID;
    int LastTimeWheelSpin;

    void Start()
    {
        MyPanel = GetComponent<UIPanel>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        lblTestMode.gameObject.SetActive(VideoADManager.Me.TestADUnits);

        LastTimeWheelSpin = PlayerPrefs.GetInt("LastWheelSpin", 0);

        int kind, reward;

        for (int i = 0; i < 10; i++)
        {
            CommonDB.WheelInfo(i, GameManager.Client.score, out kind, out reward);

            WheelSections[i].SetData(kind, reward);
        }

        UpdateGUIInfo();

        VideoADManager.ReloadALLSystems();
    }

    void SpinTheWheel()
    {
        VideoADManager.ReloadALLSystems();

        if (Stage == STAGE.ReadyToSpin)
        {
            // -7200 degrees is 20 full turns before the wheel settles.
            RemainingAngle = -7200;

            // With no FirstTimeSpin key saved, the spin always lands on section 3. After that,
            // Random.Range(0, 30) picks from 0 to 29, so section 0 comes up 1 time in 30, and
            // otherwise sections 1 to 9 are equally likely.
            if (!PlayerPrefs.HasKey("FirstTimeSpin"))
            {
                PrizeID = 3;
                PlayerPrefs.SetInt("FirstTimeSpin", 1);
            }
            else if (Random.Range(0, 30) == 15)
            {
                PrizeID = 0;
            }
            else
            { 
                PrizeID = Random.Range(1, 10);
            }
            
            btnMain.isEnabled = false;

            Stage = STAGE.Spinning;
        }
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();

        // The spin time is saved before the final UpdateGUIInfo of a spin, so this check holds
        // WheelSpinned until the interval passes. Only then does it fall back to ReadyToView;
        // other stages are left alone.
        if (GameManager.CurrentTimeRough - LastTimeWheelSpin < CommonDB.SpinWheelInterval) Stage = STAGE.WheelSpinned;

        else if (Stage == STAGE.WheelSpinned) Stage = STAGE.ReadyToView;

        switch (Stage)
        {
            case STAGE.ReadyToView:
                {
                    objWinPrize.SetActive(true);
                    objComebakLater.SetActive(false);

                    objView.SetActive(true);
                    objSpin.SetActive(false);
                    objOK.SetActive(false);
                }
                break;

            case STAGE.ReadyToSpin:
            case STAGE.Spinning:
                {
                    objWinPrize.SetActive(true);
                    objComebakLater.SetActive(false);

                    objView.SetActive(false);
                    objSpin.SetActive(true);
                    objOK.SetActive(false);
                }
                break;

            case STAGE.WheelSpinned:
                {
                    objWinPrize.SetActive(false);
                    objComebakLater.SetActive(true);

                    objView.SetActive(false);
                    objSpin.SetActive(false);
                    objOK.SetActive(true);
                }
                break;
        }

        if (Stage == STAGE.ReadyToView || Stage == STAGE.ReadyToSpin)
        {
            iconArrowLeft.gameObject.SetActive(true);
            iconArrowRight.gameObject.SetActive(true);
        }
        else
        {
            iconArrowLeft.gameObject.SetActive(false);
            iconArrowRight.gameObject.SetActive(false);
        }
    }

    void ShowAD()
    {
        VideoADManager.ShowRewardVideo(ADReason.SpinWheel);
    }

    public void AdShowedSuccessfullty()
    {
        Stage = STAGE.ReadyToSpin;
    }

    public void BtnMain_Clicked()
    {
        switch (Stage)
        {
            case STAGE.ReadyToView:  ShowAD(); break;
            case STAGE.ReadyToSpin: SpinTheWheel(); break;
            case STAGE.WheelSpinned: GUIManager.GoBacK(); break;
        }

        UpdateGUIInfo();
    }

    void Update()
    {
        base.Update();

        if (UpdateOnSecond) UpdateGUIInfo();

        MyPanel.alpha = ShowPercent;

        // Both arrows are offset by the same curve value in opposite directions, so they move as a
        // mirrored pair.
        iconArrowRight.transform.localPosition = new Vector3(RArrowX + curvArrow.Evaluate(Time.time), iconArrowRight.transform.localPosition.y, 0);
        iconArrowLeft.transform.localPosition = new Vector3(LArrowX - curvArrow.Evaluate(Time.time), iconArrowRight.transform.localPosition.y, 0);

        if (Stage == STAGE.Spinning)
        {
            if (RemainingAngle < -36)
            {
                // Each frame keeps 1 - 0.5 * deltaTime of the remaining angle (0.99 at 50 fps), so
                // the wheel slows smoothly. The spinner stops within one section of PrizeID * 36;
                // for PrizeID 3 that is between 72 and 108 degrees.
                RemainingAngle *= 1 - 0.5f * Time.deltaTime;

                Spinner.transform.localEulerAngles = new Vector3(0, 0, RemainingAngle + PrizeID * 36);

                if (!audSpinning.isPlaying && SoundInterval < 0)
                {
                    SoundInterval = 1;
                    audSpinning.Play();
                }
                // Because RemainingAngle is negative, SoundInterval falls by up to 1 per frame at
                // full speed and more slowly as the wheel slows. The tick replays only below zero,
                // so the ticks spread out.
                SoundInterval += RemainingAngle / 7200;
            }
            else
            {
                btnMain.isEnabled = true;
                // Switching the particle object off and on in one frame runs its activation again
                // for each win.
                objPrizeParticle.SetActive(false);
                objPrizeParticle.SetActive(true);

                Stage = STAGE.WheelSpinned;

                // The spin time goes both to PlayerPrefs and to LastTimeWheelSpin, so the cooldown
                // applies in this session and after a restart.
                PlayerPrefs.SetInt("LastWheelSpin", LastTimeWheelSpin = GameManager.CurrentTimeRough);

                int kind, reward;

                CommonDB.WheelInfo(PrizeID, GameManager.Client.score, out kind, out reward);

                PacketManager.ShopAdReward(ADReason.SpinWheel, kind, reward);
                ZenrilorAnalytics.AddTag("WheelSpinned", 1);
                UpdateGUIInfo();
            }
        }
    }
}
