/*
 * Runs a trade port building that is built level by level and opens trading once complete. Start
 * reads the config and sets the animator level. A finished port in a friend's world shows a guest
 * bonus; other non-shop ports wait for all units to load and then resume saved work. StartWork
 * loads trade orders, and a saved formula "0" with a non-zero upgrade completes the stage at once
 * by switching to NeedCollect and placing a confirm object. Collecting raises the level; the port
 * then either shows the next build notification or, once complete and the user level is high
 * enough, shows ships.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;

public class TradePort : Unit
{
    /// <summary>
    /// Cached in Start and fed the level so the building's look follows unitLevel.
    /// </summary>
    Animator _animator;
    JsonData unitInfo;
    /// <summary>
    /// Sprite height in pixels, used to place the confirm object.
    /// </summary>
    float _spriteHeight;

    /// <summary>
    /// Holds the bonus object created by ShowShipArrived.
    /// </summary>
    public GameObject switchReadyMaterial;

    public override void Start()
    {
        base.Start();

        unitInfo = GameData.instance.jsonData["storage"][sid];
        replace.oldSortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
        // The number of construction entries is the level at which the port counts as built.
        openProductLevel = unitInfo["devel"]["obj"].Count;

        if (!replace.fromShop)
        {
            if(WorldManager.instance.worldState == WorldState.FRIEND_WORLD && unitLevel >= openProductLevel)
            {
                CreateFriendBonus();
            }
            else
            {
                UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
            }
        }

        type = unitInfo["type"].ToString().ToLower();
        _animator = GetComponent<Animator>();
        _animator.SetInteger("Level", unitLevel);
        unitState = UnitState.None;

        // IsLowLevel also queues a level-too-low window when it returns true, so this check can
        // open that window during load.
        if (IsBuilded && !IsLowLevel())
            TradeOrderManager.instance.ShowShipsOnWater(false);
    }

    /// <summary>
    /// Example: three construction entries make the port built at level 3.
    /// </summary>
    bool IsBuilded { get { return unitLevel >= openProductLevel; } }

    void StartWorkOnAllUnitsLoad()
    {
        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;

        if (String.IsNullOrEmpty(formulaId[0]))
            return;

        StartWork(upgrade, crafted, formulaId[0]);
    }

    public override void AfterPurchase()
    {
        if (!IsBuilded)
            CreateNotification(type);
        base.AfterPurchase();
    }

    public override void Clicked()
    {
        base.Clicked();

        // base.Clicked runs before this check, so guests get it as well.
        if (WorldManager.instance.IsFriendWorld)
        {
            GuestClicked();
            return;
        }

        // IsLowLevel runs only for a built port, because && short-circuits.
        if (IsBuilded && !IsLowLevel())
        {
            // A TradingPortWindowUnitTest on the same object replaces the trading window.
            TradingPortWindowUnitTest window = GetComponent<TradingPortWindowUnitTest>();

            if (window != null)
            {
                window.StartTest();
            }
            else
            {
                WindowManager.instance.AddWindowToQueue<TradingPortWindow>();
            }
        }
        else if (unitState == UnitState.NeedCollect)
        {
            // This class's Collect ignores its argument.
            Collect(false);         
        }
    }

    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);

        // Orders are loaded on every StartWork, not only when an upgrade is pending.
        TradeOrderManager.instance.LoadOrders();
        // There is no countdown here: a saved upgrade with formula "0" is treated as already
        // finished.
        if (fId == "0" && upgrade != 0)
            Upgrade();
    }

    protected override void Upgrade()
    {
        SoundManager.Instance.PlaySingle("FinishBuilding");
        unitState = UnitState.NeedCollect;
        CreateConfirmNotification();
    }

    public override void Collect(bool isConstruct = true)
    {
        unitLevel++;
        

        ParticleManager.instance.GenerateConstructParticle(transform);
        // Empties the formula list instead of setting an entry to "0".
        formulaId.Clear();
        unitState = UnitState.None;
        _animator.SetInteger("Level", unitLevel);
        // The reward is looked up for the level just reached.
        ConstructConfirm.GetReward(gameObject, unitInfo, unitLevel);

        if (!IsBuilded)
            CreateNotification(type);
        else
        {
            HideNotification();
            if(!IsLowLevel())
                TradeOrderManager.instance.ShowShipsOnWater(false);
        }

        QuestManager.instance.CheckAction("upgrade", type, sid, 1);
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    bool IsLowLevel()
    {
        // The minimum level comes from the first ship entry in config order.
        var minKey = GameData.instance.jsonData["ships"].Keys.First();
        var minLevel = int.Parse(GameData.instance.jsonData["ships"][minKey]["minLevel"].ToString());

        if (User.instance.userLevel >= minLevel)
            return false;

        // sid is parsed as an integer for the window, so a non-numeric sid throws here.
        WindowManager.instance.helper.OpenSimpleWindow(int.Parse(sid),
            WindowPriority.Normal, null, SimpleWindowType.LevelLow);
        return true;
    }

    void CreateConfirmNotification()
    {
        _spriteHeight = GetComponent<SpriteRenderer>().sprite.rect.height;

        var allUnitsObject = Instantiate(PrefabsManager.instance.constructConfirm, Vector3.zero, Quaternion.identity) as GameObject;

        // The cast yields null if the prefab is not a GameObject, and then nothing is placed.
        if (allUnitsObject == null)
            return;

        allUnitsObject.transform.parent = transform;

        // Places the object at 90% of the sprite's pixel height, scaled by 0.01.
        var spriteHeight = _spriteHeight * 0.01f * 0.9f;

        allUnitsObject.transform.localPosition = new Vector3(0, spriteHeight, 0);
        allUnitsObject.transform.localEulerAngles = Vector3.zero;

        var constructNotification = allUnitsObject.GetComponent<ConstructConfirm>();
        // Zero time left, so the confirm object starts out complete.
        constructNotification.Initialization(0);
        HideNotification();
        formulaId[0] = "0";
        constructNotification.SetPos(gameObject);
    }

    public void ShowShipArrived()
    {
        // Creates a bonus item only when none exists among the children, so repeated arrivals
        // don't stack items.
        if (!GetComponentInChildren<BonusItem>())
        {
            switchReadyMaterial = CreateBasicNotification(PrefabsManager.instance.bonusItem);
            switchReadyMaterial.GetComponent<BonusItem>().Create(this,1159);
            return;
        }
    }

    public override
    void OpenWindow()
    {
        // A built port has no construction window.
        if (IsBuilded)
            return;

        var constructParams = new System.Collections.Hashtable
        {
            {"data", GameData.instance.jsonData["storage"][sid]["devel"]},
            {"currentUnit", this}
        };
        WindowManager.instance.AddWindowToQueue<ConstructWindow>
            (WindowPriority.Low, constructParams);
    }

    public override
    void OnHelp(object param)
    {
        base.OnHelp(param);
        Clicked();
    }
}
