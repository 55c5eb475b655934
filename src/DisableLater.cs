/*
 * Deactivates the object once LifeTime seconds have passed since it was last enabled.
 */
using UnityEngine;

public class DisableLater : MonoBehaviour
{
    public float LifeTime = 1f;
    float timer;

    void OnEnable()
    {
        timer = LifeTime;
    }
	private void Update ()
    {
        timer -= Time.deltaTime;
        if(timer < 0 )
        {
            gameObject.SetActive(false);
        }
	}
}
