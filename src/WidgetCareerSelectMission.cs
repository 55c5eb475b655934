/*
 * Mission selection panel. It slides its left, right and bottom containers in from the screen
 * edges and fades the main container as ShowPercent changes. Start records each container's inner
 * anchor offset, hides the scroll item template and resets the scrollbar shortly afterwards. Both
 * anchors of a container are scaled from that one offset, so each container keeps its size while
 * it moves.
 */
using UnityEngine;
using AdvancedInspector;

public class WidgetCareerSelectMission : MenuWidget 
{
	public GUIMissileShowCaseScrollItem SampleScrollItem;
	public UIScrollView ScrlviewMissiles;
	public UIScrollBar ScrollBar;
	public int ItemDistant;
	
	private int SlotNo = 0;
	private int CurrentMissileIndex = 0;
	private GUIMissileShowCaseScrollItem[] ScrollItems = new GUIMissileShowCaseScrollItem[5];
	private int StartMissileIndex;
	private int EndMissileIndex;

	private UIWidget LeftContainer;
	private UIWidget RightContainer;
	private UIWidget MainContainer;
	private UIWidget BottomContainer;

	private int InitValueLeft;
	private int InitValueRight;
	private int InitValueBottom;

	void Start () 
	{
		SampleScrollItem.gameObject.SetActive(false);

		LeftContainer = transform.Find("Left Container").GetComponent<UIWidget>();
		RightContainer = transform.Find("Right Container").GetComponent<UIWidget>();
		BottomContainer = transform.Find("Bottom Container").GetComponent<UIWidget>();
		MainContainer = transform.Find("Main Container").GetComponent<UIWidget>();

		InitValueLeft = LeftContainer.rightAnchor.absolute;
		InitValueRight = RightContainer.leftAnchor.absolute;
		InitValueBottom = BottomContainer.topAnchor.absolute;

		// Invoke finds the method by its name string, so renaming GotoPosition stops this call
		// from finding it.
		Invoke("GotoPosition", 0.1f);
	}

	protected override void SetData(string serializedData)
	{
		base.SetData(serializedData);
	}

	public override void UpdateGUIInfo()
	{
		base.UpdateGUIInfo();
	}

	void RefreshItems()
	{

	}

	void GotoPosition()
	{
		ScrollBar.value = 0;
	}

	void Update()
	{
		base.Update();

		// For example, with InitValueLeft 300, ShowPercent 1 gives anchors 0 and 300, and
		// ShowPercent 0 gives -300 and 0, which moves the container out by its full width.
		LeftContainer.leftAnchor.absolute = (int)(InitValueLeft * (ShowPercent - 1));
		LeftContainer.rightAnchor.absolute = (int)(InitValueLeft * ShowPercent);

		RightContainer.leftAnchor.absolute = (int)(InitValueRight * ShowPercent);
		RightContainer.rightAnchor.absolute = (int)(InitValueRight * (ShowPercent - 1));

		BottomContainer.bottomAnchor.absolute = (int)(InitValueBottom * (ShowPercent - 1));
		BottomContainer.topAnchor.absolute = (int)(InitValueBottom * ShowPercent);
		
		
		MainContainer.alpha = ShowPercent;

		// UpdateGUIInfo runs once a second after data is set.
		if (UpdateOnSecond) UpdateGUIInfo();
	}
}
