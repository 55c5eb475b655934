/*
 * Shakes the object after each frame's other updates by adding a rotation and a translation read
 * from time-driven curves. Rotate and Translate are relative, so each frame's curve value adds to
 * the current pose.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {

    public AnimationCurve curvX;
    public AnimationCurve curvY;

    /// <summary>
    /// x scales the time both rotation curves are sampled at and y scales their output in degrees;
    /// curvPropPos does the same for movement.
    /// </summary>
    public Vector2 curvProp;

    public AnimationCurve curvPosX;
    public AnimationCurve curvPosY;
    public Vector2 curvPropPos;

    void LateUpdate()
    {
        transform.Rotate(curvProp.y * curvX.Evaluate(Time.time * curvProp.x),
                         curvProp.y * curvY.Evaluate(Time.time * curvProp.x),
                                                   0f,
                                                   Space.Self);

        transform.Translate(curvPropPos.y * curvPosX.Evaluate(Time.time * curvPropPos.x),
                            curvPropPos.y * curvPosY.Evaluate(Time.time * curvPropPos.x),
                                                                0f,
                                                                Space.Self);
    }
}
