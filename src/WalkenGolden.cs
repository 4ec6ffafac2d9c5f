/*
 * Drives a walking unit that produces a bonus on a timer and then waits to be collected; when its
 * configured capacity runs out, it pays a final treasure and is destroyed. Start reads the unit's
 * storage JSON, starts work outside friend worlds for units not placed from the shop, and
 * schedules random walks. StartWork turns the crafted time into a countdown that Tick decrements
 * and RefreshTime resets on server time sync. At zero, Product switches the unit to NeedCollect
 * and attaches a bonus item. A click then calls Collect, which pays the bonus, restarts work for
 * another cycle and uses up one unit of capacity.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class WalkenGolden : Unit, EventDrivenCore.IProduct
{
    /// <summary>
    /// When true, Start schedules repeated walk attempts.
    /// </summary>
    public bool canWalk;
    Dictionary<int, int> bonus;
    JsonData unitInfo;
    Walk walk;
    /// <summary>
    /// Seconds left until Product runs; Tick counts it down and RefreshTime resets it.
    /// </summary>
    int productTime;
    int startTime, finishTime;
    /// <summary>
    /// True when the storage JSON has no capacity key or a capacity of 0; Collect then skips
    /// decrementing capacity.
    /// </summary>
    bool capacityZero;

    public override void Start()
    {
        base.Start();
        walk = GetComponent<Walk>();

        if (walk != null)
        {
            walk.walkCenter = replace.positionInGrid;
        }

        unitInfo = GameData.instance.jsonData["storage"][sid];
        type = unitInfo["type"].ToString().ToLower();

        // Units placed from the shop are skipped here, because AfterPurchase starts their work.
        if (WorldManager.instance.worldState != WorldState.FRIEND_WORLD && !replace.fromShop)
        {
            StartWork(0, crafted, "0");
        }

        if (canWalk)
        {
            StartCoroutine(StartWalk());
        }

        // Only shop placements take capacity from the JSON; other units keep their existing
        // capacity value.
        if (unitInfo.Keys.Contains("capacity"))
        {
            if (replace.fromShop)
            {
                capacity = int.Parse(unitInfo["capacity"].ToString());
            }

            capacityZero = int.Parse(unitInfo["capacity"].ToString()) == 0;
        }
        else
        {
            capacityZero = true;
        }
    }

    /// <summary>
    /// Runs once per timer tick while subscribed. When productTime is no longer positive, it
    /// produces and removes both handlers so production happens once per cycle.
    /// </summary>
    void Tick()
    {
        if (productTime > 0)
        {
            productTime--;
        }
        else
        {
            Product();
            UnixTime.OnServerTimeSync -= RefreshTime;
            Timer.OnTick -= Tick;
        }
    }

    public override void OnHelp(object param)
    {
        base.OnHelp(param);
        Clicked();
    }

    public override void Clicked()
    {
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
        {
            GuestClicked();
            return;
        }

        if (unitState == UnitState.NeedCollect)
        {
            Collect(false);
            return;
        }

        base.Clicked();
    }

    public override void OpenWindow()
    {
        // Opens no speed-up window when capacity is used up but the JSON capacity is positive, or
        // when finishTime is before startTime.
        if ((capacity <= 0 && unitInfo.Keys.Contains("capacity") && int.Parse(unitInfo["capacity"].ToString()) > 0) || finishTime - startTime < 0) return;

        if (unitState == UnitState.Product)
        {
            WindowManager.instance.helper.OpenSpeedWindowExtended(startTime, finishTime);
        }
    }

    /// <summary>
    /// Waits 10 to 15 seconds, then walks if the walker is idle and the unit is not a shop
    /// placement. It then starts itself again, so walk attempts keep repeating.
    /// </summary>
    public IEnumerator StartWalk()
    {
        float rndTime = UnityEngine.Random.Range(10f, 15f);
        yield return new WaitForSeconds(rndTime);

        if (walk != null)
        {
            if (!walk.walkStoped && !walk.IsWalked && !replace.fromShop)
            {
                walk.StartWalk();
            }
        }

        StartCoroutine(StartWalk());
    }

    /// <summary>
    /// The countdown is at least 1 second. For example, crafted 1000 with now 1005 gives t = -5,
    /// which is clamped to 1, so Product runs on the second tick. startTime is finishTime minus the
    /// JSON time and feeds the speed-up window.
    /// </summary>
    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);

        unitState = UnitState.Product;
        ((EventDrivenCore.IProduct)this).StartProduct();

        int now = UnixTime.instance.GetNowTime();

        finishTime = crafted;
        int t = crafted - now;

        if (t <= 0)
        {
            t = 1;
        }

        int getTime = int.Parse(unitInfo["time"].ToString());
        startTime = finishTime - getTime;

        cantClick = true;

        productTime = t;
        // Tick, FinishWork and the last-capacity branch of Collect remove these handlers again.
        UnixTime.OnServerTimeSync += RefreshTime;
        Timer.OnTick += Tick;
    }

    /// <summary>
    /// When capacity is used up but the JSON capacity is positive, nothing is produced and the
    /// state does not change.
    /// </summary>
    protected override void Product()
    {
        if (capacity <= 0 && unitInfo.Keys.Contains("capacity") && int.Parse(unitInfo["capacity"].ToString()) > 0)
        {
            return;
        }

        base.Product();
        unitState = UnitState.NeedCollect;
        ((EventDrivenCore.IProduct)this).FinishProduct();

        //если уже есть бонус то выход
        if (GetComponentInChildren<BonusItem>() != null)
        {
            return;
        }

        // Set to "1" while a bonus is pending; Collect sets it back to "0".
        formulaId[0] = "1";

        string sn = unitInfo["shake"].ToString();
        bonus = new Dictionary<int, int>(Treasures.instance.Generate(sn));

        GameObject BonusObject = CreateBasicNotification(PrefabsManager.instance.bonusItem);

        BonusItem bItem;
        BonusObject.GetComponent<BonusItem>().Create(this, int.Parse(sid));

        // Keeps the last key of the generated bonus. That item's collection name picks the sprite
        // if it is non-empty; otherwise the item id does.
        int bonusId = 0;
        foreach (KeyValuePair<int, int> b in bonus)
        {
            bonusId = b.Key;
        }

        string collection = GameData.instance.jsonData["storage"][bonusId.ToString()]["collection"].ToString();

        BonusObject.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(collection != string.Empty ? GameData.instance.jsonData["storage"][bonusId.ToString()]["collection"].ToString() : bonusId.ToString());

        bItem = BonusObject.GetComponent<BonusItem>();

        if (bItem != null) bItem.SetPos(gameObject);
    }

    /// <summary>
    /// Unsubscribes first so Tick cannot call Product a second time, then produces at once and
    /// marks crafted as now.
    /// </summary>
    public override void FinishWork()
    {
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
        Product();

        int now = UnixTime.instance.GetNowTime();
        productTime = 0;
        crafted = now;
    }

    /// <summary>
    /// Recomputes the countdown from crafted and the synced clock, and does nothing in friend
    /// worlds. A negative result makes the next Tick produce at once.
    /// </summary>
    protected override void RefreshTime()
    {
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
        {
            return;
        }

        int now = UnixTime.instance.GetNowTime();
        int newCrafted = crafted - now;

        productTime = newCrafted;
    }

    /// <summary>
    /// Crafted 0 lies in the past, so the countdown clamps to 1 and a bought unit produces on the
    /// second tick.
    /// </summary>
    public override void AfterPurchase()
    {
        StartWork(0, 0, "0");
    }

    /// <summary>
    /// Pays the pending bonus and schedules the next cycle one JSON time span from now. It needs a
    /// BonusItem child, which Product creates.
    /// </summary>
    public override void Collect(bool isConstruct)
    {
        GetComponentInChildren<BonusItem>().MakeBonus(bonus);
        Stock.instance.AddAll(bonus);
        formulaId[0] = "0";

        int now = UnixTime.instance.GetNowTime();
        crafted = now + int.Parse(unitInfo["time"].ToString());

        StartWork(0, crafted, "0");

        // Capacity of 1 or less, with a positive JSON capacity, makes this the last collection.
        // The restarted timer is cancelled, the collider is disabled, a final treasure is stocked
        // and shown, and the unit is removed and then destroyed two seconds later. For example, a
        // JSON capacity of 3 allows collections at 3 and 2, and the last at 1.
        if (capacity <= 1 && unitInfo.Keys.Contains("capacity") && int.Parse(unitInfo["capacity"].ToString()) > 0)
        {
            UnixTime.OnServerTimeSync -= RefreshTime;
            Timer.OnTick -= Tick;
            string treasureLand = unitInfo["treasure"].ToString();
            GetComponent<Collider>().enabled = false;
            Dictionary<int, int> tr = new Dictionary<int, int>(Treasures.instance.Generate(treasureLand));
            Stock.instance.AddAll(tr);
            Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(tr, transform.position + new Vector3(0, 1f, 0), true));
            WorldManager.instance.DestroyUnit(replace);
            Destroy(transform.parent.gameObject, 2f);
        }
        else
        {
            if (capacityZero)
            {
                return;
            }
            if (capacity > 0)
            {
                capacity--;
            }
        }
    }

    /// <summary>
    /// These interface methods only push the matching trigger; StartWork and Product call them
    /// through casts.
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
