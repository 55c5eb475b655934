/*
 * Marks one mission button as open or locked and, on click, makes its mission the single selected
 * icon in the endless screen. A mission counts as open if the client already has a level in it or
 * their score reaches its required score.
 */
using UnityEngine;

public class GUIMissionButton : MonoBehaviour 
{
    public UISprite sprBack;
    public UILabel  lblName;
    public UISprite iconLock;
    public UISprite iconUnLock;
    public Texture SplashTexture;

    [HideInInspector]
    internal int  MissionNo;

    public void Initialize(int missionNo)
    {
        MissionNo = missionNo;

        
    }

    public void UpdateGUIInfo()
    {
        // Same open rule as the mission icon: any level above 0, or a score at or above the
        // mission's required score.
        if (((int)GameManager.Client.missions_data[MissionNo].Level > 0) ||
            ((int)GameManager.Client.score >= (int)CommonDB.Missions[MissionNo].Score))
        {
            sprBack.spriteName = "btn main yellow";
            iconLock.gameObject.SetActive(false);
            iconUnLock.gameObject.SetActive(true);
        }
        else
        {
            sprBack.spriteName = "back Avatar 3";
            iconLock.gameObject.SetActive(true);
            iconUnLock.gameObject.SetActive(false);
        }
        
        lblName.text = CommonDB.Missions[MissionNo].Name;

        


    }

    public void Clicked()
    {
      

        

        // Clearing every icon first keeps exactly one selected; setting the chosen one, found by
        // MissionNo as its index, opens its info popup.
        foreach (GUIMissionIcon icn in GUIManager.Me.Endless.MissionIcons)
        {
            
            icn.IsSelected = false;
        }

        GUIManager.Me.Endless.MissionIcons[MissionNo].IsSelected = true;
    }

}
