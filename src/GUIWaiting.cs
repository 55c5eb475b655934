/*
 * Waiting spinner that turns its object by RotAmount degrees in steps every IntervalTime, not
 * smoothly, while Rotating is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIWaiting : MonoBehaviour 
{
    internal bool Rotating = true;

    public float IntervalTime = 0.5f;
    public float RotAmount = 45f;

	// Use this for initialization
	void Start ()
    {
        Rotating = true;
	
	}
	
	void OnEnable ()
    {
        // Started on each enable; Unity stops an object's coroutines when it is disabled, so the
        // steps resume on the next enable.
        StartCoroutine("Timer");
	}

    IEnumerator Timer()
    {
        while (true)
        {
            if (Rotating == true)
            {
                transform.Rotate(0, 0, RotAmount);
            }
            
            // The wait runs even while not rotating, so the loop keeps polling Rotating at the
            // same interval.
            yield return new WaitForSeconds(IntervalTime);
        }
    }
}
