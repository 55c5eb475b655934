/*
 * Turns the chosen input method into smoothed roll and pitch values and button flags, held in
 * static fields. Initialize reads the method, axis inversion and sensitivity from stored tags,
 * enables the matching touch pad and calibrates the accelerometer; it goes through Me, so Awake
 * must have run first. Each frame, Update reads only the active method, adds evasion roll, then
 * clamps and eases the totals and records when the player last moved. Outside Strike mode it
 * zeroes everything instead.
 */
using UnityEngine;

public class InputControls : MonoBehaviour
{
    public enum INPUT_METHOD
    {
        TouchLook,
        Joystick,
        Acceleration,
        GamePad
    }



    [Header("Movement Scale")]
    public float CameraSpeed = 3;
    public float FastRollSpeed = 30;
    public float AccScale = 1;
    public float EvadeTurnScale = 1;
    public float KeyboardScale = 1;
    public float TouchScale = 1;
    public float JoyScale = 1;
    public GUILookTouchPad LookTouch;
    public GUIMoveTouchPad JoyTouch;

    public static InputControls Me;

    /*************************************/
    public static INPUT_METHOD InputMethod;

    /// <summary>
    /// 1 for normal and -1 for inverted; every pitch source is multiplied by it.
    /// </summary>
    private static float InvertAxis = 1;
    private static float Sensitivity = 1;
    public static float UserAccBrake = 0;
    public static float RollAmount = 0;
    public static float RollFast = 0;
    public static float PitchAmount = 0;
    public static bool TurretButtonDown = false;
    public static bool PrimMissileButtonDown = false;
    public static bool SecMissileButtonDown = false;
    public static bool CallSupport = false;
    public static bool AntiMissile = false;
    /// <summary>
    /// Time.time of the last frame in which smoothed roll or pitch went past 0.05.
    /// </summary>
    public static float LastMoveTime = 0;
    Accelometer MyAcc;

    void Awake()
    {
        Me = this;
        MyAcc = GetComponent<Accelometer>();
    }
    public static void Initialize()
    {
        InputMethod = (INPUT_METHOD)ZenrilorAnalytics.GetTag<int>("InputMethod", (int)INPUT_METHOD.TouchLook);
        // Both pads are disabled and at most one is enabled again; Acceleration and GamePad leave
        // both off.
        Me.LookTouch.gameObject.SetActive(false);
        Me.JoyTouch.gameObject.SetActive(false);

        // Tag 0 gives 1, and tag 1 gives -1.
        InvertAxis = 1 - 2 * ZenrilorAnalytics.GetTag<int>("InvertAxis", 0);//0 for re-invert, 1 for invert
        Sensitivity = ZenrilorAnalytics.GetTag<float>("Sensitivity", 1);
        if (InputMethod == INPUT_METHOD.TouchLook)
        {
            Me.LookTouch.gameObject.SetActive(true);
        }
        else if (InputMethod == INPUT_METHOD.Joystick)
        {
            Me.JoyTouch.gameObject.SetActive(true);
        }

        Calibrate();
    }
    public static void Calibrate()
    {
        Me.MyAcc.Calibrate();
    }

    void Update()
    {
        // Pause maps to the GUI back action in every game mode, since it is read before the Strike
        // check.
        if (Input.GetButtonDown("Pause"))
        {
            GUIManager.GoBacK();
        }
        if (Input.GetButtonDown("P"))
        {
            Debug.Break();
        }

        // Outside a Strike game every output is reset each frame, so no axis or flag carries over
        // into the next game.
        if ((GameManager.Me == null || GameManager.GameMode != GameMODE.Strike))
        {
            RollFast = PitchAmount = RollAmount = 0;
            SecMissileButtonDown = PrimMissileButtonDown = TurretButtonDown = CallSupport = AntiMissile = false;
            UserAccBrake = 0;
            return;
        }

        float LookTouchRoll = 0;
        float LookTouchPitch = 0;
        if (InputMethod == INPUT_METHOD.TouchLook)
        {
            LookTouchRoll = Sensitivity * TouchScale * LookTouch.AxisX;
            LookTouchPitch = InvertAxis * Sensitivity * TouchScale * LookTouch.AxisY;
        }

        float JoyRoll = 0;
        float JoyPitch = 0;
        if (InputMethod == INPUT_METHOD.Joystick)
        {
            JoyRoll = Sensitivity * JoyScale * JoyTouch.AxisX;
            JoyPitch = InvertAxis * Sensitivity * JoyScale * JoyTouch.AxisY;
        }

        float AccRoll = 0;
        float AccPitch = 0;
        if (InputMethod == INPUT_METHOD.Acceleration)
        {
            AccRoll = Sensitivity * AccScale * MyAcc.AccH;
            AccPitch = InvertAxis * Sensitivity * AccScale * MyAcc.AccV;
        }

        float KeyboardRoll = 0;
        float KeyboardPitch = 0;
        if (InputMethod == INPUT_METHOD.GamePad)
        {
            KeyboardRoll = Sensitivity * KeyboardScale * (Input.GetAxis("Horizontal")+Input.GetAxis("JHorizontal"));
            KeyboardPitch = InvertAxis * Sensitivity * KeyboardScale * (-Input.GetAxis("Vertical")+ 0.5F*Input.GetAxis("JVertical"));
        }
        
        // While the fighter evades, its evade value times EvadeTurnScale replaces the keyboard
        // roll term, whichever input method is active.
        if (Player.Me.Fighters.Evading != 0)
            KeyboardRoll = EvadeTurnScale * Player.Me.Fighters.Evading;

        float roll = LookTouchRoll + JoyRoll + KeyboardRoll + AccRoll;
        // Accelerometer pitch enters with the opposite sign to the other sources.
        float pitch = LookTouchPitch + JoyPitch + KeyboardPitch - AccPitch;


        // Targets are negated and clamped to [-1, 1]. RollFast eases with FastRollSpeed and the
        // other two with CameraSpeed, so at deltaTime 0.02 the defaults give factors of 0.6 and
        // 0.06; Lerp clamps any factor above 1.
        RollFast = Mathf.Lerp(RollFast, Mathf.Clamp(-roll, -1, 1), FastRollSpeed * Time.deltaTime);
        RollAmount = Mathf.Lerp(RollAmount, Mathf.Clamp(-roll, -1, 1), CameraSpeed * Time.deltaTime);
        PitchAmount = Mathf.Lerp(PitchAmount, Mathf.Clamp(-pitch, -1, 1), CameraSpeed * Time.deltaTime);

        float rollthreshold = 0.05f;
        float pitchthreshold = 0.05f;

        // A move counts only past 0.05 on either smoothed axis, so small drift near zero does not
        // refresh LastMoveTime.
        if (Mathf.Abs(RollAmount) > rollthreshold || Mathf.Abs(PitchAmount) > pitchthreshold)
            LastMoveTime = Time.time;
    }
}
