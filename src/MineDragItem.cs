/*
 * Drag-and-drop tool item in the mine window, where the hammer and dynamite flags choose its rest
 * slot and kick type. A drag that starts inside the allowed band either spawns a clone that takes
 * over the touch or drags the item itself. The clone keeps a back-reference to its source in
 * objectCopy. On release the source is unblocked and animated back in. If isOnMineItem is set, the
 * window's KickAll receives the item; otherwise the item snaps back to its slot.
 */
using System;
using UnityEngine;

public class MineDragItem : UIDragDropItem, IPressableItem
{
    [SerializeField]
    private UI2DSprite itemSprite;
    [SerializeField]
    private bool isDynamite;
    [SerializeField]
    private bool isHammer;
    [SerializeField]
    private MineWindow _parentWindow;
    private MineDragItem objectCopy;
    private Vector3 spriteInitialPosition;
    private bool tweened;
    private bool _isPressed;
    private bool blockedPress;
    private bool haveClone;
    private int count;
    private float pressTime;
    private float curPosX;
    private Vector3 startPosition;
    [HideInInspector]
    public bool isOnMineItem;
    private bool _isActive = true;

    /// <summary>
    /// Starts with a no-op handler, so raising it never needs a null check.
    /// </summary>
    public event EventHandler OnPressEvent = (_, __) => { };

    public bool IsActive
    {
        get
        {
            return _isActive;
        }
        set
        {
            _isActive = value;

            var w = GetComponent<UIWidget>();
            var c = GetComponent<Collider>();

            // Inactive items are drawn at half alpha and their collider is disabled, so they get
            // no clicks or drags.
            w.alpha = _isActive ? 1f : 0.5f;
            c.enabled = value;
        }
    }

    protected override void Start()
    {
        base.Start();
        startPosition = transform.localPosition;
        // The sprite's initial y is the target when StartDragging tweens the sprite back.
        spriteInitialPosition = itemSprite.transform.localPosition;
        tweened = false;
        blockedPress = false;
    }

    private void MakeCloneObject()
    {
        // The clone is a copy of this whole object, parented under the scroll view.
        GameObject go = NGUITools.AddChild(_parentWindow.ScrollView.gameObject, base.gameObject);
        go.name = "newClone";
        haveClone = true;

        RaycastHit hit;
        // Places the clone where the pointer ray hits the SecondCamera layer. With no hit, it
        // falls back to the sprite's current position.
        var ray = UICamera.currentCamera.ScreenPointToRay(Input.mousePosition);
        var isHit = Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("SecondCamera"));
        var hitPosition = isHit ? hit.point : itemSprite.transform.position;

        go.transform.position = hitPosition;
        go.transform.localRotation = base.transform.localRotation;
        go.transform.localScale = Vector3.one * 1.2f;

        var btn = go.GetComponent<UIButtonColor>();
        if (btn != null)
        {
            btn.defaultColor = GetComponent<UIButtonColor>().defaultColor;
        }

        // If this object holds the current touch, every touch field is redirected to the clone so
        // the ongoing gesture continues on it.
        if (mTouch != null && mTouch.pressed == gameObject)
        {
            mTouch.current = mTouch.pressed = mTouch.dragged = mTouch.last = go;
        }

