/*
 * Drives the in-game strike HUD: it shows speed, altitude, health, missile slots and cooldowns,
 * and a score panel that depends on the game mode. Start caches the edge containers and their
 * anchor offsets, adds two AudioSources and builds pools of kill-feed and hit-score items.
 * ResetFromDataBase picks which mode panel and buttons are visible. Update slides the containers
 * in by ShowPercent and refreshes the fast readouts every frame. It also plays queued bonus
 * effects and calls UpdateGUIInfo for the slower readouts. Static entry points reach the single
 * instance through Me, so callers can queue effects and kill-feed lines.
 */
using System.Collections.Generic;
using UnityEngine;


public class WidgetStrike : MenuWidget
{
	/// <summary>
	/// Assigned in Start; every static Show method goes through it, so none of them may be called
	/// before Start has run.
	/// </summary>
	public static WidgetStrike Me;

	#region Public Variables & Editor Variables
	[Header("Tutorial Objects -----------------------")]
	public GameObject tutHand;

	public GameObject[] tutMissileEffects;

	[Header("MainHud --------------------------------")]
    public UILabel lblSpeed;
    public UILabel lblAltitude;
    public UISprite[] sprHealthes;
    public UILabel lblHealth;
    public GameObject objStory;
    public GameObject objEndless;
    public GameObject objTeamOnline;
    public GameObject objNavyOnline;
    public GameObject objDeathMatch;
    
    [Header("Stroy------ ----------------------------")]
    public IncomingMessage MissionIncomingMessage;
    public GUITypeWrite lblMissionObjective;

	[Header("Endless --------------------------------")]
    public UILabel lblWaves;
    public UILabel[] lblScores;

	[Header("Team Online ----------------------------")]
	public UILabel lblOppTicket;
	public UIProgressBar prgOppTicket;
	public GameObject effOppTicket;
	public UILabel lblOurTicket;
	public UIProgressBar prgOurTicket;
	public GameObject effOurTicket;

	[Header("Navy ----------------------------")]
	public UIProgressBar prgOurNavy;
	public UIProgressBar prgOppNavy;
	public UILabel lblOurNavyPrc;
	public UILabel lblOppNavyPrc;

	[Header("Death Match ----------------------------")]
	public UILabel lblMyName;
	public UILabel lblOppName;
	public UILabel lblMyScore;
	public UILabel lblOppScore;

    public GUISlot Slot1;
    public UISprite fillTurret;
    public GUISlot Slot2;
    public UISprite fillPrim;
    public GUISlot Slot3;
    public UISprite fillSec;
	public UISprite[] iconSupports;
    public GUISlot SlotSupport;
    public UILabel lblSupportCnt;
    public UISprite fillSupport;
    public UILabel lblAntiMissileCnt;
    public UISprite fillAntiMissile;
    public UISprite fillManouver;

    public Transform CockpitAlighnment;

    public GUIRadar Radar;
    public UIButton btnPause;
    public GameObject btnAnimissileEndless;
    public GameObject btnAnimissileOnline;
    public Transform LeftButtons;

    public Color colDefaultHealth;
    public Color colWarningHealth;
    public Color colCriticalHealth;

	[Header("Bonus Effects --------------------------------")]
    public GUINextWaveEffect SampleNextWaveEffect;
    public GUIKillEffect SampleKillEffect;
    public AudioClip NextWaveClip;
    public AudioClip KillClip;
    private AudioSource NextWaveAudioSource;
    private AudioSource KillAudioSource;
    /// <summary>
    /// Pending bonus effects. Update shows at most one of each kind per frame, and only while its
    /// display is idle, so a burst plays one after another in the order it arrived.
    /// </summary>
    private Queue<GUINextWaveEffect.NextWaveEffect> NextWaveEffects = new Queue<GUINextWaveEffect.NextWaveEffect>();
    private Queue<GUIKillEffect.KillEffect> KillEffects = new Queue<GUIKillEffect.KillEffect>();

    /// <summary>
    /// Added to every kill item's target position on each new kill. With the default of -45, each
    /// earlier entry moves down 45 units per kill.
    /// </summary>
    public float KillItemDist = -45f;
    public GUIKillItem SampleKillItem;
    /// <summary>
    /// Pool of 10 clones of SampleKillItem made in Start; an inactive clone counts as a free slot.
    /// </summary>
    private GUIKillItem[] KillItems = new GUIKillItem[10];

