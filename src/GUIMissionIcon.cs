/*
 * Map dot for one mission: Initialize colours it yellow or red and sets EnoughScore by the same
 * open rule as the mission button. Selecting it opens the endless info popup at the icon's place.
 */
using UnityEngine;

public class GUIMissionIcon : MonoBehaviour 
{
    [HideInInspector]
    internal int  MissionNo = 1;
    

    public GameObject Effect;

    private UISprite sprDot;

    [HideInInspector]
    public bool EnoughScore;

    private bool _IsSelected;
    public bool IsSelected 
    { 
        get { return _IsSelected; }
        // Only a true value has an effect beyond storing: it opens the popup with the mission
        // number and the icon's local x and y, joined by '#'.
        set
        {
            _IsSelected = value;

            if (value == true)
            {
                GUIManager.ShowPopupMessage(POPUP.EndlessInfo, string.Format("{0}#{1}#{2}", MissionNo, transform.localPosition.x, transform.localPosition.y));
            }
        }
    }

    void Awake()
    {
        Effect.SetActive(false);
    }

    public void Initialize(int missionNo)
    {
        MissionNo = missionNo;
        sprDot = GetComponent<UISprite>();

        EnoughScore = false;
        CommonDB.MissionData mission = CommonDB.Missions[MissionNo];

        // Open if the client has any level in this mission or a score at least its required score;
        // otherwise the dot is red.
        if (((int)GameManager.Client.missions_data[MissionNo].Level > 0) ||
            ((int)GameManager.Client.score >= (int)mission.Score))
        {
            sprDot.spriteName = "icon Mission Dot Yellow";
            EnoughScore = true;
        }
        else
        {
            sprDot.spriteName = "icon Mission Dot Red";
            EnoughScore = false;
        }

    }

}
