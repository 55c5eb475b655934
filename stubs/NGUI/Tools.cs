// Stand-in for the NGUI interface kit: NGUITools settings and RealTime (unscaled time).
using UnityEngine;

public static class NGUITools
{
    public static float soundVolume = 1f;
}

public class RealTime : MonoBehaviour
{
    public static float time { get { return Time.unscaledTime; } }
    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