    public GUIHitScore SampleHitScore;
    /// <summary>
    /// Pool of 30 clones of SampleHitScore, made in Start.
    /// </summary>
    private GUIHitScore[] HitScores = new GUIHitScore[30];

    #endregion

    #region Private Variables

    bool PrepareToFinish;

    UIWidget LeftContainer;
    UIWidget RightContainer;
    UIWidget MainContainer;
    UIWidget BottomContainer;
    UIWidget TopContainer;

    /// <summary>
    /// Anchor offsets read in Start while the containers sit at their shown positions; Update
    /// scales them by ShowPercent to slide the containers.
    /// </summary>
    int InitValueLeft;
    int InitValueRight;
    int InitValueBottom;
    int InitValueTop;

    #endregion

    void Start()
	{
        Me = this;

        // Children are found by exact name, so renaming any of these containers makes Find return
        // null and Start throws here.
        LeftContainer = transform.Find("Left Container").GetComponent<UIWidget>();
        RightContainer = transform.Find("Right Container").GetComponent<UIWidget>();
        BottomContainer = transform.Find("Bottom Container").GetComponent<UIWidget>();
        MainContainer = transform.Find("Main Container").GetComponent<UIWidget>();
        TopContainer = transform.Find("Top Container").GetComponent<UIWidget>();

        InitValueLeft = LeftContainer.rightAnchor.absolute;
        InitValueRight = RightContainer.leftAnchor.absolute;
        InitValueBottom = BottomContainer.topAnchor.absolute;
        InitValueTop = TopContainer.bottomAnchor.absolute;

        // Each sound gets its own source, so the wave sound and the kill sound can overlap, while
        // Update never restarts a source that is already playing.
        NextWaveAudioSource = gameObject.AddComponent<AudioSource>();
        NextWaveAudioSource.clip = NextWaveClip;
        NextWaveAudioSource.playOnAwake = false;

        KillAudioSource = gameObject.AddComponent<AudioSource>();
        KillAudioSource.clip = KillClip;
        KillAudioSource.playOnAwake = false;

        // The sample is hidden before cloning so each clone starts inactive, which ShowKillEffect
        // reads as a free slot.
        SampleKillItem.gameObject.SetActive(false);
        for (int i = 0; i < KillItems.Length; i++)
        {
            KillItems[i] = Instantiate(SampleKillItem.gameObject, SampleKillItem.transform.parent).GetComponent<GUIKillItem>();
        }
        SampleHitScore.gameObject.SetActive(false);
        for (int i = 0; i < HitScores.Length; i++)
        {
            HitScores[i] = Instantiate(SampleHitScore.gameObject, SampleHitScore.transform.parent).GetComponent<GUIHitScore>();
        }

		effOurTicket.SetActive(false);
		effOppTicket.SetActive(false);
		tutHand.SetActive(false);
		foreach(GameObject obj in tutMissileEffects){obj.SetActive(false);}

		MissionIncomingMessage.Init();
	}

	public void ResetFromDataBase()
	{
		// Zeroes the score labels and hides every mode panel and button, then turns on only those
		// for the current OperationUID; an operation outside the switch leaves them all hidden.
		foreach(UILabel lbl in lblScores)
		{
			lbl.text = "0";
		}

        PrepareToFinish = false;
		SlotSupport.gameObject.SetActive(false);
		btnPause.gameObject.SetActive(false);
		btnAnimissileEndless.SetActive(false);
		btnAnimissileOnline.SetActive(false);

		objStory.SetActive(false);
		objEndless.SetActive(false);
		objTeamOnline.SetActive(false);
		objNavyOnline.SetActive(false);
		objDeathMatch.SetActive(false);

        switch ( MissionManager.OperationUID )
        {
            case (int)OPERATION_TYPE.Career:
                objStory.SetActive(true);
                break;
            // Endless is the only mode here that shows the support slot and the pause button.
            case (int)OPERATION_TYPE.Endless:
				SlotSupport.gameObject.SetActive(true);
				btnPause.gameObject.SetActive(true);
                objEndless.SetActive(true);
                btnAnimissileEndless.SetActive(true);
                break;
            case (int)OPERATION_TYPE.Online:
                objTeamOnline.SetActive(true);
                btnAnimissileOnline.SetActive(true);
                break;
            case (int)OPERATION_TYPE.HighMountain:
                objDeathMatch.SetActive(true);
                btnAnimissileOnline.SetActive(true);
                break;
            case (int)OPERATION_TYPE.IronMountain:
                objNavyOnline.SetActive(true);
                btnAnimissileOnline.SetActive(true);
                break;
        }
	}

