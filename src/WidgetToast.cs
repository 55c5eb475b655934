/*
 * Puts the passed text on a label and calls Hide straight after Show, while Update ties the centre
 * container's alpha to ShowPercent.
 */
using UnityEngine;

public class WidgetToast : MenuWidget
{
    UIWidget CenterContainer;

    public UILabel lblMainText;

    void Start()
    {
        CenterContainer = transform.Find("Center Container").gameObject.GetComponent<UIWidget>();
    }

    public override void Show(float delay, string serializedData)
    {
        base.Show(delay, serializedData);

        lblMainText.text = serializedData;

        Hide();
    }
    void Update()
    {
        base.Update();

        CenterContainer.alpha = ShowPercent;
    }
}
