/*
 * Matchmaking wait screen. SetData starts matchmaking for the mode in the first data item, and
 * each UpdateOnSecond tick highlights the next plane sprite in turn. The static Connecting setter
 * goes through Me, which Start sets, so Start must have run first.
 */
using UnityEngine;

public class WidgetOnlineSearch : MenuWidget {

    UIPanel MyPanel;

    public GameObject objConnecting;
    public GUIWaiting waiting;
    public Color colActive;
    public Color colDeactive;
    public UISprite[] Planes;
    int planeIdx = 0;

    public static bool Connecting
    {
        // True shows the connecting object and stops the waiting spinner, and false does the
        // reverse.
        set 
        { 
            Me.objConnecting.SetActive(value); 
            Me.waiting.Rotating = !value;
        }
    }

    public static WidgetOnlineSearch Me;
    void Start()
    {
        MyPanel = GetComponent<UIPanel>();
        Me = this;
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        RealtimeManager.StartMatchMaking(int.Parse(widgetData[0]));
        Connecting = false;

    }

    public override void UpdateGUIInfo()
    {
        planeIdx++;
        // With three planes the highlight goes 1, 2, 0, 1 and so on.
        planeIdx %= Planes.Length;
        base.UpdateGUIInfo();

        foreach (UISprite spr in Planes)
        {
            spr.color = colDeactive;
        }

        Planes[planeIdx].color = colActive;
    }


    void Update()
    {
        base.Update();
        MyPanel.alpha = ShowPercent;

        if (UpdateOnSecond)
        {
            UpdateGUIInfo();
        }
    }

}
