/*
 * Lists a range of missiles for one slot in a horizontal scroll view built from five clones of a
 * template item. Start builds and spaces the clones. SetData reads the slot and the first and last
 * missile index, then shows one clone per index. Both of them reset the scroll view and set the
 * scrollbar to 0 after a 0.1 s delay. Update slides the side and bottom containers and fades the
 * main one.
 */
using UnityEngine;

public class WidgetEquipmentsShowcase : MenuWidget {

    public GUIMissileShowCaseScrollItem SampleScrollItem;
    /// <summary>
    /// This is a fixed pool of five items, so EndMissileIndex minus StartMissileIndex can be at
    /// most 4.
    /// </summary>
    GUIMissileShowCaseScrollItem[] ScrollItems = new GUIMissileShowCaseScrollItem[5];

    public UIScrollView ScrlviewMissiles;

    public UIScrollBar ScrollBar;

    public int ItemDistant;

    int SlotNo;
    int CurrentMissileIndex;
    int StartMissileIndex;
    int EndMissileIndex;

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

        InitValueLeft = LeftContainer.rightAnchor.absolute;
        InitValueRight = RightContainer.leftAnchor.absolute;
        InitValueBottom = BottomContainer.topAnchor.absolute;

        // Each clone's x is the sample's x plus a running total that starts at that same x. With
        // sample x 100 and ItemDistant 200, the clones land at 200, 400, 600, 800 and 1000.
        int NextPosX = (int)SampleScrollItem.transform.localPosition.x;

        for(int i=0;i< ScrollItems.Length; i++)
        {
            GUIMissileShowCaseScrollItem item = Instantiate(SampleScrollItem.gameObject, SampleScrollItem.transform.position, SampleScrollItem.transform.rotation).GetComponent<GUIMissileShowCaseScrollItem>();

            item.gameObject.SetActive(true);

            // SetParent keeps the world transform by default, so local scale and position are set
            // again afterwards.
            item.transform.SetParent(SampleScrollItem.transform.parent);
            item.transform.localScale = SampleScrollItem.transform.localScale;
            item.transform.localPosition = SampleScrollItem.transform.localPosition + new Vector3(NextPosX, 0, 0);

            NextPosX += ItemDistant;

            ScrollItems[i] = item;
        }

        // Bounds are recomputed for the new items before the reset; GotoPosition then sets the
        // scrollbar to 0 after 0.1 s.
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

        foreach (var item in ScrollItems)
        {
            item.UpdateGUI();
        }
    }

    void RefreshItems()
    {
        foreach(var item in ScrollItems)
            item.gameObject.SetActive(false);

        // Clone k shows missile StartMissileIndex + k. For the range 5 to 9, clones 0 to 4 get
        // indices 5 to 9, and any clone past the range stays hidden.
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
        ScrollBar.value = 0;
    }

    void Update()
    {
        base.Update();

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
