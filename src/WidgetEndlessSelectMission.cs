/*
 * Shows a pannable map of mission icons with their buttons, tracks which icon is selected, and
 * slides four edge containers in and out. SetData initializes every icon and button by array index
 * and clears the selection. SettledDown may preselect the first icon and lights the icons whose
 * EnoughScore is set, and Hide turns those effects off. Drags go through MoveIranMap and taps
 * through User_Taped, and both use the same view offset to relate the map to the visible area.
 */
using UnityEngine;

public class WidgetEndlessSelectMission : MenuWidget
{
    public UILabel lblWaveNo;

    public UITexture IranMap;

    UIWidget LeftContainer;
    UIWidget RightContainer;
    UIWidget TopContainer;
    UIWidget BottomContainer;
    UIWidget BackContainer;


    public GUIMissionIcon[] MissionIcons;
    public GUIMissionButton[] MissionButtons;


    public GUIMissionIndicator MissionIndicator;

    int InitValueLeft;
    int InitValueRight;
    int InitValueTop;
    int InitValueBottom;

    public AudioSource MissionSound;

    /// <summary>
    /// Child names must match exactly: Find returns null for a missing child, and the GetComponent
    /// call would then throw. The inner anchor offsets read here are the fully shown layout that
    /// Update scales.
    /// </summary>
    void Start()
    {
        LeftContainer = transform.Find("Left Container").GetComponent<UIWidget>();
        BackContainer = transform.Find("Back Container").GetComponent<UIWidget>();

        TopContainer = transform.Find("Top Container").GetComponent<UIWidget>();
        BottomContainer = transform.Find("Bottom Container").GetComponent<UIWidget>();
        RightContainer = transform.Find("Right Container").GetComponent<UIWidget>();

        InitValueLeft = LeftContainer.rightAnchor.absolute;
        InitValueRight = RightContainer.leftAnchor.absolute;
        InitValueTop = TopContainer.bottomAnchor.absolute;
        InitValueBottom = BottomContainer.topAnchor.absolute;
    }

    /// <summary>
    /// Pans the map by a drag delta in screen pixels, turned into a fraction of the screen to match
    /// the anchors' relative units, so 96 px on a 1920-wide screen adds 0.05. Each axis is checked
    /// on its own. A step that would leave less than minMargin between a map edge and the visible
    /// edge is undone, not clamped.
    /// </summary>
    public void MoveIranMap(Vector2 delta)
    {
        int minMargin = 20;

        float relativex = delta.x / Screen.width;
        float relativey = delta.y / Screen.height;

        IranMap.leftAnchor.relative += relativex;
        IranMap.bottomAnchor.relative += relativey;

        // viewOffset runs from the map's left/bottom edge to the visible area's left/bottom edge.
        // For example, a map 2000 wide, back 1000 wide and relative 0.5 gives 1000 - 500 = 500.
        Vector2 viewOffset = new Vector2(IranMap.width * 0.5f - BackContainer.width * IranMap.leftAnchor.relative, IranMap.height * 0.5f - BackContainer.height * IranMap.bottomAnchor.relative);
        if (viewOffset.x < minMargin)
        {
            IranMap.leftAnchor.relative -= relativex;
        }
        else if (IranMap.width - viewOffset.x - BackContainer.width < minMargin)
        {
            IranMap.leftAnchor.relative -= relativex;

        }

        if (viewOffset.y < minMargin)
        {
            IranMap.bottomAnchor.relative -= relativey;

        }
        else if (IranMap.height - viewOffset.y - BackContainer.height < minMargin)
        {
            IranMap.bottomAnchor.relative -= relativey;

        }

        // Right and top follow left and bottom, so all four anchors move together and the map
        // keeps its size.
        IranMap.rightAnchor.relative = IranMap.leftAnchor.relative;
        IranMap.topAnchor.relative = IranMap.bottomAnchor.relative;
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        int index;

        index = 0;

        // Initialize gets each item's array position, so the order within each array decides which
        // index each item gets; every icon also starts unselected.
        foreach(var item in MissionIcons)
        {
            item.Initialize(index);
            item.IsSelected = false;
            index++;
        }

        index = 0;

        foreach(var item in MissionButtons)
        {
            item.Initialize(index);
            index++;
        }

        // Hides the shared top bar and disconnects realtime while this screen is open.
        GUIManager.Me.TopWidget.gameObject.SetActive(false);

        RealtimeManager.Disconnect();
    }

