/*
 * Runs one crop field: the player plants a recipe by paying its storage price, the field counts
 * down on a timer while swapping growth clips, and then waits to be gathered for the recipe's
 * outputs. Planting goes from Action to StartWork to PrepareForStartTick, which subscribes Tick
 * and RefreshTime. Tick lowers workTime until FinishWork unsubscribes them, and Product then marks
 * the field NeedCollect. Collect pays out and resets the field to None. unitState, crafted and
 * formulaId[0] are the state these steps share, and a formulaId[0] of "0" means the field is
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Playables;
using UnityEngine.Animations;
using System;
using LitJson;
using SearchUnit;

public class FieldTile : Unit, IHandCaller, IDuplicated, EventDrivenCore.IProduct
{

    #region Private

    public int GetSid
    {
        get
        {
            return 0;
        }

    }

    /// <summary>
    /// Formula id of the current crop, which Product and Collect use to pick its growth clips.
    /// </summary>
    private string fId;

    public string productSid;
    /// <summary>
    /// Timer ticks left until the crop is ready. StartWork and RefreshTime set it from crafted
    /// minus now, and each Tick lowers it by one.
    /// </summary>
    public int workTime;
    /// <summary>
    /// First non-currency output sid of the current formula, or 0 when there is none; in a friend's
    /// world it is the last parsed output key instead.
    /// </summary>
    public int outSid;

    public Material outlineMaterial;

    /// <summary>
    /// Maps each output sid to its amount from the formula's "outs". StartWork rebuilds it and
    /// Collect pays it out.
    /// </summary>
    private Dictionary<int, int> outSidAndCount;
    /// <summary>
    /// Full growth duration (levelTime); CheckForAnimation compares workTime with half of it.
    /// </summary>
    private int grownTime;
    /// <summary>
    /// True once the Middle clip has played in this cycle, so Tick stops checking for it; Product
    /// resets it.
    /// </summary>
    private bool grownAnimation;

    /// <summary>
    /// Start and finish of production on the same clock as crafted; these are passed to the speed
    /// window while the crop grows.
    /// </summary>
    private int startTime;
    private int finishTime;

    /// <summary>
    /// Raised by PrepareForStartTick when growing starts.
    /// </summary>
    public event EventHandler FieldProductionStartEvent;

    private Animator animator;
    /// <summary>
    /// Graph playing the current growth clip; PlayAnimation replaces it and OnDestroy destroys it.
    /// </summary>
    private PlayableGraph playableGraph;

    /// <summary>
    /// Growth stages. Small, Middle and Big map to indexes 0, 1 and 2 of
    /// FieldAnimationsSet.animations, while Stay uses the shared stay clip.
    /// </summary>
    public enum PlantSize
    {
        Stay,
        Small,
        Middle,
        Big
    }

    private JsonData unitInfo;

    /// <summary>
    /// Material captured in Awake before any highlight, and restored by HighlightFieldOff.
    /// </summary>
    private Material ownMat;

    /// <summary>
    /// Per-renderer outline copies made by HighlightFieldOn; they are destroyed explicitly so they
    /// are not left alive.
    /// </summary>
    private readonly List<Material> highlightMats = new List<Material>();

    /// <summary>
    /// Renderers of this object and its children, cached in Start; highlighting only touches those
    /// before the first renderer tagged ConfirmReplaceBar.
    /// </summary>
    private SpriteRenderer[] unitRenders;
    private FieldTileAnimationDataModel animationsSet;

    [HideInInspector]
    public ParticleSystem particles;

    #endregion

    /// <summary>
    /// Awake runs before Start, so the unhighlighted material is captured before HighlightFieldOn
    /// can replace it.
    /// </summary>
    private void Awake()
    {
        ownMat = GetComponent<SpriteRenderer>().sharedMaterial;
    }

    /// <summary>
    /// Override of the Unit's start !!!
    /// </summary>
    public override void Start()
    {
        base.Start();

        // Adds a ready-indicator particle as a child; unless it is the Empty particle, it is
        // raised half a unit and drawn one sort order above the field.
        var particleSource = ParticleManager.instance.GetParticle(ParticleType.ProductReady);
        GameObject particleObj = NGUITools.AddChild(gameObject, particleSource);

        if (particleSource != ParticleManager.instance.GetParticle(ParticleType.Empty))
        {
            var particleSortOrder = particleObj.GetComponent<ParticleSortOrder>();

            particleSortOrder.addToOrder = 1;
            particleObj.transform.localPosition = new Vector3(0, 0.5f, 0);
        }

        particles = particleObj.GetComponent<ParticleSystem>();
        particles.gameObject.SetActive(true);

        animationsSet = GameData.GetScriptableObject<FieldTileAnimationDataModel>();

        animator = GetComponent<Animator>();

        grownAnimation = false;

        unitRenders = GetComponentsInChildren<SpriteRenderer>();

        unitInfo = GameData.instance.jsonData["storage"][sid];
        type = unitInfo["type"].ToString().ToLower();

        // Emission of the first particle system found under this object stays off until Product
        // turns it on.
        var particleComponent = GetComponentInChildren<ParticleSystem>();
        if (particleComponent != null)
        {
            var em = particleComponent.emission;
            em.enabled = false;
        }

        // A placed field resumes its saved crop only after all units have loaded; in a friend's
        // world it only shows the growing clip, with no timers.
        if (!replace.fromShop)
        {
            if (WorldManager.instance.worldState != WorldState.FRIEND_WORLD)
                UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
            else
                FriendWorldAnimation(formulaId[0]);
        }

        // Marks non-shop placements as already duplicated, so CheckForDuplicate spawns a copy only
        // for a field placed from the shop.
        if (replace != null && !replace.fromShop) //все, кроме магазина
            replace.duplicatedDecor = true;
    }

    /// <summary>
    /// Runs once after all units load: it resumes a saved crop with its saved crafted time when
    /// formulaId[0] is neither "0" nor empty, then unsubscribes itself.
    /// </summary>
    private void StartWorkOnAllUnitsLoad()
    {
        unitState = Unit.UnitState.None;

        string fId = formulaId[0];

        if (fId != "0" && fId != string.Empty)
        {
            StartWork(0, crafted, formulaId[0]);
        }

        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
    }

    public override void OnHelp(object param)
    {
        // Centers the camera on the field, two units below its parent, over one second.
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash(
            "x", transform.position.x,
            "y", transform.parent.transform.position.y - 2,
            "time", 1f
            ));

        OnHelpParameter p = param as OnHelpParameter;
        // Stops when there is no help parameter, or when the field is growing and the parameter
        // names no unit.
        if (p == null || (unitState == Unit.UnitState.Product && p.Unit == null))
            return;

        // This condition is equivalent to p.Collect || !cantClick.
        if (p.Collect || (!cantClick && !p.Collect))
            Clicked();

        // The production help window opens only when the field needs no collecting and can be
        // clicked.
        if (!needCollect && !cantClick)
        {
            UnitWindowHelp.Instance.WindowHelpSub(p.jsonData, UnitWindowHelp.WindowType.ProductionFieldWindowNew);
        }
        else
        {
            Debug.LogError("Field Help: help parameter is null");
        }
    }

    private void onfinishMove()
    {
        ProdwindowShift animation = GetComponent<ProdwindowShift>();
        animation.finish();
    }

    /// <summary>
    /// Handles a hand drop carrying item inSid. Sid 0 on a ripe field gathers the crop. Sid.Manure
    /// on a growing field is passed to Action, and so is any sid listed in
    /// ProductFieldWindowNew.recipes; Action's own state checks decide what each of these calls
    /// does.
    /// </summary>
    public void TakeHand(int inSid)
    {
        // A drop on this field ends the highlight that CreateHand set.
        if (Hand.instance.calledUnit == gameObject)
            HighlightFieldOff();

        if (inSid == 0 && unitState == UnitState.NeedCollect)
        {
            Action("Gather");
            return;
        }
        if (inSid == Sid.Manure && unitState == UnitState.Product)
        {
            Action(inSid.ToString());
        }
        if (ProductFieldWindowNew.recipes.Contains(inSid))
        {
            Action(inSid.ToString());
        }
    }

    /// <summary>
    /// Clicks do nothing in a friend's world. A growing field opens the speed window, a ripe one
    /// starts a hand with material "0" (the sid TakeHand treats as gather), and an idle field falls
    /// through to Unit's click.
    /// </summary>
    public override void Clicked()
    {
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
            return;

        if (unitState == UnitState.Product)
        {
            WindowManager.instance.helper.OpenSpeedWindow(startTime, finishTime);
            return;
        }
        else if (unitState == UnitState.NeedCollect)
        {
            CreateHand(this, "0");
        }
        else
            base.Clicked();
    }

    /// <summary>
    /// Highlights first so that HighlightFieldOff, which subscribes to Hand.OnDisposeHand, can undo
    /// it when the hand goes away.
    /// </summary>
    public void CreateHand(Unit unit, string materialSid)
    {
        HighlightFieldOn();

        Hand.instance.CreateHand(unit, materialSid);
    }

    public override void OpenWindow()
    {
        if (unitState == UnitState.Product)
        {
            WindowManager.instance.helper.OpenSpeedWindow(startTime, finishTime);
            return;
        }
        WindowManager.instance.AddWindowToQueue<ProductFieldWindowNew>(WindowPriority.Normal);
    }

    /// <summary>
    /// Handles three requests, chosen by state. The string "345" while growing takes one of that
    /// sid and finishes the crop at once. "Gather" while ripe collects. Any other string while idle
    /// is a formula sid to plant: its price is paid, crafted becomes now plus levelTime, and
    /// StartWork begins growth. Other combinations return without effect.
    /// </summary>
    public override void Action(string paramsString)
    {
        if (paramsString == 345.ToString() && unitState == UnitState.Product)
        {
            int sid = int.Parse(paramsString);
            int count = 1;
            // If the stock cannot give one, the purchase window for Sid.Manure opens instead of
            // boosting.
            if (!Stock.instance.Take(sid, count))
            {
                WindowManager.instance.helper.OpenPurchaseWindow(Sid.Manure, WindowPriority.Normal);
                return;
            }
            ParticleManager.instance.GenerateParticle(ParticleType.LightAir, transform, new Vector3(), 5, new Vector3());
            QuestManager.instance.CheckAction(type, "boost", paramsString, 1);
            FinishWork();
            return;
        }

        // After Collect the state is None, so the "Gather" check below is what stops the call from
        // going on to plant.
        if (unitState == UnitState.NeedCollect)
        {
            if (paramsString != "Gather")
                return;
            Collect(false);
        }
        if (unitState == UnitState.Product)
            return;
        if (paramsString == "Gather")
            return;
        // Price keys are item sids and the values are their amounts; for example, {"5":"30"} gives
        // costList 5→30. An empty price becomes {0: 0}.
        JsonData price = GameData.instance.jsonData["storage"][paramsString]["price"];
        ICollection<string> currency = price.Keys;
        Dictionary<int, int> costList = new Dictionary<int, int>();
        if (currency.Count == 0)
            costList.Add(0, 0);
        foreach (string i in currency)
        {
            costList.Add(int.Parse(i), int.Parse(price[i].ToString()));
        }
        //Отправка статистики
        StatData statData = new StatData 
        {
            StatType = StatisticType.actions,
            Controller = type,
            Action = "field",
            Sid = paramsString
        };

        // On a shortage nothing is taken. A short coin balance opens the coin shop; otherwise the
        // first other short item, skipping key 26, gets a purchase window. The hand is released in
        // both cases.
        if (!Stock.instance.CheckMaterial(costList))
        {
            bool isActionCancel = false;

            if (costList.Any(item => item.Key == Sid.Coin && !Stock.instance.CheckMaterial(item.Key, item.Value)))
            {
                WindowManager.instance.helper.OpenPurchaseWindow(Sid.Coin, WindowPriority.Normal);
                isActionCancel = true;
            }

            if (!isActionCancel)
            {
                /*при условии, что там больше двух элементов в словаре, нормальное поведение сломается,
                 * но в этом НЕТ смысла*/
                foreach (var kvp in costList.Where(item => item.Key != 26)
                                            .Where(item => !Stock.instance.CheckMaterial(item.Key, item.Value)))
                {
                    WindowManager.instance.helper.OpenPurchaseWindow(kvp.Key, WindowPriority.Normal);
                    break;
                }
            }

            Hand.instance.MouseUp();
            return;
        }
        else
        {
            SoundManager.Instance.PlaySingle("Plant");
            Stock.instance.TakeAll(costList, statData);
        }

        // crafted is the absolute ready time: planting at now 1000 with levelTime 120 gives
        // crafted 1120.
        int nowTime = UnixTime.instance.GetNowTime();

        crafted = nowTime + int.Parse(GameData.instance.jsonData["storage"][paramsString]["levelTime"].ToString());

        ParticleManager.instance.GenerateParticle(ParticleType.LightAir, transform, new Vector3(), 5, new Vector3());
        QuestManager.instance.CheckAction(type, "plant", paramsString, 1);

        StartWork(0, crafted, paramsString);
    }

    public override void AfterPurchase()
    {
        unitState = Unit.UnitState.None;
    }

    /// <summary>
    /// Sets up a growth cycle from an absolute ready time, both when planting and when resuming
    /// after load. With crafted 1120, now 1000 and levelTime 120, it gives workTime 120, finishTime
    /// 1120 and startTime 1000. outSid takes the first non-currency key of "outs" in key order.
    /// </summary>
    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);
        this.fId = fId;
        PlayAnimation(animator, fId, PlantSize.Small);
        workTime = crafted - UnixTime.instance.GetNowTime();
        finishTime = crafted;
        JsonData itemData = GameData.instance.jsonData["storage"][fId];
        JsonData outResources = itemData["outs"];
        outSidAndCount = new Dictionary<int, int>();
        ICollection<string> massOuts = outResources.Keys;
        outSid = 0;
        foreach (string i in massOuts)
        {
            outSidAndCount.Add(int.Parse(i), int.Parse(outResources[i].ToString()));
            if (outSid == 0 && !Stock.IsCurrency(int.Parse(i)))
                outSid = int.Parse(i);
        }
        int levelTime = int.Parse(itemData["levelTime"].ToString());
        grownTime = levelTime;
        startTime = finishTime - levelTime;

        if (CheckForStartTick()) return;

        PrepareForStartTick(fId);
    }

    private bool CheckForStartTick()
    {
        return false;
    }

    /// <summary>
    /// FinishWork and OnDestroy undo the subscriptions made here. Writing formulaId[0] keeps the
    /// crop id in the unit's data, and the Product state makes clicks open the speed window.
    /// </summary>
    private void PrepareForStartTick(string fId)
    {
        animator.SetTrigger("Product");
        Timer.OnTick += Tick;
        UnixTime.OnServerTimeSync += RefreshTime;
        formulaId[0] = fId;
        unitState = Unit.UnitState.Product;
        ((EventDrivenCore.IProduct)this).StartProduct();
        FieldProductionStartEvent?.Invoke(this, EventArgs.Empty);
    }

    private void CheckForFinish()
    {
        if (workTime > 0)
            return;
        FinishWork();
    }

    private void CheckForAnimationAfterTick()
    {
        if (workTime <= 0)
            return;
        if (grownAnimation)
            return;
        CheckForAnimation();
    }

    /// <summary>
    /// One timer tick. With levelTime 120, the Middle clip starts when workTime drops to 59, and
    /// FinishWork runs when it reaches 0.
    /// </summary>
    private void Tick()
    {
        workTime--;
        CheckForAnimationAfterTick();
        CheckForFinish();
    }

    /// <summary>
    /// Completes growth. It plays Middle if that has not played yet, then plays Big, bounces the
    /// sprite, turns on the ready particles, saves the unit and switches to NeedCollect.
    /// </summary>
    protected override void Product()
    {
        if (!grownAnimation)
            CheckForAnimation();

        PlayAnimation(animator, fId, FieldTile.PlantSize.Big);

        grownAnimation = false;

        iTween.PunchScale(gameObject, iTween.Hash("y", -0.2f, "time", 1.0f, "easetype", iTween.EaseType.easeOutElastic));

        var particle = GetComponentInChildren<ParticleSystem>();
        if (particle != null)
        {
            var em = particle.emission;
            em.enabled = true;
        }
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);

        unitState = Unit.UnitState.NeedCollect;

        ((EventDrivenCore.IProduct)this).FinishProduct();
    }

    /// <summary>
    /// Middle starts once less than half of grownTime remains; at exactly half (60 of 120) it does
    /// not start yet.
    /// </summary>
    private void CheckForAnimation()
    {
        if (grownTime * 0.5f > workTime)
        {
            PlayAnimation(animator, fId, FieldTile.PlantSize.Middle);
            grownAnimation = true;
        }
    }

    /// <summary>
    /// When isConstruct is false, each output is added to the stock. Non-currency outputs also
    /// report "harvest" to quests (with the amount) and to achievements (as one), under the type of
    /// the first Unit found from the parent down; a failure in these reports is only logged. In
    /// both cases the field then returns to Stay, formulaId[0] "0", crafted 0 and None, plays the
    /// gather particle and is saved.
    /// </summary>
    public override void Collect(bool isConstruct)
    {
        if (!isConstruct)
        {
            foreach (var cropSidAndCount in outSidAndCount)
            {
                int future = cropSidAndCount.Key;
                int count = cropSidAndCount.Value;

                Stock.instance.Add(future, count);

                try
                {
                    if (!Stock.IsCurrency(future))
                    {
                        string barnType = transform.parent.GetComponentInChildren<Unit>().type;
                        QuestManager.instance.CheckAction(barnType, "harvest", future.ToString(), count);

                        AchivementManager.instance.CheckAction(barnType, "harvest", 0, 1);
                    }
                }
                catch
                {
                    Debug.LogError("No pair TYPE-EVENT in quest.json");
                }
            }

            GameServices.GameServiceController.SetLeaderboardProgressIncrement(LeaderboardType.Farm, 1);

            var particle = GetComponentInChildren<ParticleSystem>();
            if (particle != null)
            {
                var em = particle.emission;
                em.enabled = false;
            }
            // Spawns the bonus visuals for the outputs at the field's position.
            Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(outSidAndCount, transform.position, true));
        }

        PlayAnimation(animator, fId, PlantSize.Stay);


        formulaId[0] = "0";

        crafted = 0;
        unitState = Unit.UnitState.None;
        GameObject prefab = ParticleManager.instance.GetParticle(ParticleType.Gather);
        // Uses the gather prefab's own local offset and rotation.
        Vector3 localPos = prefab.transform.localPosition;
        Vector3 euler = prefab.transform.localEulerAngles;
        ParticleManager.instance.GenerateParticle(ParticleType.Gather, transform, localPos, 5, euler);
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    /// <summary>
    /// Ends growth at once; Tick calls it at zero and boosting calls it early. The remaining
    /// workTime is taken out of finishTime and crafted, so a boost with 50 left and crafted 1120
    /// gives 1070, before Product runs. crafted then becomes the current time.
    /// </summary>
    public override void FinishWork()
    {
        Timer.OnTick -= Tick;
        UnixTime.OnServerTimeSync -= RefreshTime;
        finishTime -= workTime;
        crafted -= workTime;
        workTime = 0;
        Product();
        crafted = UnixTime.instance.GetNowTime();
    }

    /// <summary>
    /// Realigns workTime with server time after a sync; for example, crafted 1120 synced at 1065
    /// gives 55. This is skipped in a friend's world.
    /// </summary>
    protected override void RefreshTime()
    {
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
            return;

        workTime = crafted - UnixTime.instance.GetNowTime();
    }

    /// <summary>
    /// In a friend's world only the look is shown, with no timers. The clip is looked up by the
    /// output sid left after parsing each "outs" key in turn, so the last key wins, and an
    /// unparsable last key leaves 0.
    /// </summary>
    private void FriendWorldAnimation(string formulaID)
    {
        if (formulaID == string.Empty || int.Parse(formulaID) == 0)
            return;

        var massOuts = GameData.instance.jsonData["storage"][formulaID]["outs"].Keys;
        foreach (var i in massOuts)
            int.TryParse(i, out outSid);

        animator.SetTrigger("Product");
        PlayAnimation(animator, outSid.ToString(), FieldTile.PlantSize.Middle);
    }

    /// <summary>
    /// Spawns one copy of this field next to it. The grid position is shifted by the footprint:
    /// rotation 1 adds lengthXwidth.x to x, rotation -1 subtracts lengthXwidth.y from y, and any
    /// other rotation leaves it unchanged. For example, (4, 7) with size (2, 3) and rotation 1
    /// gives (6, 7). Setting duplicatedDecor stops it from running again.
    /// </summary>
    public override void CheckForDuplicate()
    {
        ConfirmReplacePanel confirmWindow = ConfirmReplacePanel.Instance;

        if (confirmWindow != null)
        {
            if (!replace.duplicatedDecor)
            {
                Vector2 pos = replace.positionInGrid;
                float x = rotation == 1 ? lengthXwidth.x : 0f;
                float y = rotation == -1 ? -lengthXwidth.y : 0f;
                pos = new Vector2(pos.x + x, pos.y + y);
                Vector2Int posI = new Vector2Int((int)pos.x, (int)pos.y);

                DuplicateController.instance.DuplicateUnit(posI, true, sid, 26, replace.priceCount, rotation);
                replace.isStart = true;
                replace.duplicatedDecor = true;
            }
        }
        else
        {
            Debug.LogError("error_missing_replacePanel");
        }
    }

    /// <summary>
    /// Timer, UnixTime and Hand events are static, so they are unsubscribed here to stop calls into
    /// a destroyed field. The highlight materials and the graph need explicit destruction.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
        Hand.OnDisposeHand -= HighlightFieldOff;
        foreach (Material m in highlightMats)
            Destroy(m);
        highlightMats.Clear();
        if (playableGraph.IsValid())
            playableGraph.Destroy();
    }

    /// <summary>
    /// The three builders differ in the order of search states. Collect lists COLLECTED first,
    /// Craft lists FREE first and attaches OpenShopWindow to its BUSY entry, and Boost lists BUSY
    /// first.
    /// </summary>
    private SearchUnitModule.findUnitArg[] CreateCollectArgs()
    {
        SearchUnitModule.findUnitArg[] args = new SearchUnitModule.findUnitArg[]{
                new SearchUnitModule.findUnitArg(){argEnum = SearchUnitModule.findUnitEnum.COLLECTED, addArg = null, del = null }, 
                new SearchUnitModule.findUnitArg(){argEnum = SearchUnitModule.findUnitEnum.BUSY, addArg = null, del = null }, 
                new SearchUnitModule.findUnitArg(){argEnum = SearchUnitModule.findUnitEnum.FREE, addArg = null, del = null }, 
                new SearchUnitModule.findUnitArg(){argEnum = SearchUnitModule.findUnitEnum.BLOCKED, addArg = null, del = null }};
        return args;
    }

    private SearchUnitModule.findUnitArg[] CreateCraftArgs()
    {
        SearchUnitModule.findUnitArg[] args = new SearchUnitModule.findUnitArg[]{
                new SearchUnitModule.findUnitArg(){argEnum = SearchUnitModule.findUnitEnum.FREE, addArg = null, del = null }, 
                new SearchUnitModule.findUnitArg(){argEnum = SearchUnitModule.findUnitEnum.COLLECTED, addArg = null, del = null }, 
                new SearchUnitModule.findUnitArg(){argEnum = SearchUnitModule.findUnitEnum.BUSY, addArg = null, del = SearchUnitModule.Instance.OpenShopWindow }, 
                new SearchUnitModule.findUnitArg(){argEnum = SearchUnitModule.findUnitEnum.UNFINISHED, addArg = null, del = null }, 
                new SearchUnitModule.findUnitArg(){argEnum = SearchUnitModule.findUnitEnum.BLOCKED, addArg = null, del = null }};
        return args;
    }

    private SearchUnitModule.findUnitArg[] CreateBoostArgs()
    {
        SearchUnitModule.findUnitArg[] args = new SearchUnitModule.findUnitArg[]{
                new SearchUnitModule.findUnitArg(){argEnum = SearchUnitModule.findUnitEnum.BUSY, addArg = null, del = null }, 
                new SearchUnitModule.findUnitArg(){argEnum = SearchUnitModule.findUnitEnum.FREE, addArg = null, del = null }, 
                new SearchUnitModule.findUnitArg(){argEnum = SearchUnitModule.findUnitEnum.COLLECTED, addArg = null, del = null }, 
                new SearchUnitModule.findUnitArg(){argEnum = SearchUnitModule.findUnitEnum.UNFINISHED, addArg = null, del = null }, 
                new SearchUnitModule.findUnitArg(){argEnum = SearchUnitModule.findUnitEnum.BLOCKED, addArg = null, del = null }};
        return args;
    }

    /// <summary>
    /// Picks the state list by the help action type and lets SearchUnitModule choose among the
    /// given sids. It uses the craft list when there is no parameter or the type is not Collect,
    /// Craft or Boost.
    /// </summary>
    public override SearchUnitModule.UnitSearchResult NewFindUnit(List<int> sids, bool needCollect, string targetSid = "", OnHelpParameterNew helpParam = null)
    {
        SearchUnitModule.findUnitArg[] args = null;

        if (helpParam != null)
        {
            switch (helpParam.ActionType)
            {
                case ActionEnum.Collect: args = CreateCollectArgs(); break;
                case ActionEnum.Craft: args = CreateCraftArgs(); break;
                case ActionEnum.Boost: args = CreateBoostArgs(); break;
                default: args = CreateCraftArgs(); break;
            }
        }
        else
        {
            args = CreateCraftArgs();
        }

        SearchUnitModule.UnitSearchResult result = SearchUnitModule.Instance.ChooseUnitBySids(sids, args);
        return result;
    }

    /// <summary>
    /// Swaps each leading renderer to an outline material carrying this field's main texture and
    /// alpha mask. Reading rend.material after assigning outlineMaterial returns a per-renderer
    /// copy, and that copy is textured and recorded for later destruction.
    /// </summary>
    public void HighlightFieldOn()
    {
        Texture texture = GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex");
        Texture alphaMask = GetComponent<Renderer>().sharedMaterial.GetTexture("_AlphaMask");
        foreach (SpriteRenderer rend in unitRenders.TakeWhile(rend => rend.tag != "ConfirmReplaceBar"))
        {
            rend.material = outlineMaterial;
            rend.material.SetTexture("_MainTex", texture);
            rend.material.SetTexture("_AlphaMask", alphaMask);
            highlightMats.Add(rend.material);
        }
        Hand.OnDisposeHand += HighlightFieldOff;
    }

    /// <summary>
    /// Restores the captured material on the same leading renderers, destroys the outline copies
    /// and removes its Hand subscription.
    /// </summary>
    public void HighlightFieldOff()
    {
        foreach (SpriteRenderer rend in unitRenders)
        {
            if (rend.tag == "ConfirmReplaceBar")
                break;
            rend.material = ownMat;
        }
        foreach (Material m in highlightMats)
            Destroy(m);
        highlightMats.Clear();
        Hand.OnDisposeHand -= HighlightFieldOff;
    }

    void EventDrivenCore.IProduct.StartProduct()
    {
        Push(EventDrivenCore.PushTriggers.StartProduct);
    }

    void EventDrivenCore.IProduct.FinishProduct()
    {
        Push(EventDrivenCore.PushTriggers.FinishProduct);
    }

    /// <summary>
    /// Only one graph exists at a time: the old one is destroyed before a new one plays a single
    /// clip on this object's Animator. Stay plays the shared stay clip; other sizes look up the
    /// clip for qid.
    /// </summary>
    public void PlayAnimation(Animator animator, string qid, PlantSize plantSize)
    {
        if (playableGraph.IsValid())
            playableGraph.Destroy();
        playableGraph = PlayableGraph.Create();

        var output = AnimationPlayableOutput.Create(playableGraph, "AnimationOutput", GetComponent<Animator>());

        var hatch = AnimationClipPlayable.Create(playableGraph, plantSize != PlantSize.Stay ? GetFieldAnimationsSet(qid, plantSize) : animationsSet.stayClip);

        output.SetSourcePlayable(hatch);

        playableGraph.Play();
    }

    /// <summary>
    /// Maps Small, Middle and Big to 0, 1 and 2. Stay would give -1, so PlayAnimation never sends
    /// it here. An unknown sid yields null.
    /// </summary>
    private AnimationClip GetFieldAnimationsSet(string qid, PlantSize plantSize) => animationsSet.fieldPrefabs.Where(plant => plant.sid.Equals(qid)).Select(plant => plant.animations[(int)plantSize - 1]).FirstOrDefault();

}

/// <summary>
/// Growth clips for one formula sid, stored as Small, Middle and Big in that order.
/// </summary>
[Serializable]
public class FieldAnimationsSet
{
    private const byte ANIM_COUNT = 3;

    public string sid;
    public AnimationClip[] animations = new AnimationClip[ANIM_COUNT];
}
