/*
 * Turns device tilt into two steering values, AccH and AccV, each in [-1, 1], but only while
 * acceleration input is selected. Each frame it aims Mobile along the current acceleration vector
 * and reads Mobile's local angles. It then scales those angles so that 45 degrees of yaw or pitch
 * gives full deflection. Calibrate stores the reading that orients Gravity.
 */
using UnityEngine;

public class Accelometer : MonoBehaviour
{
    public Transform Mobile;
    public Transform Gravity;

    Vector3 initG;
    Vector3 newG;
    Vector2 initGXY;
    Vector2 initGYZ;


    internal float AccH;
    internal float AccV;

    private void Start()
    {
        Calibrate();
    }

    public void Calibrate()
    {
        initG = newG = Input.acceleration;
    }

    void Update()
    {
        if (InputControls.InputMethod != InputControls.INPUT_METHOD.Acceleration)
            return;

        Vector3 MobileValue = Input.acceleration;
        Gravity.rotation = Quaternion.LookRotation(initG, Vector3.up);

        // When y nears ±1, the acceleration is almost parallel to Vector3.up, which LookRotation
        // cannot use as its up reference, so -forward is used instead.
        if (Mathf.Abs(MobileValue.y) < 0.94f)
            Mobile.rotation = Quaternion.LookRotation(MobileValue, Vector3.up);
        else
            Mobile.rotation = Quaternion.LookRotation(MobileValue, -Vector3.forward);

        Vector3 euler = new Vector3(CorrectAngle(Mobile.localEulerAngles.x), CorrectAngle(Mobile.localEulerAngles.y), CorrectAngle(Mobile.localEulerAngles.z));
        // Example: a local y of 350 becomes -10, so AccH = -(-10/45) ≈ 0.22. Any angle of 45 or
        // more saturates at ±1.
        AccH = -Mathf.Clamp(euler.y / 45, -1, 1);
        AccV = -Mathf.Clamp(euler.x / 45, -1, 1);
        
        

    }

    /// <summary>
    /// Wraps an angle into [-180, 180], for example 350 to -10 and -200 to 160.
    /// </summary>
    public static float CorrectAngle(float angle)
    {
        while (angle > 180) angle -= 360;
        while (angle < -180) angle += 360;
        return angle;
    }
}
