/*
 * Runs one recipe tile in the production window. Initialization reads the tile's crafting entry
 * from GameData JSON and fades the tile as locked when its unlock level is above the user's level.
 * Pressing lifts and enlarges the sprite, shows the window's tip and arrow, and times the hold in
 * WaitPress. Dragging within a narrow horizontal band spawns a clone through MakeCloneObject,
 * which takes over the touch while the original is hidden. Releasing on a "DropArea" surface
 * crafts through ProductMaterial, or shows a level-up window when locked. Initialization must run
 * before any press or drag, because it sets _parentWindow, fId and curPosX.
 */
using LitJson;
using UnityEngine;

public class ProductionItem : UIDragDropItem, IPressableItem
{
    /// <summary>
    /// SwitchShine always switches shine and arrow together.
    /// </summary>
    [SerializeField] private GameObject shine;
    [SerializeField] private GameObject arrow;
    [SerializeField] private GameObject @lock;
    [SerializeField] private UILabel lockLevelLabel;
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel countLabel;
    [SerializeField] private UI2DSprite itemSprite;
    /// <summary>
    /// Crafting output key, read from the "out" field; it is also the key used to look up the
    /// tile's sprite.
    /// </summary>
    public string sidOut;

    private ProductionWindow _parentWindow;
    /// <summary>
    /// Set only on a clone, pointing back to the tile that spawned it; null on originals. Release
    /// uses it to unblock the original and replay its Appear animation.
    /// </summary>
    private ProductionItem objectCopy;
    /// <summary>
    /// The sprite's resting local position, captured in Start; press lifts the sprite 27 units
    /// above its y, and release tweens it back.
    /// </summary>
    private Vector3 spriteInitialPosition;
    /// <summary>
    /// True after a drag that starts without cloning; while it is set, releasing a press skips the
    /// return tween. A drop on a non-lock path clears it.
    /// </summary>
    private bool tweened;
    /// <summary>
    /// Only MakeCloneObject sets it, on the clone, so the clone's sprite stops following vertical
    /// drag.
    /// </summary>
    private bool foiled; //признак фольгированного изделия
    /// <summary>
    /// Set from offsetX in MakeCloneObject on this tile, not on the clone; it is read by the next
    /// drag that clones.
    /// </summary>
    private bool needOffset;

    private bool isLock;
    private bool _isPressed;
    /// <summary>
    /// Set on drag start so later OnPress calls leave window.up alone; Initialization and a clone's
    /// release clear it.
    /// </summary>
    private bool blockedPress;
    public event System.EventHandler OnPressEvent = delegate { };
    private bool _isActive = true;
    /// <summary>
    /// True from MakeCloneObject until the next press or release; while true, lifting the press
    /// keeps the tip shown and the slot scaled.
    /// </summary>
    private bool haveClone;

    private int count;
    private int unlockLevel;

    /// <summary>
    /// First holds the scroll view's x at drag start, then the distance scrolled since. Example:
    /// 100 at start and 140 now gives 40; 80 now gives -20, which is clamped to 0.
    /// </summary>
    private float offsetX; //Отступ в направлении центра слота
    /// <summary>
    /// Seconds held, counted by WaitPress and passed to HideTip.
    /// </summary>
    private float pressTime;
    /// <summary>
    /// World x minus 0.2, recorded in Initialization; StartDragging acts only while x is strictly
    /// inside (curPosX, curPosX + 1.25).
    /// </summary>
    private float curPosX;

    private string fId;
    #region Свойства
    public bool IsHighlight
    {
        get;
        protected set;
    }

    public bool IsActive
    {
        get { return _isActive; }
        set
        {
            _isActive = value;

            // When inactive, the tile drops to half alpha and its collider is disabled, so it gets
            // no touches.
            UIWidget widget = GetComponent<UIWidget>();
            Collider collider = GetComponent<Collider>();
            widget.alpha = _isActive ? 1f : 0.5f;
            collider.enabled = value;
        }
    }
    #endregion

