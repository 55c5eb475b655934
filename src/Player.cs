/*
 * Runs the player's aircraft each physics step and drives the camera views around it. Awake
 * registers the single instance in Me, which the static CamView setter and other code read.
 * ResetFromDataBase must run first, because FixedUpdate returns while MyFighter is null. After
 * that, FixedUpdate calls FindTargetFixedUpdate to keep or pick a locked enemy, then
 * DFC_FixedUpdate while an air lock is mature, the arcade roll and pitch, and
 * CameraLerp_FixedUpdate. LateUpdate then applies the FOV and third-person offsets that these
 * steps left in shared fields such as DFCPercent, DFCFOV, OtherFOV and CamPosFinalLocal.
 */
using CircularMenu;

using Firebase.RemoteConfig;

using UnityEngine;

/// <summary>
/// Player controller.
/// </summary>
public class Player : Instrument {

    /// <summary>
    /// Values below PlayerPref (ThirdPerson and Cockpit) are the only ones saved as the user's
    /// preference. PlayerPref itself resolves to that saved value when assigned.
    /// </summary>
    public enum CameraView { ThirdPerson = 1, Cockpit = 2, PlayerPref = 10, FarCamera = 11, FreeInspector = 12};
    /// <summary>
    /// The getter returns PlayerPref until the setter runs. LateUpdate matches neither of its
    /// branches in that state.
    /// </summary>
    static CameraView _CamView = CameraView.PlayerPref;

    

    static public CameraView CamView
    {
        get { return _CamView; }
        set {
            // Only ThirdPerson (1) and Cockpit (2) pass this test and are stored. For example,
            // assigning Cockpit saves 2, while assigning FarCamera (11) leaves the stored
            // preference untouched.
            int camIdx = (int)value; 
            if(camIdx<(int)CameraView.PlayerPref)
                {ZenrilorAnalytics.SetTag("CamView", camIdx);
                    Player.Me.PlayerPrefCamera =camIdx;}
            
            _CamView = value;

            // PlayerPref is replaced by the stored number. ResetFromDataBase fills
            // PlayerPrefCamera from the "CamView" tag with 1 passed as the fallback, so this
            // assignment depends on that reset having run.
            if (value == CameraView.PlayerPref)
                _CamView = (CameraView)(Player.Me.PlayerPrefCamera);

            WidgetStrike strikeUI = GUIManager.Section<WidgetStrike>();

            // Every view starts from the same baseline: only PlayerCamera on, every other camera
            // object and the cockpit alignment UI off. Without this, switching from Cockpit to
            // ThirdPerson would leave the cockpit plane visible.
            Player.Me.PlayerCamera.gameObject.SetActive(true);
            Player.Me.CockpitPlane.gameObject.SetActive(false);
            Player.Me.FarAnimTrans.gameObject.SetActive(false);
            Player.Me.FighterCamera.gameObject.SetActive(false);
            Player.Me.FreeCamera.gameObject.SetActive(false);
            strikeUI.CockpitAlighnment.gameObject.SetActive(false);

            if (_CamView == CameraView.Cockpit)
            {
                // The cockpit view rides on the fighter model itself, at CamDefaultpos height and
                // 3.3 units behind its origin, with the fighter's own cockpit texture on the
                // plane.
                Player.Me.PlayerCamera.cullingMask = Player.Me.CockpitCullMask.value;
                Player.Me.PlayerCamera.transform.SetParent(Player.Me.MyFighter.transform);
                Player.Me.PlayerCamera.transform.localPosition = new Vector3(0, Player.Me.MyFighter.CamDefaultpos.localPosition.y, -3.3f);
                Player.Me.PlayerCamera.transform.localRotation = Quaternion.identity;
                Player.Me.CockpitPlane.gameObject.SetActive(true);
                Player.Me.matCockpitPlane.SetTexture("_MainTex", Player.Me.MyFighter.texCockpit);
                strikeUI.CockpitAlighnment.gameObject.SetActive(true);
            }

            
            else if (_CamView == CameraView.ThirdPerson)
            {
                // Third person also enables FighterCamera. It parents PlayerCamera to
                // ThrdPerCamPos, which LateUpdate moves and rotates every frame.
                Player.Me.PlayerCamera.cullingMask = Player.Me.ThrdPerCullMask.value;
                Player.Me.FighterCamera.gameObject.SetActive(true);
                Player.Me.PlayerCamera.transform.SetParent(Player.Me.ThrdPerCamPos.transform);
                Player.Me.PlayerCamera.transform.localPosition = Vector3.zero;
                Player.Me.PlayerCamera.transform.localRotation = Quaternion.identity;
            }
            else if (_CamView == CameraView.FarCamera)
            {
                Player.Me.FarAnimTrans.gameObject.SetActive(true);
                // SetActive(true) only activates the object itself. If a parent is inactive, it
                // stays inactive in the hierarchy, and the camera is then detached to the player's
                // parent instead of following the animated rig.
                if (Player.Me.FarAnimTrans.gameObject.activeInHierarchy)
                {
                    Player.Me.PlayerCamera.cullingMask = Player.Me.FarCullMask.value;
                    Player.Me.PlayerCamera.fieldOfView = Player.Me.FarCamOV;
                    Player.Me.PlayerCamera.transform.SetParent(Player.Me.FarAnimTrans);
                    Player.Me.PlayerCamera.transform.localPosition = Vector3.zero;
                    Player.Me.PlayerCamera.transform.localRotation = Quaternion.identity;
                }
                else Player.Me.PlayerCamera.transform.SetParent(Player.Me.transform.parent);
            }

            else if (_CamView == CameraView.FreeInspector)
            {
                // The free inspector view reuses the far-camera culling mask but has its own FOV.
                Player.Me.PlayerCamera.cullingMask = Player.Me.FarCullMask.value;
                Player.Me.PlayerCamera.fieldOfView = Player.Me.FreeInspectorFOV;
                Player.Me.FreeCamera.gameObject.SetActive(true);
                Player.Me.PlayerCamera.transform.SetParent(Player.Me.FreeCamera.transform);
                Player.Me.PlayerCamera.transform.localPosition = Vector3.zero;
                Player.Me.PlayerCamera.transform.localRotation = Quaternion.identity;
            }
        }
    }

