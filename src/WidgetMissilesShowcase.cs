/*
 * Horizontal showcase of missile entries for one slot, with side and bottom panels that slide in
 * as the widget shows. Start clones the hidden sample item five times along the x axis. SetData
 * reads the slot and an inclusive missile index range, then binds and shows only as many clones as
 * the range needs. Both Start and SetData rescroll to the start a tenth of a second later through
 * GotoPosition, after the scroll view's bounds are reset.
 */
using UnityEngine;

public class WidgetMissilesShowcase : MenuWidget
{
    /// <summary>
    /// A fixed pool of five clones, where item k shows missile StartMissileIndex + k.
    /// </summary>
    GUIMissileShowCaseScrollItem[] ScrollItems = new GUIMissileShowCaseScrollItem[5];
    public GUIMissileShowCaseScrollItem SampleScrollItem;
    public UIScrollView ScrlviewMissiles;
    public UIScrollBar ScrollBar;
    public int ItemDistant;
    private int SlotNo;
    private int CurrentMissileIndex;
    private int StartMissileIndex;
    private int EndMissileIndex;
    UIWidget LeftContainer;
    UIWidget RightContainer;
    UIWidget MainContainer;
    UIWidget BottomContainer;

    int InitValueLeft;
    int InitValueRight;
    int InitValueBottom;

    void Start()
    {
        SampleScrollItem.gameObject.SetActive(false);
        LeftContainer = transform.Find("Left Container").GetComponent<UIWidget>();
        RightContainer = transform.Find("Right Container").GetComponent<UIWidget>();
        BottomContainer = transform.Find("Bottom Container").GetComponent<UIWidget>();
        MainContainer = transform.Find("Main Container").GetComponent<UIWidget>();

        // Anchor offsets as laid out in the scene, which Update uses as the distance each panel
        // travels.
        InitValueLeft = LeftContainer.rightAnchor.absolute;
        InitValueRight = RightContainer.leftAnchor.absolute;
        InitValueBottom = BottomContainer.topAnchor.absolute;

        int tempX = 0;
        for (int i = 0; i < ScrollItems.Length; i++)
        {
            GameObject obj = Instantiate(SampleScrollItem.gameObject, SampleScrollItem.transform.position, SampleScrollItem.transform.rotation) as GameObject;
            GUIMissileShowCaseScrollItem item = obj.GetComponent<GUIMissileShowCaseScrollItem>();
            item.gameObject.SetActive(true);
            item.transform.SetParent(SampleScrollItem.transform.parent);
            item.transform.localScale = SampleScrollItem.transform.localScale;
            // Each clone is offset from the sample by ItemDistant more than the last, the first at
            // the sample's own place. With sample x 10 and ItemDistant 200, the clones sit at x 10,
            // 210, 410 and so on.
            item.transform.localPosition = SampleScrollItem.transform.localPosition + new Vector3(tempX, 0, 0);
            tempX += ItemDistant;
            ScrollItems[i] = item;
        }
        ScrlviewMissiles.InvalidateBounds();
        ScrlviewMissiles.ResetPosition();
        Invoke("GotoPosition", 0.1f);
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        SlotNo = int.Parse(widgetData[0]);
        StartMissileIndex = int.Parse(widgetData[1]);
        EndMissileIndex = int.Parse(widgetData[2]);
        RefreshItems();
        ScrlviewMissiles.InvalidateBounds();
        ScrlviewMissiles.ResetPosition();
        Invoke("GotoPosition", 0.1f);
    }

    public override void UpdateGUIInfo()
    {

        base.UpdateGUIInfo();
        // Runs over every clone, including the ones RefreshItems hid.
        foreach (GUIMissileShowCaseScrollItem item in ScrollItems)
        {
            item.UpdateGUI();
        }

    }

    void RefreshItems()
    {
        foreach (GUIMissileShowCaseScrollItem item in ScrollItems)
        {
            item.gameObject.SetActive(false);
        }
        // For the range 3 to 6, items 0 to 3 get missiles 3 to 6 and item 4 stays hidden.
        for (int i = StartMissileIndex; i <= EndMissileIndex; i++)
        {
            ScrollItems[i - StartMissileIndex].gameObject.SetActive(true);
            ScrollItems[i - StartMissileIndex].Initialize(i, SlotNo);
        }
    }

    public void DeselectAll()
    {
    }

    void GotoPosition()
    {
        ScrollBar.value = 0.0f;
    }

    void Update()
    {
        base.Update();
        // Both anchors of a panel move by the same amount, so the panel keeps its size and only
        // slides. With InitValueLeft 300, ShowPercent 0 gives -300 and 0, and ShowPercent 1 gives
        // 0 and 300.
        LeftContainer.leftAnchor.absolute = (int)(InitValueLeft * (ShowPercent - 1));
        LeftContainer.rightAnchor.absolute = (int)(InitValueLeft * ShowPercent);

        RightContainer.leftAnchor.absolute = (int)(InitValueRight * ShowPercent);
        RightContainer.rightAnchor.absolute = (int)(InitValueRight * (ShowPercent - 1));

        BottomContainer.bottomAnchor.absolute = (int)(InitValueBottom * (ShowPercent - 1));
        BottomContainer.topAnchor.absolute = (int)(InitValueBottom * ShowPercent);

        MainContainer.alpha = ShowPercent;

        if (UpdateOnSecond)
        {
            UpdateGUIInfo();
        }
    }


}
