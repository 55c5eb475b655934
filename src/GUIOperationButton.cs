/*
 * Operation menu button: Initialize shows the operation's name and locks it when the client's
 * fighter ranks below the operation's minimum fighter. A click on a locked button shows which
 * fighter is needed. Otherwise it goes back and opens the career or endless mission section, or
 * the online search popup.
 */
using UnityEngine;

public class GUIOperationButton : MonoBehaviour 
{
    public int OperationUID;

    public UILabel lblOperationName;
    public UISprite iconLock;

    int MinFighterId;


    public void Initialize()
    {

        CommonDB.OperationData op = CommonDB.Operations[OperationUID];
        // The operation stores a fighter number, turned into an id to reach the fighter's data;
        // the client's fighter is found directly by its id.
        CommonDB.FighterData minFighter = CommonDB.Fighters[CommonDB.FighterNo2ID(op.MinFighterNo)];
        CommonDB.FighterData clientFighter = CommonDB.Fighters[(int)GameManager.Client.fighter_id];

        MinFighterId = minFighter.UID;

        lblOperationName.text = op.Name;

        // Ranks compare by fighter No, so a client fighter with the same No as the minimum is
        // allowed.
        if (clientFighter.No < minFighter.No)
        {
            iconLock.gameObject.SetActive(true);
        }
        else
        {
            iconLock.gameObject.SetActive(false);
        }


    }
	

	
    public void BtnMain_Clicked()
    {
        // Locked state is read from the lock icon's visibility set in Initialize, not checked
        // again.
        if (iconLock.gameObject.activeInHierarchy == true)
        {
            GUIManager.ShowPopupMessage(POPUP.FighterNeeded, MinFighterId.ToString());
        }
        else
        {
            // Operations 2 to 4 all open online search with the operation id; any other id does
            // nothing after the lock check.
            switch (OperationUID)
            {
                case 0:

                    GUIManager.GoBacK();
                    GUIManager.GoToSection(SECTION.SelectMissionCareer, "");
                    break;

                case 1:
                    GUIManager.GoBacK();
                    GUIManager.GoToSection(SECTION.SelectMissionEndless, "");
                    break;
                case 2:
                    
                    GUIManager.GoBacK();
                    GUIManager.ShowPopupMessage(POPUP.OnlineSearch, OperationUID.ToString());
                    break;
                case 3:
                    GUIManager.GoBacK();
                    GUIManager.ShowPopupMessage(POPUP.OnlineSearch, OperationUID.ToString());
                    break;
                case 4:
                    GUIManager.GoBacK();
                    GUIManager.ShowPopupMessage(POPUP.OnlineSearch, OperationUID.ToString());
                    break;  

            }
        }

        
    }



}