    /// <summary>
    /// Set from SharedPlayerData in ResetFromDataBase and -1 until then. FighterUID indexes
    /// CommonDB.Fighters.
    /// </summary>
    static public int FighterUID = -1;
    static public int Slot1UID = -1;
    static public int Slot2UID = -1;
    static public int Slot3UID = -1;

    
    /// <summary>
    /// Saved camera preference (1 or 2). The CamView setter writes it when the user picks one of
    /// those views and reads it back for PlayerPref.
    /// </summary>
    int PlayerPrefCamera = -1;
    public LayerMask CockpitCullMask;
    public LayerMask ThrdPerCullMask;
    public LayerMask FarCullMask;
    /// <summary>
    /// Fraction 0..1 of LockDuration spent on the current lock. It decays toward 0 when there is no
    /// lock, and a new search waits until it drops below 0.1.
    /// </summary>
    internal float LockPercent;


    /// <summary>
    /// Single instance, assigned in Awake. The static CamView setter dereferences it, so it must be
    /// set before any view change.
    /// </summary>
    static public Player Me;
    public Transform GoalIndicator;

    [Header("Camera")]
    public FreeInspectorCamera FreeCamera;
    public Transform ThrdPerCamPos;
    public Camera PlayerCamera;
    public Camera FighterCamera;
    public GameObject CockpitPlane;
    public Material matCockpitPlane;
    /// <summary>
    /// Limit on transform.forward.y that PitchArcade uses to fade out pitch input steepening a
    /// climb or dive.
    /// </summary>
    public float MaxSlope = 0.8f;
    public float FarCamOV = 20f;
    public float FreeInspectorFOV = 50;
    public float NormalFOV = 70;
    public float NormalCockpitFOV = 50;
    public float NormalFighterFOV = 40;
    /// <summary>
    /// Multipliers on the base FOVs, not angles. TurretFOV applies while the turret button is held,
    /// and SecMissileFOV is blended in by PlayerWeapons.SecCamEffPercent.
    /// </summary>
    public float TurretFOV = 0.9f;
    public float SecMissileFOV = 0.3f;
    public float CockpitMovement = 1;
    public float LerpSpeedBetweenCamPositions = 1;
    public float OtherFOVLerp = 5;
    public float DFCFOVLerp = 5;
    public float CameraPositionLerpSpeed = 1;
    public float CameraRotationLerpSpeed = 1;
    public float CamSpeedMltplyr = 5f;
    public float CamNormalPosNoise = 0.01f;
    public float CamDFCPosNoise = 0.05f;
    public float CamNormalDirNoise = 0.3f;
    public float CamDFCDirNoise = 1;
    public float CamNormalDeviationHorizen = 0.1f;
    public float CamDFCDeviationHorizen = 0.5f;
    public float CamUpDefPosAmount = 2f;
    public Transform FarAnimTrans;
    public Animator FarCameraAnim;
    public PlayerFighters Fighters;
    Quaternion DesCamDFCRot;
    internal Vector3 CamPosFinalLocal = Vector3.zero;
    internal Vector3 CamPosEffectLocal = Vector3.zero;
    Vector3 CamDirNoiseEffect = Vector3.zero;
    Vector3 DesCamDFCPos = Vector3.zero;
    Vector3 CamDFCPos = Vector3.zero;
    /// <summary>
    /// Both are FOV multipliers. LateUpdate multiplies them together and then by NormalFOV,
    /// NormalCockpitFOV or NormalFighterFOV.
    /// </summary>
    float DFCFOV = 1f;
    float OtherFOV = 1f;

    [Header("Normal Flight")]
    public float MaxSpeedMltplyr = 2;
    public float MinSpeedMltplyr = 0.2f;
    public float LockAngleMin = 15f;
    public float LockAngleMax = 30f;

    [Header("DogFight Control Mode")]
    public AnimationCurve CamCurveX;
    public AnimationCurve CamCurveY;
    public AnimationCurve CamUpDefCurve;
    public AnimationCurve curvZoom;
    public AnimationCurve curvDFC;
    public float DFCOverrideAmount = 0.5f; //How quickly your fighter lines up behind the other fighter, the higher the value the faster you turn.
    public float DFCForwDev = 0.2f; //Forward Deviation to override other axis movement, higher value just overrides the closer you get to directly behind the other fighter.
    public float DFCOverrideSat = 0.5f; //Saturation, how fast your DFC camera moves, the higher the value the faster you align
    public float DFCStartDuration = 2;
    public float LockDuration = 2;
    public float DFCAngle = 15f;
    public float DFCRange = 1000f;
    /// <summary>
    /// These initial values are overwritten in ResetFromDataBase: the minimum becomes 40 and the
    /// maximum becomes the fighter's Radar times 80.
    /// </summary>
    float DFCMinDist = 100f;
    float DFCMaxDist = 1000f;
    int CamDFCPosIdx;
    /// <summary>
    /// Camera shake strength. CameraLerp_FixedUpdate scales the random noise by it and decays it
    /// toward 0.
    /// </summary>
    internal float CamHitNoise;
    internal AIForce LockedEnemy;
    internal Transform CandidatedEnemyTrans;
    float DelayedZRot;
    public AnimationCurve DFCSpeedChngScale;
    /// <summary>
    /// DFCPercent is clamped to 0..1, and DFCPercentUnclamped runs to 3. Both are derived from lock
    /// time in FixedUpdate and eased back to 0 when dogfight conditions end.
    /// </summary>
    internal float DFCPercent;
    internal float DFCPercentUnclamped;
    internal float AfterDFCTime;

