/*
 * Drives the player's gun flash: Flash shows a randomly rotated flash for 0.05 to 0.07 s and
 * restarts the shared timer, while Update hides it, shows smoke after long bursts and feeds a
 * curve-driven glow to the gun material.
 */
using UnityEngine;

public class MuzzleFlashPlayer : MonoBehaviour {

	float FlashTimer = 100;
	public Material GunMaterial;

	public GameObject FlashObject;
	public GameObject SmokeObject;

	bool RapidFiring = false;

	float FlashDuration;
	public float RapidFiringDuration = 5f;
    public float SmokeDelay = .3f;


    public AnimationCurve LightCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    public float GraphTimeMultiplier = 1f;
    public float GraphIntensityMultiplier = 1f;

    float RapidFireStartTime = 0;

	void Start () 
	{
		FlashObject.SetActive (false);
        SmokeObject.SetActive(false);
    }
	
	void Update () 
	{
		FlashTimer += Time.deltaTime;
        if (FlashTimer > FlashDuration) {
            FlashObject.SetActive (false);
		}
    
        // Checked once, SmokeDelay seconds after the last Flash; smoke shows only if the burst
        // began over RapidFiringDuration seconds earlier.
        if (RapidFiring && FlashTimer > SmokeDelay)
        {
            if (Time.time - RapidFireStartTime > RapidFiringDuration) {
                SmokeObject.SetActive(true);
            }
            
            RapidFiring = false;
        }

        if (FlashTimer > SmokeDelay+2)
        {
            SmokeObject.SetActive(false);
        }

        // After 2 s the material is left alone, keeping its last glow value.
        if(FlashTimer <= 2)
		GunMaterial.SetFloat ("_FlashDns",
			LightCurve.Evaluate(FlashTimer / GraphTimeMultiplier) * GraphIntensityMultiplier);
	}

	public void Flash()
	{
        FlashTimer = 0;
		FlashDuration = Random.Range (.05f, .07f);
       

        FlashObject.SetActive (true);
        SmokeObject.SetActive(false);

        FlashObject.transform.Rotate (0, 0, Random.Range (0, 360), Space.Self);
        if(!RapidFiring)
        RapidFireStartTime = Time.time;
        RapidFiring = true;
    }
}
