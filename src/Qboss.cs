/*
 * Runs a multi-stage quest boss on the island. Each stage is built through a construction window,
 * confirmed by a notification and collected to raise unitLevel. After the last stage in
 * qdevel.obj, the unit pays out rewards and replaces itself with a random unit from turns. Unless
 * it was placed from the shop, Start holds back the first notification check until all units load
 * or a zone opens. Bosses form a chain through pervqboss and nextqboss: a boss cannot be built
 * while its predecessor exists, and a finished boss notifies its successor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Qboss : Unit
{
    [HideInInspector] public int lastCrafted;
    /// <summary>
    /// Storage entry for this sid, read in Start and used by every later step.
    /// </summary>
    LitJson.JsonData unitInfo;
    /// <summary>
    /// Entries of qdevel.obj keyed by level number as a string; the first key of each entry is the
    /// sid required to reach that level.
    /// </summary>
    LitJson.JsonData levelInfo;
    /// <summary>
    /// Requirement sid for the next level, re-read whenever unitLevel changes while below
    /// openProductLevel.
    /// </summary>
    int reqSid;
    /// <summary>
    /// When set, the unit starts wandering five seconds after Start.
    /// </summary>
    public bool isWalk;

    [SerializeField] private ParticleType particleType = ParticleType.QbossPuff;

    bool pirateQold = false;
    Walk _walk;
    /// <summary>
    /// Confirmation notification created by Upgrade and destroyed 1.5 seconds after Collect.
    /// </summary>
    GameObject constructConfirm;

    List<string> data;

    public override void Start()
    {
        base.Start();

        unitInfo = GameData.instance.jsonData["storage"][sid];
        replace.oldSortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
        openProductLevel = unitInfo["qdevel"]["obj"].Count;
        levelInfo = unitInfo["qdevel"]["obj"];
		// Level keys start at 1: at unitLevel 0 the requirement comes from key "1". Once unitLevel
		// reaches openProductLevel, no key is read.
		if (unitLevel < openProductLevel)
		    reqSid = int.Parse(levelInfo[(unitLevel+1).ToString()].Keys.First());

        if (!replace.fromShop)
        {
            // A fully built boss in a friend's world only offers a guest bonus. Every other placed
            // boss waits for an event before checking whether to show its notification.
            if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD && unitLevel >= openProductLevel)
            {
                CreateFriendBonus();
            }
            else
            {				
				UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
				Island.GetIsland().OnOpenZoneAction += StartWorkOnAllUnitsLoad;
            }
        }

        type = unitInfo["type"].ToString().ToLower();
        unitState = UnitState.None;

        // A formula id of "0" means construction has already finished, so the unit goes straight
        // to the collect state.
        if (formulaId[0] == "0")
        {
            Upgrade();
        }

        if (gameObject.tag == "QbossPirateGold") {
			
            data = new List<string>();
            pirateQold = true;
            var getData = GameData.instance.jsonData["storage"]["3337"]["objects"];
            for (int i = 0; i < getData.Count; i++) {
                if (getData[i].ToString() != sid) {
                    data.Add(getData[i].ToString());
                }
            }
			
			
        }

        CreateNotification(type, reqSid);

        StartCoroutine(StartWalkWithDelay());
    }
    
    /// <summary>
    /// Wandering is started here only once; StartWalk then keeps rescheduling itself.
    /// </summary>
    IEnumerator StartWalkWithDelay()
    {
        yield return new WaitForSeconds(5);
        if (isWalk)
        {
            _walk = GetComponent<Walk>();
            _walk.walkStoped = false;
            StartCoroutine(StartWalk());
        }
    }

    public override void AfterPurchase()
    {
        // A fully built boss skips both the notification and the base purchase handling.
        if (unitLevel >= openProductLevel) return;

        CreateNotification(type, reqSid);
        base.AfterPurchase();
    }

    public override void Clicked()
    {
        if (WorldManager.instance.IsFriendWorld)
        {
            GuestClicked();
            return;
        }

        // A finished construction is collected on the same click, before the base handling runs.
        if (unitState == UnitState.NeedCollect) Collect(false);

        base.Clicked();
    }

    public void ShowNotification(string prevQbossSid = null, string mapId = null)
    {
        // && binds tighter than ||, so the check passes when the given mapId equals this unit's
        // map id, or when the unit's own zone is already open.
        if (mapId != null && mapId == replace.unitIsland.GetUnitMapId(replace.positionInGrid) ||
            replace.unitIsland.IsOpenZone(replace.unitIsland.GetUnitMapId(replace.positionInGrid))) {
            if (unitInfo.Keys.Contains("pervqboss")) {
                Qboss[] qbosseGearsGO = FindObjectsOfType<Qboss>();
                var bossGears = qbosseGearsGO.Where(qBossGO => qBossGO.GetComponent<Unit>().sid == unitInfo["pervqboss"].ToString());

                foreach (var item in bossGears) {
                    // Every match carries the predecessor sid, so a notification is created for
                    // each found predecessor only when the caller passed that same sid.
                    if (item.sid == prevQbossSid) {
                        CreateNotification(type, reqSid);
                    }
                }
                // Without a caller sid, the notification appears only if no predecessor remains in
                // the scene.
                if (prevQbossSid == null && bossGears.Count() == 0) {
                    CreateNotification(type, reqSid);
                }
            }
            else {
                CreateNotification(type, reqSid);
            }
        }
    }

    void StartWorkOnAllUnitsLoad()
    {
        ShowNotification();
        // Each handler removes itself from both events, so the first event that fires causes a
        // single check.
        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
        Island.GetIsland().OnOpenZoneAction -= StartWorkOnAllUnitsLoad;
    }
    void StartWorkOnAllUnitsLoad(string zoneId = null)
    {
        if (zoneId != null)
        {
            // Each map id of the opened zone is passed as mapId, not as a predecessor sid, so the
            // check passes when one of them is this unit's cell.
            foreach (var mapId in replace.unitIsland.zoneManager.GetMapId(zoneId))
            {
                string prevQbossSid = mapId;
                ShowNotification(null, prevQbossSid);
            }
        }
        else
        {
            ShowNotification();
        }

        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
        Island.GetIsland().OnOpenZoneAction -= StartWorkOnAllUnitsLoad;
    }
    public override void StartWork(int upgrade, int crafted, string fId)
    {
        base.StartWork(upgrade, crafted, fId);
        // The finished-construction id is stored before Upgrade, and the unit is then saved
        // through UpdateUnit.
        if (fId == "0")
        {
            formulaId[0] = fId;
            Upgrade();
        }
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    protected override void Upgrade()
    {
        // Entering NeedCollect makes the next click call Collect.
        unitState = UnitState.NeedCollect;
        HideNotification();
        constructConfirm = CreateBasicNotification(PrefabsManager.instance.constructConfirm);
        constructConfirm.GetComponent<ConstructConfirm>().CompleteProduct();
    }
    public override void Collect(bool isConstruct)
    {
        // With three stages, collecting at level 1 gives level 2 and reqSid from key "3".
        // Collecting at level 2 gives level 3, hides the notification, and leaves OpenWindow to
        // call ToNextLevel.
        formulaId.Clear();
        unitLevel++;
        // Treasure is granted only when treasureAfterDisappear is non-empty; the same set is both
        // animated and added to stock.
        if (!string.IsNullOrEmpty(unitInfo["treasureAfterDisappear"].ToString())) {
            var treasures = Treasures.instance.Generate(unitInfo["treasureAfterDisappear"].ToString(), false, Treasures.TreasureType.SIMPLE);
            Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(treasures, transform.position, true));
            Stock.instance.AddAll(treasures);
        }
        unitState = UnitState.None;

        if (unitLevel < openProductLevel)
        {
            reqSid = int.Parse(levelInfo[(unitLevel + 1).ToString()].Keys.First());
        }

        if (unitLevel < openProductLevel)
        {
            CreateNotification(type, reqSid);
        }
        else
        {
            HideNotification();
        }
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
        ConstructConfirm.GetReward(gameObject, unitInfo, unitLevel);
        Destroy(constructConfirm, 1.5f);
    }

    public override void OpenWindow()
    {
        if (unitLevel < openProductLevel)
        {
            // While any boss named in pervqboss is still present, the player is pointed to it
            // instead of building this one.
            if (unitInfo.Keys.Contains("pervqboss"))
            {
                Qboss[] qbosseGearsGO = FindObjectsOfType<Qboss>();
                bool anyActiveBossOfType = qbosseGearsGO.Any(qBossGO => qBossGO.GetComponent<Unit>().sid == unitInfo["pervqboss"].ToString());
                if (anyActiveBossOfType)
                {
                    Helper.ItemDoubleHelp(this.sid);
                    return;
                }
            }

            // Pirate gold bosses use a guiding hand rather than the construction window.
            if (pirateQold) {
                HandQbossPirateGold.instance.CreateHand(this, "");
            }
            else {
                var windowParam = new Hashtable();
                windowParam.Add("data", unitInfo["qdevel"]);
                windowParam.Add("currentUnit", this);
                WindowManager.instance.AddWindowToQueue<ConstructWindow>(WindowPriority.Low, windowParam);
            }
        }
        else
        {
            ToNextLevel();
        }
    }

    public void ToNextLevel()
    {
        // The quest action counts only for pirate gold bosses, and only after the event has ended.
        if (pirateQold && EventsManager.isEventEnded) QuestManager.instance.CheckAction("qboss", "upgrade", sid, 1);

        ConstructConfirm.GetReward(gameObject, unitInfo, unitLevel);

        StartCoroutine(SwapObjectToOther());

        ParticleManager.instance.GenerateParticle(particleType, transform, new Vector2(0, 0.5f));
    }

    IEnumerator SwapObjectToOther()
    {
        WorldManager.instance.DestroyUnit(replace);
        float delay = 0.5f;
        yield return new WaitForSeconds(delay);

        // The position is captured before FreeAfterDelete so the replacement lands on the same
        // cell.
        var posInGrid = replace.positionInGrid;
        replace.FreeAfterDelete();

        if (!string.IsNullOrEmpty(unitInfo["turns"].ToString()) && unitInfo["turns"].Count > 0)
        {
            // The integer Random.Range excludes its upper bound, so any index from 0 to Count-1
            // can be chosen.
            int random = Random.Range(0, unitInfo["turns"].Count);
            string itemSid = unitInfo["turns"][random].ToString();
            if (itemSid != null)
            {
                UpdateUnitsSpawner.HardSetOnIsland(itemSid, posInGrid);
            }
        }

        // The destroy is deferred, so the remaining steps of this frame still run on a live
        // object.
        Destroy(transform.parent.gameObject, delay);

        // For this one sid in the main world, the sprite is blanked and the same sid is spawned
        // again at a random position.
        if (sid == "3263" && WorldManager.instance.IsMainWorld)
        {
            GetComponentInChildren<SpriteRenderer>().sprite = null;
            SpawnerManager.Instance.SpawnAtRandomPos(sid, "1", 1f);
        }

        // Each successor receives this boss's sid as prevQbossSid, which lets its predecessor
        // check pass while this boss is still in the scene.
        if (unitInfo.Keys.Contains("nextqboss")) {
            Qboss[] qbosseGearsGO = FindObjectsOfType<Qboss>();
            var bossGears = qbosseGearsGO.Where(qBossGO => qBossGO.GetComponent<Unit>().sid == unitInfo["nextqboss"].ToString());

            if (bossGears != null) {
                foreach (var item in bossGears) {
                    item.ShowNotification(sid);
                }
            }
        }
    }

    public override void OnHelp(object param)
    {
        base.OnHelp(param);
        // Help behaves like a click, so a help can trigger Collect.
        Clicked();
    }

    protected override void OnDestroy()
    {
        if(ParticleManager.instance) ParticleManager.instance.StopVisualEffects();
        var island = Island.GetIsland();
        if (island != null) island.OnOpenZoneAction -= StartWorkOnAllUnitsLoad;
    }

    public IEnumerator StartWalk()
    {
        // Each cycle waits 10 to 15 seconds, walks, then starts a fresh copy of itself, so
        // wandering continues until the object is destroyed.
        float rndTime = UnityEngine.Random.Range(10f, 15f);

        yield return new WaitForSeconds(rndTime);
        _walk.StartWalk();

        StartCoroutine(StartWalk());
    }
}
