/*
 * Base class for menu panels that animate in and out. Show and Hide queue requests stamped with an
 * unscaled start time. Update works through the head of the queue: on a show that follows a hide
 * it loads data through SetData and UpdateGUIInfo, then moves ShowPercent along ShowCurve or
 * HideCurve until it settles. Once a hide has finished and the queue is empty, Update turns the
 * object off. Subclasses read ShowPercent to fade or slide their containers, and UpdateOnSecond to
 * refresh once a second.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuWidget: MonoBehaviour 
{
	[Range(0, 1)]
	public float ShowPercent = 1;
	public AnimationCurve ShowCurve;
	public AnimationCurve HideCurve;
	public float AnimationTimeMultiplyer = 3f;

	protected bool LastStateIsShow = true;
	protected Queue<SHOW> ShowQueue = new Queue<SHOW>();
	/// <summary>
	/// Becomes false when a hide is processed, so the next show reloads its data. Because it starts
	/// true, a show is only loaded after a hide has been processed.
	/// </summary>
	private bool PrevStat = true;

	private float SecondTimer = 0;
	protected bool UpdateOnSecond = false;

	protected string[] widgetData;
	private bool DataWasSet = false;
	protected bool IsShowing = false;

	protected class SHOW
	{
		public bool Show;
		public float StartTime;
		public string Data;
		
		public SHOW(bool show, float startTime, string data)
		{
			this.Show = show;
			this.StartTime = startTime;
			this.Data = data;
		}
	}

	public virtual void Show(float delay, string serializedData)
	{
		// Only the queue head is checked: a show is ignored while another show is waiting at the
		// head.
		if (ShowQueue.Count > 0 && ShowQueue.Peek().Show)
			return;

		// The delay is stored as an absolute unscaled start time.
		ShowQueue.Enqueue(new SHOW(true, RealTime.time + delay, serializedData));

 		gameObject.SetActive(true);
 	}

	public virtual void Hide()
	{
		if (ShowQueue.Count > 0 && !ShowQueue.Peek().Show)
			return;

		ShowQueue.Enqueue(new SHOW(false, RealTime.time, ""));

	}

	protected virtual void SetData(string serializedData)
	{
		// Fields are split on '#'; for example, "3#1.5#2" gives three entries.
		widgetData = serializedData.Split('#');
		DataWasSet = true;
	}

 	public virtual void UpdateGUIInfo()
 	{

 	}

 	public virtual void SettledDown()
 	{

 	}

 	public virtual void Back()
 	{

 	}

	public void Update()
	{
		if (ShowQueue.Count > 0)
		{
			var currShow = ShowQueue.Peek();

			if (currShow.Show)
			{
				if (!PrevStat)
				{
					SetData(currShow.Data);
					UpdateGUIInfo();
					PrevStat = true;
				}

				// If the widget is already shown, the request ends at once without animating.
				if (LastStateIsShow)
				{
					ShowQueue.Dequeue();
 				}
				else
				{
					ShowPercent = ShowCurve.Evaluate((RealTime.time - currShow.StartTime) * AnimationTimeMultiplyer);
					IsShowing = true;

					// Curve values above 0.99 count as finished and ShowPercent snaps to 1.
					if (ShowPercent > 0.99f)
					{
						ShowQueue.Dequeue();
						ShowPercent = 1;
						LastStateIsShow = true;
						IsShowing = false;
						SettledDown();
					}
				}
			}
			else
			{
				if (PrevStat)
				{
					PrevStat = false;
				}

				if (!LastStateIsShow)
				{
					ShowQueue.Dequeue();
				}
				else
				{
					
 					// The hide curve is inverted: a curve value of 0.3 leaves ShowPercent at 0.7.
 					// The hide ends once ShowPercent falls below 0.01.
 					ShowPercent = 1 - HideCurve.Evaluate((RealTime.time - currShow.StartTime) * AnimationTimeMultiplyer);
					
					if (ShowPercent < 0.01f)
					{
						ShowQueue.Dequeue();
						ShowPercent = 0;
						LastStateIsShow = false;
					}
				}
			}
		}
 		else if (!LastStateIsShow)
 		{
 			// The object is turned off only when it is hidden and nothing is pending.
 			gameObject.SetActive(false);
 		}

		SecondTimer += RealTime.deltaTime;

		UpdateOnSecond = false;
		// UpdateOnSecond is true for a single frame about once a second, and only after data has
		// been set.
		if (SecondTimer >= 1)
		{
			if (DataWasSet) UpdateOnSecond = true;
			SecondTimer = 0;
		}
	}

}
