/*
 * Animates a mission indicator by a single Percent value from 0 to 1. Setting it fades the widget,
 * slides four edge markers from far out in to their margins, grows the frame's height and unwinds
 * the container's rotation. Only the setter does any work.
 */
using UnityEngine;

public class GUIMissionIndicator : MonoBehaviour 
{
    public UISprite LeftIndic;
    public UISprite RightIndic;
    public UISprite BottomIndic;
    public UISprite TopIndic;
    public int      IndicFar = 400;
    public int      IndicMarginW = 70;
    public int      IndicMarginH = 70;

    public UIWidget IndicContainer;
    public int      Rotation = 60;

    public UISprite Frame;
    public int      FramHeight = 150;
    public int      FramWidth = 150;

    private UIWidget MyWidget;

    public float Percent
    {
        set
        {
            // The widget is looked up on the first set, so Percent can be set before any other
            // setup has run.
            if (MyWidget == null)
            {
                MyWidget = GetComponent<UIWidget>();
            }
            MyWidget.alpha = value;

            // With IndicFar 400 and margin 70, left moves from −400 at 0 to −70 at 1 and right
            // from 400 to 70; top and bottom do the same vertically.
            float fLeftIndic = IndicFar * (value - 1) - IndicMarginW * value;
            float fRightIndic = IndicFar * (1 - value) + IndicMarginW * value;
            float fBottomIndic = IndicFar * (value - 1) - IndicMarginH * value;
            float fTopIndic = IndicFar * (1 - value) + IndicMarginH * value;

            LeftIndic.transform.localPosition = new Vector3(fLeftIndic, 0, 0);
            RightIndic.transform.localPosition = new Vector3(fRightIndic, 0, 0);
            BottomIndic.transform.localPosition = new Vector3(0, fBottomIndic, 0);
            TopIndic.transform.localPosition = new Vector3(0, fTopIndic, 0);

            Frame.width = FramWidth;
            // Height runs from 20 at 0 to FramHeight at 1, so 150 at full and 85 at half.
            Frame.height = (int)(value * (FramHeight - 20) + 20);

            // The container turns by Rotation at 0 and settles to no rotation at 1.
            IndicContainer.transform.localEulerAngles = new Vector3(0, 0, Rotation * (1 - value));
        }
    }

	void Awake () 
	{



	}
	
    void Update()
    {

    }
}
