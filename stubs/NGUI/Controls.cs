// Stand-in for NGUI's EventDelegate and controls (UIButtonColor, UIButton, UIToggle, UIInput, UIProgressBar, UISlider): they keep values and run their delegate lists.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback mCallback;
    readonly MonoBehaviour mTarget;
    readonly string mMethodName;

    public EventDelegate() { }
    public EventDelegate(Callback call) { mCallback = call; }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (mTarget == null || mMethodName == null) return false;
        // Only parameterless methods are found here, searched from the target's type up through
        // its bases; NGUI's EventDelegate can also call methods that take parameters.
        for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m == null) continue;
            m.Invoke(mTarget, null);
            return true;
        }
        return false;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray())
            if (d != null) d.Execute();
    }

    /// <summary>
    /// No oneShot flag is taken, so a callback stays until removed; NGUI's Add can mark one to be
    /// dropped after it runs.
    /// </summary>
    public static void Add(List<EventDelegate> list, Callback callback)
    {
        foreach (EventDelegate d in list)
            if (d.mCallback != null && d.mCallback.Equals(callback)) return;
        list.Add(new EventDelegate(callback));
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        return list.RemoveAll(d => d.mCallback != null && d.mCallback.Equals(callback)) > 0;
    }
}

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }

    bool mHasDefault;
    Color mDefaultColor = Color.white;
    protected State mState;

    public Color defaultColor
    {
        get
        {
            if (!mHasDefault)
            {
                UIWidget w = GetComponent<UIWidget>();
                if (w != null) mDefaultColor = w.color;
                mHasDefault = true;
            }
            return mDefaultColor;
        }
        set
        {
            mDefaultColor = value;
            mHasDefault = true;
            if (mState == State.Normal) SetState(State.Normal, true);
        }
    }

    /// <summary>
    /// The instant flag is ignored and only Normal sets the widget color; NGUI's button tweens to
    /// its own color for each state.
    /// </summary>
    public virtual void SetState(State state, bool instant)
    {
        Color c = defaultColor;
        mState = state;
        UIWidget w = GetComponent<UIWidget>();
        if (w != null && state == State.Normal) w.color = c;
    }
}

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    bool mEnabled = true;
    string mNormalSprite;

    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider c = GetComponent<Collider>();
            return c != null ? c.enabled : mEnabled;
        }
        set
        {
            mEnabled = value;
            Collider c = GetComponent<Collider>();
            if (c != null) c.enabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    public string normalSprite
    {
        get
        {
            if (mNormalSprite == null)
            {
                UISprite s = GetComponent<UISprite>();
                if (s != null) mNormalSprite = s.spriteName;
            }
            return mNormalSprite;
        }
        set
        {
            mNormalSprite = value;
            UISprite s = GetComponent<UISprite>();
            if (s != null && mState == State.Normal) s.spriteName = value;
        }
    }

    void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}

public class UIToggle : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public bool startsActive;
    bool mValue, mStarted;

    // Before its Start a toggle only takes the value as its starting state; Start reports that state to onChange.
    public bool value
    {
        get { return mStarted ? mValue : startsActive; }
        set
        {
            if (!mStarted) { startsActive = value; return; }
            if (mValue == value) return;
            mValue = value;
            EventDelegate.Execute(onChange);
        }
    }

    void Start()
    {
        mStarted = true;
        mValue = startsActive;
        EventDelegate.Execute(onChange);
    }

    void OnClick()
    {
        if (enabled) value = !value;
    }
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            if (mValue == value) return;
            mValue = value ?? "";
            if (label != null) label.text = mValue;
            EventDelegate.Execute(onChange);
        }
    }
}

public class UIProgressBar : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            mValue = v;
            EventDelegate.Execute(onChange);
        }
    }
}

public class UISlider : UIProgressBar { }
