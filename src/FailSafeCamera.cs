/*
 * Deactivates its GameObject at Start when GameManager's debug mode is Release.
 */
using UnityEngine;

public class FailSafeCamera : MonoBehaviour
{
    void Start()
    {
        if (GameManager.Me.DebugMode == DebugMODE.Release)
        {
            gameObject.SetActive(false);
        }
    }
}
