/*
 * Runs a building that is constructed in stages and then produces a treasure reward on a repeating
 * timer. After all units load, a saved formula is resumed: formula "0" with an upgrade timestamp
 * starts an upgrade countdown, and any other formula starts production ending at the crafted
 * timestamp. Both paths count _workTime down once per timer tick and recompute it after a server
 * time sync. When it is done, FinishWork moves the unit to NeedCollect, and a finished production
 * also rolls bonusData and shows a bonus item. Collecting the last construction stage or a product
 * restarts production for the configured time, so the cycle repeats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class Tribute : Unit
{
    public string unitName;
    public int productTime;
    private SpriteRenderer spriteRenderer;
    bool helpFromQuest = false;

    /// <summary>
    /// Seconds left in the current upgrade or production.
    /// </summary>
    private int _workTime;

    /// <summary>
    /// Start and finish timestamps, shown by the speed windows.
    /// </summary>
    private int _startTime;
    private int _finishTime;
    /// <summary>
    /// Sprite height in pixels, used to place the confirm object; LazySampleUpdate refreshes it.
    /// </summary>
    private float _spriteHeight = 0;
    GameObject _material;
    Animator _animator;
    JsonData unitInfo;

    /// <summary>
    /// Reward map rolled by CreateBonusData and added to Stock on collection.
    /// </summary>
    Dictionary<int, int> bonusData;

    BonusItem _bonusItem;

    public void Awake()
    {
        // Awake runs before Start, so the animator is ready when Start sets its level.
        _animator = GetComponent<Animator>();
    }

    bool IsBuilded { get { return unitLevel >= openProductLevel; } }

    public override void Start()
    {
        base.Start();
        
        _spriteHeight = GetComponent<SpriteRenderer>().sprite.rect.height;

        unitInfo = GameData.instance.jsonData["storage"][sid];
        type = unitInfo["type"].ToString().ToLower();
        spriteRenderer = GetComponent<SpriteRenderer>();
        _animator.SetInteger("Level", unitLevel);
        // A trigger stays set until the animator uses it, so a leftover Ready is cleared before
        // Product is set.
        _animator.ResetTrigger("Ready");
        _animator.SetTrigger("Product");
        replace.oldSortingLayerName = spriteRenderer.sortingLayerName;
        openProductLevel = unitInfo["devel"]["obj"].Count;

        if(!replace.fromShop)
        {
            if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
            {
                // In a friend's world a built unit gets a guest bonus and a freshly rolled reward.
                if (unitLevel >= openProductLevel)
                {
                    CreateFriendBonus();
                    CreateBonusData();
                }
            }
            else
            {
                UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
            }
            // Unbuilt units show the build notification in either world.
            if (!IsBuilded)
                CreateNotification(type);
        }
    }

    void StartWorkOnAllUnitsLoad()
    {
        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;

        if (String.IsNullOrEmpty(formulaId[0]))
            return;

        StartWork(upgrade, crafted, formulaId[0]);
        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
    }

	public override void AfterPurchase()
    {
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("x", transform.position.x,
                                                          "y", transform.parent.transform.position.y - 2f,
                                                          "time", 2f));
        // Clicked runs even for a unit that is already built; only unbuilt units go on to get the
        // notification and the sprite polling.
        Clicked();

        if (IsBuilded)
            return;

        CreateNotification(type);
        // Polls the sprite for up to one second in case its height changes after purchase, and
        // repositions the notification when it does.
        StartCoroutine(LazySampleUpdate());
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

    public override void OpenWindow()
    {
        switch (unitState)
        {
            case UnitState.Product:
                WindowManager.instance.AddWindowToQueue<SpeedWindowExtended>(WindowPriority.Low, new System.Collections.Hashtable()
            {
                {"startTime", _startTime},
                {"finishTime", _finishTime}
            });
               
                break;

            case UnitState.Upgrade:
               
                WindowManager.instance.helper.OpenSpeedWindow(_startTime, _finishTime);
               
                break;
            default:
                // An idle unit that is fully built opens no window.
                if (unitLevel >= openProductLevel)
                    return;

                System.Collections.Hashtable constructParams = new System.Collections.Hashtable()
                {
                    {"data", unitInfo["devel"]},
                    {"currentUnit", this}
                };

                WindowManager.instance.AddWindowToQueue<ConstructWindow>(WindowPriority.Normal, constructParams);
                break;
        }
    }

    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);

        // Formula "0" with no upgrade timestamp returns early and does not persist the unit.
        if (fId == "0")
        {
            if (upgrade != 0)
                StartUpgrade();
            else
                return;
        }
        else
            StartProduct();

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    void Tick()
    {
        // Once the counter reaches zero, every further tick calls FinishWork.
        if (_workTime > 0)
        {
            _workTime--;
        }
        else
        {
            FinishWork();
        }
    }

    protected override void RefreshTime()
    {
        // Guests in a friend's world keep their current countdown.
        if(WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
        {
            return;
        }

        // Recomputes the remainder from the finish timestamp, so drift between local ticks and
        // server time is corrected.
        _workTime = _finishTime - UnixTime.instance.GetNowTime();
    }

    private void StartProduct()
    {
        unitState = UnitState.Product;
        _animator.SetTrigger("Product");
        // crafted is the finish timestamp. Example: crafted 5000 and a config time of 600 give a
        // start of 4400; if now is 4800, 200 seconds remain. A negative remainder is not clamped,
        // and Tick treats it as done on its next call.
        _finishTime = crafted;
        _startTime = _finishTime - Int32.Parse(unitInfo["time"].ToString());
        _workTime = _finishTime - UnixTime.instance.GetNowTime();
        
        UnixTime.OnServerTimeSync += RefreshTime;
        SubscribeTimer(true, Tick);
    }

    private void StartUpgrade()
    {
        unitState = UnitState.Upgrade;
        _finishTime = upgrade;
        _workTime = upgrade - UnixTime.instance.GetNowTime();
        // A past-due upgrade is clamped to 0 and completes at the end of this method.
        if (_workTime <= 0)
            _workTime = 0;
        else
        {
            // The top panel refreshes only while the upgrade still runs and this level's config
            // has a worker entry.
            if (unitInfo["devel"]["obj"][unitLevel].Keys.Contains(WorkersModel.Worker.ToString()))
                TopPanelBridge.UIPanel.Refresh();
        }

        // A missing or unparseable duration for this level is logged and leaves _startTime
        // unchanged; the upgrade still proceeds.
        try
        {
            _startTime = _finishTime - Int32.Parse(unitInfo["devel"]["req"][unitLevel]["t"].ToString());
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        
        if (upgrade != 0)
        {
            var allUnitsObject = Instantiate(PrefabsManager.instance.constructConfirm, Vector3.zero, Quaternion.identity) as GameObject;
            allUnitsObject.transform.parent = transform;

            // Places the confirm object at 90% of the sprite's pixel height, scaled by 0.01.
            var spriteHeight = _spriteHeight * 0.01f * 0.9f;

            allUnitsObject.transform.localPosition = new Vector3(0, spriteHeight, 0);
            allUnitsObject.transform.localEulerAngles = Vector3.zero;

            var constructNotification = allUnitsObject.GetComponent<ConstructConfirm>();
            constructNotification.Initialization(_workTime);
            HideNotification();
            formulaId[0] = "0";
            constructNotification.SetPos(gameObject);         
        }

        UnixTime.OnServerTimeSync += RefreshTime;
        SubscribeTimer(true, Tick);
        // An upgrade that is already done finishes now instead of waiting for a tick.
        if (_workTime == 0)
            FinishWork();
    }

    void OnEndUpgrade()
    {
        SoundManager.Instance.PlaySingle("FinishBuilding");
        UnixTime.OnServerTimeSync -= RefreshTime;
        SubscribeTimer(false, Tick);

        TopPanelBridge.UIPanel.Refresh();
        unitState = UnitState.NeedCollect;
    }

    void OnEndProduct()
    {
        _animator.SetTrigger("Ready");
        UnixTime.OnServerTimeSync -= RefreshTime;
        SubscribeTimer(false, Tick);

        TopPanelBridge.UIPanel.Refresh();
        unitState = UnitState.NeedCollect;
        // Both timestamps are cleared once the product is ready.
        crafted = 0;
        upgrade = 0;
        CreateBonusData();
        InstantiateBonusItem();

       WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    void CreateBonusData()
    {
        var treasure = unitInfo["treasure"].ToString();
        bonusData = new Dictionary<int, int>(Treasures.instance.Generate(treasure, false, Treasures.TreasureType.SIMPLE));
    }

    void InstantiateBonusItem()
    {
        // The bonus item shows key 26 when the roll contains it, otherwise the first key; First
        // throws if the roll is empty.
        var key = 26;
        var hasFriendship = bonusData.Keys.Contains(key);

        if (!hasFriendship)
            key = bonusData.Keys.First();

        var allUnitsObject = CreateBasicNotification(PrefabsManager.instance.bonusItem);

        allUnitsObject.GetComponent<BonusItem>().Create(this, key);
    }

    public override void Collect(bool isConstruct = true)
    {
        // A built unit collects its product; an unbuilt one completes a construction stage.
        if (IsBuilded)
            CollectProduction();
        else
            CollectUpgrade();

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    IEnumerator LazySampleUpdate()
    {
        // Up to 10 checks, 0.1 seconds apart.
        int maxTicksCount = 10;
        var buildingSprite = GetComponent<SpriteRenderer>();

        float firstSpriteHeight = _spriteHeight;

        while (maxTicksCount > 0)
        {
            yield return new WaitForSeconds(0.1f);
            maxTicksCount--;

            _spriteHeight = buildingSprite.sprite.rect.height;

            if (firstSpriteHeight != _spriteHeight)
            {
                NotificationSample notification = GetComponentInChildren<NotificationSample>();

                if (notification)
                    notification.SetPos(gameObject);

                break;
            }
        }
    }

    void CollectUpgrade()
    {
        // Removes the progress object left by StartUpgrade.
        var somePower = GetComponentInChildren<ConstructConfirm>();
        if (somePower != null)
            Destroy(somePower.gameObject);

        ParticleManager.instance.GenerateConstructParticle(transform);
        unitState = UnitState.None;
        upgrade = 0;
        crafted = 0;
        unitLevel++;
        // The reward is looked up for the level just reached.
        ConstructConfirm.GetReward(gameObject, unitInfo, unitLevel);
        _animator.SetInteger("Level", unitLevel);

        // More stages remain: the unit goes back to idle with the build notification.
        if (unitLevel < openProductLevel)
        {
            CreateNotification(type);
            formulaId[0] = "0";
            return;
        }

        HideNotification();
        // The final stage starts production at once. Example: a config time of 600 makes the
        // product ready 600 seconds from now.
        int time = Int32.Parse(unitInfo["time"].ToString());
        int crafted1 = time + UnixTime.instance.GetNowTime();

        formulaId[0] = "1";

        StartWork(0, crafted1, "1");
    }

    void CollectProduction()
    {
        QuestManager.instance.CheckAction(type, "storage", sid, 1);

        // Expects the bonus item created by InstantiateBonusItem to be present among the children.
        GetComponentInChildren<BonusItem>().MakeBonus(bonusData);
        Stock.instance.AddAll(bonusData);

        int time = Int32.Parse(unitInfo["time"].ToString());
        int crafted = time + UnixTime.instance.GetNowTime();

        // Collecting a product starts the next production cycle right away.
        StartWork(0, crafted, "1");
    }

    public override void FinishWork()
    {
        switch (unitState)
        {
            case UnitState.Upgrade:
                OnEndUpgrade();
                // Records the completion time in upgrade after the state has changed.
                upgrade = UnixTime.instance.GetNowTime();
                if(GetComponentInChildren<ConstructConfirm>())
                {
                    GetComponentInChildren<ConstructConfirm>().CompleteProduct();
                }
                break;
            case UnitState.Product:
                OnEndProduct();
                break;
        }

        // Timer and sync handlers are released whichever state finished.
        UnixTime.OnServerTimeSync -= RefreshTime;
        SubscribeTimer(false, Tick);
    }

    public override void OnHelp(object param)
    {
        // A pending collection is first passed to the child Cloud as a mouse release.
        if (needCollect)
        {
            GetComponentInChildren<Cloud>().MouseUp();
        }
        base.OnHelp(param);
        helpFromQuest = true;
            Clicked();
    }

    /// <summary>
    /// Same flow as Clicked, exposed as a public method that does not override.
    /// </summary>
    public void Click()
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

    public override void DeleteUnit()
    {
        base.DeleteUnit();

        // A pending result is collected before the timer handlers are released and the component
        // is disabled.
        if(unitState == UnitState.NeedCollect)
        {
            Collect(false);
        }
        UnixTime.OnServerTimeSync -= RefreshTime;
        SubscribeTimer(false, Tick);
        enabled = false;
    }
}
