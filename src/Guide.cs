/*
 * Runs a building that is constructed through timed upgrade levels. Once built, it produces a
 * treasure on a timer and, when clicked, sends the player to another territory. The number of
 * levels comes from the config's "devel" "obj" list. Each upgrade or production run goes through
 * StartWork, counts down in Tick against the timestamp held in upgrade, and ends in FinishWork,
 * which leaves the unit waiting for a click. Collect then either raises the level or pays out the
 * bonus and restarts production.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using System.Collections;

public class Guide : Unit {
    [SerializeField]
    Animator _animator;

    JsonData unitInfo;
    int _workTime;
    int _startTime;
    int _finishTime;
    string destination = "1450"; // sid локации для перемещения игрока
    private SpriteRenderer spriteRenderer;
    private Dictionary<int, int> bonusData;
    private BonusItem _bonusItem;

    /// <summary>
    /// Built once the level reaches the number of construction stages in the config.
    /// </summary>
    private bool IsBuilded { get { return unitLevel >= openProductLevel; } }

    void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public override void Start()
    {
        base.Start();
        unitInfo = GameData.instance.jsonData["storage"][sid];
        type = unitInfo["type"].ToString().ToLower();
        spriteRenderer = GetComponent<SpriteRenderer>();
        _animator.SetInteger("Level", unitLevel);

        replace.oldSortingLayerName = spriteRenderer.sortingLayerName;

        // For example, three entries under "devel" "obj" mean levels 0 to 2 are still under
        // construction and level 3 is built.
        openProductLevel = unitInfo["devel"]["obj"].Count;

        if (!replace.fromShop)
        {

            if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
            {
                if (unitLevel >= openProductLevel)
                {
                    CreateFriendBonus();
                }
            }
            else
            {
                UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
            }
        }

        // Shows the construction notification while levels remain.
        if (!IsBuilded)
        {
            CreateNotification(type, 0);
        }
    }

    private void StartWorkOnAllUnitsLoad()
    {
        // No saved formula means nothing to resume, and in that case the handler stays subscribed.
        if (string.IsNullOrEmpty(formulaId[0]))
        {
            return;
        }

        // A saved formula of "0" means an upgrade was in progress.
        if (unitData.formulaId[0] == "0")
        {
            StartUpgrade();
        }

        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
    }

    public override void AfterPurchase()
    {
        if (unitLevel < openProductLevel)
        {
            CreateNotification(type, 0);
        }

        base.AfterPurchase();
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
        if (unitState == UnitState.Upgrade)
        {
            WindowManager.instance.helper.OpenSpeedWindow(_startTime, _finishTime);
        }
        else if (unitLevel >= openProductLevel)
        {
            TravelManager.instance.LoadTerritory(destination);
        }
        else
        {
            // Below the build level, opens the construction window with the stage data and this
            // unit.
            Hashtable dictionary = new Hashtable(){
				{            
                    "data",
                    unitInfo["devel"]
                },
                {
                    "currentUnit",
                    this
                }
            };
            WindowManager.instance.AddWindowToQueue<ConstructWindow>(WindowPriority.Normal, dictionary);
        }
    }

    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);

        // Formula "0" starts an upgrade and any other formula starts production; both paths count
        // down to the timestamp passed in as upgrade.
        if (fId == "0")
        {
            this.upgrade = upgrade;
            this.crafted = crafted;
            formulaId[0] = fId;
            StartUpgrade();
            return;
        }
        else
        {
            this.upgrade = upgrade;
            this.crafted = crafted;
            StartProduct();
            return;
        }
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnixTime.OnServerTimeSync -= this.RefreshTime;
        Timer.OnTick -= this.Tick;
    }

    private void Tick()
    {
        if (this._workTime > 0)
        {
            this._workTime--;
        }
        else
        {
            this.FinishWork();
        }
    }
    protected override void RefreshTime()
    {
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
        {
            return;
        }

        // Resyncs to the server clock; the finish time for both upgrade and production is held in
        // upgrade.
        this._workTime = this.upgrade - UnixTime.instance.GetNowTime();
    }

    private void StartProduct()
    {
        this.unitState = UnitState.Product;
        this._finishTime = upgrade;
        this._workTime = upgrade - UnixTime.instance.GetNowTime();
        UnixTime.OnServerTimeSync += this.RefreshTime;
        Timer.OnTick += this.Tick;
    }

    #region upgrade
    private void StartUpgrade()
    {
        this.unitState = UnitState.Upgrade;
        this._finishTime = upgrade;
        this._workTime = upgrade - UnixTime.instance.GetNowTime();

        // A finished upgrade is clamped to 0 and completed at the end of this method. A running
        // upgrade refreshes the top panel when the current stage uses a worker.
        if (this._workTime <= 0)
        {
            this._workTime = 0;
        }
        else if (this.unitInfo["devel"]["obj"][this.unitLevel].Keys.Contains(WorkersModel.Worker.ToString()))
        {
            TopPanelBridge.UIPanel.Refresh();
        }
        // A missing or unreadable stage duration is logged and leaves _startTime unchanged instead
        // of stopping the upgrade.
        try
        {
            this._startTime = this._finishTime - int.Parse(this.unitInfo["devel"]["req"][this.unitLevel]["t"].ToString());
        }
        catch (System.Exception exception)
        {
            Debug.LogException(exception);
        }
        // With a real finish time, replaces the notification with a construction timer placed
        // sprite height × 0.009 above the building.
        if (this.upgrade != 0)
        {
            GameObject @object = Instantiate(PrefabsManager.instance.constructConfirm, Vector3.zero, Quaternion.identity);
            @object.transform.parent = base.transform;
            float offsetY = this.spriteRenderer.sprite.rect.height * 0.01f * 0.9f;
            @object.transform.localPosition = new Vector3(0f, offsetY, 0f);
            @object.transform.localEulerAngles = Vector3.zero;
            @object.GetComponent<ConstructConfirm>().Initialization(this._workTime);
            this.HideNotification();
        }
        UnixTime.OnServerTimeSync += this.RefreshTime;
        Timer.OnTick += this.Tick;
        // An upgrade that is already over completes straight away, which also removes the
        // subscriptions just made.
        if (this._workTime == 0)
        {
            this.FinishWork();
        }
    }

    private void OnEndUpgrade()
    {
        UnixTime.OnServerTimeSync -= this.RefreshTime;
        Timer.OnTick -= this.Tick;
        TopPanelBridge.UIPanel.Refresh();
        this.unitState = UnitState.NeedCollect;
    }

    #endregion

    #region production

    private void OnEndProduct()
    {
        UnixTime.OnServerTimeSync -= this.RefreshTime;
        Timer.OnTick -= this.Tick;
        TopPanelBridge.UIPanel.Refresh();

        this.unitState = UnitState.NeedCollect;
        // Formula "1" records that a reward is waiting to be collected.
        this.formulaId[0] = "1";
        CreateBonusData();
        this.InstantiateBonusItem();
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    #endregion

    private void CreateBonusData()
    {
        string shake = this.unitInfo["treasure"].ToString();

        // Rolls the reward from the config's "treasure" entry only when none is pending.
        if (this.bonusData == null) // если вдруг кто-то сделает Clicked после окончания производства, но до создания BonusItem
        {
            this.bonusData = new Dictionary<int, int>(Treasures.instance.Generate(shake));
        }
    }

    private void InstantiateBonusItem()
    {
        GameObject @object = CreateBasicNotification(PrefabsManager.instance.bonusItem);
        this._bonusItem = @object.GetComponent<BonusItem>();
        this._bonusItem.Create(this, int.Parse(sid));

        int _firstUnitKey = 0;

        // Leaves the last reward key, which picks the pickup icon and its collection sprite.
        foreach (KeyValuePair<int, int> item in this.bonusData)
        {
            _firstUnitKey = item.Key;
        }

        string collection = GameData.instance.jsonData["storage"][_firstUnitKey.ToString()]["collection"].ToString();

        if (collection != string.Empty)
        {
            this._bonusItem.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(collection);
        }
        else
        {
            this._bonusItem.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(_firstUnitKey.ToString());
        }

        this._bonusItem.SetPos(gameObject);
    }

    #region collect

    public override void Collect(bool isConstruct)
    {
        if (!IsBuilded)
        {
            CollectUpgrade();
        }
        else
        {
            CollectProduction();
        }
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    /// <summary>
    /// Removes the construction timer, clears the formula and timestamps, and raises the level.
    /// Reaching openProductLevel makes IsBuilded true and hides the notification.
    /// </summary>
    private void CollectUpgrade()
    {
        Destroy(this.GetComponentInChildren<ConstructConfirm>().gameObject);
        ParticleManager.instance.GenerateConstructParticle(transform);

        unitState = UnitState.None;
        formulaId.Clear();
        upgrade = 0;
        crafted = 0;
        ++unitLevel;
        _animator.SetInteger("Level", unitLevel);

        if (unitLevel < openProductLevel)
        {
            CreateNotification(type, 0);
        }
        else
        {
            HideNotification();
        }
    }

    private void CollectProduction()
    {
        _bonusItem.MakeBonus(bonusData);
        Stock.instance.AddAll(bonusData);
        // Cleared so that CreateBonusData rolls a new reward in the next cycle.
        bonusData = null;
        StartWork(0, 0, "1");
    }
    #endregion

    public override void FinishWork()
    {
        switch (unitState)
        {
            case UnitState.Upgrade:
                this.OnEndUpgrade();

                // Sets the finish time to now so that an early finish is saved as complete.
                upgrade = UnixTime.instance.GetNowTime();
                this.GetComponentInChildren<ConstructConfirm>().CompleteProduct();
                break;
            case UnitState.Product:
                this.OnEndProduct();
                break;
        }

        // Removes the timer handlers in every state, including those the switch ignores.
        UnixTime.OnServerTimeSync -= this.RefreshTime;
        Timer.OnTick -= this.Tick;
    }
}
