/*
 * Holds public sprite, label and GUIWaiting references that Unity serializes for the inspector,
 * and has no behaviour of its own.
 */
using UnityEngine;
public class GUITopPlayer : MonoBehaviour
{
    public UISprite sprBack, sprBackHollow;
    public UILabel lblNumber;
    public UILabel lblPlayerName;
    public UILabel lblPlayerLevel;
    public UILabel lblPlayerTrophy;
    public UISprite icnLeague;
    public UISprite icnAvatar;
    public GUIWaiting[] Waitings;
}
