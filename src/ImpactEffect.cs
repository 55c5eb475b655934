/*
 * Switches the object off LifeTime seconds after each enable, through a coroutine started again on
 * every enable.
 */
using UnityEngine;
using System.Collections;

public class ImpactEffect : MonoBehaviour
{
    public float LifeTime = 1;

	void Start ()
    {
	
	}
	
	void Update ()
    {
	
	}

    void OnEnable()
    {
        StartCoroutine("Deactive");
    }

    IEnumerator Deactive()
    {
        yield return new WaitForSeconds(LifeTime);
        gameObject.SetActive(false);
    }
}