	protected override void SetData(string serializedData)
	{
		base.SetData(serializedData);

        // Clears any objective text left from an earlier mission before the widget is shown.
        lblMissionObjective.SetText("");
		lblMyName.text = Player.Me.MyPilot.Name;
	}

    /// <summary>
    /// Only queues the effect; Update shows it once SampleNextWaveEffect is no longer active.
    /// </summary>
    public static void ShowNextWaveEffect(GUINextWaveEffect.NextWaveID id, string text)
    {
        Me.NextWaveEffects.Enqueue(new GUINextWaveEffect.NextWaveEffect(id, text));
    }

    public static void ShowPlayerKillerEffect(int money)
    {
        Me.KillEffects.Enqueue(new GUIKillEffect.KillEffect(money));
    }

    /// <summary>
    /// Enlarges every score label to four times its size; Update lerps the scale back to one at a
    /// rate of 10 per second, which gives a short pulse.
    /// </summary>
    public static void ShowPlayerHitEffect(int score)
    {
        foreach(UILabel lblScore in Me.lblScores)
        {
            lblScore.transform.localScale = Vector3.one * 4;
        }
    }

    /// <summary>
    /// First every pooled item's target moves by KillItemDist, so existing lines shift one step;
    /// then the first inactive item takes the new kill. When all 10 are active, the lines still
    /// shift but no new one appears.
    /// </summary>
    public static void ShowKillEffect(int killerTeam, string killerName, int killedTeam, string killedName, int missileIndex)
    {
        for (int i = 0; i < Me.KillItems.Length; i++)
        {
            Me.KillItems[i].DesPos += Vector3.up * Me.KillItemDist;
        }
        for (int i = 0; i < Me.KillItems.Length; i++)
        {
            if (!Me.KillItems[i].gameObject.activeInHierarchy)
            {
                Me.KillItems[i].Initialize(killerTeam, killerName, killedTeam, killedName, missileIndex);
                break;
            }
        }
    }

	/// <summary>
	/// Slower readouts, refreshed from Update whenever UpdateOnSecond is set.
	/// </summary>
	public override void UpdateGUIInfo()
	{
		base.UpdateGUIInfo();

		// Health is clamped to 0..1 and mapped over two colour ranges. For example, 0.75 gives
		// halfway between warning and default, and 0.25 gives halfway between critical and
		// warning.
		float healthPrc = Mathf.Max(0, Mathf.Min(1, Player.Me.Hitpoint / Player.Me.MyProps.MaxHitpoint));
		Color healthColor = Color.white;
		if(healthPrc > 0.5f){
			healthColor = Color.Lerp(colWarningHealth, colDefaultHealth, (healthPrc-0.5f)*2);
		}else{
			healthColor = Color.Lerp(colCriticalHealth, colWarningHealth, healthPrc * 2);
		}
		foreach(UISprite spr in sprHealthes) {spr.color = healthColor;}
		lblHealth.text= string.Format("{0:N0}", Mathf.Max(0, (float)Player.Me.Hitpoint));

        // Live ammo comes from the client missile table, and the sprite number and MinAmmo come
        // from CommonDB; both are keyed by the player's slot UID.
        GameClient.ClientMissile missile1 = GameManager.Client.missiles_data[Player.Slot1UID];
        CommonDB.MissileData missile1DBData = CommonDB.Missiles[Player.Slot1UID];

        GameClient.ClientMissile missile2 = GameManager.Client.missiles_data[Player.Slot2UID];
        CommonDB.MissileData missile2DBData = CommonDB.Missiles[Player.Slot2UID];

        GameClient.ClientMissile missile3 = GameManager.Client.missiles_data[Player.Slot3UID];
        CommonDB.MissileData missile3DBData = CommonDB.Missiles[Player.Slot3UID];

        Slot1.SetData(
			string.Format("Missile {0}", missile1DBData.SprNo),
			(int)missile1.Ammo,
			(int)missile1DBData.MinAmmo);
        Slot2.SetData(
			string.Format("Missile {0}", missile2DBData.SprNo),
			(int)missile2.Ammo,
			(int)missile2DBData.MinAmmo);
        Slot3.SetData(
			string.Format("Missile {0}", missile3DBData.SprNo),
			(int)missile3.Ammo,
			(int)missile3DBData.MinAmmo);

		if( MissionManager.IsOfflineOperation )
		{
			// All icons are reset to off, then the first RemainingSupports are turned on, so
			// RemainingSupports must not exceed iconSupports.Length.
			foreach(UISprite obj in iconSupports){ obj.spriteName = "icon support off"; }
			for(int i = 0; i < MissionManager.RemainingSupports; i++)
			{
				iconSupports[i].spriteName = "icon support on";
			}
		}
		if( MissionManager.OperationUID == (int)OPERATION_TYPE.IronMountain )
		{
			// Sums the hitpoints of each side's ground forces, skipping null entries and counting
			// negatives as 0, then divides by the shared maximum. For example, 300 out of 600
			// shows a half bar and "50%".
			float ourShipHealth = 0;
			float oppShipHealth = 0;
			foreach(AIGroundForce af in MissionManager.Me.AIGroundForces)
			{
				if(af != null && af.MyPilot.Team == Player.Me.MyPilot.Team){ourShipHealth += Mathf.Max(0, (float)af.Hitpoint);}
				if(af != null && af.MyPilot.Team != Player.Me.MyPilot.Team){oppShipHealth += Mathf.Max(0, (float)af.Hitpoint);}
			}
			float ourShipHealthPrc = Mathf.Clamp01(ourShipHealth / MissionManager.MaxNavyOnlineShipHealth);
			float oppShipHealthPrc = Mathf.Clamp01(oppShipHealth / MissionManager.MaxNavyOnlineShipHealth);

			prgOurNavy.value = ourShipHealthPrc;
			lblOurNavyPrc.text = string.Format("{0:N0}%", ourShipHealthPrc*100);
			prgOppNavy.value = oppShipHealthPrc;
			lblOppNavyPrc.text = string.Format("{0:N0}%", oppShipHealthPrc*100);
		}


        // The anti-missile and support counts are read from the same client missile table as the
        // slots, keyed by fixed IDs.
        GameClient.ClientMissile antiMissile = GameManager.Client.missiles_data[GameManager.AntiMissileID];
        GameClient.ClientMissile support = GameManager.Client.missiles_data[GameManager.SupportID];
        lblAntiMissileCnt.text = string.Format("{0:N0}", antiMissile.Ammo);
        lblSupportCnt.text = string.Format("{0:N0}", support.Ammo);
    }