    public AnimationCurve curvDFCFocusNoisePos;
    public AnimationCurve curvDFCFocusNoiseFov;
    public Vector2 adjDfcNoise;
    /// <summary>
    /// Steering that DFC_FixedUpdate computes toward the locked enemy. FixedUpdate adds it to the
    /// user's roll and pitch input.
    /// </summary>
    float DfcRoll, DfcPitch;

    public AnimationCurve curvFasctCamRollAngle;
    public float CamZRotMax = 1;
    public float FastCamRollX = 20;
    public float FastCamRollY = 5;
    public float FastCamPitchY = 5f;
    public AnimationCurve curvFasctCamRollPos;
    /// <summary>
    /// Yaw of the previous physics step. CameraLerp_FixedUpdate differences it against the current
    /// yaw to get the turn rate for camera roll.
    /// </summary>
    public float OldEulerY;
    public float FastCamRollYAngle = -5f;
    float FastCamRoll, FastCamPitch;

    [Header("Special Effect")]
    public Color AfterBurnerMinCol;
    public Color AfterBurnerMaxCol;
    public SupportPosition[] SupportPositions;
    public float EngineMatMulplyr =2f;
    public float AfterBurnerNoise = 0.1f;

    internal PlayerWeapons MyWeapons;
    internal PlayerFighter MyFighter;
    internal float UserSpeedMltplyr = 1;
    internal AudioSource AudJet;

