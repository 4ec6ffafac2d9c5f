// Stand-in for NGUI's UIDragDropItem: press / drag / release hooks the game's items override; a dropped item goes back under its own parent, a dragged clone is destroyed.
using System.Collections.Generic;
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    public enum Restriction { None, HorizontalDistance, VerticalDistance }

    public static List<UIDragDropItem> draggedItems = new List<UIDragDropItem>();

    /// <summary>
    /// The restriction field is never read in this stub, so a drag starts in any direction at once,
    /// unlike NGUI, which checks the restriction before it starts dragging.
    /// </summary>
    public Restriction restriction;
    public bool cloneOnDrag;
    public float pressAndHoldDelay = 1f;
    public bool interactable = true;

    protected Transform mTrans;
    Transform mParent;
    protected UIDragScrollView mDragScrollView;
    protected UICamera.MouseOrTouch mTouch;
    protected bool mPressed;
    protected bool mDragging;
    protected float mDragStartTime;

    protected virtual void Start()
    {
        mTrans = transform;
        mDragScrollView = GetComponent<UIDragScrollView>();
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!interactable) return;
        mPressed = isPressed;
        if (!isPressed) return;
        mTouch = UICamera.currentTouch;
        mDragStartTime = RealTime.time + pressAndHoldDelay;
    }

    public virtual void OnDragStart()
    {
        if (!interactable || !enabled || mTouch != UICamera.currentTouch) return;
        StartDragging();
    }

    public virtual void StartDragging()
    {
        if (!interactable || mDragging) return;
        if (!cloneOnDrag)
        {
            mDragging = true;
            OnDragDropStart();
            return;
        }
        mPressed = false;
        GameObject clone = NGUITools.AddChild(mTrans.parent.gameObject, gameObject);
        clone.transform.localPosition = mTrans.localPosition;
        clone.transform.localRotation = mTrans.localRotation;
        clone.transform.localScale = mTrans.localScale;
        UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
        item.mTouch = mTouch;
        item.mPressed = true;
        item.mDragging = true;
        item.Start();
        item.OnClone(gameObject);
        item.OnDragDropStart();
        if (mTouch != null && mTouch.pressed == gameObject) mTouch.current = mTouch.pressed = mTouch.dragged = mTouch.last = clone;
        mTouch = null;
    }

    protected virtual void OnDrag(Vector2 delta)
    {
        if (interactable && enabled && mDragging) OnDragDropMove(delta);
    }

    void OnDragEnd()
    {
        if (mDragging) OnDragDropRelease(UICamera.currentTouch != null ? UICamera.currentTouch.current : null);
    }

    protected virtual void OnClone(GameObject original) { }

    /// <summary>
    /// In this stub the item stays under its own parent while it is dragged, whereas NGUI moves it
    /// under the UIDragDropRoot when one exists.
    /// </summary>
    protected virtual void OnDragDropStart()
    {
        if (!draggedItems.Contains(this)) draggedItems.Add(this);
        if (mDragScrollView != null) mDragScrollView.enabled = false;
        mParent = mTrans.parent;
        mDragging = true;
    }

    protected virtual void OnDragDropMove(Vector2 delta)
    {
        mTrans.localPosition = mTrans.localPosition + new Vector3(delta.x, delta.y, 0f);
    }

    protected virtual void OnDragDropRelease(GameObject surface)
    {
        mDragging = false;
        mPressed = false;
        if (cloneOnDrag)
        {
            NGUITools.Destroy(gameObject);
        }
        else
        {
            if (mDragScrollView != null) mDragScrollView.enabled = true;
            if (mParent != null && mTrans.parent != mParent) mTrans.SetParent(mParent, true);
            UIGrid grid = mParent != null ? mParent.GetComponent<UIGrid>() : null;
            if (grid != null) grid.repositionNow = true;
        }
        OnDragDropEnd();
    }

    protected virtual void OnDragDropEnd()
    {
        draggedItems.Remove(this);
    }

    protected virtual void OnDisable()
    {
        mDragging = false;
        draggedItems.Remove(this);
    }
}
