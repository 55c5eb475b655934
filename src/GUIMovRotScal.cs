/*
 * Animates a widget's position, z-rotation, scale and alpha from six curves over unscaled time, so
 * it keeps moving while the game is paused. Each Vector2 setting uses x as the rate that scales
 * time before sampling its curve and y as the amplitude that multiplies the result.
 */
using UnityEngine;

public class GUIMovRotScal : MonoBehaviour 
{
    public AnimationCurve curvMoveX;
    public AnimationCurve curvMoveY;
    public AnimationCurve curvRot;
    public AnimationCurve curvScaleX;
    public AnimationCurve curvScaleY;
    public AnimationCurve curvAlpha;

    public Vector2 MoveX;
    public Vector2 MoveY;
    public Vector2 Rot;
    public Vector2 ScaleX;
    public Vector2 ScaleY;
    public Vector2 Alpha;

    Transform MyTrans;
    Vector3 InitPos;
    float InitRot;
    Vector3 InitScale;
    UIWidget wdgMe;

	// Use this for initialization
	void Start () 
    {
        MyTrans = GetComponent<Transform>();
        wdgMe = GetComponent<UIWidget>();

        // Position and rotation offsets are added to these starting values each frame.
        InitPos = MyTrans.localPosition;
        InitRot = MyTrans.localEulerAngles.z;
        InitScale = MyTrans.localScale;
        
	}

    // Update is called once per frame
    void Update()
    {

        // With MoveX (2, 10), the curve is sampled at twice real time and its value becomes up to
        // 10 units of x offset.
        MyTrans.localPosition = InitPos + new Vector3(MoveX.y * curvMoveX.Evaluate(Time.unscaledTime * MoveX.x), MoveY.y * curvMoveY.Evaluate(Time.unscaledTime * MoveY.x), 0);
        MyTrans.localEulerAngles = new Vector3(0, 0, InitRot + Rot.y * curvRot.Evaluate(Time.unscaledTime * Rot.x));
        // Scale is set outright from the curves rather than relative to the starting scale, and z
        // is set to 0.
        MyTrans.localScale = new Vector3(ScaleX.y * curvScaleX.Evaluate(Time.unscaledTime * ScaleX.x), ScaleY.y * curvScaleY.Evaluate(Time.unscaledTime * ScaleY.x), 0);

        // Alpha is only driven when a widget is on the same object.
        if (wdgMe != null)
        {
            wdgMe.alpha = Alpha.y * curvAlpha.Evaluate(Time.unscaledTime * Alpha.x);
        }
    }
}
