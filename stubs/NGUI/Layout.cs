// Stand-in for NGUI's layout and scrolling (UIGrid, UITable, UIScrollView, UIDragScrollView, UIWrapContent, UICenterOnChild, SpringPanel): children laid out in a row or column, content moved against the panel's clip region.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Sorting { None, Alphabetic, Custom }

    public float cellWidth = 200f;
    /// <summary>
    /// cellHeight is never read in this stub; NGUI's UIGrid uses it for vertical arrangement and
    /// for rows when maxPerLine is set.
    /// </summary>
    public float cellHeight = 200f;
    public Sorting sorting;
    public UIWidget.Pivot pivot = UIWidget.Pivot.Left;
    public Comparison<Transform> onCustomSort;
    public bool repositionNow;

    void Start() { Reposition(); }

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (t.gameObject.activeSelf) list.Add(t);
        }
        if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Custom && onCustomSort != null) list.Sort(onCustomSort);
        return list;
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index < list.Count ? list[index] : null;
    }

    // One row: cell i at i * cellWidth, the row placed by pivot.
    public void Reposition()
    {
        List<Transform> list = GetChildList();
        float shift = (list.Count - 1) * cellWidth * (int)pivot * 0.5f;
        for (int i = 0; i < list.Count; i++)
            list[i].localPosition = new Vector3(i * cellWidth - shift, 0f, list[i].localPosition.z);
    }
}

public class UITable : MonoBehaviour
{
    void Start() { Reposition(); }

