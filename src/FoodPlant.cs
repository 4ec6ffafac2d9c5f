/*
 * Runs a plant unit that the player feeds from stock. Feeding takes the input materials listed
 * under the config's "in" entry, and the plant then grows on a countdown. Each gather pays out the
 * configured outputs and uses one unit of capacity; when capacity runs out, the plant drops a
 * treasure and is removed. Clicks go through Clicked and OpenWindow, where a second click within
 * 0.2 s becomes a Feed or Gather action, and an item dropped from the hand reaches the same Action
 * through TakeHand. StartWork sets the timing fields and subscribes Tick and RefreshTime to the
 * static timer events, and a child Sample shows the needed item, the progress bar and the ready
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class FoodPlant : Unit, IHandCaller
{
    /// <summary>
    /// Growth stage sprites: index 0 is set after gathering, 1 while growing and 2 when the product
    /// is ready.
    /// </summary>
    public Sprite[] stage;
    /// <summary>
    /// Sid of the first key under the config's "in" entry; it picks the icon on the feed marker and
    /// is the only hand item TakeHand accepts for feeding.
    /// </summary>
    public int GetSid { get; private set; }

    /// <summary>
    /// Materials and amounts taken from stock for one feeding, rebuilt from "in" on every feed
    /// attempt.
    /// </summary>
    Dictionary<int, int> _need;
    private JsonData unitInfo;
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// Child marker created lazily by MarkNeedFeed; Collect sets it to null so the next
    /// MarkNeedFeed builds a fresh one.
    /// </summary>
    private Sample activeFeedSample;
    /// <summary>
    /// Seconds left until the product is ready; Tick counts it down and RefreshTime recomputes it
    /// from crafted and the server clock.
    /// </summary>
    private int workTime;
    /// <summary>
    /// Sid of the produced item that the marker's progress display shows.
    /// </summary>
    private string productSid;
    private int startTime;
    private int finishTime;
    /// <summary>
    /// True for 0.2 s after a first click, so that a second click inside that window counts as a
    /// double click.
    /// </summary>
    private bool waitDoubleClick;

    public override void Start()
    {
        base.Start();

        spriteRenderer = GetComponent<SpriteRenderer>();
        unitInfo = GameData.instance.jsonData["storage"][sid];

        type = unitInfo["type"].ToString().ToLower();

        // Parses the first input key as an int, so a non-numeric key throws here.
        GetSid = int.Parse(unitInfo["in"].Keys.First());

        // Units placed from the shop take a fresh capacity from the config. Units loaded from
        // saved state keep their stored capacity and resume only after every unit has loaded, and
        // not at all in a friend's world.
        if (!replace.fromShop)
        {
            if (!WorldManager.instance.IsFriendWorld)
            {
                UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
            }
        }
        else
        {
            capacity = int.Parse(unitInfo["capacity"].ToString());
        }
    }

    /// <summary>
    /// Runs once after all units load. An empty formula means the plant was idle and only needs its
    /// feed marker; otherwise the saved crafted time resumes the cycle.
    /// </summary>
    private void StartWorkOnAllUnitsLoad()
    {
        unitState = UnitState.None;
        if (!formulaId[0].Equals(string.Empty))
        {
            StartWork(0, crafted, formulaId[0]);
        }
        else
        {
            MarkNeedFeed(false);
        }
        // Unsubscribes itself so that later load events do not restart the work.
        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
    }

    public override void OnHelp(object param)
    {
        CameraControl cc = Camera.main.GetComponent<CameraControl>();
        float x = transform.parent.transform.position.x;
        // Centres the camera 2 units below the parent, then handles the help request as an
        // ordinary click.
        float y = transform.parent.transform.position.y - 2f;
        cc.MoveWithLimits(x, y);
        Clicked();
    }

    public override void Clicked()
    {
        if (WorldManager.instance.IsFriendWorld)
        {
            return;
        }

        // A growing plant uses the base click handling; every other state goes to the feed and
        // gather flow.
        if (unitState == UnitState.Product)
        {
            base.Clicked();
        }
        else
        {
            OpenWindow();
        }
    }

    public override void OpenWindow()
    {
        // Does nothing unless the unit under the last raycast is a food plant.
        if (!RaycastThrow.Instance.pickedUnit.GetComponent<FoodPlant>())
        {
            return;
        }

        if (unitState == UnitState.Product)
        {
            Hashtable dictionary = new Hashtable();
            dictionary.Add("startTime", startTime);
            dictionary.Add("finishTime", finishTime);
            WindowManager.instance.AddWindowToQueue<SpeedWindowExtended>(WindowPriority.Low, dictionary);
        }
        else if (replace != null && !replace.isBlocked)
        {
            // A second click inside the WaitToClick window acts at once. A first click opens that
            // window, disables the marker's collider and shows the hand so the player can drop an
            // item on the plant.
            if (waitDoubleClick)
            {
                DoubleClick();
            }
            else
            {
                // Started by name so that DoubleClick can stop it by the same name with
                // StopCoroutine.
                StartCoroutine("WaitToClick");
                activeFeedSample.GetComponent<Collider>().enabled = false;
                Hand.instance.CreateHand(this, string.Empty);
                ParticleManager.instance.GenerateParticle(ParticleType.LightAir, base.transform, default(Vector3), 5, default(Vector3));
            }
        }
    }

    private void DoubleClick()
    {
        Hand.instance.HideHand();
        // A ready plant is gathered; any other state attempts to feed it.
        string paramsString = unitState == UnitState.NeedCollect ? "Gather" : "Feed";
        Action(paramsString);
        StopCoroutine("WaitToClick");
        waitDoubleClick = false;
    }

    System.Collections.IEnumerator WaitToClick()
    {
        waitDoubleClick = true;
        float waitTime = 0.200f;
        yield return new WaitForSeconds(waitTime);
        waitDoubleClick = false;
    }

    public override void AfterPurchase()
    {
        // Takes the last key under "outs" (or "out") as the product sid, then shows an empty feed
        // marker.
        string key = unitInfo.Keys.Contains("outs")
                        ? "outs"
                        : "out";
        JsonData jsonData = GameData.instance.jsonData["storage"][sid][key];
        foreach (string item in jsonData.Keys)
        {
            productSid = item;
        }

        MarkNeedFeed(false);
    }

    public override void Action(string paramsString)
    {
        // Input is ignored while the plant grows. A ready plant ignores Feed, and only a Gather
        // string collects it, after the marker's Take call.
        if (unitState == UnitState.Product)
        {
            return;
        }

        if (unitState == UnitState.NeedCollect)
        {
            if (paramsString == "Feed")
            {
                return;
            }
            
            iTween.PunchScale(gameObject, iTween.Hash("y", -0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
            activeFeedSample.Take();
            if (paramsString == "Gather")
            {
                Collect(false);
            }
        }
        else
        {
            iTween.PunchScale(gameObject, iTween.Hash("y", -0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
            // Otherwise the plant is empty: this builds the full input list and feeds only if
            // stock holds every material.
            _need = new Dictionary<int, int>();

            foreach (string key in unitInfo["in"].Keys)
            {
                _need.Add(int.Parse(key), int.Parse(unitInfo["in"][key].ToString()));
            }

            Stock stock = Stock.instance;
            if (stock.CheckMaterial(_need, false))
            {
                SoundManager.Instance.PlaySingle("Water");

                var statData = new StatData
                {
                    StatType = StatisticType.actions,
                    Controller = type,
                    Action = "foodPlant",
                    Sid = sid
                };

                stock.TakeAll(_need, statData, false);

                int unixTime = UnixTime.instance.GetNowTime();
                // Ready time is now plus the config "time" in seconds; for example, now 1000 and
                // time 300 give crafted 1300.
                crafted = unixTime + int.Parse(GameData.instance.jsonData["storage"][sid]["time"].ToString());
                activeFeedSample.ShowHideMaterial(true);

                ParticleManager.instance.GenerateParticle(ParticleType.LightAir, transform, default(Vector3), 5, default(Vector3));
                Treasures.instance.GenerateFallingObjects(_need, gameObject);

                // Formula "1" marks a fed, growing plant; StartWork switches the sprite and starts
                // the countdown.
                StartWork(0, crafted, "1");
                QuestManager.instance.CheckAction(type, "water", sid, 1);
            }
            else
            {
                // When stock is short, opens a purchase window for the first missing material
                // only.
                foreach (var need in _need)
                {
                    if (!stock.CheckMaterial(need.Key, need.Value))
                    {
                        WindowManager.instance.helper.OpenPurchaseWindow(need.Key, WindowPriority.Normal, null);
                        break;
                    }
                }
            }
        }
    }

    public void TakeHand(int inSid)
    {
        //Если еда готова - собираем, даже если другая еда была в руке
        if (inSid == 0 && unitState == UnitState.NeedCollect)
        {
            Action("Gather");
        }
        else if (GetSid == inSid)
        {
            // A matching item feeds only an empty plant, one in the default or Initializing state;
            // any other state ignores it.
            if (unitState == default(UnitState) || unitState == UnitState.Initializing)
            {
                Action("Feed");
            }
        }
    }

    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);

        // Derives the timing from crafted. With crafted 1300, now 1240 and config time 300,
        // workTime is 60 and startTime is 1000, which is the span the progress bar and speed
        // window show.
        finishTime = crafted;
        workTime = crafted - UnixTime.instance.GetNowTime();
        int max = int.Parse(unitInfo["time"].ToString());
        startTime = finishTime - max;

        string key = unitInfo.Keys.Contains("outs")
                        ? "outs"
                        : "out";
        JsonData jsonData = unitInfo[key];

        // Keeps the last non-currency output as the product sid; it must be set before
        // MarkNeedFeed(true) reads it.
        foreach (string key2 in jsonData.Keys)
        {
            int value = int.Parse(key2);
            if (!Stock.IsCurrency(value))
            {
                productSid = value.ToString();
            }
        }
        // Only formula "1" means growing. The particle sits at 45 % of the sprite height in world
        // units (pixels × 0.01). Any other formula leaves the plant waiting for feed.
        if (fId.Equals("1"))
        {
            float y = GetComponent<SpriteRenderer>().sprite.rect.height * 0.01f * 0.45f;
            ParticleManager.instance.GenerateParticle(ParticleType.FoodPlantFeed, transform, new Vector3(0, y), 2, default(Vector3));
            MarkNeedFeed(true);
            spriteRenderer.sprite = stage[1];
            formulaId[0] = fId;
            unitState = UnitState.Product;
            // Tick drives the countdown and RefreshTime corrects it on each server sync; Tick,
            // FinishWork and OnDestroy remove both handlers.
            UnixTime.OnServerTimeSync += RefreshTime;
            Timer.OnTick += Tick;
        }
        else
        {
            MarkNeedFeed(false);
        }
    }

    public override void Collect(bool isConstruct)
    {
        // Drops the old marker so that MarkNeedFeed creates a new one for the next cycle.
        activeFeedSample = null;
        QuestManager.instance.CheckAction(type, "storage", sid, 1);
        AchivementManager.instance.CheckAction(type, "storage", 0, 1);
        spriteRenderer.sprite = stage[0];
        formulaId[0] = "0";
        crafted = 0;
        // Each gather uses one unit of capacity; at zero or below the plant pays out its treasure
        // and is removed instead of resetting.
        capacity--;
        // Pays every configured output amount into stock and shows the amounts as bonus pickups 1
        // unit above the plant.
        JsonData jsonData = unitInfo[unitInfo.Keys.Contains("outs") ? "outs" : "out"];
        Dictionary<int, int> outs = new Dictionary<int, int>();
        foreach (string key in jsonData.Keys)
        {
            int key2 = int.Parse(key);
            int value = int.Parse(jsonData[key].ToString());
            outs.Add(key2, value);
        }
        Stock.instance.AddAll(outs);
        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(outs, base.transform.position + new Vector3(0f, 1f), true));
        unitState = UnitState.None;
        if (capacity <= 0)
        {
            string key3 = unitInfo["treasure"].ToString();
            // Disables the collider so that no click reaches the plant during its 2 s removal
            // delay.
            GetComponent<Collider>().enabled = false;
            Dictionary<int, int> generated = new Dictionary<int, int>(Treasures.instance.Generate(key3));
            Stock.instance.AddAll(generated);
            Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(generated, base.transform.position + new Vector3(0f, 1f), true));
			Destroy(this.transform.parent.gameObject, 2f);
			WorldManager.instance.DestroyUnit(replace);
        }
        else
        {
            MarkNeedFeed(false);
            // Otherwise resets to an empty feed marker and saves the unit.
            WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
        }
    }

    public override void FinishWork()
    {
        base.FinishWork();
        UnsubscribeTicks();
        // Pulls both times back by the time still left, so an early finish is recorded as done
        // now; for example, finishTime 1300 with 60 s left becomes 1240.
        finishTime -= workTime;
        crafted -= workTime;
        workTime = 0;
        Product();
        unitState = UnitState.NeedCollect;
        GetComponentInChildren<Sample>().CompleteProduct();
    }

    void UnsubscribeTicks()
    {
        Timer.OnTick -= Tick;
        UnixTime.OnServerTimeSync -= RefreshTime;
    }

    void Tick()
    {
        // Counts down by one per timer tick; on reaching zero it unsubscribes and finishes the
        // work.
        if (workTime > 0)
        {
            workTime--;
        }
        else
        {
            UnixTime.OnServerTimeSync -= RefreshTime;
            Timer.OnTick -= Tick;
            FinishWork();
        }
    }

    protected override void Product()
    {
        iTween.PunchScale(gameObject, iTween.Hash("y", -0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
        spriteRenderer.sprite = stage[2];
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    void MarkNeedFeed(bool product)
    {
        // Creates the marker once and parents it to the plant. Its height is (sprite height − 10)
        // × 0.0085 with a floor of 0.9: a 100 px sprite gives 0.765, raised to 0.9, and a 200 px
        // sprite gives 1.615.
        if (activeFeedSample == null)
        {
            GameObject mark = (GameObject)Instantiate(PrefabsManager.instance.foodPlantSample, Vector3.zero, Quaternion.identity);
            activeFeedSample = mark.GetComponent<Sample>();
            activeFeedSample.background.GetComponent<SpriteRenderer>().sprite = activeFeedSample.productWaitBacking;
            float y = (GetComponent<SpriteRenderer>().sprite.rect.height - 10) * 0.01f * 0.85f;
            if (y < 0.9f)
            {
                y = 0.9f;
            }

            mark.transform.parent = transform;
            mark.transform.localPosition = new Vector3(0f, y, 0f);
            mark.transform.localScale = Vector3.one * 0.65f;
            mark.transform.localEulerAngles = Vector3.zero;
            activeFeedSample.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(GetSid.ToString());
        }

        // True shows the progress bar for productSid between startTime and finishTime, so all
        // three must already be set; false hides the bar.
        if (product)
        {
            activeFeedSample.progressBar.SwitchBar(true);
            activeFeedSample.Initialization(this, int.Parse(productSid), SampleType.FoodPlant, startTime, finishTime);
        }
        else
        {
            activeFeedSample.progressBar.SwitchBar(false);
        }
    }

    protected override void RefreshTime()
    {
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
        {
            return;
        }

        // Resyncs the countdown to the server clock; only a growing plant pushes the new value to
        // its marker.
        workTime = crafted - UnixTime.instance.GetNowTime();
        if (unitState == UnitState.Product)
        {
            activeFeedSample.RefreshTime(workTime);
        }
    }

    protected override void OnDestroy()
    {
        // Removes the static event handlers so that a destroyed plant is never called back.
        base.OnDestroy();
        UnixTime.OnServerTimeSync -= RefreshTime;
        Timer.OnTick -= Tick;
    }
}
