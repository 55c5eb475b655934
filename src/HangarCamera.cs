/*
 * Drives the hangar camera from the current GUI section. On Home and FreeHangarCam it orbits
 * PromoTarget, and on BuyFighter it copies BuyAnimationCamera's pose. ChangeState restarts the
 * timer that feeds Curve1, so the camera's turn toward the target eases in again after each
 * section change.
 */
using UnityEngine;

public class HangarCamera : MonoBehaviour {

	public AnimationCurve Curve1;
	public AnimationCurve Curve2;
	public Transform PromoTarget;
	public Transform PromoTransform;
    public Transform BuyAnimationCamera;
		
	public float StaticSpeed = 0.002f;
	public float PromoAngle;
	public float PromoHeight;
    [Header("Promo Variables --------------------")]
	public float PromoFOV = 50;
	public float PromoCamInitDist;
	public float PromoCamDist;
	public float PromoMinHeight = 10;
	public float PromoMaxHeight = 20;
	private float PromoCamOffset;
    internal Camera Me;

    private float _Timer;
    private void Start()
    {
        Me = GetComponent<Camera>();
    }

    public void ChangeState()
    {
        _Timer = Time.time;
    }

    private void Update () {
        if (GUIManager.CurrentSection == null)
            return;
	
		PromoHeight=Mathf.Min(Mathf.Max(PromoMinHeight,PromoHeight),PromoMaxHeight);
		// Eases the orbit radius toward PromoCamInitDist by at most 3 units per second: a gap of
		// 10 clamps to 1 and closes at 3 per second, while a gap of 0.5 closes at 1.5 per second.
		PromoCamDist+=Mathf.Clamp(PromoCamInitDist-PromoCamDist,-1,1)*Time.deltaTime*3;
		
		switch(GUIManager.CurrentSection.Section){
		case SECTION.Home:
		case SECTION.FreeHangarCam:
			Me.fieldOfView=Mathf.Lerp(Me.fieldOfView,PromoFOV,Time.deltaTime*1.5f);
			PromoAngle+=Time.deltaTime*StaticSpeed;
			// PromoAngle is in radians and grows by StaticSpeed each second, placing the camera on
			// a circle of radius PromoCamDist at PromoHeight above the target.
			PromoTransform.position=PromoTarget.position
						    +new Vector3(PromoCamDist*Mathf.Sin(PromoAngle),PromoHeight,
								   PromoCamDist*Mathf.Cos(PromoAngle));
			transform.position=PromoTransform.position;
			transform.rotation=Quaternion.Lerp(transform.rotation,
				                 Quaternion.LookRotation(PromoTarget.position-PromoTransform.position)
				                 ,Curve1.Evaluate(Time.time-_Timer));
			break;
		}

		switch(GUIManager.CurrentSection.Section){
		case SECTION.BuyFighter:
			transform.position=BuyAnimationCamera.position;
			transform.rotation=BuyAnimationCamera.rotation;
			break;
		}
	}
}
