/*
 * Sets the look touch pad's sensitivity factor to 0.7, 1 or 1.3 by default for low, medium and
 * high. The base class applies the saved state in Start, so lookTouch must be set by then.
 */
using UnityEngine;

public class GUIThreeStateSensitivity : GUIThreeStateButton 
{
    public GUILookTouchPad lookTouch;

    public float LowSensFactor = 0.7f;
    public float MedSensFactor = 1f;
    public float HighSensFactor = 1.3f;

    public override void SetLOW()
    {
        base.SetLOW();

        lookTouch.SettingSensitivity = LowSensFactor;
    }

    public override void SetMED()
    {
        base.SetMED();

        lookTouch.SettingSensitivity = MedSensFactor;
    }

    public override void SetHIGH()
    {
        base.SetHIGH();

        lookTouch.SettingSensitivity = HighSensFactor;
    }
}
