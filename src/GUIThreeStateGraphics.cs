/*
 * Maps low, medium and high to the first three quality levels, 0, 1 and 2.
 */
using UnityEngine;

public class GUIThreeStateGraphics : GUIThreeStateButton 
{
    public override void SetLOW() 
    {
        base.SetLOW();
        
        QualitySettings.SetQualityLevel(0);
    }

    public override void SetMED()
    {
        base.SetMED();

        QualitySettings.SetQualityLevel(1);
    }

    public override void SetHIGH()
    {
        base.SetHIGH();

        QualitySettings.SetQualityLevel(2);
    }
}