    public void btnPaused_Clicked()
    {
        GUIManager.GoBacK();
    }

    public void btnManouver_Clicked()
    {
        // Random.Range over ints 0 and 2 yields 0 or 1, so the roll direction is -1 or +1.
        Player.Me.Fighters.ManeuverRoll(Random.Range(0, 2) * 2 - 1);
    }

    public void btnCam_Clicked()
    {
        // Any view other than Cockpit switches to Cockpit.
        if (Player.CamView == Player.CameraView.Cockpit)
        {
            Player.CamView = Player.CameraView.ThirdPerson;
        }
        else
        {
            Player.CamView = Player.CameraView.Cockpit;
        }
    }

    void Update()
    {
        base.Update();

        // At ShowPercent 1 each container sits at its recorded offset with its outer edge at 0. At
        // 0 both edges shift by the full offset, pushing it off its side; for example, with
        // InitValueLeft 200 the left edge goes to -200 and the right edge to 0.
        LeftContainer.leftAnchor.absolute = (int)(InitValueLeft * (ShowPercent - 1f));
        LeftContainer.rightAnchor.absolute = (int)(InitValueLeft * ShowPercent);
        RightContainer.leftAnchor.absolute = (int)(InitValueRight * ShowPercent);
        RightContainer.rightAnchor.absolute = (int)(InitValueRight * (ShowPercent - 1f));
        BottomContainer.bottomAnchor.absolute = (int)(InitValueBottom * (ShowPercent - 1f));
        BottomContainer.topAnchor.absolute = (int)(InitValueBottom * ShowPercent);
        TopContainer.bottomAnchor.absolute = (int)(InitValueTop * ShowPercent);
        TopContainer.topAnchor.absolute = (int)(InitValueTop * (ShowPercent - 1f));

        MainContainer.alpha = ShowPercent;

        // The slide and fade above run in every game mode; the readouts below run only in Strike
        // mode.
        if (GameManager.GameMode != GameMODE.Strike) return;

        lblSpeed.text = string.Format("{0:N0}", Player.Me.Speed * 10f);
        lblAltitude.text = string.Format("{0:N0}", Player.Me.Fighters.transform.position.y);

        PlayerWeapons weapon = Player.Me.MyWeapons;

        fillTurret.fillAmount = 0f;
        // Each fill shows how far the cooldown has progressed. For example, a timer of 0.5 against
        // an interval of 2 gives a fill of 0.75, and once the timer reaches the interval the fill
        // is 0.
        fillPrim.fillAmount = 1f - Mathf.Min(1f, weapon.PrimMissileTimer / weapon.PrimInterval);
        fillSec.fillAmount = 1f - Mathf.Min(1f, weapon.SecMissileTimer / weapon.SecInterval);
        fillSupport.fillAmount = 1f - Mathf.Min(1f, weapon.SupportTimer / weapon.SupportInterval);
        fillAntiMissile.fillAmount = 1f - Mathf.Min(1f, weapon.AntMissileTimer / weapon.AntMissileInterval);

		foreach(UILabel lbl in lblScores)
		{
			lbl.text = string.Format("{0:N0}", MissionManager.MissionScore);
			lbl.transform.localScale = Vector3.Lerp(lbl.transform.localScale, Vector3.one, 10 * Time.deltaTime);
		}

        int myTeamID = Player.Me.MyPilot.Team;
		switch ( MissionManager.OperationUID )
		{
			case (int)OPERATION_TYPE.Endless:
				lblWaves.text = string.Format(GameDic.tr(Dic.wave_name), MissionManager.WaveNo);
				break;
			case (int)OPERATION_TYPE.Online:
				// Each side starts with 10 tickets and loses one for each point the other team has
				// scored; oppIndex picks that other team in TeamScore. For example, if the
				// opponent has 3 points, ourTicket is 7 and the bar is at 0.7.
				int oppIndex = 4 - myTeamID;
				int ourTicket = Mathf.Clamp( 10 - (int)MissionManager.TeamScore[oppIndex], 0, 10);
				int oppTicket = Mathf.Clamp( 10 - (int)MissionManager.TeamScore[myTeamID], 0, 10);
				lblOurTicket.text = string.Format("{0:N0}", ourTicket);
				lblOppTicket.text = string.Format("{0:N0}", oppTicket);
				prgOurTicket.value = ourTicket/10f;
				prgOppTicket.value = oppTicket/10f;
				break;
			case (int)OPERATION_TYPE.HighMountain:
				// Both scores are clamped to 0..10, and the opponent is taken as the first entry
				// of PlayerScores.
				int myScore = Mathf.Clamp( (int)MissionManager.TeamScore[myTeamID], 0, 10);
				int oppScore = Mathf.Clamp( (int)MissionManager.PlayerScores[0].Score, 0, 10);

				lblMyScore.text = string.Format("{0:N0}", myScore);
				lblOppName.text = GUIManager.LangFix(MissionManager.PlayerScores[0].MyPlayer.sharedData.name);
				lblOppScore.text = string.Format("{0:N0}", oppScore);
				break;
		}

        // Eases toward 1 - Energy instead of jumping, so the manoeuvre bar drains and refills
        // smoothly.
        fillManouver.fillAmount = Mathf.Lerp(fillManouver.fillAmount, 1f - MissionManager.Energy, 20 * Time.deltaTime);
        // A queued effect is dequeued only when the display is free, and its sound plays only if
        // the source is not already playing.
        if (NextWaveEffects.Count != 0 && !SampleNextWaveEffect.IsActive)
        {
            GUINextWaveEffect.NextWaveEffect effect = NextWaveEffects.Dequeue();
            SampleNextWaveEffect.Show(effect.ID, effect.Text);
            if (!NextWaveAudioSource.isPlaying)
                NextWaveAudioSource.Play();
        }
        if (KillEffects.Count != 0 && !SampleKillEffect.IsActive)
        {
            GUIKillEffect.KillEffect effect = KillEffects.Dequeue();
            SampleKillEffect.Show((int)effect.Money);
            if (!KillAudioSource.isPlaying)
                KillAudioSource.Play();
        }

        if (Player.CamView == Player.CameraView.Cockpit)
        {
            // Rolls the cockpit overlay against the camera's tilt: a right vector with y = 0.5
            // gives -22.5 degrees about z.
            CockpitAlighnment.localEulerAngles = new Vector3(0f, 0f, Player.Me.PlayerCamera.transform.right.y * -45f);
        }

        if (UpdateOnSecond)
        {
            UpdateGUIInfo();
        }
    }
}
