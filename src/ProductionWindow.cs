/*
 * Runs the production screen of a selected building. It reads the building's recipes and queue
 * slots from the game JSON, lists the visible recipes as scrollable items, and shows the running
 * job's countdown and speed-up price. Initialization, called from OpenWindow, must run first
 * because it fills _pickedUnit, formulaIdList and _slots, which the other methods read.
 * formulaIdList is the shared queue: Product appends to it, Tick and ConfirmedSpeedUp remove its
 * head, and RefreshProoductTime redraws slots and timer from it. A second strand drives the recipe
 * tooltip: ShowTip fills it, MoveTooltip keeps it beside the hovered icon each frame, and HideTip
 * ends that loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using LitJson;
using UnityEngine;


/// <summary>
/// Window for one building picked through RaycastThrow; it implements IProductableWindow so
/// production items can call back into it, and IButtonTip to expose the speed-up button.
/// </summary>
public class ProductionWindow : Window, IProductableWindow, IButtonTip
{
    [SerializeField]
    private Transform lookArrowTarget;
    [SerializeField]
    private UIGrid recipeTipGrid;
    [SerializeField]
    private GameObject queueGrid;
    [SerializeField]
    private GameObject queueElementPrefab;
    [SerializeField]
    private GameObject productionItem;
    [SerializeField]
    private GameObject recipeTipElement;
    [SerializeField]
    private GameObject leftArrow;
    [SerializeField]
    private GameObject rightArrow;
    [SerializeField]
    private GameObject speedUpButton;
    [SerializeField]
    private GameObject recipeTip;
    [SerializeField]
    private UILabel buildingTitle;
    [SerializeField]
    private UILabel timeLabel;
    [SerializeField]
    private UILabel speedPriceLabel;
    [SerializeField]
    private UILabel recipeTipTitle;
    [SerializeField]
    private UILabel recipeTipTime;
    [SerializeField]
    private UILabel recipeTipNotification;
    [SerializeField]
    private UISprite recipeTipBack;
    [SerializeField]
    private TweenWidth backgroundTweenWidth;
    [SerializeField]
    private Material outlineMat;

    [HideInInspector]
    public GameObject anchorTransform;
    [HideInInspector]
    public Transform arrowTarget;
    /// <summary>
    /// When false, Update returns at once and the guide arrow is not moved.
    /// </summary>
    [HideInInspector]
    public bool arrowEnabled;
    /// <summary>
    /// Gates enlargement in ScaleSlot: a coefficient above 1 is applied only while this is true,
    /// while resetting to 1 is not gated.
    /// </summary>
    [HideInInspector]
    public bool up;
    public Transform arrow;

    /// <summary>
    /// Production queue of formula ids taken from the building; index 0 is the running job, and a
    /// "0" entry marks an empty place that slot drawing and timing skip.
    /// </summary>
    private System.Collections.Generic.List<string> formulaIdList;
    /// <summary>
    /// Pending delayed close started by HideTip; ShowTip stops it so a newly shown tip is not
    /// closed by an older request.
    /// </summary>
    private IEnumerator tipCoroutine;
    /// <summary>
    /// Handle of the running MoveTooltip loop, kept so a refilled tip restarts the loop instead of
    /// running two.
    /// </summary>
    private Coroutine _moveTipCoroutine;
    private SpriteRenderer[] _unitRenders;

    private List<ProductionQueueItem> _slots;
    private List<ProductionItem> _productionItems;
    private UIScrollView _scrollView;
    private UI2DSprite previewSprite;
    private TweenAlpha _tipTweenAlpha;
    private Building _pickedUnit;
    /// <summary>
    /// Building's own sprite material, captured at Initialization so StopJumpAndShine can put it
    /// back after the outline material was applied.
    /// </summary>
    private Material _ownMat;
    private JsonData _craftingData;
    private JsonData _storageData;

    private int _openSlotPrice;
    /// <summary>
    /// Count of open slots without a job, recomputed by RefreshProoductTime; Product refuses to
    /// start work when it is zero or less.
    /// </summary>
    private int _freeSlots;
    /// <summary>
    /// Start time of the job last seen at the queue head, compared with the building's lastCrafted
    /// to tell whether the head job changed.
    /// </summary>
    private int _crafted;
    /// <summary>
    /// Seconds left on the head job; Tick counts it down once per timer tick.
    /// </summary>
    private int _leftTime;
    /// <summary>
    /// Gem price of a speed-up, 1 or 2, set by RefreshProoductTime.
    /// </summary>
    private int _speedPriceCount;
    /// <summary>
    /// Number of recipe items built, used for arrow visibility and scroll step size.
    /// </summary>
    private int _itemsCount;
    /// <summary>
    /// World x of the window at open time, the reference MoveTooltip uses to fade the tip when its
    /// icon scrolls away.
    /// </summary>
    private float _windowWorldPosX;
    /// <summary>
    /// Number of materials in the tip's recipe; MoveTooltip uses it to pick the vertical offset
    /// when the tip overflows at the bottom.
    /// </summary>
    private float _backCoef;
    /// <summary>
    /// True while the hovered icon is within the shine distance, so shine starts and stops once per
    /// crossing rather than every frame.
    /// </summary>
    private bool _enteredForShine;
    /// <summary>
    /// Keeps MoveTooltip looping; HideTip clears it to end the loop on its next frame.
    /// </summary>
    private bool _moveTip;

    /// <summary>
    /// Number of items visible without scrolling; above this count the scroll arrows are used.
    /// </summary>
    private const int MaxItemsInScroll = 4;


    public List<ProductionItem> ProductionItems
    {
        // Created on first access, so callers get an empty list before Initialization instead of
        // null.
        get { return _productionItems ?? (_productionItems = new List<ProductionItem>()); }
        private set { _productionItems = value; }
    }

    public int ProdItemsCount
    {
        get { return ProductionItems.Count; }
    }

    public UIScrollView ScrollView
    {
        // Looked up lazily from the base window's scrollView object and cached.
        get { return _scrollView ?? (_scrollView = scrollView.GetComponent<UIScrollView>()); }
        private set { _scrollView = value; }
    }


    public IPressableItem ProdItem(int key)
    {
        // Throws for a key outside the list; keys match the order items were added in
        // Initialization.
        return ProductionItems[key];
    }


    public TweenAlpha TipTweenAlpha
    {
        get { return _tipTweenAlpha ?? (_tipTweenAlpha = recipeTip.GetComponent<TweenAlpha>()); }
        set { _tipTweenAlpha = value; }
    }


    /// <summary>
    /// Speed-up button handed to the button-tip system through IButtonTip.
    /// </summary>
    public GameObject GetButtonForTip
    {
        get { return speedUpButton; }
    }


    /// <summary>
    /// Builds the whole window for the currently picked building. Data is loaded, the building's
    /// queue and materials are captured, slots and recipe items are created, the timer is started,
    /// then entry animations, centering and arrows run.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        InitializeData();
        PrepareWindowView();
        
        
        _pickedUnit = RaycastThrow.Instance.pickedUnit.GetComponent<Building>();
        // RefreshProoductTime is called whenever the building reports production; OnDisable
        // removes this handler.
        _pickedUnit.OnProduct += RefreshProoductTime;
        formulaIdList = _pickedUnit.formulaId.Clone();
        // Captured renderers and material are what StartJumpAndShine swaps and StopJumpAndShine
        // restores.
        _unitRenders = _pickedUnit.GetComponentsInChildren<SpriteRenderer>();
        _ownMat = _pickedUnit.GetComponent<SpriteRenderer>().sharedMaterial;
        
        JsonData storageItem = _storageData[_pickedUnit.GetComponent<Unit>().sid];
        buildingTitle.text = storageItem["title"].ToString();
        
        // One queue slot is created per key in the building's "slots" entry, whether open or
        // closed.
        InstantiateSlots(storageItem["slots"].Keys.Count);
        
        
        // devel.craft is read as a list of groups, each a list of formula ids; each group is
        // filtered and sorted on its own, and the groups are appended one after another.
        JsonData itemsIDList = storageItem["devel"]["craft"];
        ProductionItems = new List<ProductionItem>();
        _itemsCount = 0;
        for (int i = 0; i < itemsIDList.Count; i++)
        {
            Dictionary<string, int> tempDictionary = new Dictionary<string, int>();
            for (int w = 0; w < itemsIDList[i].Count; w++)
            {
                string formulaId = itemsIDList[i][w].ToString();
                string outId = _craftingData[formulaId]["out"].ToString();
                string outIdVisible = _storageData[outId]["visible"].ToString();
                // Recipes whose output is not marked visible "1" in storage get no item.
                if (outIdVisible != "1")
                    continue;
                // Defaults to 1 when the recipe has no "level" or an empty one.
                int unlockLevel = 1;

                var dict = _craftingData[formulaId];
                if (dict.Keys.Contains("level")
                    && !String.IsNullOrEmpty(dict["level"].ToString()))
                {
                    unlockLevel = int.Parse(dict["level"].ToString());
                }
                
                // Dictionary.Add throws if the same formula id appears twice in one group.
                tempDictionary.Add(formulaId, unlockLevel);
            }
            // Sorts the group by unlock level, lowest first; for example levels a=3, b=1 give the
            // order b, a. Equal levels keep their JSON order because OrderBy is stable.
            IOrderedEnumerable<KeyValuePair<string, int>> sortedDictionary = tempDictionary.OrderBy(entry => entry.Value);
            foreach (var element in sortedDictionary)
            {
                GameObject item = NGUITools.AddChild(grid, productionItem);
                // Registered so ClearObjects in CloseWindow removes it with the other created
                // objects.
                objectsToClear.Add(item);
                ProductionItem item1 = item.GetComponent<ProductionItem>();
                item1.Initialization(this, element.Key, element.Value);
                ProductionItems.Add(item1);
                _itemsCount++;
            }
        }


        grid.GetComponent<UIGrid>().repositionNow = true;
        grid.GetComponent<UIGrid>().Reposition();
        
        var center = this.GetComponent<CenterItems>();
        if (center != null) center.Center();


        if (_pickedUnit.unitState == Unit.UnitState.NeedCollect)
        {
            // Pending output is collected first so the building is not left in NeedCollect while
            // the window works on its queue.
            _pickedUnit.Collect(false);
        }

        _crafted = 0;
        _leftTime = 0;
        // Subscribed before the refresh; RefreshProoductTime unsubscribes again when the queue has
        // no running job.
        Timer.OnTick += Tick;
        RefreshProoductTime();

        windowLoadFullyEvent();


        foreach (ProductionQueueItem productionQueueItem in _slots)
        {
            // Resets every slot to normal size before ScaleSlot enlarges one.
            productionQueueItem.Scale(1f);
        }

        
        ScrollView.enabled = true;
        UpdateScrollArrows(0);
        
        StartCoroutine(PunchItems());

        // With four or fewer items nothing needs scrolling, so InvokedCenter centres them and
        // disables the scroll view.
        if (_itemsCount <= 4)
            StartCoroutine(InvokedCenter());

        if (_leftTime > 0)
            ShowPanel();
    
        ShowArrowsOnStart();

    }
    
    
    /// <summary>
    /// The view starts at the left end, so the left arrow is hidden and the right arrow is shown
    /// only when there are more than four items.
    /// </summary>
    private void ShowArrowsOnStart()
    {
        NGUITools.SetActive(leftArrow, false);
        bool rightArrowIsActive = _itemsCount <= MaxItemsInScroll;
        NGUITools.SetActive(rightArrow, !rightArrowIsActive);
    }

    
    
    private void PrepareWindowView()
    {
        // Recorded before any tip movement as the centre reference for MoveTooltip's fade checks.
        _windowWorldPosX = gameObject.transform.position.x;
        
        if (transform.localScale.x < 0.99f)
            transform.localScale = Vector3.one;

        backgroundTweenWidth.ResetToBeginning();
        backgroundTweenWidth.PlayForward();

        // Moves the clipped item panel and its clip offset back to x 0 so the list opens scrolled
        // to its start.
        UIPanel clickPanel = grid.GetComponentInParent<UIPanel>();
        Vector3 pos = clickPanel.transform.localPosition;
        pos.x = 0;
        clickPanel.transform.localPosition = pos;

        Vector2 offset = clickPanel.clipOffset;
        offset.x = 0;
        clickPanel.clipOffset = offset;
    }

    
    private void InitializeData()
    {
        // The JSON tables are looked up only once; later openings reuse the cached references.
        if (_storageData != null)
            return;
        
        _craftingData = GameData.instance.jsonData["crafting"];
        _storageData = GameData.instance.jsonData["storage"];
    }
    

    /// <summary>
    /// Waits until the items exist in a rendered frame, then fades and bounces the first six (four
    /// visible plus two) with a 0.1 s stagger; item 2, for example, starts at 0.3 s.
    /// </summary>
    private IEnumerator PunchItems()
    {
        yield return new WaitForEndOfFrame();
        
        int count = Mathf.Min(ProductionItems.Count, MaxItemsInScroll + 2);
        
        for (int i = 0; i < count; i++)
        {
            ProductionItems[i].GetComponent<UIWidget>().alpha = 0f;
            TweenAlpha tween = ProductionItems[i].GetComponent<TweenAlpha>();
            tween.delay = 0.1f + 0.1f * i;
            tween.PlayForward();
            iTween.PunchPosition(ProductionItems[i].gameObject, iTween.Hash("y", 0.05f, "time", 1f, "delay", 0.1f + 0.1f * i, "easetype", iTween.EaseType.easeOutElastic));
            iTween.PunchScale(ProductionItems[i].gameObject, iTween.Hash("y", 0.3f, "time", 1f, "delay", 0.1f + 0.1f * i, "easetype", iTween.EaseType.easeOutElastic));
        }
    }


    private IEnumerator InvokedCenter()
    {
        yield return new WaitForEndOfFrame();
        // The progress bar at 0.5 puts the short list in the middle before scrolling is turned
        // off.
        ScrollView.GetComponent<UIProgressBar>().value = 0.5f;
        ScrollView.enabled = false;
    }


    /// <summary>
    /// Shows or hides the arrows from the scroll position value (0 to 1). With 8 items panelSize is
    /// 12: below about 0.093 the left arrow hides, above about 0.887 the right arrow hides, and in
    /// between both show. The hiding branches leave the other arrow as it was.
    /// </summary>
    public void UpdateScrollArrows(float value)
    {
        if (_itemsCount <= MaxItemsInScroll)
            return;
        
        float panelSize = _itemsCount + MaxItemsInScroll;
        
        if (value < 1f / panelSize + 0.01f)
        {
            NGUITools.SetActive(leftArrow, false);
        }
        else if (value > 1f / panelSize*(panelSize - 1) - 0.03f)
        {
            NGUITools.SetActive(rightArrow, false);
        }
        else if (_itemsCount > MaxItemsInScroll)
        {
            NGUITools.SetActive(leftArrow, true);
            NGUITools.SetActive(rightArrow, true);
        }
    }
    

    /// <summary>
    /// Redraws every slot from the building's capacity and the queue, then recomputes the head
    /// job's remaining time and the speed-up price. Example: capacity 2, three slots, slot 2 with
    /// req [5], queue [f1]: slot 0 shows f1's output, slot 1 is open and empty, slot 2 is closed at
    /// price 5, and _freeSlots ends at 1.
    /// </summary>
    public void RefreshProoductTime()
    {
        // A capacity of 0 or 1 still counts as one open slot.
        int freeslots = _freeSlots = _pickedUnit.capacity <= 1 ? 1 : _pickedUnit.capacity;
        JsonData slotItem = _storageData[_pickedUnit.sid]["slots"];
        
        for (int i = 0; i < _slots.Count; i++)
        {
            // Slots at or beyond capacity are checked for an unlock price; one with no price or a
            // zero price is opened on the building right here and counted as free.
            if (freeslots <= i)
            {
                int price = 0;
                if (slotItem[i].Keys.Contains("req") && slotItem[i]["req"].Count != 0)
                    price = int.Parse(slotItem[i]["req"][0].ToString());
                
                if (price > 0)
                {
                    _slots[i].SetSlotClosed(price);
                    continue;
                }
                _pickedUnit.OpenProductSlot();
                _freeSlots++;
            }
            
            _slots[i].SetSlotOpen();
            
            // An open slot holding a queued job shows that job's output sprite and no longer
            // counts as free.
            if (formulaIdList.Count > i && formulaIdList[i] != "0")
            {
                int outID = int.Parse(_craftingData[formulaIdList[i]]["out"].ToString());
                _slots[i].SetMaterialSprite(outID);
                _freeSlots--;
            }
            else
            {
                _slots[i].SetMaterialSprite();
            }
        }
        
        if (formulaIdList.Count != 0 && formulaIdList[0] != "0")
        {
            
            // Same head job as last refresh: the running countdown is kept and is reloaded with
            // the full recipe time only once it has reached zero.
            if (_crafted == _pickedUnit.lastCrafted && _crafted != 0)
            {
                if (_leftTime <= 0)
                    _leftTime = int.Parse(_craftingData[formulaIdList[0]]["time"].ToString());
            }
            else
            {
                _crafted = _pickedUnit.lastCrafted;
                // New head job: remaining time is recipe time plus start time minus now, for
                // example 300 + 1000 - 1100 = 200 seconds.
                _leftTime = int.Parse(_craftingData[formulaIdList[0]]["time"].ToString()) + _crafted - UnixTime.instance.GetNowTime();
            }

            timeLabel.text = TimeConverter.timeToCuts(_leftTime);
            if (_leftTime > 0)
                ShowPanel();
        }
        else
        {
            // With no running job the countdown stops and the label is cleared.
            Timer.OnTick -= Tick;
            timeLabel.text = string.Empty;
        }

        NGUITools.SetActive(speedUpButton, false);
        
        if (formulaIdList.Count > 0 && formulaIdList[0] != "0")
        {
            NGUITools.SetActive(speedUpButton, true);
            JsonData craftData = _craftingData[formulaIdList[0]];
            int time = int.Parse(craftData["time"].ToString());
            
            // Jobs of up to one hour (3600 s) cost 1 gem to speed up, longer ones 2.
            if (time <= 60*60)
            {
                speedPriceLabel.text = "1";
                _speedPriceCount = 1;
            }
            else
            {
                speedPriceLabel.text = "2";
                _speedPriceCount = 2;
            }
        }
    }


    /// <summary>
    /// Prices the first closed slot from its "req" entry and either sends the player to buy gems or
    /// asks for confirmation; First throws if every slot is already open.
    /// </summary>
    public void OpenSlot()
    {
        SoundManager.Instance.PlaySingle("Click");
        int slotNumber = _slots.First(slot => !slot.IsOpen).SlotNumber;
        _openSlotPrice = int.Parse(_storageData[_pickedUnit.sid]["slots"][slotNumber]["req"][0].ToString());
        
        if (!Stock.instance.CheckMaterial(Sid.Gem, _openSlotPrice)) {
            WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(Sid.Gem, WindowPriority.Count);
        } else {
            WindowManager.instance.helper.OpenConfirmWindow(ConfirmedOpenSlot, Sid.Gem, _openSlotPrice);
        }
    }

    
    /// <summary>
    /// Runs after confirmation: takes the gems with a statistics record, opens the slot on the
    /// building and redraws.
    /// </summary>
    public void ConfirmedOpenSlot()
    {
        StatData statObject = new StatData {StatType = StatisticType.objects, Controller = "building", Action = "slot", Sid = _pickedUnit.sid};
        
        Stock.instance.Take(Sid.Gem, _openSlotPrice, statObject);
        _pickedUnit.OpenProductSlot();
        RefreshProoductTime();
    }


    /// <summary>
    /// Opens the purchase windows when the player has fewer gems than the speed-up price, otherwise
    /// a confirmation that calls ConfirmedSpeedUp.
    /// </summary>
    public void SpeedUpProduct()
    {
        SoundManager.Instance.PlaySingle("Click");
        
        if (Stock.instance.GetMaterialCount(Sid.Gem) < _speedPriceCount) {
            WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(Sid.Gem, WindowPriority.Count);
        } else {
            WindowManager.instance.helper.OpenConfirmWindow(ConfirmedSpeedUp, Sid.Gem, _speedPriceCount);
        }
    }


    /// <summary>
    /// Pays for and finishes the head job at once; the steps after payment match what Tick does
    /// when a countdown ends.
    /// </summary>
    public void ConfirmedSpeedUp()
    {
        StatData speedUp = new StatData { StatType = StatisticType.objects, Controller = _pickedUnit.type, Action = "speedUp", Sid = _pickedUnit.sid};
        
        Stock.instance.Take(Sid.Gem, _speedPriceCount, speedUp);
        QuestManager.instance.CheckAction("building", "boost", _pickedUnit.sid, 1);
        AchivementManager.instance.CheckAction("boost", "boost", Sid.Gem, 1);
        
        // The first empty slot is found from the queue length, so its size is reset before the pop
        // and the new first empty slot is enlarged after it.
        ScaleSlot(1f);
        if (formulaIdList.Count > 0)
            formulaIdList.RemoveAt(0);
        ScaleSlot(1.5f);
        _leftTime = 0;
        _pickedUnit.FinishWork();
    }


    /// <summary>
    /// Called once per timer tick while subscribed. It shows the remaining time and counts down; at
    /// zero it removes the finished head job and refreshes, which starts the next job's time or
    /// unsubscribes.
    /// </summary>
    private void Tick()
    {
        if (_leftTime > 0)
        {
            timeLabel.text = TimeConverter.timeToCuts(_leftTime);
            _leftTime--;
        }
        else
        {
            // Closes any open ConfirmWindow when the job ends.
            if (WindowManager.instance.IsWindowOpen<ConfirmWindow>())
                WindowManager.instance.GetWindow<ConfirmWindow>().CloseWindow(false);
            
            ScaleSlot(1f);
            if (formulaIdList.Count > 0)
                formulaIdList.RemoveAt(0);
            ScaleSlot(1.5f);
            RefreshProoductTime();
        }
    }


    /// <summary>
    /// Places the guide arrow halfway between arrowTarget and lookArrowTarget and turns it to point
    /// along that line.
    /// </summary>
    private void Update()
    {
        if (!arrowEnabled)
            return;

        var targetPos = new Vector2((arrowTarget.position.x + lookArrowTarget.position.x) / 2f, (arrowTarget.position.y + lookArrowTarget.position.y) / 2f);
        // Midpoint within 0.25 of lookArrowTarget on both axes means the two targets are within
        // 0.5 of each other; the arrow is then parked under the window.
        if (Mathf.Abs(targetPos.x - lookArrowTarget.position.x) < 0.25f)
        {
            if (Mathf.Abs(targetPos.y - lookArrowTarget.position.y) < 0.25f)
            {
                // Once parked, later frames return here, so the building punch runs only once per
                // arrival.
                if (arrow.localPosition == new Vector3(0f, -170f, 0f))
                    return;
                arrow.localPosition = new Vector3(0f, -170f, 0f);
                arrow.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 90f));
                iTween.PunchScale(RaycastThrow.Instance.pickedUnit, iTween.Hash("y", -0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
                return;
            }
        }

        arrow.position = targetPos;
        arrow.localRotation = Quaternion.Euler(new Vector3(0f, 0f, GetAngle(lookArrowTarget.position, arrowTarget.position)));
    }


    /// <summary>
    /// Returns the direction from center to position in degrees, counter-clockwise from +x. For
    /// center (0,0) and position (0,1) atan2 gives -90, negated to 90.
    /// </summary>
    private static float GetAngle(Vector2 center, Vector3 position)
    {
        float angle = -Mathf.Atan2(center.y - position.y, position.x - center.x) * Mathf.Rad2Deg;
        return angle;
    }
    

    public void ShowPanel()
    {
        // Plays the time label's alpha tween backwards.
        timeLabel.GetComponent<TweenAlpha>().PlayReverse();
    }
    
    
    public override void OpenWindow(int id, Hashtable contentParams)
    {
        // The content parameters are ignored; the window always rebuilds itself from the picked
        // unit.
        base.OpenWindow(id, null);
        Initialization();
    }
    
    
    /// <summary>
    /// Closes a queued RecipeWindow, restores the building material, stops the timer, hides the tip
    /// and clears every item and slot created in Initialization.
    /// </summary>
    public override void CloseWindow(bool CascadeClose = false)
    {
        if (WindowManager.instance.IsWindowInQueue<RecipeWindow>()) {
            WindowManager.instance.GetWindow<RecipeWindow>().CloseWindow(false);
        }
        
        base.CloseWindow(CascadeClose);
        StopJumpAndShine();
        Timer.OnTick -= Tick;
        Camera.main.GetComponent<CameraScale>().CloudScale();
        recipeTip.GetComponent<UIPanel>().alpha = 0f;
        ProductionItems.Clear();
        ClearObjects();
    }


    /// <summary>
    /// Opens the recipe details for a formula unless one is already queued, hiding the tip and
    /// shine first.
    /// </summary>
    public void ProductMaterial(string formulaId)
    {
        if (WindowManager.instance.IsWindowInQueue<RecipeWindow>()) {
            return;
        }
        
        StopJumpAndShine();
        // 9999 is above HideTip's 0.2 threshold, so the tip fades out at once.
        HideTip(9999f);
        Hashtable recipeParams = new Hashtable { { "fId", formulaId } };
        WindowManager.instance.AddWindowToQueue<RecipeWindow>(WindowPriority.OverOtherWindows, recipeParams);
        ScaleSlot(1f);
        StopJumpAndShine();
    }


    private static bool CheckEnoughMaterial(string formulaID)
    {
        Dictionary<int, int> needDictionary = GetNeedDictionaryForThisRecipe(formulaID);
        return Stock.instance.CheckMaterial(needDictionary, true);
    }

    
    /// <summary>
    /// Maps each material id of the recipe's "items" object to its required count; keys are parsed
    /// as integers.
    /// </summary>
    private static Dictionary<int, int> GetNeedDictionaryForThisRecipe(string formulaID)
    {
        Dictionary<int, int> dictionary = new Dictionary<int, int>();
        
        JsonData craftData = GameData.instance.jsonData["crafting"][formulaID];
        foreach (string key in craftData["items"].Keys)
        {
            int materialId = int.Parse(key);
            int materialCount = int.Parse(craftData["items"][key].ToString());

            dictionary.Add(materialId, materialCount);
        }

        return dictionary;
    }


    /// <summary>
    /// Drops a leading "0" placeholder once a real job is behind it, then restarts the timer when
    /// the queue holds exactly one job, since RefreshProoductTime unsubscribed Tick while the queue
    /// was empty.
    /// </summary>
    private void PlacelToQueue()
    {
        if (formulaIdList.Count == 2 && formulaIdList[0] == "0")
            formulaIdList.RemoveAt(0);
        if (formulaIdList.Count == 1)
        {
            Timer.OnTick += Tick;
        }

        RefreshProoductTime();
    }


    /// <summary>
    /// Starts crafting a formula if there is a free slot and enough materials. With no free slot it
    /// explains why: one message when every slot is already open, another when a closed slot could
    /// still be bought, or the recipe window when materials are also missing.
    /// </summary>
    public void Product(string fId)
    {
        if (_freeSlots <= 0)
        {
            if (_slots.Last().IsOpen)
            {
                if (CheckEnoughMaterial(fId))
                {
                    Hashtable param = new Hashtable {{"title", Lang.localeDictionary["flash:1382952379725"]}, {"message", Lang.localeDictionary["flash:1485449577957"]}};
                    
                    string sid = _pickedUnit.GetComponent<Unit>().sid;
                    param.Add("incomeSprite", sid);
                    WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, param, SimpleWindowType.Default);
                }
                else
                {
                    Hashtable recipeParams = new Hashtable { { "fId", fId }, {"needButton", false} };
                    WindowManager.instance.AddWindowToQueue<RecipeWindow>(WindowPriority.OverOtherWindows, recipeParams);
                }
            }
            else
            {
                Hashtable param = new Hashtable {{"title", Lang.localeDictionary["flash:1382952379725"]}, {"message", Lang.localeDictionary["flash:1485449647478"]}};
                
                string sid = _pickedUnit.GetComponent<Unit>().sid;
                param.Add("incomeSprite", sid);
                WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, param, SimpleWindowType.Default);
            }
            return;
        }

        Dictionary<int, int> needDictionary = new Dictionary<int, int>();
        JsonData craftData = GameData.instance.jsonData["crafting"][fId];
        foreach (string key in craftData["items"].Keys)
        {
            int materialId = int.Parse(key);
            int materialCount = int.Parse(craftData["items"][key].ToString());

            needDictionary.Add(materialId, materialCount);
        }
        // Same material map as GetNeedDictionaryForThisRecipe, built inline because craftData is
        // needed again below.
        bool materialEnough = Stock.instance.CheckMaterial(needDictionary, true);
    
        if (materialEnough)
        {
            Unit unit = RaycastThrow.Instance.pickedUnit.GetComponentInChildren<Unit>();
            string outId = craftData["out"].ToString();
            int outCount = int.Parse(craftData["count"].ToString());
            StatData statObject = new StatData
            {
                StatType = StatisticType.crafts, 
                Controller = _pickedUnit.GetComponent<Unit>().sid, 
                Action = "crafts",
                Sid = fId
            };
                
            // Materials are taken before the work starts; the same map then drives the flying
            // resource effect.
            Stock.instance.TakeAll(needDictionary, statObject, true);
                
            // Pending output is collected before new work starts.
            if (unit.unitState == Unit.UnitState.NeedCollect) {
                unit.Collect(false);
            }

            unit.StartWork(0, UnixTime.instance.GetNowTime(), fId);
            formulaIdList.Add(fId);
            Treasures.instance.GenerateAskanceObjects(needDictionary, unit.gameObject);
            QuestManager.instance.CheckAction(unit.type, "crafting", outId, outCount);
            // Queue, timer and slot display are updated only after the job has been added to
            // formulaIdList.
            PlacelToQueue();
        }
        else
        {
            // Only one RecipeWindow is queued however often this runs.
            if (!WindowManager.instance.IsWindowInQueue<RecipeWindow>()) {
                Hashtable recipeParams = new Hashtable { { "fId", fId } };
                WindowManager.instance.AddWindowToQueue<RecipeWindow>(WindowPriority.OverOtherWindows, recipeParams);
            }
            ScaleSlot(1f);
            StopJumpAndShine();
        }
    }


    /// <summary>
    /// Creates one queue slot per index, each told its position, and registers it for clearing on
    /// close.
    /// </summary>
    private void InstantiateSlots(int count)
    {
        _slots = new List<ProductionQueueItem>();
        
        for (int i = 0; i < count; i++)
        {
            GameObject slot = NGUITools.AddChild(queueGrid, queueElementPrefab);
            ProductionQueueItem item = slot.GetComponent<ProductionQueueItem>();
            item.SetItemPosition(i);
            _slots.Add(item);
            objectsToClear.Add(slot);
        }
    }


    /// <summary>
    /// Shows the recipe tip for a hovered item. A pending delayed close is cancelled and the item's
    /// UI2DSprite becomes both the anchor the tip follows and the preview image shown in the next
    /// free slot.
    /// </summary>
    public void ShowTip(string fId, Transform itemTransform, int unlockLevel)
    {
        if (tipCoroutine != null)
            StopCoroutine(tipCoroutine);
        _moveTip = true;
        anchorTransform = itemTransform.gameObject.GetComponentInChildren<UI2DSprite>().gameObject;
        previewSprite = itemTransform.gameObject.GetComponentInChildren<UI2DSprite>();
        StartCoroutine(ShowTipCoroutine(fId, unlockLevel));
    }
    
    
    /// <summary>
    /// Fills the tip: title, then either the unlock-level notice (unlockLevel not 0) or the craft
    /// time and one element per material, and sizes the background to the number of materials.
    /// </summary>
    private IEnumerator ShowTipCoroutine(string fId, int unlockLevel)
    {
        if (!_moveTip) yield break;
        
        recipeTip.GetComponent<TweenAlpha>().PlayForward();
        var tmp = recipeTipGrid.GetChildList();
        foreach (Transform child in tmp)
        {
            // DestroyImmediate removes old elements now, so the Reposition below in the same frame
            // lays out only the new ones.
            DestroyImmediate(child.gameObject);
        }
        
        JsonData craftingData = GameData.instance.jsonData["crafting"][fId];
        string outId = craftingData["out"].ToString();
        recipeTipTitle.text = GameData.instance.jsonData["storage"][outId]["title"].ToString();
        int numberOfSprites = 0;
        
        if (unlockLevel != 0)
        {
            NGUITools.SetActive(recipeTipTime.transform.parent.gameObject, false);
            NGUITools.SetActive(recipeTipNotification.gameObject, true);
            recipeTipNotification.text = Locale.__e("flash:1481039118115", new[] {unlockLevel.ToString()});
        }
        else
        {
            NGUITools.SetActive(recipeTipNotification.gameObject, false);
            NGUITools.SetActive(recipeTipTime.transform.parent.gameObject, true);
            recipeTipTime.text = TimeConverter.timeToCuts(int.Parse(craftingData["time"].ToString()));
            
            craftingData = craftingData["items"];
            numberOfSprites = craftingData.Count;
            _backCoef = numberOfSprites;
            
            int workerSid = WorkersModel.GetWorkerSidFromJson(craftingData);
    
            foreach (string key in craftingData.Keys)
            {
                string materialId = key;
                string materialCount = craftingData[key].ToString();
                GameObject temp = NGUITools.AddChild(recipeTipGrid.gameObject, recipeTipElement);
    
                // The element name is used as a sort key in the grid: material 28 becomes "0", the
                // worker material "1", all others "2".
                temp.name = "2";
                temp.GetComponent<UI2DSprite>().sprite2D = SpriteManager.instance.GetSprite(materialId);
                UIWidget widget = temp.GetComponent<UIWidget>();
                UI2DSprite sprite = temp.GetComponent<UI2DSprite>();
                if (widget != null && sprite != null)
                {
                    SpriteManager.MakeSpritePerfect(sprite, widget.width, widget.height);
                }
    
                int curCount = Stock.instance.GetMaterialCount(int.Parse(materialId));
                if (materialId == 28.ToString())
                {
                    temp.name = "0";
                }
    
                if (materialId == workerSid.ToString() && workerSid != 0)
                {
                    temp.name = "1";
                    // For the worker material the count on hand is the number of free workers, not
                    // the stock amount.
                    curCount = WorkersController.Instance.mworkers.getFreeSlavesCount(workerSid);
                }
                // Material 28 and workers show only the required amount, in one colour when enough
                // are available and another when short; other materials show "have/need".
                if (materialId == 28.ToString() || (materialId == workerSid.ToString() && workerSid != 0))
                {
                    if (curCount >= int.Parse(materialCount))
                        temp.GetComponentInChildren<UILabel>().text = "[5F3704FF]" + materialCount;
                    else
                        temp.GetComponentInChildren<UILabel>().text = "[BB1300FF]" + materialCount;
                }
                else
                {
                    if (curCount >= int.Parse(materialCount))
                        temp.GetComponentInChildren<UILabel>().text = "[5F3704FF]" + curCount + "/" + materialCount;
                    else
                        temp.GetComponentInChildren<UILabel>().text = "[BB1300FF]" + curCount + "[5F3704FF]/" + materialCount;
                }
            }
        }
        recipeTipGrid.repositionNow = true;
        recipeTipGrid.Reposition();
        // Height grows by 25 per material with integer division: 0 gives 118, 2 give 168, 3 give
        // 133 + 75 = 208. The background shifts down 11.25 per material, so 3 give -33.75.
        if (numberOfSprites%2 == 0)
            recipeTipBack.SetDimensions(220, 118 + 50 * numberOfSprites/2);
        else
            recipeTipBack.SetDimensions(220, 133 + 50 * numberOfSprites/2);
        recipeTipBack.transform.localPosition = new Vector3(0, -22.5f*numberOfSprites/2);
        
        // The previous follow loop is stopped so only one moves the tip.
        if (_moveTipCoroutine != null)
            StopCoroutine(_moveTipCoroutine);
        _moveTipCoroutine = StartCoroutine(MoveTooltip());
    }
    
    
    /// <summary>
    /// Runs every frame while _moveTip is set. It keeps the tip offset from its anchor, fades it
    /// when the anchor scrolls away from the window centre, toggles the building glow by distance,
    /// and flips the offset when the tip leaves the root rectangle.
    /// </summary>
    private IEnumerator MoveTooltip()
    {
        float x = -0.44f;
        float y = 0.1f;

        float temp = 0;

        // Extra vertical offset for a bottom overflow, larger for longer material lists; 3
        // materials give 0.15 + 0.24 = 0.39.
        if (_backCoef <= 2)
        {
            temp = 0.23f;
        }
        else if (Math.Abs(_backCoef - 3) < 0.001f)
        {
            temp = 0.24f;
        }
        else if (Math.Abs(_backCoef - 4) < 0.001f)
        {
            temp = 0.25f;
        }
        else
        {
            temp = 0.27f;
        }
        
        // Reference point 0.35 below the window position; the icon's distance to it decides the
        // glow.
        float tempOffsetX = transform.position.x;
        float tempOffsetY = transform.position.y;
        tempOffsetY -= 0.35f;

        TweenAlpha tweenAlpha = recipeTip.GetComponent<TweenAlpha>();
        UIPanel recipePanel = recipeTip.GetComponent<UIPanel>();
        
        while (_moveTip)
        {
            // переключаем видимость подсказки
            if (Math.Abs(anchorTransform.transform.position.x - _windowWorldPosX) > 0.55 && anchorTransform.name != "newClone")
            {
                tweenAlpha.PlayReverse();
            }
            else if (Math.Abs(anchorTransform.transform.position.x - _windowWorldPosX) < 0.5)
            {
                tweenAlpha.PlayForward();
            }
            
            // расстояние между текущей иконкой произведённого ресурса и кнопкой внутри перелета
            var dist = Vector3.Distance(anchorTransform.transform.position, new Vector3(tempOffsetX, tempOffsetY, transform.position.z));
            
            // Crossing 0.65 inward starts the glow once and crossing outward stops it once,
            // tracked by _enteredForShine.
            if (!_enteredForShine && dist <= 0.65)
            {
                StartJumpAndShine();
                _enteredForShine = true;
            }
            else if (_enteredForShine && dist > 0.65)
            {
                StopJumpAndShine();
                _enteredForShine = false;
            }

            UIRect parentRect = transform.root.gameObject.GetComponent<UIRect>();
            UIRect windowRect = recipeTipBack.GetComponent<UIRect>();

            Helper.Corners corner = Helper.IsRectangleOut(parentRect, windowRect);
            
            bool needIncrease = false;

            // если Донат вылазит за граници right
            if (corner == Helper.Corners.Right && corner > 0 && Math.Abs(recipePanel.alpha) > 0.001f)
            {
                // x and y live outside the loop, so a flipped offset stays until another edge
                // overflows.
                needIncrease = true;
                x = -0.44f;
            }

            // если Донат вылазит за граници left
            if (corner == Helper.Corners.Left && corner > 0 && Math.Abs(recipePanel.alpha) > 0.001f)
            {
                needIncrease = true;
                x = 0.44f;
            }

            // если Донат вылазит за граници bottom
            if (corner == Helper.Corners.Bottom && corner > 0 && Math.Abs(recipePanel.alpha) > 0.001f)
            {
                needIncrease = true;
                y = (_backCoef / 20f) + temp;
            }

            // если Донат вылазит за граници top
            if (corner == Helper.Corners.Top && corner > 0 && Math.Abs(recipePanel.alpha) > 0.001f)
            {
                needIncrease = true;
                y = -0.21f;
            }

            recipeTip.transform.position = anchorTransform.transform.position + new Vector3(x, y, 0);

            if (needIncrease)
            {
                // After a flip the tip is shrunk to zero and grows back through Increase.
                recipeTip.transform.localScale = Vector3.zero;
                Increase();
            }

            yield return null;
        }
    }
    
    
    /// <summary>
    /// Ends the follow loop. A time above 0.2 fades the tip out now; 0.2 or less schedules a close
    /// three seconds later, which ShowTip can cancel.
    /// </summary>
    public void HideTip(float time = 9999f)
    {
        _moveTip = false;
        if (time > 0.2f)
        {
            recipeTip.GetComponent<TweenAlpha>().PlayReverse();
        }
        else
        {
            if (tipCoroutine != null)
                StopCoroutine(tipCoroutine);
            tipCoroutine = CloseAnchoredTip();
            StartCoroutine(tipCoroutine);
        }
    }


    private IEnumerator CloseAnchoredTip()
    {
        yield return new WaitForSeconds(3);
        // The default 9999 takes the immediate fade branch.
        HideTip();
    }


    /// <summary>
    /// Scales the first empty slot, at the index equal to the queue length, or 0 when the queue is
    /// just "0". A coefficient of 1 is always applied; above 1 it needs up to be true; other values
    /// are ignored. Nothing happens when this window is not open or the index is past the last
    /// slot.
    /// </summary>
    public void ScaleSlot(float coef)
    {
        if (!WindowManager.instance.IsWindowOpen<ProductionWindow>() || (!(coef > 1) || !up) && !(Math.Abs(coef - 1) < 0.001f))
            return;
        
        List<string> queue = formulaIdList;
        
        int number = queue.Count;
        if (queue.Count == 1 && queue[0] == "0")
            number = 0;
        if (number >= _slots.Count)
            return;
        
        _slots[number].Scale(coef);
    }
    
    
    void Increase()
    {
        // Grows the tip back to full size over 0.3 s.
        iTween.ScaleTo(recipeTip, Vector3.one, .3f);
    }


    /// <summary>
    /// Bounces the building, shows the hovered output in the next free slot, and gives every
    /// non-cloud renderer the outline material carrying the building's main texture and alpha mask.
    /// </summary>
    private void StartJumpAndShine()
    {
        iTween.PunchScale(RaycastThrow.Instance.pickedUnit, iTween.Hash("y", -0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
        
        SetPreviewSprite(true);
        _unitRenders = _pickedUnit.GetComponentsInChildren<SpriteRenderer>();
        Texture mainText = _pickedUnit.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex");
        Texture aMask = _pickedUnit.GetComponent<Renderer>().sharedMaterial.GetTexture("_AlphaMask");
        foreach (SpriteRenderer rend in _unitRenders.Where(rend => rend.tag != "Cloud"))
        {
            rend.sharedMaterial = outlineMat;
            rend.sharedMaterial.SetTexture("_MainTex", mainText);
            rend.sharedMaterial.SetTexture("_AlphaMask", aMask);
        }
    }


    public void StopJumpAndShine()
    {
        SetPreviewSprite(false);
        // Renderers are fetched again so children added since Initialization are restored too.
        _unitRenders = _pickedUnit.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer rend in _unitRenders.Where(rend => rend.tag != "Cloud"))
        {
            rend.material = _ownMat;
        }
    }


    /// <summary>
    /// Puts the hovered preview sprite into the first empty slot, or clears it with null. The index
    /// rule matches ScaleSlot, and closed slots are left alone.
    /// </summary>
    public void SetPreviewSprite(bool show)
    {
        List<string> queue = formulaIdList;
        
        // formulaIdList is null until Initialization has run.
        if (queue == null)
            return;
        
        int number = queue.Count;
        if (queue.Count == 1 && queue[0] == "0")
            number = 0;
        
        if (number >= _slots.Count || !_slots[number].IsOpen)
            return;
        
        _slots[number].SetMaterialSprite(show ? previewSprite.sprite2D : null);
    }


    public bool IsSlotOpen(int slotNumber)
    {
        return _slots[slotNumber].IsOpen;
    }


    /// <summary>
    /// Closes the window whenever the application is paused or resumed, whatever pauseStatus is.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        CloseWindow();
    }


    private void OnDisable()
    {
        try
        {
            // Throws, and is logged, when _pickedUnit was never set because Initialization did not
            // run.
            _pickedUnit.OnProduct -= RefreshProoductTime;
        }
        catch (Exception e)
        {
            DebugLogger.Error(this, _pickedUnit);
            DebugLogger.Error(this, e);
        }
    }


    /// <summary>
    /// Collects pending output, then queues the construction window with the building's devel data
    /// and the unit itself.
    /// </summary>
    public void Upgrade()
    {
        SoundManager.Instance.PlaySingle("Click");
        Unit unit = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>();
        if (unit.needCollect)
        {
            unit.Collect(false);
        }
        
        JsonData storageData = GameData.instance.jsonData["storage"][unit.sid];
        Hashtable param = new Hashtable { { "data", storageData["devel"] }, { "currentUnit", unit } };

        WindowManager.instance.AddWindowToQueue<ConstructWindow>(WindowPriority.Normal, param);
    }


    private void OnClick()
    {
        // NGUI sends OnClick to this object when its collider is clicked, which closes the window.
        CloseWindow();
    }
    
    
    /// <summary>
    /// Stays open when one of its own helper windows opens (recipe, itself, worker purchase,
    /// simple, purchase, confirm); any other window closes it.
    /// </summary>
    public override void ReactOnOtherWindowOpend(Window wnd)
    {
        Type wndType = wnd.GetType();
        
        bool recipeWindow = wndType == typeof(RecipeWindow);
        bool ownWindow = wndType == typeof(ProductionWindow);
        bool workersPurchaseWindow = wndType == typeof(PurchaseWorkersWindow);
        bool simpleWindow = wndType == typeof(SimpleWindow);
        bool purchaseWindow = wndType == typeof(PurchaseWindow);
        bool confirmWindow = wndType == typeof(ConfirmWindow);
        
        if (recipeWindow || ownWindow || workersPurchaseWindow || simpleWindow || 
            purchaseWindow || confirmWindow)
        {
            return;
        }

        CloseWindow(false);
    }


    public void ScrollRight()
    {
        var progressBar = GetComponentInChildren<UIProgressBar>();
        // Each press moves by one item's share of the range; with 8 items that is 0.125.
        progressBar.value += 1f / _itemsCount;
    }


    public void ScrollLeft()
    {
        var progressBar = GetComponentInChildren<UIProgressBar>();
        progressBar.value -= 1f / _itemsCount;
    }
}
