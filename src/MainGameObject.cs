/*
 * Unity component whose public MyKind field tags its GameObject with one role kind.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainGameObject : MonoBehaviour {
    public MainGameObject.KIND MyKind;

    /// <summary>
    /// Unity serializes enum fields as integers, so these explicit values are what gets stored.
    /// </summary>
    public enum KIND {
        Generic = 0,
        ServerManager = 1,
        GameManager = 2,
        UIManager = 3,
        MissionManager = 4,
        StrikeTimeParent = 5,
    }
}
