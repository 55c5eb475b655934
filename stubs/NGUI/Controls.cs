// Stand-in for the NGUI interface kit: buttons, progress bars, sliders, scroll bars, scroll views, inputs and their event delegates.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// A callback to run on a UI event: a delegate, or a method (no parameters) named on a target component.
[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;
    Callback mCallback;

    public EventDelegate(Callback call) { mCallback = call; }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public void Execute()
    {
        if (mCallback != null) { mCallback(); return; }
        if (target == null) return;
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
            if (m != null) { m.Invoke(target, null); return; }
        }
        Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName);
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count; i++) list[i].Execute();
    }
}

public abstract class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer { }

// The host runs onClick (when isEnabled) and sends OnClick / OnPress(bool) / OnDrag to the tapped object.
public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public bool isEnabled = true;
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;
}

public class UIProgressBar : UIWidgetContainer
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    float mValue = 1f;

    // Clamped to 0..1; a change runs onChange.
    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == mValue) return;
            mValue = v;
            EventDelegate.Execute(onChange);
        }
    }
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UISlider
{
    public float barSize = 1f;
}

public class UIScrollView : MonoBehaviour
{
    public UIProgressBar horizontalScrollBar;

    public void InvalidateBounds() { }

    // Scrolls back to the start.
    public void ResetPosition()
    {
        if (horizontalScrollBar != null) horizontalScrollBar.value = 0f;
    }
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
    public bool isSelected;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    string mValue = "";

    // Shown on label (if set); a change runs onChange.
    public string value
    {
        get { return mValue; }
        set
        {
            if (value == null) value = "";
            if (value == mValue) return;
            mValue = value;
            if (label != null) label.text = value;
            EventDelegate.Execute(onChange);
        }
    }

    // What the Enter key does: runs onSubmit.
    public void Submit() { EventDelegate.Execute(onSubmit); }
}
