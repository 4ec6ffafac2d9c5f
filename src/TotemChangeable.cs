/*
 * Drives a unit that upgrades on a timer and then pays out a reward on collection. Start reads the
 * storage config and counts levels. A unit at top level with formula "0" is set idle; any other
 * unit subscribes to the stock event. Once all units load, StartWorkOnAllUnitsLoad resumes a saved
 * formula through StartWork, and formula "1" starts an upgrade. StartUpgrade sets the Upgrade
 * state and counts down the seconds to the upgrade timestamp on the shared Timer, after which
 * CanCollect sets NeedCollect. A click in that state raises the level and collects the reward,
 * returning the unit to idle with formula "0".
 */
using System;
using LitJson;
using UnityEngine;

public class TotemChangeable : Unit
{
    /// <summary>
    /// Upgrade duration in seconds from config; StartUpgrade subtracts it from the finish timestamp
    /// to get the start time.
    /// </summary>
    public int upgradeUnitTime;
    public JsonData data;
    /// <summary>
    /// One entry per level; their count is the top level.
    /// </summary>
    public JsonData levelData;

    /// <summary>
    /// Upgrade start timestamp, passed to the speed window.
    /// </summary>
    private int startTime;
    /// <summary>
    /// Seconds left in the upgrade, reduced by one on each Timer tick.
    /// </summary>
    private int timeHasLeft;

    public override void Start()
    {
        base.Start();

        data = GameData.instance.jsonData["storage"][sid];
        levelData = data["devel"]["obj"];
        openProductLevel = levelData.Count;

        // TryParse sets upgradeUnitTime to 0 when the config value is not an integer.
        int.TryParse(data["time"].ToString(), out upgradeUnitTime);
        bool done = (unitLevel == openProductLevel);

        // A finished unit with formula "0" stays idle without the stock listener; any other unit
        // listens, and OnDestroy removes the listener.
        if ((formulaId[0] == "0") && (done))
            unitState = UnitState.None;
        else
            Stock.instance.StockAddEvent += SceneBonusLoader.CheckForStoryBonus;

        // Work resumes only after every unit is loaded; the handler unsubscribes itself.
        UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
    }

    public override void OnHelp(object param)
    {
        // Pans the camera over two seconds to the unit's x and 2 units below its parent's y, then
        // acts as if clicked.
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("x", transform.position.x,
                                                          "y", transform.parent.transform.position.y - 2f,
                                                          "time", 2f));
        Clicked();
    }

    void StartWorkOnAllUnitsLoad()
    {
        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;

        // An empty formula means there is no saved work to resume.
        if (String.IsNullOrEmpty(formulaId[0]))
            return;

        StartWork(upgrade, crafted, formulaId[0]);
    }

    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);
        formulaId[0] = fId;

        // Formula "1" is the only formula that starts an upgrade here.
        if (formulaId[0] == "1")
            StartUpgrade();

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    public override void Clicked()
    {
        if (WorldManager.instance.IsFriendOrTreasureIslandWorld())
            return;

        if (unitState == UnitState.NeedCollect)
        {        
            // The level is raised before Collect so that GetReward sees the new level.
            unitLevel++;
            Collect();
        }

        base.Clicked();
    }

    public override void Collect(bool isConstruct = true)
    {
        base.Collect(isConstruct);

        // Clicked calls Collect with the default true, so a click always pays the reward.
        if (isConstruct)
            ConstructConfirm.GetReward(gameObject, data, unitLevel);

        unitState = UnitState.None;
        // Formula "0" marks that no work is pending.
        formulaId[0] = "0";

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    void Tick()
    {
        // Once the counter is at zero, the handler unsubscribes itself before CanCollect, so
        // completion runs only once.
        if (timeHasLeft > 0)
            timeHasLeft--;
        else
        {
            Timer.OnTick -= Tick;
            CanCollect();
        }
    }

    public override
    void OpenWindow()
    {
        // Idle opens the travel window, Upgrade opens the speed window with the start and finish
        // timestamps, and Initializing opens the renew window; any other state opens nothing.
        switch (unitState)
        {
            case UnitState.None:
                WindowManager.instance.AddWindowToQueue<TravelWindow>(WindowPriority.Low);
                break;

            case UnitState.Upgrade:
                var speedParams = new System.Collections.Hashtable
                {
                    {"startTime", startTime}, {"finishTime", upgrade}
                };
                WindowManager.instance.AddWindowToQueue<SpeedWindow>(WindowPriority.Normal, speedParams);
                break;

            case UnitState.Initializing:
                WindowManager.instance.AddWindowToQueue<StonehengeRenewWindow>(WindowPriority.Normal, null);
                break;
        }
    }

    void CanCollect()
    {
        unitState = UnitState.NeedCollect;

        // StartUpgrade creates this object only for a non-zero upgrade timestamp; without one,
        // only the state changes.
        var constructConfirm = GetComponentInChildren<ConstructConfirm>();
        if (constructConfirm)
            constructConfirm.CompleteProduct();
    }

    void StartUpgrade()
    {
        unitState = UnitState.Upgrade;

        // Example: an upgrade finishing at 1000 with a 300 second duration starts at 700; if now
        // is 900, 100 seconds remain.
        startTime = upgrade - upgradeUnitTime;
        timeHasLeft = upgrade - UnixTime.instance.GetNowTime();
        // An upgrade already past due is clamped to 0, so the first tick completes it.
        if (timeHasLeft <= 0)
            timeHasLeft = 0;
        Timer.OnTick += Tick;

        if(upgrade != 0)
        {
            var constructConfirm = Instantiate(PrefabsManager.instance.constructConfirm);
            constructConfirm.transform.parent = transform;

            // Places the progress object at 90% of the sprite's pixel height, scaled by 0.01.
            var spriteHeight = GetComponent<SpriteRenderer>().sprite.rect.height * 0.01f * 0.9f;
            constructConfirm.transform.localPosition = new Vector3(0, spriteHeight, 0);
            constructConfirm.transform.localEulerAngles = Vector3.zero;

            var childrenSpriteRenderers = constructConfirm.GetComponentsInChildren<SpriteRenderer>();

            foreach (var childrenSpriteRenderer in childrenSpriteRenderers)
            {
                // Each non-cloud renderer is placed above this unit's sorting order, plus 2,
                // keeping its own relative offset.
                if (!Cloud.CheckCloud(childrenSpriteRenderer))
                    childrenSpriteRenderer.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + childrenSpriteRenderer.sortingOrder + 2;
            }

            constructConfirm.GetComponent<ConstructConfirm>().Initialization(timeHasLeft);
        }
    }

    public override void AfterPurchase()
    {
        
    }

    protected override void OnDestroy()
    {
        // Both handlers are removed; removing a delegate that was never added has no effect.
        Stock.instance.StockAddEvent -= SceneBonusLoader.CheckForStoryBonus;
        Timer.OnTick -= Tick;
    }
}
