/*
 * Publishes this component's colour palette through the static Me on Awake; before then Me is
 * null, and any later instance replaces it.
 */
using UnityEngine;



public class GameColors : MonoBehaviour
{
    public static GameColors Me;

    public Color PlayerFlag;
    public Color OpponentFlag;
    public Color EnoughGold;
    public Color NotEnoughGold;
    public Color BottomButtonDefault = Color.white, BottomButtonToggled = Color.white,
                 TopTabDefault = Color.white, TopTabToggled = Color.white,
                 ButtonDefault = Color.white, ButtonToggled = Color.white;

    void Awake()
    {
        Me = this;
    }
}
