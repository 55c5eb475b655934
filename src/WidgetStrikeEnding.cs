/*
 * Fades its main container in step with the widget's show progress and adds nothing to the base
 * class's data handling.
 */
using UnityEngine;

public class WidgetStrikeEnding : MenuWidget
{
    UIWidget MainContainer;

    void Start()
    {
        MainContainer = transform.Find("Main Container").gameObject.GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
    }

    void Update()
    {
        base.Update();

        MainContainer.alpha = ShowPercent;
    }
}
