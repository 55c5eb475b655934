/*
 * Turns a press on this area into drag, pinch-zoom and tap calls on GUIManager.Me. DoPressEvent,
 * reached through OnPress, records the finger that began, the finger count and the starting pinch
 * distance. Update then follows that finger's per-frame motion, scaled by Sensitivity, and sends
 * either moves or per-frame pinch changes. After release the motion eases to zero before the
 * end-of-move call. A short release with little remaining motion counts as a tap.
 */
using UnityEngine;

public class GUIFreeTouch : MonoBehaviour 
{
    public float Sensitivity;        // Sensitivity of touch
    public float Smoothing;          // Smoothing after release touch

    public float TapDuration = 0.125f;    // Duration for tap (under this, tap)
    public float LongDuration = 0.5f;    // Duration for longpress

    private bool IsTouched;
    private bool IsMoving;

    private Vector2 AxisDelta = Vector2.zero;
    private Vector2 AxisSmooth = Vector2.zero;
    private Vector2 ExactDelta = Vector2.zero;
    private Vector2 PrevTouchPos = Vector2.zero;

    int FingerID = -1;

    int touchCount;
    float initTouchSqrDist;

    float StartPressTime;

    // Use this for initialization
    void Start()
    {
        // Normalises to a 960-pixel-wide screen: on a 1920-wide screen the set sensitivity is
        // halved, so a drag across the same share of the screen gives the same axis value.
        Sensitivity *= 960f / Screen.width;
    }

    void Update()
    {
        if (IsTouched == true)
        {
            // Only the finger recorded at press time is followed; if it is not found, ExactDelta
            // keeps its last value.
            foreach (Touch t in Input.touches)
            {
                if (t.fingerId == FingerID)
                {
                    ExactDelta = t.position - PrevTouchPos;

                    PrevTouchPos = t.position;
                    break;
                }
            }

            AxisDelta = Vector2.Scale(ExactDelta, new Vector2(Sensitivity, Sensitivity));
            // While touched, the smoothed axis is just the raw scaled delta, so on release the
            // ease-out starts from the last motion.
            AxisSmooth = AxisDelta;

            if (IsMoving == false)
            {

                GUIManager.Me.FreeTouch_BeginMove(Input.mousePosition);
                IsMoving = true;
            }

        }
        else
        {
            // The ease-out step is 60 / Smoothing · dt: with Smoothing 10 at 60 fps, each frame
            // removes a tenth of the remaining motion.
            AxisSmooth = Vector2.Lerp(AxisSmooth, Vector2.zero, 60f / Smoothing * Time.smoothDeltaTime);
            // The move ends once the remaining motion is small; until then Update keeps sending
            // moves from the decaying axis.
            if (AxisSmooth.sqrMagnitude < 0.01f)
            {
                GUIManager.Me.FreeTouch_EndMove(Input.mousePosition);

                IsMoving = false;
            }
        }

        if (IsMoving == true)
        {
            // touchCount is captured on press; with two or more fingers the distance change drives
            // zoom while both are still down.
            if (touchCount < 2)
            {
                GUIManager.Me.FreeTouch_Move(AxisSmooth, ExactDelta, Input.mousePosition);
            }
            else if (Input.touches.Length > 1)
            {
                float sqrDist = (Input.touches[0].position - Input.touches[1].position).sqrMagnitude;

                GUIManager.Me.FreeTouch_Zoom(sqrDist - initTouchSqrDist);

                // Updated each frame so the zoom gets per-frame deltas, not totals.
                initTouchSqrDist = sqrDist;
                
            }
        }


    }

    void OnPress(bool pressed)
    {
        DoPressEvent(pressed);
    }

    public void DoPressEvent(bool pressed)
    {
        foreach (Touch t in Input.touches)
        {
            if (t.phase.Equals(TouchPhase.Began) == true)
            {
                FingerID = t.fingerId;
                PrevTouchPos = t.position;
            }
        }

        // The finger count is fixed at this press and decides in Update whether this gesture drags
        // or zooms.
        touchCount = Input.touches.Length;
        if (touchCount > 1)
        {
            initTouchSqrDist = (Input.touches[0].position - Input.touches[1].position).sqrMagnitude;
        }

        IsTouched = pressed;

        if (IsTouched == true)
        {
            StartPressTime = Time.time;
        }
        else
        {
            // A release within TapDuration of the press counts as a tap only if the view was not
            // moving or had almost stopped.
            if (Time.time - StartPressTime < TapDuration)
            {
                if (IsMoving == false || AxisSmooth.sqrMagnitude < 0.02f)
                {
                    GUIManager.Me.FreeTouch_Tap(Input.mousePosition);
                }
            }

            StartPressTime = 0;
            // Clearing the delta keeps the move calls during the ease-out from reusing the last
            // raw motion.
            ExactDelta = Vector2.zero;
        }
    }
}