    void Awake()
    {
        // Claims the static instance. The latest Player to wake wins if more than one exists.
        Me = this;
        MyWeapons = GetComponent<PlayerWeapons>();
        AudJet = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Rebuilds the player for a new spawn. It copies the loadout ids, resets the base Instrument
    /// with a player pilot and props, selects the fighter model, and places the aircraft at pos. It
    /// also clears damage effects, picks materials by quality level, restores the camera setup and
    /// resets weapons.
    /// </summary>
    public void ResetFromDataBase(SharedPlayerData sharedData, Vector3 pos)
    {
        FighterUID = sharedData.fighter;
        Slot1UID = sharedData.slot1;
        Slot2UID = sharedData.slot2;
        Slot3UID = sharedData.slot3;

        // FighterUID is used directly as the index. Health, Speed and Radar all come from this
        // entry.
        CommonDB.FighterData fData = CommonDB.Fighters[FighterUID];

        
        ResetFromDataBase(FORCE_KIND.Air, new Pilot(GUIManager.LangFix(GameManager.Client.name), GameClient.MainId, sharedData.team, PILOT.Player, AI_MODE.None), 
            new InstrumentProps(FighterUID, (float)fData.Health, Slot1UID, Slot2UID, Slot3UID, 0f, 0f, true, true, true, true, true, 0f, 0f, 0f, 0f,0f,0f,0f,0f,0f));

        // MyProps is read only after the base ResetFromDataBase call above, and MyFighter is taken
        // from Fighters only after the index is set.
        Fighters.SetFighterIndex(MyProps.UID);
        MyFighter = Fighters.MyFighter;

        Me.transform.localRotation = Quaternion.identity;
        transform.position = pos;
        // Faces level toward the vertical axis through the world origin. The direction is (0, y,
        // 0) minus (x, y, z), which is (-x, 0, -z), so spawning at (100, 50, 0) looks along -x.
        transform.rotation = Quaternion.LookRotation( new Vector3(0, transform.position.y, 0) - transform.position, Vector3.up);
        // Seeds the yaw memory so the first CameraLerp_FixedUpdate sees no turn and adds no camera
        // roll.
        OldEulerY = transform.eulerAngles.y;
        // Database speed is scaled by 0.1; a stored Speed of 300 gives a NormalSpeed of 30.
        MyFighter.NormalSpeed = (float)fData.Speed * 0.1f;

        MyFighter.Smoke.SetActive(false);
        MyFighter.Fire.SetActive(false);

        // Shock-wave particles start silent. FixedUpdate raises their emission only during sharp
        // pitch changes or speed-ups.
        for (int i = 0; i < MyFighter.Shocks.Length; i++)
        {
            var shockEmission = MyFighter.Shocks[i].emission;
            shockEmission.rate = 0;
        }

        // Quality level 0 gets the low-quality fighter material, and every other level gets the
        // high-quality one.
        int qualityLevel = QualitySettings.GetQualityLevel();
        foreach (var mn in MyFighter.MeshRenderers)
        {
            if (qualityLevel == 0)
                mn.material = MyFighter.MatLQ;
            else mn.material = MyFighter.MatHQ;
        }


        PlayerPrefCamera = ZenrilorAnalytics.GetTag<int>("CamView", 1);
        Player.Me.ThrdPerCamPos.localPosition = new Vector3(0, Player.Me.MyFighter.CamDefaultpos.localPosition.y, -3.3f);
        Player.Me.ThrdPerCamPos.localRotation = Quaternion.identity;
        // Both the current and the desired dogfight camera pose start at the first pose, so no
        // blend runs at spawn.
        DesCamDFCPos = CamDFCPos = MyFighter.CamDFCPoses[0].localPosition;
        CamPosFinalLocal = MyFighter.CamDefaultpos.localPosition;

        gameObject.SetActive(true);

        // Distance band for the dogfight speed curve. A Radar of 10 gives 40..800.
        DFCMinDist = 40;
        DFCMaxDist = (float)fData.Radar * 80;
        UserSpeedMltplyr = 1f;

        MyWeapons.ResetFromDatabase();

    }

    void FixedUpdate() {
        // FixedUpdate does nothing before ResetFromDataBase has assigned a fighter, or after
        // death.
        if (MyFighter == null || IsDead)
            return;
        
        float dTime = Time.fixedDeltaTime;
        FindTargetFixedUpdate();
        float dFCSpeedMltplyr = 1;
        float speedScl = Speed / MyFighter.NormalSpeed;
        // This is a quadratic in the throttle input a. It gives 1 at a = 0, MaxSpeedMltplyr at a =
        // 1 and MinSpeedMltplyr at a = -1. With 2 and 0.2: ((1.1 - 1) + 0.9 + 1) = 2 at full
        // throttle, and (0.1 - 0.9 + 1) = 0.2 at full brake.
        UserSpeedMltplyr = ((MaxSpeedMltplyr + MinSpeedMltplyr) / 2 - 1) * InputControls.UserAccBrake * InputControls.UserAccBrake +
            (MaxSpeedMltplyr - MinSpeedMltplyr) / 2 * InputControls.UserAccBrake + 1;


        //RIGHT AND UP VECTORS
        Vector3 goalRight = Fighters.transform.right;  
        // These axes are captured before this step's roll and pitch so that the elevator and flap
        // code can measure how far the model tilted during the step.
        Vector3 goalUp = Fighters.transform.up;

        //YAW AND ROLL & TURBULANCE
        float desRollAmnt = Fighters.transform.localEulerAngles.z;
        desRollAmnt = (desRollAmnt > 180) ? desRollAmnt - 360 : desRollAmnt; //The angle is too high so I convet it to -180 - 180
        // The body yaws about world up in proportion to the model's bank, reduced by up to 70
        // percent as DFCPercent reaches 1. The factor dTime*50 equals 1 at a 0.02 s step.
        transform.RotateAround(transform.position, Vector3.up, -MyFighter.RollChangeSpeed * desRollAmnt * (1 - DFCPercent*0.7f) * dTime * 50f);



        //DOG FIGHT MODE
        if (GameManager.GameMode == GameMODE.Strike && LockedEnemy != null  && !LockedEnemy.IsDead && LockedEnemy.LockTimePassed > 0.01f)
        {
            // The lock-time gates below run in sequence. With LockDuration 2 and DFCStartDuration
            // 2, the lock reaches LockPercent 1 after 2 s, DFCPercent 1 after 4 s and AfterDFCTime
            // 1 after 5 s.
            Vector3 goal2SelfVect = LockedEnemy.transform.position - transform.position;
            Vector3 goal2SelfNorm = goal2SelfVect.normalized;
            float goal2SelfAmnt = goal2SelfVect.magnitude;
            LockPercent = Mathf.Clamp01(LockedEnemy.LockTimePassed / LockDuration);
            if (LockedEnemy.Kind == FORCE_KIND.Air && goal2SelfAmnt < DFCRange)
            {
                // For example, LockTimePassed 3 gives DFCPercentUnclamped 0.5, DFCPercent 0.5 and
                // AfterDFCTime 0. LockTimePassed 5 gives 1.5, 1 and 1. The unclamped value stops
                // at 3, reached at 8 s.
                AfterDFCTime = Mathf.Clamp01(LockedEnemy.LockTimePassed - LockDuration - DFCStartDuration);
                DFCPercentUnclamped = Mathf.Clamp((LockedEnemy.LockTimePassed - LockDuration) / DFCStartDuration, 0, 3);
                DFCPercent = Mathf.Clamp01(DFCPercentUnclamped);
                DFC_FixedUpdate(goal2SelfVect, goal2SelfNorm, goal2SelfAmnt, out dFCSpeedMltplyr);


            }
            else
            {
                // With the enemy out of DFCRange or not airborne, the dogfight values ease back
                // toward 0 instead of snapping, which keeps the camera zoom and steering smooth.
                DFCPercent = Mathf.Lerp(DFCPercent, 0, 3 * dTime);
                DFCPercentUnclamped = Mathf.Lerp(DFCPercentUnclamped, 0, 4 * dTime);
                AfterDFCTime = Mathf.Lerp(AfterDFCTime, 0, 3 * dTime);
                DfcRoll = Mathf.Lerp(DfcRoll, 0, 2 * dTime);
                DfcPitch = Mathf.Lerp(DfcPitch, 0, 2 * dTime);
            }

        }
        else
        {
            // With no valid lock, LockPercent also decays. FindTargetFixedUpdate waits for it to
            // drop below 0.1 before searching again.
            AfterDFCTime = Mathf.Lerp(AfterDFCTime, 0, 3 * dTime);
            DFCPercent = Mathf.Lerp(DFCPercent, 0, 3 * dTime);
            DFCPercentUnclamped = Mathf.Lerp(DFCPercentUnclamped, 0, 4 * dTime);
            LockPercent = Mathf.Lerp(LockPercent, 0, 3 * dTime);
            DfcRoll = Mathf.Lerp(DfcRoll, 0, 2 * dTime);
            DfcPitch = Mathf.Lerp(DfcPitch, 0, 2 * dTime);
        }

        //ARCADE ROLL/PITCH
        RollArcade(InputControls.RollAmount * dTime*50f + DfcRoll * dTime*200f );
        PitchArcade(InputControls.PitchAmount * dTime*50f + DfcPitch * dTime*200f);

        ///FIGHTER Z ROLL
        float camFastRollYmp = 1.5f;
        // Joystick input halves the cosmetic roll exaggeration, from 1.5 to 0.75.
        if (InputControls.InputMethod == InputControls.INPUT_METHOD.Joystick)
            camFastRollYmp = 0.75f;
        // The fighter model's Z angle is overwritten each step. This is visual only and does not
        // affect the flight path.
        MyFighter.transform.localEulerAngles = new Vector3(0, 0,  camFastRollYmp * curvFasctCamRollAngle.Evaluate(InputControls.RollFast) * MyFighter.RollExaggeration);

        //CAMERA
        CameraLerp_FixedUpdate();

        //TURN WINGS
        Fighters.transform.localRotation = Quaternion.Slerp(Fighters.transform.localRotation, MyFighter.InitQuaternion, 2f*dTime); // Deactive this while making fighter
        //Elevators: {Front/Back, Up/Down} --> X is Roll (The more speed, the bigger changes), Y is Pitch, Z is Yaw
        float forwTrnst = Vector3.Dot(Fighters.transform.forward, goalUp);
        // forwTrnst is how far the model's forward axis has moved along the up axis captured at
        // the start of the step. This is roughly the sine of this step's pitch change, magnified
        // 40 times into elevator deflection.
        for (int e = 0; e < MyFighter.Elevators.Length; e++)
            MyFighter.Elevators[e].transform.localEulerAngles = MyFighter.InitElevatorsLocalRot[e] + new Vector3(0, 0, MyFighter.MaxElevatorAngle * forwTrnst * 40);

        //Flaps: {Right/Left, Up/Down} if speed -> X is rotation on back of wing and Y is yaw, if it's speed and yaw to right, This is rotate on side of wing and Z is Axix that wings pitch
        float upTrnst = Vector3.Dot(Fighters.transform.up, goalRight);
        // upTrnst works the same way for roll. Left and right flaps take opposite signs so that
        // they deflect in opposite directions.
        for (int f = 0; f < MyFighter.FlapsL.Length; f++) // deactive this while making fighter
            MyFighter.FlapsL[f].transform.localEulerAngles = MyFighter.InitFlapsLLocalRot[f] + new Vector3(0, 0, -MyFighter.MaxFlapsAngle * upTrnst * 40f);
        for (int f = 0; f < MyFighter.FlapsR.Length; f++) // deactive this while making fighter
            MyFighter.FlapsR[f].transform.localEulerAngles = MyFighter.InitFlapsRLocalRot[f] + new Vector3(0, 0, MyFighter.MaxFlapsAngle * upTrnst * 40f);

        //SHOCK WAVE
        if (Mathf.Abs(forwTrnst) > 0.02f || MyFighter.NormalSpeed / Speed * UserSpeedMltplyr - 1 > 0.1f)
        {
            // Alpha is the larger of two signals: pitch change beyond 0.02 times 100, and the
            // speed-up ratio minus 1. A forwTrnst of 0.03 already gives full alpha. Emission is
            // |forwTrnst| times 1000, with a floor of 20.
            Color shockCol = new Color(1, 1, 1, Mathf.Clamp01(Mathf.Max(100 *(Mathf.Abs(forwTrnst) - 0.02f),
                MyFighter.NormalSpeed / Mathf.Clamp(Speed, MyFighter.NormalSpeed, 2 * MyFighter.NormalSpeed) * UserSpeedMltplyr - 1)));
            for(int i=0;i<MyFighter.Shocks.Length;i++)
            {
                MyFighter.Shocks[i].startColor = shockCol;
                var shockEmission = MyFighter.Shocks[i].emission;
                shockEmission.rate = new ParticleSystem.MinMaxCurve(Mathf.Max(Mathf.Abs(forwTrnst) * 1000, 20));
            }
        }
        else
        {
            // Below both thresholds, the shock particles stop emitting.
            for (int i = 0; i < MyFighter.Shocks.Length; i++)
            {
                var shockEmission = MyFighter.Shocks[i].emission;
                shockEmission.rate = new ParticleSystem.MinMaxCurve(0);
            }
        }


        //AND THE BURNER FLAMES
        //Engine
        foreach (Material em in MyFighter.EngineMaterials)
            em.SetFloat("_MMultiplier", Mathf.Clamp((Speed / MyFighter.NormalSpeed + Random.Range(-0.2f, 0.2f)) * EngineMatMulplyr,0.1f,10));
        //AfterBuner
        float speedAmnt = speedScl - 1;
        // LerpUnclamped lets the afterburner tint go past AfterBurnerMaxCol when speedAmnt is
        // large, with a random flicker from AfterBurnerNoise.
        Color afterCol = Color.LerpUnclamped(AfterBurnerMinCol, AfterBurnerMaxCol, (MyFighter.AftColorMin + speedAmnt) * MyFighter.AftColorMltplyr * (1 + Random.Range(-1, 1) * AfterBurnerNoise ));
        foreach (Material mt in MyFighter.AfterBurnMaterials)
            mt.SetColor("_TintColor", afterCol);
        // At normal speed speedAmnt is 0 and the flame length is AftMin. It grows linearly with
        // the excess speed ratio, plus a random 0..10 percent.
        foreach (Transform bts in MyFighter.AfterBurners)
            bts.localScale = new Vector3(bts.localScale.x, ((MyFighter.AftMltply - MyFighter.AftMin) * speedAmnt + MyFighter.AftMin) * Random.Range(1f,1.1f) , bts.localScale.z);

        //MAIN STUFF
        if (GameManager.GameMode == GameMODE.Strike || GameManager.GameMode == GameMODE.StrikeBegining)
        {
            // The speed gap is used as an acceleration, capped by the fighter's Acceleration and
            // BrakeAcc. For example, target 30, Speed 25 and Acceleration 10 give +5 per second,
            // so speed eases in as the gap closes.
            float desSpeed = MyFighter.NormalSpeed * dFCSpeedMltplyr * UserSpeedMltplyr;
            Acceleration = Mathf.Min(MyFighter.Acceleration, Mathf.Max(-MyFighter.BrakeAcc,desSpeed- Speed));
            Speed += Acceleration * dTime;
            transform.position += transform.forward * Speed * dTime;
        }

        // Engine pitch follows the speed ratio, so 1 means normal speed.
        AudJet.pitch = speedScl;
        // The cockpit plane shifts with clamped stick input, so it sways at most half of
        // CockpitMovement on each axis.
        CockpitPlane.transform.localPosition = new Vector3(Mathf.Clamp(InputControls.RollAmount, -0.5f, 0.5f) * CockpitMovement,
            Mathf.Clamp(InputControls.PitchAmount, -0.5f, 0.5f) * CockpitMovement, 0.76f);
    }

    /// <summary>
    /// Keeps or drops the current lock, advances its lock time, and when no lock remains, searches
    /// for a new target. It then points GoalIndicator at the lock or at the first hostile seen. It
    /// runs only in Strike mode.
    /// </summary>
    public void FindTargetFixedUpdate()
    {
        if (GameManager.GameMode != GameMODE.Strike)
            return;

        float dTime = Time.fixedDeltaTime;
        Vector3 goal2SelfVect = Vector3.zero;

        //CHECH CURRENT LOCKED
        if (LockedEnemy != null && !LockedEnemy.IsDead)
        {
            goal2SelfVect = LockedEnemy.transform.position - transform.position;

            // Acquiring needs an angle within LockAngleMin and keeping allows up to LockAngleMax,
            // so a target near the edge does not flicker in and out. Squared distances avoid a
            // square root. After LockDuration, lock time only keeps growing inside DFCAngle and
            // DFCRange; otherwise it holds.
            if (Vector3.Angle(goal2SelfVect, transform.forward)  > LockAngleMax || goal2SelfVect.sqrMagnitude > MyWeapons.LockRange * MyWeapons.LockRange)
            {
                LockedEnemy.LockTimePassed = 0f;
                LockedEnemy = null;
            }
            else if (LockedEnemy.LockTimePassed < LockDuration || (Vector3.Angle(goal2SelfVect, transform.forward) < DFCAngle &&
               goal2SelfVect.sqrMagnitude < DFCRange * DFCRange))
                LockedEnemy.LockTimePassed += dTime;
        }

        //FIND CANDIDATES
        AIForce closestEnemy = null;
        // firstEnemy is the first living hostile in scan order, whether or not it is in the lock
        // cone. It only feeds the direction indicator.
        AIForce firstEnemy = null;
        if(LockedEnemy == null || LockedEnemy.IsDead)
        {
            // After a lock breaks, this gate delays the next search until LockPercent has decayed
            // below 0.1 in FixedUpdate.
            if (LockPercent < 0.1f)
            {
                // Air forces are scanned before ground forces. The first hostile inside the lock
                // cone and range is taken, which is not necessarily the nearest one.
                for (int i = 0; i < MissionManager.Me.AIAirForces.Length; i++)
                {
                    AIForce ai = MissionManager.Me.AIAirForces[i];
                    if (ai == null || ai.IsDead || ai.MyPilot.Team == MyPilot.Team)
                        continue;
                    if (firstEnemy == null)
                        firstEnemy = ai;
                    goal2SelfVect = ai.transform.position - transform.position;
                    if (Vector3.Angle(goal2SelfVect, transform.forward) < LockAngleMin && goal2SelfVect.sqrMagnitude < MyWeapons.LockRange * MyWeapons.LockRange)
                    {
                        closestEnemy = ai;
                        break;
                    }
                }

                if(closestEnemy == null)
                {
                    // The ground scan is bounded by GameManager.MaxAIGroundCount, not by the array
                    // length.
                    for (int i = 0; i < GameManager.MaxAIGroundCount; i++)
                    {
                        AIForce ai = MissionManager.Me.AIGroundForces[i];
                        if (ai == null || ai.IsDead || ai.MyPilot.Team == MyPilot.Team)
                            continue;
                        if (firstEnemy == null)
                            firstEnemy = ai;
                        goal2SelfVect = ai.transform.position - transform.position;

                        if (Vector3.Angle(goal2SelfVect, transform.forward) < LockAngleMin && goal2SelfVect.sqrMagnitude < MyWeapons.LockRange * MyWeapons.LockRange)
                        {
                            closestEnemy = ai;
                            break;
                        }
                    }
                }

                // A new lock always starts from zero lock time.
                if (closestEnemy != null && closestEnemy != LockedEnemy)
                {
                    LockedEnemy = closestEnemy;
                    LockedEnemy.LockTimePassed = 0f;
                }


            }
        }
        // The indicator prefers the live lock and falls back to firstEnemy. It keeps its last
        // rotation when neither exists.
        CandidatedEnemyTrans = null;
        if (LockedEnemy != null && !LockedEnemy.IsDead)
        {
            CandidatedEnemyTrans = LockedEnemy.transform;
        }
        else if (firstEnemy != null)
        {
            CandidatedEnemyTrans = firstEnemy.transform;
        }

        if (CandidatedEnemyTrans != null)
        {
            GoalIndicator.transform.rotation = Quaternion.LookRotation(CandidatedEnemyTrans.position - transform.position);
        }
    }


    /// <summary>
    /// Computes dogfight steering and a speed multiplier toward an airborne locked enemy. It writes
    /// DfcRoll, DfcPitch and DesCamDFCRot, which FixedUpdate and LateUpdate read. The multiplier
    /// stays 1 when the lock is not airborne.
    /// </summary>
    public void DFC_FixedUpdate(Vector3 goal2SelfVect, Vector3 goal2SelfNorm, float goal2SelfAmnt, out float dFCSpeedMltplyr)
    {
        float dTime = Time.fixedDeltaTime;
        dFCSpeedMltplyr = 1;


        //GET THE LINING SPEED
        if (LockedEnemy != null && LockedEnemy.Kind == FORCE_KIND.Air && !LockedEnemy.IsDead)
        {
            float otherSpeed = LockedEnemy.Speed * 1.5f;
            // The curve input is the enemy speed times 1.5, scaled by distance past DFCMinDist
            // over the band width. With a band of 40..800, enemy speed 20 and distance 420, the
            // input is 30/760*380 = 15. The result is clamped to 0.2..2.
            dFCSpeedMltplyr = Mathf.Max(0.2f, Mathf.Min(2f, DFCSpeedChngScale.Evaluate(otherSpeed / (DFCMaxDist - DFCMinDist) * (goal2SelfAmnt - DFCMinDist))));

            // The dot products give the enemy's offset sideways and vertically. They are scaled by
            // DFCPercent, clamped to ±DFCOverrideSat*dTime, then scaled by NormalSpeed/25. With
            // saturation 0.5, dTime 0.02 and NormalSpeed 30, the limit is ±0.012.
            DfcRoll = -Vector3.Dot(goal2SelfNorm, transform.right) * DFCOverrideAmount * DFCPercent;
            DfcPitch = -Vector3.Dot(goal2SelfNorm, transform.up) * DFCOverrideAmount * DFCPercent;
            DfcRoll = Mathf.Clamp(DfcRoll, -DFCOverrideSat * dTime, DFCOverrideSat * dTime) * MyFighter.NormalSpeed / 25;
            DfcPitch = Mathf.Clamp(DfcPitch, -DFCOverrideSat * dTime, DFCOverrideSat * dTime) * MyFighter.NormalSpeed / 25;
            // Target heading for the third-person camera. LateUpdate blends toward it by at most 2
            // percent.
            DesCamDFCRot = Quaternion.LookRotation(goal2SelfNorm, Vector3.up);
        }
    }

    /// <summary>
    /// Updates the shared camera state once per physics step: the turn-driven roll, shake, FOV
    /// multipliers, wing sweep and the blended camera position. It runs only in Strike mode.
    /// </summary>
    public void CameraLerp_FixedUpdate()
    {

        if (GameManager.GameMode != GameMODE.Strike)
            return;

        float dTime = Time.fixedDeltaTime;
        // Mathf.DeltaAngle wraps across 0/360. A yaw going from 359 to 1 gives -2 instead of 358.
        float angY = Mathf.DeltaAngle(transform.eulerAngles.y, OldEulerY);
        OldEulerY = transform.eulerAngles.y;

        if (InputControls.InputMethod == InputControls.INPUT_METHOD.Joystick)
            angY *= 0.5f;
        else if (InputControls.InputMethod == InputControls.INPUT_METHOD.Acceleration)
            angY *= 0.5f;
        // Mathf.Lerp clamps its factor to 0..1. The product dTime*FastCamRollYAngle therefore
        // decides what share of the new turn rate is taken each step.
        FastCamRoll = Mathf.Lerp(FastCamRoll, angY, dTime * FastCamRollYAngle);
        FastCamPitch = Mathf.Lerp(FastCamPitch, InputControls.PitchAmount, dTime * FastCamRollYAngle);


        //AddDifferentNoiseForSomeCameraEffect
        Vector3 CamNoise = new Vector3(Random.Range(-1f, 1), Random.Range(-1f, 1), Random.Range(-1f, 1)) * CamHitNoise * (DFCFOV*OtherFOV);
        CamHitNoise = Mathf.Lerp(CamHitNoise, 0, 2 * dTime);


        //CalculateTheFinalPositionAndRotationBasedOnCurvesAndFinalNoise

        //POSITION EFFECT
        CamPosEffectLocal = new Vector3(CamCurveX.Evaluate(Time.time * CamSpeedMltplyr),
            CamCurveY.Evaluate(Time.time * CamSpeedMltplyr), 0) * Mathf.Lerp(CamNormalPosNoise, CamDFCPosNoise, DFCPercent);


        //ROT EFFECT
        CamDirNoiseEffect += new Vector3(
             CamCurveX.Evaluate(Time.time * CamSpeedMltplyr),
             CamCurveY.Evaluate(Time.time * CamSpeedMltplyr), 
             0)
             * Mathf.Lerp(CamNormalDirNoise* UserSpeedMltplyr, CamDFCDirNoise, DFCPercent)* dTime;
        // The directional noise acts as a leaky integrator. Curve noise accumulates, then the sum
        // is pulled toward zero by dTime each step, with the hit shake added at 90 times.
        CamDirNoiseEffect = Vector3.Lerp(CamDirNoiseEffect + CamNoise * 90, Vector3.zero, dTime);
      

        // Holding the turret button narrows the FOV target by TurretFOV.
        float tFOV = 1;
        if (InputControls.TurretButtonDown)
            tFOV = TurretFOV;


        // The wing sweep eases toward 90 - 35a on the left and 35a on the right, where a is the
        // throttle input.
        if (MyFighter.WingL != null) MyFighter.WingL.transform.localEulerAngles = new Vector3(0, Mathf.Lerp(MyFighter.WingL.transform.localEulerAngles.y, 90 + InputControls.UserAccBrake * -35,2 * dTime), 0); 
        if (MyFighter.WingR != null) MyFighter.WingR.transform.localEulerAngles = new Vector3(0, Mathf.Lerp(MyFighter.WingR.transform.localEulerAngles.y, InputControls.UserAccBrake * 35, 2 * dTime), 0);
        // The curve is read over 0..1.5, half of DFCPercentUnclamped's range. The
        // secondary-missile effect then pulls it toward SecMissileFOV.
        DFCFOV = curvDFC.Evaluate(DFCPercentUnclamped *0.5f);
        DFCFOV = Mathf.Lerp(DFCFOV, SecMissileFOV ,PlayerWeapons.SecCamEffPercent);
        // Full throttle targets 1.2 times tFOV; with the turret held at 0.9, that is 1.08.
        OtherFOV = Mathf.Lerp(OtherFOV, (1+ 0.2f * InputControls.UserAccBrake) * tFOV,OtherFOVLerp*dTime);
        //CAMERA POSITION: If dude looks at locked enemy, the DesCamPos goes to other side
        if (LockedEnemy != null && DFCPercent > 0.01f)
        {
            // The 45 to 55 percent band of the screen is a dead zone that keeps the current side.
            // The enemy right of it selects dogfight camera pose 0, and left of it selects pose 1.
            Vector3 screenPos = PlayerCamera.WorldToScreenPoint( LockedEnemy.transform.position);
            if (screenPos.x > Screen.width * 0.55f)
                DesCamDFCPos = MyFighter.CamDFCPoses[0].localPosition;
            else if (screenPos.x < Screen.width * 0.45f)
                DesCamDFCPos = MyFighter.CamDFCPoses[1].localPosition;
        }
        // Three blends in sequence: the dogfight pose, then the default-to-dogfight zoom by
        // curvZoom, then the secondary-missile pose by SecCamEffPercent.
        CamDFCPos = Vector3.Lerp(CamDFCPos, DesCamDFCPos, dTime);
        CamPosFinalLocal = Vector3.Lerp(CamPosFinalLocal, Vector3.Lerp(MyFighter.CamDefaultpos.localPosition, CamDFCPos, curvZoom.Evaluate(DFCPercent)), 2 * DFCFOVLerp * dTime);
        CamPosFinalLocal = Vector3.Lerp( CamPosFinalLocal , MyFighter.CamSecPos.localPosition, PlayerWeapons.SecCamEffPercent);
    }

    /// <summary>
    /// Applies the FOV and third-person placement after all Update calls. Only the Cockpit and
    /// ThirdPerson views are handled here.
    /// </summary>
    void LateUpdate()
    {
        //CAMERA FOV

        float camFOV = DFCFOV * OtherFOV;

        if (CamView == CameraView.Cockpit)
        {
            // The FOV product is clamped to 0.7..1.5, so with a NormalCockpitFOV of 50 the result
            // is 35..75. The cockpit plane scales up when the FOV widens past normal and never
            // shrinks below 1.
            PlayerCamera.fieldOfView = Mathf.Clamp(camFOV, 0.7f, 1.5f) * NormalCockpitFOV;
            CockpitPlane.transform.localScale = Mathf.Max(PlayerCamera.fieldOfView / NormalCockpitFOV, 1) * Vector3.one;
        }
        else if (CamView == CameraView.ThirdPerson)
        {
            // The turn-driven sideways and upward offsets fade out as DFCPercent rises, so they
            // vanish in full dogfight.
            ThrdPerCamPos.localPosition = CamPosFinalLocal + new Vector3(curvFasctCamRollPos.Evaluate(FastCamRoll) * FastCamRollX * Mathf.Lerp(1, 0, DFCPercent) , Mathf.Abs(curvFasctCamRollPos.Evaluate(FastCamRoll)) * FastCamRollY * Mathf.Lerp(1, 0, DFCPercent),0);
            // The blend starts from the aircraft's rotation every frame and does not accumulate.
            // It reaches only 2 percent toward the enemy direction at full DFCPercent.
            ThrdPerCamPos.rotation = Quaternion.Lerp( transform.rotation , DesCamDFCRot , DFCPercent * 0.02f);
            ThrdPerCamPos.rotation *= Quaternion.Euler(CamDirNoiseEffect);
            this.PlayerCamera.transform.localEulerAngles = Vector3.forward * FastCamRoll * CamZRotMax;
            PlayerCamera.fieldOfView = camFOV * NormalFOV;
            FighterCamera.fieldOfView = camFOV * NormalFighterFOV;
        }
    }

    public void RollArcade(float roll)
    {
        // Banks only the visual Fighters model. FixedUpdate reads that bank to yaw the body.
        Fighters.transform.Rotate(new Vector3(0, 0, 4 * roll), Space.Self);
    }
    /// <summary>
    /// Pitches the body around its right axis. Input that steepens a climb or dive is scaled down
    /// by the slope, and a nose-down push is added while climbing above MaxAltitude. The visual
    /// model tilts as well, and the Slerp in FixedUpdate returns it.
    /// </summary>
    public void PitchArcade(float pitch)
    {
        float forwDot = transform.forward.y;
        // A negative pitch lifts the nose. With MaxSlope 0.8 and forward.y 0.4, steepening input
        // is halved; at 0.8 it is cancelled, and beyond that it reverses.
        if (pitch < 0 && forwDot > 0 )
            pitch *= (MaxSlope -  forwDot) / MaxSlope;
        else if (pitch > 0 && forwDot < 0)
            pitch *= (MaxSlope + forwDot) / MaxSlope;


       // For example, climbing with forward.y 0.5 at 20 units above MaxAltitude with a 0.02 step
       // adds 0.5*10*20*0.02 = 2. The excess is capped at 50.
       if( forwDot > 0)
            pitch += forwDot * 10 *
               Mathf.Clamp(transform.position.y - LevelManager.Me.MaxAltitude,0,50) * Time.fixedDeltaTime; 

        transform.RotateAround(transform.position, transform.right, MyFighter.PitchChangeSpeed * pitch);
        Fighters.transform.Rotate(new Vector3(MyFighter.PitchExaggeration * pitch *0.2f, 0, 0), Space.Self);
    }

    public override void ApplyDamage(Pilot hitter, Instrument hitterIns, float damage, int missileIndex)
    {
        base.ApplyDamage(hitter, hitterIns, damage, missileIndex);

        // Below half of MaxHitpoint the fighter smokes, and below a quarter it also burns. These
        // effects are not cleared here; ResetFromDataBase turns them off.
        if (Hitpoint < 0.5f * MyProps.MaxHitpoint)
        {
            if (!MyFighter.Smoke.activeInHierarchy)
                MyFighter.Smoke.SetActive(true);

            if (Hitpoint < 0.25f * MyProps.MaxHitpoint)
                if (!MyFighter.Fire.activeInHierarchy)
                    MyFighter.Fire.SetActive(true);
        }
    }

    public override void OnDead(Pilot killer, Instrument killerIns, int missileIndex)
    {
        // The camera is moved out of this hierarchy before the object is deactivated. If it were
        // still a child, SetActive(false) would disable it too.
        PlayerCamera.transform.SetParent(transform.parent);
        base.OnDead(killer, killerIns, missileIndex);
        SpecialEffects.Me.ShowFXOn(SpecialEffects.EffectName.ExplosionBigPlayer, transform);
        gameObject.SetActive(false);
    }
}