        MineDragItem mdi = go.GetComponent<MineDragItem>();
        // The clone points back to its source, and release uses this to restore the source.
        mdi.objectCopy = this;
        mdi.itemSprite.transform.localScale = Vector3.one;
        mdi.itemSprite.transform.position = itemSprite.transform.position;
        mdi.itemSprite.gameObject.transform.localPosition = Vector3.zero;
        mdi.mTouch = mTouch;
        mdi.mPressed = mdi.mDragging = true;
        // Start is called directly so the clone records its positions before OnDragDropStart,
        // which runs with the clone already marked pressed and dragging.
        mdi.Start();
        mdi.OnDragDropStart();
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        // Only a clone has objectCopy. Releasing it unblocks the source's press and plays the
        // source's punch and alpha animations.
        if (objectCopy != null)
        {
            objectCopy.blockedPress = false;
        }
        haveClone = false;
        if (objectCopy != null)
        {
            objectCopy.Appear();
        }
        // Clears the sprite of the first UI2DSprite under the surface the item was dropped on.
        var dropSprite = surface != null ? surface.GetComponentInChildren<UI2DSprite>() : null;
        if (dropSprite != null) dropSprite.sprite2D = null;
        base.OnDragDropRelease(surface);
    }

    private void Appear()
    {
        iTween.PunchPosition(
            gameObject,
            iTween.Hash("y", 0.1f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
        // TweenAlpha is optional. When present, it is rewound and replayed.
        var item = GetComponent<TweenAlpha>();

        if (item)
        {
            item.ResetToBeginning();
            item.PlayForward();
        }
    }

    public override void OnDragStart()
    {
        // blockedPress stays set until a clone made from this item is released.
        blockedPress = true;
        transform.SetParent(_parentWindow.ScrollView.transform);
        base.OnDragStart();
    }

    protected override void OnPress(bool isPressed)
    {
        base.OnPress(isPressed);

        if (!isPressed)
        {
            // When not over a mine item, the item snaps back to a fixed local slot chosen by tool
            // type: hammer first, then dynamite, otherwise the third slot.
            if (!this.isOnMineItem)
            {
                if (this.isHammer)
                {
                    transform.localPosition = new Vector3(-416f, 130f, 0f);
                }
                else if (this.isDynamite)
                {
                    transform.localPosition = new Vector3(-410f, -11f, 0f);
                }
                else
                {
                    transform.localPosition = new Vector3(-410f, -140f, 0f);
                }
            }
            else
            {
                // Over a mine item, the parent window decides the effect from this transform and
                // the two flags.
                _parentWindow.KickAll(transform, this.isDynamite, this.isHammer);
            }
        }
    }

    protected override void OnDrag(Vector2 delta)
    {
        // Dragging is ignored once the mine floor reaches 200.
        if (MineWindow.Instance.GetFloor() >= 200)
        {
            return;
        }
        base.OnDrag(delta);
        // Converts the pointer delta from screen pixels into the sprite's local units, with x
        // adjusted by aspect ratio. Example at 1920x1080: ratio is about 1.7778 / 1.7758, roughly
        // 1.001, so a delta of (10, 10) moves the sprite by about (6.5, 6.9).
        var ratio = (float)Screen.width / Screen.height / 1.7758f;
        itemSprite.transform.localPosition
            = itemSprite.transform.localPosition
              + new Vector3(delta.x * ratio * 1250f / Screen.width
                  , delta.y * 750f / Screen.height
                  , 0f);
    }

    public override void StartDragging()
    {
        // Nothing happens unless the item is interactable and its world x lies inside the
        // 1.25-unit band starting at curPosX.
        if (interactable && transform.position.x > curPosX && transform.position.x < curPosX + 1.25f)
        {
            // The item first moves by the total touch delta along the restricted axis.
            switch (restriction)
            {
                case Restriction.VerticalDistance:
                    Vector3 localPosition = transform.localPosition;
                    localPosition.y += mTouch.totalDelta.y;
                    transform.localPosition = localPosition;
                    break;
                case Restriction.HorizontalDistance:
                    Vector3 localPosition2 = transform.localPosition;
                    localPosition2.x += mTouch.totalDelta.x;
                    transform.localPosition = localPosition2;
                    break;
            }
            if (!mDragging)
            {
                // In clone mode, iTweens are destroyed before copying so the clone does not
                // inherit them. The touch then passes to the clone, this object gets release and
                // hover-out notifications, and it is hidden at alpha 0.
                if (this.cloneOnDrag)
                {
                    this.mPressed = false;
                    iTween[] componentsInChildren = base.GetComponentsInChildren<iTween>();
                    for (int i = 0; i < componentsInChildren.Length; i++)
                    {
                        UnityEngine.Object.DestroyImmediate(componentsInChildren[i]);
                    }
                    this.MakeCloneObject();
                    if (UICamera.currentTouch == null)
                    {
                        UICamera.currentTouch = this.mTouch;
                    }
                    this.mTouch = null;
                    UICamera.Notify(this.gameObject, "OnPress", false);
                    UICamera.Notify(this.gameObject, "OnHover", false);
                    base.GetComponent<UIWidget>().alpha = 0f;
                }
                else
                {
                    // Without cloning, the item itself is dragged.
                    this.mDragging = true;
                    this.tweened = true;
                    this.OnDragDropStart();
                }
            }
            // An enlarged sprite is tweened back to scale 1 and to its initial local y.
            if (this.itemSprite.transform.localScale.x > 1f)
            {
                iTween.MoveTo(this.itemSprite.gameObject, iTween.Hash("y", this.spriteInitialPosition.y, "islocal", true, "time", 0.3f));
                iTween.ScaleTo(this.itemSprite.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
            }
        }
    }
}
