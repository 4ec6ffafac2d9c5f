/*
 * Runs an animal unit's feed, produce and gather cycle. Start loads the unit's storage record. A
 * saved animal resumes its timer once all units load, while a new one from the shop takes its
 * capacity from "count". Feeding uses up the required materials and starts StartWork, which hooks
 * Tick and RefreshTime. When the countdown ends, FinishWork moves the unit to NeedCollect.
 * Gathering through Collect grants the outputs and lowers capacity. When capacity reaches zero the
 * unit drops its treasure and removes itself. The floating Sample created by MarkNeedFeed shows
 * feed or progress state throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class Animal : Unit, IHandCaller, EventDrivenCore.IProduct
{

    /// <summary>
    /// When true, StartWalk starts the walk at once in flying mode, and StopWalk restores sorting
    /// depth when the walk ends.
    /// </summary>
    public bool isFlying;

    /// <summary>
    /// Key of the first entry in the record's "require" map, used as the feed material's sid and
    /// sprite name.
    /// </summary>
    private string
        _materialProduct;

    /// <summary>
    /// Floating sample above the animal, created lazily by MarkNeedFeed and cleared by Collect so
    /// the next feed creates it again.
    /// </summary>
    private Sample
        _activeFeedSample;

    /// <summary>
    /// Sid of the produced item, taken from the record's "outs" map.
    /// </summary>
    private string
        _productSid;

    /// <summary>
    /// Seconds left in the current production. Tick lowers it by one and RefreshTime resets it from
    /// the server clock.
    /// </summary>
    private int
        _productTime;

    private int
        _startTime;

    /// <summary>
    /// Unix time when production ends; _startTime is this minus the record's duration.
    /// </summary>
    private int
        _finishTime;

    private Walk
        _walk;

    private JsonData
        _unitInfo;

    /// <summary>
    /// True for 0.2 seconds after a first click, so that a second click in that window counts as a
    /// double click.
    /// </summary>
    private bool
        _waitDoubleClick;

    /// <summary>
    /// Required material amounts rebuilt by every CheckEnough call; OpenPurchaseWindow reads the
    /// last copy.
    /// </summary>
    private Dictionary<int, int>
        _need;

    public override void Start()
    {
        base.Start();
        _walk = GetComponent<Walk>();
        _walk.walkCenter = replace.positionInGrid;

        _unitInfo = GameData.instance.jsonData["storage"][sid];
        type = _unitInfo["type"].ToString().ToLower();
        _materialProduct = _unitInfo["require"].Keys.First();
        // Only animals already placed in the world resume their saved timer, and only in the
        // player's own world.
        if (!replace.fromShop)
        {
            if (!WorldManager.instance.IsFriendWorld)
                UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
        }
        else
        {
            // Animals just bought from the shop start with the full number of feedings from
            // "count".
            capacity = int.Parse(_unitInfo["count"].ToString());
        }
    }

    /// <summary>
    /// Unhooks the static timer events so they never call into a destroyed unit.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
    }

    public int GetSid
    {
        get
        {
            return int.Parse(_materialProduct);
        }
    }

    /// <summary>
    /// Resumes the saved cycle with the stored crafted time and formula, then unhooks itself so it
    /// runs only once.
    /// </summary>
    private void StartWorkOnAllUnitsLoad()
    {
        StartWork(0, crafted, formulaId[0]);
        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
    }

    public override void OnHelp(object param)
    {
        iTween.MoveTo(Camera.main.gameObject,
            iTween.Hash("x", transform.position.x, "y", transform.parent.transform.position.y - 2, "time", 2f));
        Clicked();
    }


    ///////////////////////////////////////////////////////////////////////////////
    // takeHand from mission
    ///////////////////////////////////////////////////////////////////////////////
    public void TakeHand(int inSid)
    {
        // Mission hand: sid 0 gathers a ready product, and the feed material's sid feeds an idle
        // or initializing animal.
        if (inSid == 0 && unitState == UnitState.NeedCollect)
        {
            Action("Gather");
        }
        else if (int.Parse(_materialProduct) == inSid)
        {
            if (unitState == UnitState.None || unitState == UnitState.Initializing)
            {
                Action("Feed");
            }
        }
    }

    /// <summary>
    /// In a friend's world clicks go to the guest handler; while producing the base click runs,
    /// otherwise the window logic.
    /// </summary>
    public override void Clicked()
    {
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
        {
            GuestClicked();
            return;
        }

        if (unitState == UnitState.Product)
        {
            base.Clicked();
        }
        else
        {
            OpenWindow();
        }
    }

    /// <summary>
    /// A producing animal opens the speed-up window with its start and finish times.
    /// </summary>
    public override void OpenWindow()
    {
        if (unitState == UnitState.Product)
        {
            var param = new Hashtable
            {
                {"startTime", _startTime},
                {"finishTime", _finishTime},
            };

            WindowManager.instance.AddWindowToQueue<SpeedWindowExtended>(WindowPriority.Low, param);
        }
        else
        {
            if (replace != null && !replace.isBlocked)
            {
                // A first click shows the hand and opens the double-click window; a second click
                // within it runs DoubleClick.
                if (_waitDoubleClick)
                {
                    DoubleClick();
                }
                else
                {
                    StartCoroutine("WaitToClick");
                    Hand.instance.CreateHand(this, string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Gathers when a product is waiting, otherwise feeds, but only if the materials are in stock;
    /// otherwise it offers to buy one.
    /// </summary>
    private void DoubleClick()
    {
        if (CheckEnough())
        {
            Hand.instance.HideHand();
            var action = unitState.Equals(UnitState.NeedCollect) ? "Gather" : "Feed";
            Action(action);
            StopCoroutine("WaitToClick");
            _waitDoubleClick = false;
        }
        else
        {
            OpenPurchaseWindow();
        }
    }

    /// <summary>
    /// Parses every "require" entry into _need, for example {"12":"3"} becomes 12→3, and asks Stock
    /// whether all are present.
    /// </summary>
    private bool CheckEnough()
    {
        var inNeedData = _unitInfo["require"];
        _need = new Dictionary<int, int>();
        foreach (var key in inNeedData.Keys)
        {
            _need.Add(int.Parse(key), int.Parse(inNeedData[key].ToString()));
        }
        return Stock.instance.CheckMaterial(_need, false);
    }

    /// <summary>
    /// Started and stopped by name through StartCoroutine("WaitToClick"), so DoubleClick can cancel
    /// it.
    /// </summary>
    private IEnumerator WaitToClick()
    {
        _waitDoubleClick = true;
        const float waitTime = 0.2f;
        yield return new WaitForSeconds(waitTime);
        _waitDoubleClick = false;
    }

    /// <summary>
    /// Does nothing while producing. In NeedCollect, "Feed" is ignored, any other action plays the
    /// punch and collects the sample, and only "Gather" grants the goods.
    /// </summary>
    public override void Action(string paramsString)
    {
        if (unitState == UnitState.Product)
            return;

        if (unitState == UnitState.NeedCollect)
        {
            if (paramsString == "Feed")
                return;

            iTween.PunchScale(gameObject, iTween.Hash("y", -0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
            _activeFeedSample.Collect();

            if (paramsString == "Gather")
                Collect(false);

            return;
        }

        // Feeding: takes the materials with a stat record, sets crafted to now plus duration,
        // drops the same materials as falling bonuses, and starts work with formula "1".
        if (CheckEnough())
        {
            var statData = new StatData
            {
                StatType = StatisticType.actions,
                Controller = type,
                Action = "Animal",
                Sid = sid
            };

            Stock.instance.TakeAll(_need, statData, false);

            var time = UnixTime.instance.GetNowTime();
            // For example, now 1000 and duration 300 give crafted 1300.
            crafted = time + int.Parse(_unitInfo["duration"].ToString());

            ParticleManager.instance.GenerateParticle(ParticleType.LightAir, transform);

            //create a falling bonus
            var inData = _unitInfo["require"];
            var fallBonus = inData.Keys.ToDictionary(int.Parse, matSid => int.Parse(inData[matSid].ToString()));

            Treasures.instance.GenerateFallingObjects(fallBonus, gameObject);
            StartWork(0, crafted, "1");
            QuestManager.instance.CheckAction(type, "feed", sid, 1);
        }
        else
        {
            OpenPurchaseWindow();
        }
    }

    /// <summary>
    /// Keeps the last key of "outs" as the product sid, then shows the sample in its idle,
    /// waiting-for-feed look.
    /// </summary>
    public override void AfterPurchase()
    {
        var inData = _unitInfo["outs"];
        foreach (string key in inData.Keys)
        {
            _productSid = key;
        }
        MarkNeedFeed(false);
    }

    /// <summary>
    /// Ground animals wait a random 10 to 15 seconds before walking, while flying ones start at
    /// once.
    /// </summary>
    public IEnumerator StartWalk()
    {
        if (!isFlying)
        {
            var rndTime = UnityEngine.Random.Range(10f, 15f);
            yield return new WaitForSeconds(rndTime);
        }
        else
        {
            _walk.flying = true;
        }

        // While the unit is still a shop preview or its walk is stopped, the coroutine restarts
        // itself one frame later until walking can begin.
        if (!replace.fromShop && !_walk.walkStoped)
        {
            _walk.StartWalk();
        }
        else
        {
            yield return null;
            StartCoroutine(StartWalk());
        }
    }

    /// <summary>
    /// Derives the finish time, seconds left and start time from crafted. It picks the product sid
    /// and sets up the sample. The countdown starts only when the formula is live.
    /// </summary>
    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);

        _finishTime = crafted;
        _productTime = crafted - UnixTime.instance.GetNowTime();
        var inData = _unitInfo;

        // Find product sid
        var outs = inData["outs"];
        var keys = outs.Keys;
        // The last non-currency key in "outs" becomes the product sid.
        foreach (var key in keys)
        {
            var sid = int.Parse(key);
            if (!Stock.IsCurrency(sid))
                _productSid = sid.ToString();
        }

        // Find start time
        var duration = int.Parse(inData["duration"].ToString());
        // For example, finish 1300 and duration 300 give start 1000.
        _startTime = _finishTime - duration;

        // Formula "1" means a feed in progress: clicks are blocked, the progress bar shows, and
        // the formula is stored.
        if (fId == "1")
        {
            cantClick = true;
            ParticleManager.instance.GenerateParticle(ParticleType.Shining, transform,
                Vector3.zero, -5);
            MarkNeedFeed(true);
            formulaId[0] = fId;
        }
        else
        {
            MarkNeedFeed(false);
        }
        _walk.walkStoped = false;

        // Formula "0" or an empty formula means idle, so no tick, walk or Product state is
        // started.
        if (CheckForStartTick())
        {
            return;
        }

        PrepareForStartTick();
    }

    private bool CheckForStartTick()
    {
        return formulaId[0] == "0" || formulaId.Count == 0 || formulaId[0].Equals(string.Empty);
    }

    /// <summary>
    /// Hooks the per-tick countdown and server resync, starts walking, enters Product and raises
    /// the StartProduct trigger.
    /// </summary>
    private void PrepareForStartTick()
    {
        UnixTime.OnServerTimeSync += RefreshTime;
        Timer.OnTick += Tick;

        StartCoroutine(StartWalk());
        unitState = UnitState.Product;
        ((EventDrivenCore.IProduct)this).StartProduct();
    }

    /// <summary>
    /// Flying animals first get their grid sorting depth back and leave flying mode.
    /// </summary>
    private void StopWalk()
    {
        if (isFlying)
        {
            GetComponent<SpriteRenderer>().sortingOrder = replace.CalculateUnitDepth();
            _walk.flying = false;
        }
        if (_walk != null)
        {
            _walk.StopWalk();
        }
    }

    /// <summary>
    /// Counts down once per timer tick; at zero it unhooks itself and calls FinishWork. For
    /// example, 60 seconds left means 60 ticks.
    /// </summary>
    private void Tick()
    {
        if (_productTime > 0)
        {
            _productTime--;
        }
        else
        {
            UnixTime.OnServerTimeSync -= RefreshTime;
            Timer.OnTick -= Tick;
            FinishWork();
        }
    }

    /// <summary>
    /// Stops walking and re-initializes the sample with the product sid and time range.
    /// </summary>
    protected override void Product()
    {
        base.Product();
        StopWalk();
        GetComponentInChildren<Sample>().Initialization(this, int.Parse(_productSid), SampleType.Feed, _startTime, _finishTime);
    }

    /// <summary>
    /// Grants every "outs" entry, plus each "adrop" group that wins its percent roll. It reports
    /// the counts to quests. It resets the formula and crafted time and uses up one feeding.
    /// </summary>
    public override void Collect(bool isConstruct)
    {

        _activeFeedSample = null;

        QuestManager.instance.CheckAction(type, "storage", sid, 1);
        AchivementManager.instance.CheckAction(type, "storage", int.Parse(sid), 1);

        formulaId[0] = "0";
        crafted = 0;

        // Capacity counts the feedings left; it reaching zero below triggers the final treasure.
        capacity--;

        //collect product
        var inData = _unitInfo["outs"];
        var adropData = _unitInfo.Keys.Contains("adrop") ? _unitInfo["adrop"] : null;

        var dictBonus = new Dictionary<int, int>();

        foreach (string key in inData.Keys)
        {
            var sidProduct = int.Parse(key);
            var count = int.Parse(inData[key].ToString());
            dictBonus.Add(sidProduct, count);
            QuestManager.instance.CheckAction(type, "storage", sidProduct.ToString(), count);
        }

        if (adropData != null)
        {
            foreach (string key in adropData.Keys)
            {
                // Range(0, 100) returns 0 to 99, so a chance of 30 succeeds 30 times in 100, and
                // 100 always succeeds.
                if (UnityEngine.Random.Range(0, 100) < int.Parse(adropData[key]["chance"].ToString()))
                {
                    foreach (string dropKey in adropData[key]["drop"].Keys)
                    {
                        int prevCount;
                        // TryGetValue leaves prevCount at 0 for a new sid, so drops either add to
                        // an output's amount or start a new entry.
                        dictBonus.TryGetValue(int.Parse(dropKey), out prevCount);
                        dictBonus[int.Parse(dropKey)] = prevCount + int.Parse(adropData[key]["drop"][dropKey].ToString());
                    }
                }
            }
        }

        Stock.instance.AddAll(dictBonus);

        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(dictBonus,
            transform.position + new Vector3(0, 1, 0), true));

        unitState = UnitState.None;
        // Out of feedings: the collider is disabled, the treasure is granted and shown, and the
        // unit is removed from the world. The object is destroyed two seconds later.
        if (capacity <= 0)
        {
            //open chest
            var treasureSid = _unitInfo["treasure"].ToString();
            GetComponent<Collider>().enabled = false;

            var dictBonusAfterAll = new Dictionary<int, int>(Treasures.instance.Generate(treasureSid, false));
            Stock.instance.AddAll(dictBonusAfterAll);

            Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(dictBonusAfterAll,
                transform.position + new Vector3(0, 1, 0), true));

            WorldManager.instance.DestroyUnit(replace);
            Destroy(transform.parent.gameObject, 2f);
        }
        else
        {
            MarkNeedFeed(false);
            WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
        }
    }

    /// <summary>
    /// Ends production: it shows the product, sets crafted to now, enters NeedCollect, unhooks the
    /// timers, raises FinishProduct and saves the unit.
    /// </summary>
    public override void FinishWork()
    {
        base.FinishWork();
        _productTime = 0;
        Product();
        crafted = UnixTime.instance.GetNowTime();
        _activeFeedSample.CompleteProduct();
        unitState = UnitState.NeedCollect;

        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
        ((EventDrivenCore.IProduct)this).FinishProduct();

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    /// <summary>
    /// Recomputes seconds left from crafted and the server time, and passes them to the sample only
    /// while producing. It is skipped in a friend's world.
    /// </summary>
    protected override void RefreshTime()
    {
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
            return;

        _productTime = crafted - UnixTime.instance.GetNowTime();

        if (unitState == UnitState.Product)
            _activeFeedSample.RefreshTime(_productTime);
    }

    /// <summary>
    /// Creates the sample on first use, then shows the progress bar when a product is running or
    /// hides it when waiting for feed.
    /// </summary>
    private void MarkNeedFeed(bool product)
    {
        if (_activeFeedSample == null)
        {
            var obj = Instantiate(PrefabsManager.instance.feedSample, Vector3.zero, Quaternion.identity);
            _activeFeedSample = obj.GetComponent<Sample>();
            _activeFeedSample.tag = "Cloud";
            _activeFeedSample.background.GetComponent<SpriteRenderer>().sprite = _activeFeedSample.productWaitBacking;

            obj.transform.parent = transform;

            var myRenderer = GetComponent<SpriteRenderer>();
            // The offset is the sprite's pixel height times 0.009, at least 0.9. For example, 200
            // px gives 1.8, while 50 px gives 0.45, which is raised to 0.9.
            var sampleOffset = myRenderer.sprite.rect.height * 0.01f * 0.9f;
            sampleOffset = Mathf.Max(sampleOffset, 0.9f);
            obj.transform.localPosition = new Vector3(0, sampleOffset, 0);

            var objScale = obj.transform.localScale;
            // The sample's x scale takes the sign of the animal's x scale.
            objScale.x = Mathf.Abs(objScale.x) * Mathf.Sign(transform.localScale.x);
            obj.transform.localScale = objScale;
            obj.transform.localEulerAngles = Vector3.zero;
            obj.GetComponent<Sample>().GetSid = int.Parse(_productSid);
            obj.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(_materialProduct);

            var sprites = obj.GetComponentsInChildren<SpriteRenderer>();
            foreach (var sprite in sprites)
            {
                if (Cloud.CheckCloud(sprite) == false)
                {
                    sprite.sortingLayerName = myRenderer.sortingLayerName;
                    // Non-cloud sprites are drawn on the animal's layer, two orders plus their own
                    // order above it.
                    sprite.sortingOrder = myRenderer.sortingOrder + sprite.sortingOrder + 2;
                }
            }
            _activeFeedSample.SetPos(gameObject);
        }

        if (product)
        {
            _activeFeedSample.progressBar.SwitchBar(true);
            _activeFeedSample.Initialization(this, int.Parse(_productSid), SampleType.Feed, _startTime, _finishTime);
        }
        else
        {
            _activeFeedSample.progressBar.SwitchBar(false);
        }
    }

    /// <summary>
    /// Relies on _need from a prior CheckEnough. It opens a purchase window for the first missing
    /// material only.
    /// </summary>
    private void OpenPurchaseWindow()
    {
        foreach (var matSid in _need)
        {
            if (!Stock.instance.CheckMaterial(matSid.Key, matSid.Value))
            {
                WindowManager.instance.helper.OpenPurchaseWindow(matSid.Key, WindowPriority.Normal, null);
                return;
            }
        }
    }

    /// <summary>
    /// Explicit interface members that push the product start and finish triggers to the event
    /// system.
    /// </summary>
    void EventDrivenCore.IProduct.StartProduct()
    {
        Push(EventDrivenCore.PushTriggers.StartProduct);
    }

    void EventDrivenCore.IProduct.FinishProduct()
    {
        Push(EventDrivenCore.PushTriggers.FinishProduct);
    }
}