    public override void SettledDown()
    {
        base.SettledDown();

        // A client score below the Score of CommonDB.Missions[1] preselects the first icon.
        if(GameManager.Client.score < CommonDB.Missions[1].Score)
        {
            MissionIcons[0].IsSelected = true;
        }

        foreach(var item in MissionIcons)
        {
            item.Effect.SetActive(item.EnoughScore);
        }
    }

    public override void Hide()
    {
        base.Hide();

        foreach(var item in MissionIcons)
        {
            item.Effect.SetActive(false);
        }
    }

    /// <summary>
    /// Converts a tap from screen pixels into the map's centred space; a tap at x 960 on a
    /// 1920-wide screen with a back 960 wide lands at 480 in back units. Every icon whose indicator
    /// frame contains the tap is selected, and all others are deselected.
    /// </summary>
    public void User_Taped(Vector3 screenPos)
    {
        Vector2 tapPos = new Vector2(screenPos.x / Screen.width * BackContainer.width, screenPos.y / Screen.height * BackContainer.height);
        Vector2 viewOffset = new Vector2(IranMap.width * 0.5f - BackContainer.width * IranMap.leftAnchor.relative, IranMap.height * 0.5f - BackContainer.height * IranMap.bottomAnchor.relative);
        // tapOnMap is the tap position relative to the map centre, which is the same space as the icons'
        // localPosition.
        Vector2 tapOnMap = new Vector2(tapPos.x + viewOffset.x - IranMap.width * 0.5f, tapPos.y + viewOffset.y - IranMap.height * 0.5f);

        bool HandledUserTap = false;

        foreach (var item in MissionIcons)
        {
            Vector2 iconOffset = new Vector2(item.transform.localPosition.x, item.transform.localPosition.y) - tapOnMap;

            bool Intersect = Mathf.Abs(iconOffset.x) < MissionIndicator.FramWidth * 0.5f && Mathf.Abs(iconOffset.y) < MissionIndicator.FramHeight * 0.5f;
            // Tapping an icon that is already selected keeps it selected and skips the sound; only
            // a newly selected icon plays MissionSound.
            if (Intersect)
            {
                if (item.IsSelected)
                {
                    HandledUserTap = true;
                    continue;
                }

                item.IsSelected = true;
                HandledUserTap = true;
                MissionSound.Play();
            }
            else
            {
                item.IsSelected = false;
            }
        }

        // A tap that hits no icon calls GoToSubSection with SUBSECTION.None.
        if (!HandledUserTap)
        {
            GUIManager.GoToSubSection(SUBSECTION.None, "");
        }
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();

        foreach(var item in MissionButtons)
        {
            item.UpdateGUIInfo();
        }

        lblWaveNo.text = string.Format("{0:N0}", GameManager.Client.wave);
    }

    void Update()
    {
        base.Update();

        // At ShowPercent 1 each container sits at its recorded offsets. At 0 both of its anchors
        // shift outward by the full recorded value, pushing it off its edge.
        LeftContainer.leftAnchor.absolute = (int)(InitValueLeft * (ShowPercent - 1));
        LeftContainer.rightAnchor.absolute = (int)(InitValueLeft * ShowPercent);
        RightContainer.rightAnchor.absolute = (int)(InitValueRight * (ShowPercent - 1));
        RightContainer.leftAnchor.absolute = (int)(InitValueRight * ShowPercent);
        TopContainer.topAnchor.absolute = (int)(InitValueTop * (ShowPercent-1));
        TopContainer.bottomAnchor.absolute = (int)(InitValueTop * ShowPercent);
        BottomContainer.bottomAnchor.absolute = (int)(InitValueBottom * (ShowPercent - 1));
        BottomContainer.topAnchor.absolute = (int)(InitValueBottom * ShowPercent);

        if (UpdateOnSecond)
        {
            UpdateGUIInfo();
        }


    }
}
