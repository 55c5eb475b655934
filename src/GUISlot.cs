/*
 * Shows one ammo slot's icon and amount, coloured by how much is left.
 */
using UnityEngine;

public class GUISlot : MonoBehaviour 
{
    public UISprite icnMain;
    public UILabel lblAmount;

	void Start () 
    {
	}

    public void SetData(string spriteName, int amount, int minAmmo)
    {
        icnMain.spriteName = spriteName;
        lblAmount.text = string.Format("{0:N0}", amount);

        // With minAmmo 10: above 50 uses the normal colour, exactly 0 the empty colour, and 1 to
        // 50 the low colour.
        if (amount > minAmmo * 5)
        {
            lblAmount.color = GUIManager.Me.wdgHome.colAmmo;
        }
        else if (amount == 0)
        {
            lblAmount.color = GUIManager.Me.wdgHome.colNoAmmo;
        }
        else
        {
            lblAmount.color = GUIManager.Me.wdgHome.colLowAmmo;
        }
    }
	
}
