/*
 * Slides a left and a bottom container in and out with ShowPercent and leaves the rest of the view
 * clear; SetData and UpdateGUIInfo only defer to the base widget.
 */
using UnityEngine;

public class WidgetFreeHangarCam : MenuWidget {

    UIWidget LeftContainer;
    UIWidget BottomContainer;

    int InitValueLeft;
    int InitValueBottom;

    void Start()
    {
        LeftContainer = transform.Find("Left Container").GetComponent<UIWidget>();
        BottomContainer = transform.Find("Bottom Container").GetComponent<UIWidget>();

        InitValueLeft = LeftContainer.rightAnchor.absolute;
        InitValueBottom = BottomContainer.topAnchor.absolute;
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
    }

    void Update()
    {
        base.Update();

        // At ShowPercent 1 the containers sit at the offsets recorded in Start. At 0 each shifts
        // off by its recorded value, so a recorded 200 gives anchors of -200 and 0.
        LeftContainer.leftAnchor.absolute = (int)(InitValueLeft * (ShowPercent - 1));
        LeftContainer.rightAnchor.absolute = (int)(InitValueLeft * ShowPercent);

        BottomContainer.topAnchor.absolute = (int)(InitValueBottom * ShowPercent);
        BottomContainer.bottomAnchor.absolute = (int)(InitValueBottom * (ShowPercent - 1));

        if (UpdateOnSecond)
        {
            UpdateGUIInfo();
        }
    }
}
