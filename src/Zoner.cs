/*
 * Runs a unit that is upgraded level by level and, once at its top level, walks around and
 * produces treasure on a timer. Start takes the top level from the JSON devel keys, passes the
 * level to the animator and, outside friend worlds, defers work until all units have loaded.
 * StartWork either completes a pending upgrade through Collect or turns crafted into a countdown
 * that Tick decrements and RefreshTime resets. At zero, FinishWork calls Product, which stops
 * walking, generates treasure and attaches a bonus item. Clicking in NeedCollect stocks that
 * treasure and starts the next cycle; other clicks open the speed-up or construction window.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;

public class Zoner : Unit, IStorableUnit
{
    string treasure;
    /// <summary>
    /// Treasure generated by Product and kept until Collect pays it out; when it is null, Collect
    /// generates a fresh one.
    /// </summary>
    Dictionary<int, int> producedTreasure;

    private float constructTime;
    private int productTime;
    /// <summary>
    /// Production window in Unix seconds, passed to the speed-up window.
    /// </summary>
    private int startTime, finishTime;
    private Vector2 oldGridPosition;
    public bool canWalk;
    JsonData unitInfo;
    Animator animator;

    public override void Start()
    {
        base.Start();
        animator = GetComponent<Animator>();
        unitInfo = GameData.instance.jsonData["storage"][sid];
        type = unitInfo["type"].ToString().ToLower();
        unitState = UnitState.None;

        // Requires a Walk component; without one this line throws.
        GetComponent<Walk>().walkCenter = replace.positionInGrid;

        // Takes the last key of the devel obj map as maxLevel, so keys 1, 2, 3 give 3. Non-numeric
        // keys throw.
        foreach (string level in unitInfo["devel"]["obj"].Keys)
        {
            maxLevel = int.Parse(level);
        }

        // Reaching maxLevel turns on canWalk, which enables both production and walking below.
        if (unitLevel >= maxLevel)
        {
            canWalk = true;
        }

        animator.SetInteger("Level", unitLevel);

        if (canWalk)
        {
            if (WorldManager.instance.worldState != WorldState.FRIEND_WORLD)
            {

                // Loaded units resume from their saved crafted time; shop placements start a full
                // cycle from now.
                if (!replace.fromShop)
                {
                    crafted = unitData.crafted;
                }
                else
                {
                    int t = UnixTime.instance.GetNowTime();
                    crafted = t + int.Parse(unitInfo["time"].ToString());
                }

                // Work waits until every unit has loaded, and the handler removes itself after its
                // one run.
                UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
                StartCoroutine(StartWalk());

            }
        }
    }

    void StartWorkOnAllUnitsLoad()
    {
        StartWork(0, crafted, "0");
        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
    }

    /// <summary>
    /// Once productTime is no longer positive, FinishWork removes this handler and produces, so the
    /// finish runs once.
    /// </summary>
    void Tick()
    {
        if (productTime > 0)
        {
            productTime--;
        }
        else
        {
            FinishWork();
        }
    }

    public override void OnHelp(object param)
    {
        base.OnHelp(param);
        Clicked();
    }

    public override void AfterPurchase()
    {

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

    /// <summary>
    /// In Product state, the speed-up window gets the production timings. In any other state, the
    /// construction window gets the devel data and this unit.
    /// </summary>
    public override void OpenWindow()
    {
        Hashtable data = new Hashtable();

        if (unitState == UnitState.Product)
        {
            data.Add("startTime", startTime);
            data.Add("finishTime", finishTime);
            WindowManager.instance.AddWindowToQueue<SpeedWindow>(WindowPriority.Normal, data);
        }
        else
        {
            data.Add("data", unitInfo["devel"]);
            data.Add("currentUnit", this);
            WindowManager.instance.AddWindowToQueue<ConstructWindow>(WindowPriority.Normal, data);
        }
    }

    /// <summary>
    /// Every 10 to 15 seconds, walks if the walker is idle and the unit is not from the shop, then
    /// restarts itself.
    /// </summary>
    IEnumerator StartWalk()
    {
        float rndTime = UnityEngine.Random.Range(10f, 15f);
        yield return new WaitForSeconds(rndTime);

        if (!GetComponent<Walk>().walkStoped && !GetComponent<Walk>().IsWalked && !GetComponent<Replace>().fromShop)
        {
            GetComponent<Walk>().StartWalk();
        }

        StartCoroutine(StartWalk());
    }

    /// <summary>
    /// A positive upgrade completes the upgrade at once through Collect instead of timing it.
    /// Otherwise the countdown is crafted minus now, at least 1. For example, crafted 2000 with now
    /// 1990 gives 10 decrementing ticks, and FinishWork runs on the 11th.
    /// </summary>
    public override void StartWork(int upgrade, int crafted, string fId)
    {
        this.upgrade = upgrade;
        this.crafted = crafted;

        if (upgrade > 0)
        {
            Collect(false);
        }
        else
        {
            int now = UnixTime.instance.GetNowTime();
            int _productTime = 0;

            finishTime = crafted;
            _productTime = crafted - now;

            if (_productTime <= 0) _productTime = 1;

            int getTime = int.Parse(unitInfo["time"].ToString());
            startTime = finishTime - getTime;

            cantClick = true;
            productTime = _productTime;
            unitState = UnitState.Product;
           
            // Each timed StartWork adds these handlers; FinishWork, OnMoveToStore and OnDestroy
            // remove them.
            UnixTime.OnServerTimeSync += RefreshTime;
            Timer.OnTick += Tick;
        }
    }

    /// <summary>
    /// Unsubscribes before producing so a later tick cannot finish the same cycle twice.
    /// </summary>
    public override void FinishWork()
    {
        productTime = 0;
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;

        unitState = UnitState.NeedCollect;
        crafted = UnixTime.instance.GetNowTime();
        Product();
    }

    /// <summary>
    /// Stops walking, generates the treasure and keeps it for Collect, then places a bonus item
    /// above the sprite.
    /// </summary>
    protected override void Product()
    {
        Walk WalkScript = GetComponent<Walk>();

        if (WalkScript != null)
        {
            WalkScript.StopWalk();
        }

        unitState = UnitState.NeedCollect;

        treasure = unitInfo["treasure"].ToString();
        Dictionary<int, int> tr = new Dictionary<int, int>(Treasures.instance.Generate(treasure));
        producedTreasure = tr;

        //#### BONUS ####

        float itemHeight = GetComponent<SpriteRenderer>().sprite.rect.height * 0.01f * 0.9f;
        // itemHeight puts the bonus at 90% of the sprite's height in world units; a sprite 200
        // pixels tall gives 200 * 0.01 * 0.9 = 1.8.
        GameObject BonusObject = Instantiate(PrefabsManager.instance.bonusItem, Vector3.zero, Quaternion.identity);
        BonusObject.transform.parent = transform;
        BonusObject.transform.localPosition = new Vector3(0f, itemHeight, 0f);
        BonusObject.transform.localEulerAngles = Vector3.zero;

        // Child renderers that Cloud.CheckCloud does not flag move to the unit's sorting layer and
        // draw 2 orders above it, plus their own order. For example, unit order 10 and child order
        // 1 give 13.
        SpriteRenderer[] renderers = BonusObject.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer spr in renderers)
        {
            if (!Cloud.CheckCloud(spr))
            {
                spr.sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
                spr.sortingOrder = (GetComponent<SpriteRenderer>().sortingOrder + spr.sortingOrder + 2);
            }
        }

        // Uses the last key of the generated treasure to pick the sprite: its collection name if
        // that is non-empty, otherwise the item id.
        int bonusId = 0;

        //#### BONUS COLLECTION ####

        foreach (KeyValuePair<int, int> b in tr)
        {
            bonusId = b.Key;
        }

		string collection = GameData.instance.jsonData ["storage"] [bonusId.ToString ()] ["collection"].ToString (); 
		if (collection != string.Empty) {
			BonusObject.GetComponent<SpriteRenderer> ().sprite = SpriteManager.instance.GetSprite (GameData.instance.jsonData ["storage"] [bonusId.ToString ()] ["collection"].ToString ());
		} else {
			BonusObject.GetComponent<SpriteRenderer> ().sprite = SpriteManager.instance.GetSprite (bonusId.ToString ());
		}


        BonusItem bItem = BonusObject.GetComponent<BonusItem>();
        if (bItem != null) bItem.SetPos(gameObject);
    }

    /// <summary>
    /// Resyncs the countdown with the server clock; a negative result makes the next Tick finish at
    /// once.
    /// </summary>
    protected override void RefreshTime()
    {
        int now = UnixTime.instance.GetNowTime();

        productTime = crafted - now;
    }

    /// <summary>
    /// Follows one of two paths. With a pending upgrade, it raises the level and, on reaching
    /// maxLevel, starts production and walking. Otherwise it pays the stored or freshly generated
    /// treasure and starts the next cycle. Either way, the world record is updated afterwards.
    /// </summary>
    public override void Collect(bool isConstruct)
    {
		unitState = UnitState.None;
		if (upgrade != 0) {
			ParticleManager.instance.GenerateConstructParticle(transform);

			upgrade = 0;
			unitLevel++;
			animator.SetInteger("Level", unitLevel);

			if (unitLevel >= maxLevel)
			{
				int now = UnixTime.instance.GetNowTime();
				crafted = now + int.Parse(unitInfo["time"].ToString());
				StartWork(0, crafted, "0");
				StartCoroutine(StartWalk());
			}             
        }
        else
        {
            int now = UnixTime.instance.GetNowTime();

            treasure = unitInfo["treasure"].ToString();
            // producedTreasure is cleared after use, so the next Collect cannot pay it twice.
            var tr = producedTreasure ?? new Dictionary<int, int>(Treasures.instance.Generate(treasure));
            producedTreasure = null;
            Stock.instance.AddAll(tr);

            crafted = now + int.Parse(unitInfo["time"].ToString());

            StartWork(0, crafted, "0");

            // Needs the BonusItem child that Product created.
            GetComponentInChildren<BonusItem>().MakeBonus(tr); 
        }

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

	/// <summary>
	/// Stops the timer while the unit is stored, so production does not advance there.
	/// </summary>
	public void OnMoveToStore()
    {
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
    }

    /// <summary>
    /// Also removes the timer handlers so the static events stop calling a destroyed unit.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
    }
}
