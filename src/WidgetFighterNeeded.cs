/*
 * Tells the player that a specific fighter is required, naming it from the id in widgetData[0].
 * While open, it hides the particle effects of the WidgetOperations popup.
 */
using UnityEngine;

public class WidgetFighterNeeded : MenuWidget
{
    UIPanel MyPanel;
    public UILabel lblFighterNeeded;

    ParticleSystem[] operationEffects;

    void Start()
    {
        MyPanel = GetComponent<UIPanel>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        // widgetData[0] must parse as an int and index CommonDB.Fighters.
        int fighterId = int.Parse(widgetData[0]);
        CommonDB.FighterData fd = CommonDB.Fighters[fighterId];

        lblFighterNeeded.text = string.Format(GameDic.tr(Dic.fighter_needed), fd.Name);

        operationEffects = GUIManager.Popup<WidgetOperations>().effects;
        foreach(var item in operationEffects)
        {
            item.gameObject.SetActive(false);
        }
    }


    public override void Hide()
    {
        base.Hide();

        // The array is set in SetData, so a Hide before any SetData has nothing to restore.
        if (operationEffects != null)
        {
            foreach (var item in operationEffects)
            {
                item.gameObject.SetActive(true);
            }
        }
    }

    void Update()
    {
        base.Update();

        MyPanel.alpha = ShowPercent;
    }

    public void btnOK_Clicked()
    {
        GUIManager.GoBacK();
    }
}