    /// <summary>
    /// MakeCloneObject calls this on the clone after zeroing the clone's sprite position, so the
    /// clone rests at zero.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        spriteInitialPosition = itemSprite.transform.localPosition;
        tweened = false;
    }

    public void Initialization(Window parentWindow, string sid, int level)
    {
        blockedPress = false;

        fId = sid;
        unlockLevel = level;
        haveClone = false;
        _parentWindow = (ProductionWindow)parentWindow;

        // Indexes the "crafting" table by sid; the "out", "title" and "count" fields must exist,
        // and int.Parse throws if count is not an integer.
        JsonData infoFromCraftingJSON = GameData.instance.jsonData["crafting"][fId];
        //в template_id закодировано что получается после крафта
        sidOut = infoFromCraftingJSON["out"].ToString();
        titleLabel.text = infoFromCraftingJSON["title"].ToString();
        count = int.Parse(infoFromCraftingJSON["count"].ToString());
        // Example: count 3 shows "x3"; count 1 or less shows nothing.
        countLabel.text = (count > 1) ? "x" + count : string.Empty;
        itemSprite.sprite2D = SpriteManager.instance.GetSprite(sidOut);
        NGUITools.CalculateNextDepth(gameObject);

        //если рецепт не открыт - сделать предмет серым 
        if (unlockLevel > User.instance.userLevel)
        {
            isLock = true;
            // A locked tile keeps its sprite at 20% alpha; Highlight(false) does not restore it.
            itemSprite.color = new Color(1, 1, 1, 0.2f);
            NGUITools.SetActive(@lock, true);
            lockLevelLabel.text = unlockLevel.ToString();
        }
        else
        {
            isLock = false;
            itemSprite.color = Color.white;
        }

        // Example: a tile at x = 2.0 gives curPosX = 1.8, so dragging works only for x between 1.8
        // and 3.05.
        curPosX = transform.position.x - 0.2f;
    }

    public void Highlight(bool flag)
    {
        if (flag)
        {
            SwitchShine(true);
        }
        else
        {
            SwitchShine(false);
            // A locked item keeps its faded color when unhighlighted.
            if (!isLock)
            {
                itemSprite.color = Color.white;
            }
        }

        IsHighlight = flag;
    }

    /// <summary>
    /// Анимация подсвета и появляющейся стрелочки над предметом
    /// </summary>
    public void SwitchShine(bool isActive = false)
    {
        NGUITools.SetActive(shine, isActive);
        NGUITools.SetActive(arrow, isActive);
    }

    /// <summary>
    /// Event dispatched at the drag start event
    /// </summary>
	public override void OnDragStart()
    {
        ProductionWindow window = WindowManager.instance.GetWindow<ProductionWindow>();
        if (window == null)
        {
            return;
        }
        window.up = true;
        blockedPress = true;
        offsetX = mDragScrollView.scrollView.transform.localPosition.x;
        base.OnDragStart();
    }

    /// <summary>
    /// Event dispatched every drag frame
    /// </summary>
    /// <param name="delta">Vector2 that represents UICamera.currentTouch.delta</param>
	protected override void OnDrag(Vector2 delta)
    {
        base.OnDrag(delta);
        if (!foiled)
        {
            // Only the original moves its sprite: delta.y 30 moves it 20 local units.
            itemSprite.transform.localPosition += new Vector3(0, delta.y, 0) / 1.5f;
        }
    }

    /// <summary>
    /// Переопределение метода с целью изменения ограничений перемещения предмета при перетаскивании
    /// </summary>
    public override void StartDragging()
    {
        if (!interactable)
        {
            return;
        }

        // Outside the band the method does nothing, so vertical drags that stray sideways cannot
        // start a drop.
        if (transform.position.x <= curPosX || transform.position.x >= (curPosX + 1.25f))
        {
            return;
        }

        switch (restriction)
        {
            case Restriction.VerticalDistance:
                {
                    Vector3 pos = transform.localPosition;
                    pos.y += mTouch.totalDelta.y;
                    transform.localPosition = pos;
                }
                break;
            case Restriction.HorizontalDistance:
                {
                    Vector3 pos = transform.localPosition;
                    pos.x += mTouch.totalDelta.x;
                    transform.localPosition = pos;
                }
                break;
            default:
                break;
        }

        // mDragging is already true on a clone, so a clone never clones again.
        if (!mDragging)
        {
            if (cloneOnDrag)
            {
                mPressed = false;
                offsetX = mDragScrollView.scrollView.transform.localPosition.x - offsetX;
                // When needOffset is false, or the view scrolled back, the offset is zero.
                if (!needOffset || offsetX < 0)
                {
                    offsetX = 0;
                }
                // Stops the press lift and scale tweens, so they do not keep running on the
                // original while it is hidden.
                iTween[] tweens = GetComponentsInChildren<iTween>();
                foreach (iTween tween in tweens)
                {
                    DestroyImmediate(tween);
                }

                SwitchShine(false);
                // Must run before mTouch is cleared below, because the clone copies mTouch.
                MakeCloneObject();

                // Re-add our press
                if (UICamera.currentTouch == null)
                {
                    UICamera.currentTouch = mTouch;
                }
                mTouch = null;

                // Force a recalculation
                UICamera.Notify(gameObject, "OnPress", false);
                UICamera.Notify(gameObject, "OnHover", false);

                //Скрываем оригинал объекта
                GetComponent<UIWidget>().alpha = 0f;
            }
            else
            {
                // Without cloning, the tile itself becomes the dragged object.
                mDragging = true;
                tweened = true;
                OnDragDropStart();
            }
        }

        // A scale above 1 means the press enlargement (1.2) is still applied, so it is tweened
        // back.
        if (itemSprite.transform.localScale.x > 1)
        {
            iTween.MoveTo(itemSprite.gameObject, iTween.Hash("y", spriteInitialPosition.y, "islocal", true, "time", 0.3f));
            iTween.ScaleTo(itemSprite.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
        }
    }

    protected override void OnPress(bool isPressed)
    {
        // Raised before the interactable check, so listeners get every press, even on a disabled
        // tile.
        InvokeOnPressEvent();
        if (!interactable)
        {
            return;
        }

        ProductionWindow window = WindowManager.instance.GetWindow<ProductionWindow>();
        if (!window)
        {
            return;
        }

        // After a drag has started, releasing a press must not lower window.up; OnDragDropRelease
        // does that.
        if (!blockedPress)
        {
            window.up = isPressed;
        }

        _isPressed = isPressed;
        if (_isPressed)
        {
            window.arrowTarget = itemSprite.transform;
            window.arrowEnabled = true;
            window.arrow.gameObject.SetActive(true);
            // Enlarges the window slot for the whole press; release or drop resets it to 1.
            _parentWindow.ScaleSlot(1.5f);
            haveClone = false;
            // Started by name; WaitPress ends when _isPressed turns false.
            StartCoroutine("WaitPress");

            mTouch = UICamera.currentTouch;

            // The base drag logic waits until pressAndHoldDelay has passed before it starts
            // dragging.
            mDragStartTime = RealTime.time + pressAndHoldDelay;
            mPressed = true;

            // A locked tile passes its unlock level to the tip; an unlocked one passes 0.
            _parentWindow.ShowTip(fId, transform, isLock ? unlockLevel : 0);

            iTween.MoveTo(itemSprite.gameObject, iTween.Hash("y", spriteInitialPosition.y + 27, "islocal", true, "time", 0.3f));
            iTween.ScaleTo(itemSprite.gameObject, iTween.Hash("scale", (Vector3.one * 1.2f), "time", 0.5f));
        }
        else
        {
            window.arrowEnabled = false;
            window.arrow.localPosition = Vector3.zero;
            window.arrow.gameObject.SetActive(false);

            mPressed = false;

            mTouch = null;

            // While a clone is being dragged, the tip and slot scale stay; the clone's drop
            // release resets them.
            if (_parentWindow != null && !haveClone)
            {
                _parentWindow.HideTip(pressTime);
                _parentWindow.ScaleSlot(1f);
            }

            if (!tweened)
            {
                iTween.MoveTo(itemSprite.gameObject, iTween.Hash("y", spriteInitialPosition.y, "islocal", true, "time", 0.3f));

                iTween.ScaleTo(itemSprite.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
            }
        }
    }

    public void InvokeOnPressEvent()
    {
        OnPressEvent.Invoke(this, System.EventArgs.Empty);
    }
    #region Короутины
    /// <summary>
    /// Adds frame time each frame until the press ends, so pressTime holds the hold length in
    /// seconds.
    /// </summary>
    private System.Collections.IEnumerator WaitPress()
    {
        pressTime = 0;
        while (_isPressed)
        {
            pressTime += Time.deltaTime;
            yield return null;
        }
    }
    #endregion

    /// <summary>
    /// Played on the original after its clone is released: a short elastic bounce, its TweenAlpha
    /// replayed from the start if it has one, and its lock icon restored, which the clone hides.
    /// </summary>
    private void Appear()
    {
        iTween.PunchPosition(gameObject, iTween.Hash("y", 0.1f, "time", 1.0f, "easetype", iTween.EaseType.easeOutElastic));
        TweenAlpha tweenAlpha = GetComponent<TweenAlpha>();
        if (tweenAlpha)
        {
            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();
        }
        NGUITools.SetActive(@lock, isLock);
    }
    #region Действия пользователя
    /// <summary>
    /// Событие двойного клика по рецепту
    /// </summary>
    protected void OnDoubleClick()
    {
        if (isLock)
        {
            NeedLvlUpNotification(false);
        }
        else
        {
            ProductionWindow window = WindowManager.instance.GetWindow<ProductionWindow>();
            if (window)
            {
                window.ProductMaterial(fId);
            }
        }
    }

    /// <summary>
    /// Runs on a clone, where objectCopy is set, or on an original dragged without cloning.
    /// </summary>
    protected override void OnDragDropRelease(GameObject surface)
    {
        if (objectCopy != null)
        {
            objectCopy.blockedPress = false;
        }

        ProductionWindow window = WindowManager.instance.GetWindow<ProductionWindow>();
        if (!window)
        {
            return;
        }
        window.up = false;
        window.ScaleSlot(1);
        window.HideTip(9999);
        window.StopJumpAndShine();
        haveClone = false;
        if (objectCopy != null)
            objectCopy.Appear();

        if (surface)
        {
            // A locked drop destroys the dragged object and returns before the base release.
            if (isLock && surface.tag == "DropArea")
            {
                NeedLvlUpNotification(true);
                return;
            }
            else
            {
                tweened = false;
                if (surface.tag == "DropArea")
                {
                    window.ProductMaterial(fId);
                }
            }
        }
        base.OnDragDropRelease(surface);
    }

    /// <summary>
    /// Reads the sid of the picked unit's Unit component and parses it as an int, opens the
    /// LevelCraft simple window, and hides the window's preview sprite.
    /// </summary>
    private void NeedLvlUpNotification(bool destroy = true)
    {
        ProductionWindow window = WindowManager.instance.GetWindow<ProductionWindow>();
        if (!window)
        {
            return;
        }
        string itemSid = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>().sid;
        WindowManager.instance.helper.OpenSimpleWindow(int.Parse(itemSid), WindowPriority.OverOtherWindows, null, SimpleWindowType.LevelCraft);
        window.SetPreviewSprite(false);
        if (destroy)
        {
            Destroy(gameObject);
        }
    }

    private void MakeCloneObject()
    {
        // The clone is a sibling under the same parent and becomes the tip's anchor.
        var clone = NGUITools.AddChild(transform.parent.gameObject, gameObject);
        clone.name = "newClone";
        _parentWindow.anchorTransform = clone;
        _parentWindow.TipTweenAlpha.PlayForward();
        haveClone = true;

        RaycastHit hitInfo;
        Ray ray = UICamera.currentCamera.ScreenPointToRay(UnityEngine.Input.mousePosition);
        // Raycasts from the mouse position against the "SecondCamera" layer only; on a miss, the
        // clone appears at the sprite.
        bool isHit = Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, 1 << LayerMask.NameToLayer("SecondCamera"));
        Vector3 pos = isHit ? hitInfo.point : itemSprite.transform.position;
        clone.transform.position = pos;
        clone.transform.localRotation = transform.localRotation;
        clone.transform.localScale = Vector3.one * 1.2f;
        needOffset = (offsetX < 0) ? false : true;

        //Делаем клон активной кнопкой
        UIButtonColor uiButtonColor = clone.GetComponent<UIButtonColor>();
        if (uiButtonColor != null)
        {
            uiButtonColor.defaultColor = GetComponent<UIButtonColor>().defaultColor;
        }
        //Отправляем системные события в клон объекта
        if (mTouch != null && mTouch.pressed == gameObject)
        {
            mTouch.current = mTouch.pressed = mTouch.dragged = mTouch.last = clone;
        }

        //Настраиваем параметры преретаскиваемого объекта и его спрайта
        ProductionItem drag = clone.GetComponent<ProductionItem>();
        drag.objectCopy = this;
        drag.fId = fId;
        drag.isLock = isLock;
        NGUITools.SetActive(drag.@lock, false);
        drag.itemSprite.transform.localScale = Vector3.one;
        drag.itemSprite.transform.position = itemSprite.transform.position;
        drag.itemSprite.gameObject.transform.localPosition = Vector3.zero;
        drag.mTouch = mTouch;
        // Marked pressed and dragging, so the clone's StartDragging skips the cloning branch.
        drag.mPressed = drag.mDragging = drag.foiled = true;
        drag.Start();
        drag.OnDragDropStart();
    }

    #endregion

    protected override void OnDisable()
    {
        SwitchShine(false);
        // Only clones carry the name "newClone", so disabling the window removes stray clones but
        // keeps originals.
        if (name == "newClone")
        {
            Destroy(gameObject);
        }
    }
}