    // One column, top down, each child as tall as its widget.
    public void Reposition()
    {
        float y = 0f;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeSelf) continue;
            t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z);
            UIWidget w = t.GetComponent<UIWidget>();
            if (w != null) y -= w.height;
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public enum DragEffect { None, Momentum, MomentumAndSpring }

    const float ScrollPixels = 50f;

    public bool restrictWithinPanel = true;
    public bool smoothDragStart = true;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.Left;
    public UICenterOnChild centerOnChild;
    public UIProgressBar verticalScrollBar;
    public Action onDragStarted;
    public Action onDragFinished;
    public Action onStoppedMoving;
    public Action<bool> onPress;

    protected Transform mTrans;
    protected UIPanel mPanel;
    protected Plane mPlane;
    protected Vector3 mLastPos;
    protected bool mPressed;
    protected Vector3 mMomentum;
    protected float mScroll;
    protected bool mCalculatedBounds;
    protected bool mShouldMove;
    protected int mDragID = -10;
    protected Vector2 mDragStartOffset;
    protected bool mDragStarted;
    Vector3 mStartPos;
    Vector2 mStartClip;

    public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }
    public bool canMoveHorizontally { get { Bounds b = ContentBounds(); return b.size.x > ClipSize.x; } }
    public bool canMoveVertically { get { Bounds b = ContentBounds(); return b.size.y > ClipSize.y; } }
    public bool shouldMove { get { return canMoveHorizontally || canMoveVertically; } }
    Vector2 ClipSize { get { return new Vector2(mPanel.baseClipRegion.z, mPanel.baseClipRegion.w); } }

    void Awake()
    {
        mTrans = transform;
        mPanel = GetComponent<UIPanel>();
        if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>();
        mStartPos = mTrans.localPosition;
        mStartClip = mPanel.clipOffset;
    }

    Bounds ContentBounds()
    {
        mCalculatedBounds = true;
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0f), max = new Vector3(float.MinValue, float.MinValue, 0f);
        foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
        {
            Bounds b = w.CalculateBounds(mTrans);
            min = new Vector3(Math.Min(min.x, b.min.x), Math.Min(min.y, b.min.y), 0f);
            max = new Vector3(Math.Max(max.x, b.max.x), Math.Max(max.y, b.max.y), 0f);
        }
        if (min.x > max.x) return new Bounds(Vector3.zero, Vector3.zero);
        return new Bounds((min + max) * 0.5f, max - min);
    }

    internal void MoveRelative(Vector3 rel)
    {
        mTrans.localPosition = mTrans.localPosition + rel;
        Vector2 co = mPanel.clipOffset;
        mPanel.clipOffset = new Vector2(co.x - rel.x, co.y - rel.y);
    }

    public void InvalidateBounds() { mCalculatedBounds = false; }

    public void DisableSpring()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }

    public void ResetPosition()
    {
        DisableSpring();
        mMomentum = Vector3.zero;
        mTrans.localPosition = mStartPos;
        mPanel.clipOffset = mStartClip;
    }

    // Larger content may not leave a gap at either edge; smaller content sits at the left / top.
    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
    {
        Bounds b = ContentBounds();
        Vector3[] c = mPanel.localCorners;
        float dx = horizontal ? Constrain(b.min.x, b.max.x, c[0].x, c[2].x, false) : 0f;
        float dy = vertical ? Constrain(b.min.y, b.max.y, c[0].y, c[2].y, true) : 0f;
        if (dx == 0f && dy == 0f) return false;
        // The instant flag is ignored and the content always jumps at once, while NGUI starts a
        // SpringPanel when instant is false and dragEffect is MomentumAndSpring.
        MoveRelative(new Vector3(dx, dy, 0f));
        return true;
    }

    static float Constrain(float min, float max, float rmin, float rmax, bool alignMax)
    {
        if (max - min <= rmax - rmin) return alignMax ? rmax - max : rmin - min;
        if (min > rmin) return rmin - min;
        if (max < rmax) return rmax - max;
        return 0f;
    }

    public void Scroll(float delta)
    {
        if (!enabled) return;
        mScroll += delta;
        bool h = canMoveHorizontally;
        if (!h && !canMoveVertically) return;
        // Each wheel unit moves the content 50 pixels at once, where NGUI's wheel scrolling feeds
        // momentum instead.
        MoveRelative(h ? new Vector3(delta * ScrollPixels, 0f, 0f) : new Vector3(0f, -delta * ScrollPixels, 0f));
        if (restrictWithinPanel) RestrictWithinBounds(true, h, !h);
    }

    public virtual void Press(bool pressed)
    {
        if (onPress != null) onPress(pressed);
        if (!enabled) return;
        mPressed = pressed;
        if (pressed)
        {
            mMomentum = Vector3.zero;
            mScroll = 0f;
            mDragStarted = false;
            DisableSpring();
            return;
        }
        if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None)
            RestrictWithinBounds(dragEffect == DragEffect.None, canMoveHorizontally, canMoveVertically);
        if (mDragStarted && onDragFinished != null) onDragFinished();
        mDragStarted = false;
        // onStoppedMoving fires right on release because this stub applies no momentum; NGUI calls
        // it once momentum and spring have settled.
        if (onStoppedMoving != null) onStoppedMoving();
    }

    internal void Drag(Vector2 delta)
    {
        if (!enabled || !mPressed) return;
        bool h = canMoveHorizontally, v = canMoveVertically;
        if (!h && !v) return;
        if (!mDragStarted)
        {
            mDragStarted = true;
            if (onDragStarted != null) onDragStarted();
        }
        // The drag delta is added straight to the position, with no momentum; NGUI projects the
        // touch onto a plane before moving.
        MoveRelative(new Vector3(h ? delta.x : 0f, v ? delta.y : 0f, 0f));
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void Start()
    {
        if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(transform);
    }

    void OnPress(bool pressed)
    {
        if (enabled && scrollView != null) scrollView.Press(pressed);
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && scrollView != null) scrollView.Drag(delta);
    }
}

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public OnInitializeItem onInitializeItem;
    int mCount = -1;

    // Every item is its own real index: each child is initialised once it is there.
    void LateUpdate()
    {
        if (onInitializeItem == null || transform.childCount == mCount) return;
        mCount = transform.childCount;
        // All children are passed again each time the count changes, whereas NGUI's wrap content
        // calls back as items wrap while scrolling.
        for (int i = 0; i < mCount; i++) onInitializeItem(transform.GetChild(i).gameObject, i, i);
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public OnCenterCallback onCenter;
    public GameObject centeredObject { get; private set; }

    public void CenterOn(Transform target)
    {
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(transform);
        if (sv == null || target == null) return;
        centeredObject = target.gameObject;
        Vector3[] c = sv.GetComponent<UIPanel>().localCorners;
        Vector3 center = (c[0] + c[2]) * 0.5f;
        Vector3 local = sv.transform.InverseTransformPoint(target.position);
        sv.DisableSpring();
        // The content jumps straight to the center; NGUI's UICenterOnChild moves it there with a
        // SpringPanel.
        sv.MoveRelative(new Vector3(center.x - local.x, center.y - local.y, 0f));
        if (onCenter != null) onCenter(centeredObject);
    }

    public void Recenter()
    {
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(transform);
        if (sv == null) return;
        Vector3[] c = sv.GetComponent<UIPanel>().worldCorners;
        Vector3 center = (c[0] + c[2]) * 0.5f;
        Transform best = null;
        float bestDist = float.MaxValue;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeInHierarchy) continue;
            float d = Vector3.SqrMagnitude(t.position - center);
            if (d < bestDist) { bestDist = d; best = t; }
        }
        CenterOn(best);
    }
}

public class SpringPanel : MonoBehaviour
{
    /// <summary>
    /// A fixed strength, where NGUI's SpringPanel exposes strength as a settable field.
    /// </summary>
    const float Strength = 8f;

    public Vector3 target;

    void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, Mathf.Clamp01(Strength * Time.deltaTime));
        if (Vector3.SqrMagnitude(after - target) < 0.01f)
        {
            after = target;
            enabled = false;
        }
        transform.localPosition = after;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel == null) return;
        Vector2 co = panel.clipOffset;
        panel.clipOffset = new Vector2(co.x - (after.x - before.x), co.y - (after.y - before.y));
    }
}
