// Stand-in for NGUI's UITweener and the Tween* components: they run over the loop's time in Update and run onFinished when done.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public enum Style { Once, Loop, PingPong }

    public Method method;
    public Style style;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;
    float mDirection = 1f;
    float mDelayLeft;
    bool mStarted;

    public void AddOnFinished(EventDelegate.Callback callback) { EventDelegate.Add(onFinished, callback); }
    public void PlayForward() { Play(1f); }
    public void PlayReverse() { Play(-1f); }

    void Play(float direction)
    {
        mDirection = direction;
        enabled = true;
    }

    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    void Update()
    {
        // Scaled Time.deltaTime is used, where NGUI's tweener by default ignores time scale
        // through its ignoreTimeScale field.
        float dt = Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= dt;
            return;
        }
        mFactor += (duration > 0f ? dt / duration : 1f) * mDirection;
        if (style == Style.Loop && (mFactor > 1f || mFactor < 0f))
        {
            mFactor -= (float)Math.Floor(mFactor);
        }
        else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
            mDirection = -mDirection;
        }
        else if (style == Style.Once && (mFactor >= 1f || mFactor <= 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
            return;
        }
        Sample(mFactor, false);
    }

    public void Sample(float factor, bool isFinished)
    {
        double v = Mathf.Clamp01(factor);
        if (method == Method.EaseIn) v = 1.0 - Math.Sin(0.5 * Math.PI * (1.0 - v));
        else if (method == Method.EaseOut) v = Math.Sin(0.5 * Math.PI * v);
        else if (method == Method.EaseInOut) v -= Math.Sin(2.0 * Math.PI * v) / (2.0 * Math.PI);
        // No animation curve is applied after the easing; NGUI's tweener also evaluates its
        // animationCurve here and has bounce methods this stub lacks.
        OnUpdate((float)v, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.mFactor = 0f;
        comp.mDirection = 1f;
        comp.style = Style.Once;
        comp.duration = duration;
        comp.enabled = true;
        return comp;
    }

    protected static Vector3 Lerp(Vector3 a, Vector3 b, float f) { return a + (b - a) * f; }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIRect rect = GetComponent<UIRect>();
        if (rect == null) rect = GetComponentInChildren<UIRect>();
        if (rect != null) rect.alpha = from + (to - from) * factor;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public Vector3 temp;

    protected override void OnUpdate(float factor, bool isFinished) { transform.localPosition = Lerp(from, to, factor); }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = go.transform.localPosition;
        comp.to = pos;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor, bool isFinished) { transform.localScale = Lerp(from, to, factor); }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished) { transform.localRotation = Quaternion.Euler(Lerp(from, to, factor)); }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null)
            w.color = new Color(from.r + (to.r - from.r) * factor, from.g + (to.g - from.g) * factor, from.b + (to.b - from.b) * factor, from.a + (to.a - from.a) * factor);
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        UIWidget w = go.GetComponent<UIWidget>();
        comp.from = w != null ? w.color : Color.white;
        comp.to = color;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

public class TweenHeight : UITweener
{
    public int from = 100;
    public int to = 100;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.height = Mathf.RoundToInt(from + (to - from) * factor);
    }
}

public class TweenWidth : UITweener
{
    public int from = 100;
    public int to = 100;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.width = Mathf.RoundToInt(from + (to - from) * factor);
    }
}
