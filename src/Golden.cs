/*
 * Runs a unit that repeatedly produces a random treasure. StartWork counts down from the crafted
 * timestamp through Tick, Product rolls the reward from the config's "shake" entry and shows a
 * bonus pickup, and clicking the ready unit collects it and starts the next cycle at once. When
 * the config gives a positive capacity, each collect uses one charge and the last one removes the
 * unit. In a friend's world, loading shows only the friend bonus and starts no timer.
 */
using EventDrivenCore;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class Golden : Unit, IProduct
{
    public bool needAdditional;
    protected int productTime;
    protected int startTime;
    protected int finishTime;

    protected Dictionary<int, int> bonus;
    protected JsonData unitInfo;
    /// <summary>
    /// True when the config has no "capacity" entry or sets it to 0.
    /// </summary>
    protected bool capacityZero;

    public override void Start()
    {
        base.Start();

        unitInfo = GameData.instance.jsonData["storage"][sid];
        type = unitInfo["type"].ToString().ToLower();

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

        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
        {
            CreateFriendBonus();
        }
        else if (!replace.fromShop)
        {
            StartWork(0, crafted, "0");
        }
    }

    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);
        unitState = UnitState.Product;
        ((IProduct)this).StartProduct();
        int unixTime = UnixTime.instance.GetNowTime();
        int timeLeft = 0;
        finishTime = crafted;
        timeLeft = crafted - unixTime;

        // Clamps a past timestamp to 1 s so the product appears on the next ticks. AfterPurchase
        // passes crafted 0, so a new unit produces right away.
        if (timeLeft <= 0)
        {
            timeLeft = 1;
        }

        int productDuration = int.Parse(unitInfo["time"].ToString());
        // startTime is the finish time minus the config duration, the span the speed window shows.
        startTime = finishTime - productDuration;
        cantClick = true;
        productTime = timeLeft;
        UnixTime.OnServerTimeSync += RefreshTime;
        Timer.OnTick += Tick;
    }

    private void Tick()
    {
        if (productTime > 0)
        {
            productTime--;
        }
        else
        {
            UnixTime.OnServerTimeSync -= RefreshTime;
            Timer.OnTick -= Tick;
            Product();
        }
    }

    protected override void Product()
    {
        base.Product();
        unitState = UnitState.NeedCollect;
        ((IProduct)this).FinishProduct();

        // `!this` is Unity's check for a destroyed object. The method also returns when a bonus
        // pickup already exists, so a second reward is not rolled on top of the first.
        if (!this || GetComponentInChildren<BonusItem>() != null)
        {
            return;
        }

        formulaId[0] = "1";
        string shake = unitInfo["shake"].ToString();
        Dictionary<int, int> treasure = Treasures.instance.Generate(shake, needAdditional, Treasures.TreasureType.SIMPLE);
        bonus = new Dictionary<int, int>(treasure);
        GameObject notification = CreateBasicNotification(PrefabsManager.instance.bonusItem);
        notification.GetComponent<BonusItem>().Create(this, int.Parse(sid));
        // The pickup icon shows coins when the reward contains them, otherwise the first reward
        // item. It uses that item's collection sprite when the item's config names one.
        string bonusSid = Sid.Coin.ToString();
        if (!bonus.Keys.Contains(Sid.Coin))
        {
            bonusSid = bonus.First().Key.ToString();
        }
        string collection = GameData.instance.jsonData["storage"][bonusSid]["collection"].ToString();
        if (collection != string.Empty)
        {
            notification.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(collection);
        }
        else
        {
            notification.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(bonusSid);
        }
        BonusItem bonusItem = notification.GetComponent<BonusItem>();
        if (bonusItem != null)
        {
            bonusItem.SetPos(base.gameObject);
        }
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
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
        }
        else
        {
            base.Clicked();
        }
    }

    public override void AfterPurchase()
    {
        AchivementManager.instance.CheckAction(type, "buy", 0, 1);
        StartWork(0, 0, "0");
    }

    public override void OpenWindow()
    {
        if (unitState == UnitState.Product)
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add("startTime", startTime);
            hashtable.Add("finishTime", finishTime);
            WindowManager.instance.AddWindowToQueue<SpeedWindowExtended>(WindowPriority.Low, hashtable);
        }
    }

    public override void Collect(bool isConstruct)
    {
        GetComponentInChildren<BonusItem>().MakeBonus(bonus);
        Stock.instance.AddAll(bonus);
        needCollect = false;
        formulaId[0] = "0";
        int unixTime = UnixTime.instance.GetNowTime();
        // Restarts production immediately, with a full duration counted from now.
        crafted = unixTime + int.Parse(unitInfo["time"].ToString());
        StartWork(0, crafted, "0");

        // Only a positive config capacity limits uses. For example, capacity 3 allows three
        // collects: the first two decrement it to 2 and then 1, and the third removes the unit.
        if (unitInfo.Keys.Contains("capacity") && int.Parse(unitInfo["capacity"].ToString()) > 0)
        {
            if (capacity > 1)
            {
                capacity--;
            }
            else
            {
                // Undoes the subscriptions that the StartWork call above just made, before the
                // unit is removed.
                UnixTime.OnServerTimeSync -= RefreshTime;
                Timer.OnTick -= Tick;
                GetComponent<Collider>().enabled = false;
                WorldManager.instance.DestroyUnit(replace);
                Destroy(this.transform.parent.gameObject, 2f);
                replace.FreeAfterDelete();
            }
        }
    }

    public override void FinishWork()
    {
        // Ends production early: produces the reward at once and sets crafted to now so the saved
        // state matches.
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
        Product();
        int unixTime = UnixTime.instance.GetNowTime();
        productTime = 0;
        crafted = unixTime;
    }

    protected override void RefreshTime()
    {
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
        {
            return;
        }

        int unixTime = UnixTime.instance.GetNowTime();
        // Resyncs the remaining time to the server clock; friend worlds are skipped.
        productTime = crafted - unixTime;
    }

    void IProduct.StartProduct()
    {
        Push(PushTriggers.StartProduct);
    }

    void IProduct.FinishProduct()
    {
        Push(PushTriggers.FinishProduct);
    }

    public override UnitCratedType GetCraftedType()
    {
        return UnitCratedType.Single;
    }
}
