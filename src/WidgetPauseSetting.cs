/*
 * Invert-axis setting. SetData shows the check mark when the stored InvertAxis tag is non-zero,
 * and clicks toggle it. Back saves it as 1 or 0 and reinitializes input controls so the change
 * applies.
 */
using UnityEngine;

public class WidgetPauseSetting : MenuWidget
{

    UIWidget CenterContainer;
    public UISprite chkInvertAxis;

    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        bool InvertAxis = ZenrilorAnalytics.GetTag<int>("InvertAxis", 0) == 0 ? false : true;
        chkInvertAxis.gameObject.SetActive(InvertAxis);
    }

    public void chkInvert_Clicked()
    {
        chkInvertAxis.gameObject.SetActive(!chkInvertAxis.gameObject.activeInHierarchy);
    }

    public override void Back()
    {
        base.Back();
        // Saved only on Back, so toggling has no effect until the widget is left.
        int invertAxis = chkInvertAxis.gameObject.activeInHierarchy ? 1 : 0;
        ZenrilorAnalytics.SetTag("InvertAxis", invertAxis);
        InputControls.Initialize();
    }
    // Update is called once per frame
    void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }
}
