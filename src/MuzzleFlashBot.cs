/*
 * Shows a brief bot muzzle flash: each enable gives it a random spin and sometimes a one-second
 * smoke copy, and Update hides it after FlashLifeTime seconds.
 */
using UnityEngine;

public class MuzzleFlashBot : MonoBehaviour 
{
    public float FlashLifeTime = .1f;
    public GameObject SmokeObj;

    float flashTimer;

	void Start () 
    {
	
	}

    public void OnEnable()
    {
        flashTimer = 0;
        transform.Rotate(0, 0, Random.Range(0, 360), Space.Self);


        // Random.value lies in [0, 1], so about one flash in five spawns smoke.
        if(Random.value < .2f)
        {
            GameObject smokeClone = GameObject.Instantiate(SmokeObj, SmokeObj.transform.position, SmokeObj.transform.rotation);
            smokeClone.SetActive(true);
            Destroy(smokeClone, 1);
        }
    }


    void Update () 
    {
        flashTimer += Time.deltaTime;
        if (flashTimer > FlashLifeTime)
        {
            gameObject.SetActive(false);
            flashTimer = 0f;
        }
    }
}
