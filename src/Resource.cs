/*
 * Map resource that players collect for materials. On Start it reads its storage entry from the
 * GameData JSON into capacity, the require and kick cost tables, a product table and the set of
 * collectors allowed to take it, then registers itself with ResourceController. Collect spends the
 * cost, or a guest action in a friend's world, and merges treasure, world, chance and product
 * drops into Stock. It then shows pop-ups and lowers capacity, deleting the unit on its last
 * collection. MakeDamage does the same for several hits at once as a coroutine. An accepted click
 * opens a one-second window in which MouseDown starts repeated click events every 0.1 seconds;
 * other members handle highlight materials, temporary sorting-layer changes, zone unblocking and
 * placement of the shared ResourceHand.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Resource : Unit
{
    [HideInInspector]
    public string CollectCharSid;
    /// <summary>
    /// Shared by every Resource and filled lazily by the ResourceHand property, so all resources
    /// place and move one hand object.
    /// </summary>
    private static ResourceHand _resourceHand;

    public CollectInstrument collectInstrument;
    public SpriteRenderer spriteRenderer;
    /// <summary>
    /// Storage entry for this sid, read in Start; ParseUnitInfo, Collect, MakeDamage and
    /// GetFinalTreasure all read it, so it must be set before any of them runs.
    /// </summary>
    public JsonData unitInfo;
    /// <summary>
    /// Number of hits MakeDamage applies in one run, one loop pass per hit; it is reset to 0
    /// afterwards unless the unit is deleted first.
    /// </summary>
    public int damage = 0;

    public bool Highlighted = false;
    public bool IsHandling;
    private Material base_mat; // Material of sprite
    private Material outline_mat; // outline material
    private new Collider collider;
    /// <summary>
    /// clicked keeps addResource looping: MouseDown sets it and Clicked clears it. firstClick stays
    /// true for one second after an accepted click, set and cleared by checkSeconds.
    /// </summary>
    private bool clicked;
    private bool firstClick;
    public enum CollectorType { All, Personages, Workers, Dynamite, WorkersAndDynamite, PersonagesAndDynamite, PersonagesAndWorkers }
    /// <summary>
    /// Set only by InitializeCollectorSid, which assigns All, PersonagesAndDynamite,
    /// WorkersAndDynamite or Dynamite; Personages, Workers and PersonagesAndWorkers are never
    /// assigned in this class.
    /// </summary>
    public CollectorType collectorType { get; private set; }

    /// <summary>
    /// require is spent by a normal collect and kick by a collect with slave set; a non-empty kick
    /// table also lets workers collect this resource.
    /// </summary>
    public Dictionary<int, int> require = new Dictionary<int, int>(); // Словарь дешевого сырья
    public Dictionary<int, int> kick = new Dictionary<int, int>(); // Словарь дорогого сырья
    // Словарь продукции
    private readonly Dictionary<int, int> sidCountProductMaterial = new Dictionary<int, int>();

    /// <summary>
    /// Seconds that UnderAll keeps the sprite on the OverUnits layer before ResetSorting runs;
    /// prevSortingOrder and prevLayerName hold the values to restore.
    /// </summary>
    private const float TIME_UNDERLAYER = 5f;
    private const string UnderlayerLayerName = "OverUnits";
    private const int underlayerSortingOrder = 0;
    private int prevSortingOrder;
    private string prevLayerName = string.Empty;

    /// <summary>
    /// Set only by Block and reset in Start; kept apart from replace.isBlocked, which Unblock and
    /// MakeDamage use.
    /// </summary>
    public bool IsBlocked { get; private set; }

    /// <summary>
    /// Looks up the scene object named ResourceHand on first use and caches its component. Unity's
    /// null check also treats a destroyed object as null, so access after that object is destroyed
    /// searches the scene again.
    /// </summary>
    public static ResourceHand ResourceHand
    {
        get
        {
            if (_resourceHand == null)
            {
                _resourceHand = GameObject.Find("ResourceHand").GetComponent<ResourceHand>();
            }

            return _resourceHand;
        }
    }

    /// <summary>
    /// Order matters here: unitInfo must be loaded and replace resolved before ParseUnitInfo reads
    /// replace.fromShop, and base_mat is taken from replace. The outline colour is set to opaque
    /// yellow (1, 1, 0, 1).
    /// </summary>
    public override void Start()
    {
        base.Start();
        unitInfo = GameData.instance.jsonData["storage"][sid];
        collider = GetComponent<Collider>();
        IsBlocked = false;
        this.replace = this.replace ?? GetComponent<Replace>();

        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
        base_mat = replace.BaseMaterial;
        outline_mat = MaterialManager.instance.outlineMaterial;
        outline_mat.color = new Color(1, 1, 0, 1);

        //update from JSON
        this.ParseUnitInfo();

        ResourceController.instance.AddOpenResource(this);
    }

    /// <summary>
    /// A non-numeric sid leaves CollectCharSid null and the type All. Otherwise martinRes is
    /// searched before jainRes, and a hit sets CollectCharSid to "2" or "3" and passes personage =
    /// true; sid 5 is in both lists, so it gets "2". Example: sid 11 with an empty kick table gives
    /// "2" and PersonagesAndDynamite, while sid 7, in neither list, with a non-empty kick gives
    /// null and WorkersAndDynamite.
    /// </summary>
    private void InitializeCollectorSid(bool canCollectByWorker)
    {
        CollectCharSid = null;
        this.collectorType = CollectorType.All;

        int sidIndex;
        bool result = int.TryParse(this.sid, out sidIndex);
        if (!result) { return; }

        int index = IndexOfInt(martinRes, sidIndex);
        if (index != -1) {
            CollectCharSid = "2";
            this.collectorType = SetCollectorType(true, canCollectByWorker);
            return;
        }

        index = IndexOfInt(jainRes, sidIndex);
        if (index != -1) {
            CollectCharSid = "3";
            this.collectorType = SetCollectorType(true, canCollectByWorker);
            return;
        }

        this.collectorType = SetCollectorType(false, canCollectByWorker);
    }

    /// <summary>
    /// Linear search for the first index of value, or -1. Callers only test against -1, so repeated
    /// entries in the lists change nothing.
    /// </summary>
    private static int IndexOfInt(IList<int> arr, int value)
    {
        for (var i = 0; i < arr.Count; i++)
        {
            if (arr[i] == value)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Capacity comes from the JSON for units bought from the shop and from saved unitData
    /// otherwise. kick must be parsed before InitializeCollectorSid, which uses its size. The outs
    /// entries map material sid to count, and a key already present keeps its first count.
    /// int.Parse throws FormatException on a non-integer capacity, level, or outs key or value.
    /// </summary>
    private void ParseUnitInfo()
    {
        // number of kicks
        capacity = replace.fromShop ? int.Parse(unitInfo["capacity"].ToString()) : unitData.capacity;

        // Грабли
        require = InitializeDictionary("require");

        // Кирка
        kick = InitializeDictionary("kick");

        // для каких инструментов ресурс
        this.InitializeCollectorSid(kick.Count > 0);

        //unit
        this.unitLevel = int.Parse(unitInfo["level"].ToString());

        // Products
        var productKeys = this.unitInfo["outs"].Keys;
        foreach (string key in productKeys)
        {
            if (!sidCountProductMaterial.ContainsKey(int.Parse(key)))
            {
                sidCountProductMaterial.Add(int.Parse(key), int.Parse(unitInfo["outs"][key].ToString()));
            }
        }
    }

    /// <summary>
    /// Swaps in ResourceHighlight's Transparancy material if a renderer is set; Highlight(false)
    /// puts base_mat back.
    /// </summary>
    private void HideResource()
    {
        Material mat = ResourceHighlight.Instance.Transparancy;
        if (spriteRenderer != null)
        {
            spriteRenderer.material = mat;
        }
    }

    /// <summary>
    /// Switches between the outline material and the saved base material and records the choice in
    /// Highlighted.
    /// </summary>
    public void Highlight(bool resourceLight)
    {
        spriteRenderer.material = resourceLight ? outline_mat : this.base_mat;
        Highlighted = resourceLight;
    }

    /// <summary>
    /// Copies _MainTex and _AlphaMask from base_mat into the given material before assigning it, so
    /// a material passed to several resources shows this resource's image. With resourceLight
    /// false, the base material is restored, but the given material still receives the textures.
    /// </summary>
    public void Highlight(bool resourceLight, Material material)
    {
        material.SetTexture("_MainTex", base_mat.GetTexture("_MainTex"));
        material.SetTexture("_AlphaMask", base_mat.GetTexture("_AlphaMask"));
        spriteRenderer.material = resourceLight ? material : this.base_mat;
        Highlighted = resourceLight;
    }

    /// <summary>
    /// A disabled collider stops physics raycasts from hitting this resource; IsBlocked mirrors the
    /// state for callers.
    /// </summary>
    public void Block(bool block)
    {
        this.collider.enabled = !block;
        IsBlocked = block;
    }

    public override void AfterPurchase() { }

    /// <summary>
    /// Handler for the island's OnZoneOpen event. It acts only on a blocked unit, and only when the
    /// opened zone is the unit's own map zone or the unit's zone id is "0". It then unsubscribes so
    /// it runs once, clears replace.isBlocked and registers the resource as open.
    /// </summary>
    public override void Unblock(string zoneId)
    {
        if (!this.replace.isBlocked) { return; }
        var pos = this.replace.positionInGrid;
        var unitZoneId = this.replace.unitIsland.GetUnitMapId(pos);
        if (zoneId != unitZoneId && unitZoneId != "0") { return; }
        this.replace.unitIsland.OnZoneOpen -= this.Unblock;

        this.replace.isBlocked = false;
        ResourceController.instance.AddOpenResource(this);
    }

    /// <summary>
    /// Marks and highlights this resource, passing 5f to both calls.
    /// </summary>
    public override void OnHelp(object param)
    {
        base.OnHelp(param);
        UnitMarkArrow.MarkWithArrow(gameObject, 5f);
        ResourceHighlight.Instance.HighlightSingle(this, 5f);
    }

    /// <summary>
    /// In a friend's world the check concerns guest actions and collector type; elsewhere it
    /// concerns materials in Stock. slave selects the kick table instead of require.
    /// </summary>
    public bool RequiredForCollect(bool slave = false)
    {
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
        {
            return RequiredForCollectFriendWorld();
        }
        else
        {
            return RequiredForCollectHomeWorld(slave);
        }
    }

    /// <summary>
    /// Returns true when CheckMaterial(from, false) accepts the whole table. Otherwise it opens a
    /// purchase window for each key that CheckMaterial(key) rejects, so two missing materials open
    /// two windows, and returns false.
    /// </summary>
    private bool RequiredForCollectHomeWorld(bool slave = false)
    {
        var from = slave ? this.kick : this.require;
        var acttuallyRequired = Stock.instance.CheckMaterial(from, false);
        if (acttuallyRequired)
        {
            return true;
        }

        foreach (var key in from.Keys)
        {
            if (!Stock.instance.CheckMaterial(key))
            {
                WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(key);
            }
        }
        return false;
    }

    /// <summary>
    /// Needs an available guest action and a resource that a personage or worker may collect. On
    /// failure it calls OpenSimpleAndPurchaseWindows with 249 before returning false.
    /// </summary>
    private bool RequiredForCollectFriendWorld()
    {
        var result = Stock.instance.CheckGuestAction() && (CanCollectByPersonage() || CanCollectByWorker());
        if (!result)
        {
            WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(249);
        }
        return result;
    }

    /// <summary>
    /// Performs one collection and returns true only when it deleted the unit. The drop map is
    /// built in layers: the unit's treasure roll first, then the world's roll in the treasure
    /// world, then chance drops, then products. Example: treasure {7:2} and products {7:5, 9:1}
    /// give {7:2, 9:1}, yet the quest check still reports material 7 with 5.
    /// </summary>
    public bool Collect(bool slave = false)
    {
        bool removed = false;

        TreeCollectTween.AnimateResource(gameObject);

        // bonus material
        var allMaterials = new Dictionary<int, int>(Treasures.instance.Generate(unitInfo["treasure"].ToString(), false));

        //Расчет доп дропа с мест радаций дракончиков, для которых выписали сокровища на обычные ресурсы :)
        if (WorldManager.instance.worldState == WorldState.TREASURE_WORLD)
        {
            // The world's treasure string is read from the storage entry named after the active
            // scene.
            string w_treasure = GameData.instance.jsonData["storage"][SceneManager.GetActiveScene().name]["treasure"].ToString();
            var worldAdditionalDrop = new Dictionary<int, int>(Treasures.instance.Generate(w_treasure, false));
            // Keys already rolled from the unit's treasure keep their own count; only new keys are
            // added.
            foreach (KeyValuePair<int, int> pair in worldAdditionalDrop.Where(pair => !allMaterials.ContainsKey(pair.Key)))
            {
                allMaterials.Add(pair.Key, pair.Value);
            }
        }

        // restricted drop with a chance
        allMaterials = this.AddAdditionalDrop(allMaterials);

        // product
        foreach (KeyValuePair<int, int> pair in sidCountProductMaterial)
        {
            if (!allMaterials.ContainsKey(pair.Key))
                allMaterials.Add(pair.Key, pair.Value);

            // Quest progress uses each product's configured count, whether or not that product was
            // merged into the drop.
            QuestManager.instance.CheckAction("resource", "kick", pair.Key.ToString(), pair.Value);
        }

        // Cost is paid only after the drop is built; a friend's world spends a guest action
        // instead of materials.
        if (WorldManager.instance.worldState != WorldState.FRIEND_WORLD)
        {
            var from = slave ? this.kick : this.require;
            var statData = new StatData { StatType = StatisticType.actions, Controller = type, Action = "kick" };
            Stock.instance.TakeAll(from, statData);
        }
        else
        {
            Stock.instance.MakeGuestAction();
        }

        Stock.instance.AddAll(allMaterials);
        // Bonus icons spawn one unit above the resource. The coroutine is started on Treasures, so
        // it runs on that object.
        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(allMaterials, transform.position + new Vector3(0.0f, 1.0f, 0.0f), false));

        Vector3 position = new Vector3();
        SpriteRenderer renderer = this.spriteRenderer;
        if (renderer != null)
        {
            // Sprite rect size is scaled by 0.01. A 200 by 300 sprite gives x = -1.0 and y = 3.0:
            // left by half the width, up by the full height. Without a renderer the offset stays
            // zero.
            var x = -(renderer.sprite.rect.width * 0.01f * 0.5f);
            var y = renderer.sprite.rect.height * 0.01f;
            position = new Vector3(x, y, 0.0f);
        }

        if (WorldManager.instance.worldState != WorldState.FRIEND_WORLD)
        {
            // One "-count" label per cost entry, each carrying that material's sprite.
            var from = slave ? this.kick : this.require;
            foreach (KeyValuePair<int, int> pair in from)
            {
                GameObject gameObject = HUDText.CreateTextUnparent("-" + pair.Value, 32000, position, transform, false);
                HUDText.SetTextParams(gameObject, Color.white, 0.025f);
                HUDText.AttachSprite(gameObject, pair.Key, Vector2.one * 0.25f);
            }
        }

        // reduce capacity
        if (capacity != 1)
        {
            // Capacity counts remaining collections. With capacity 3, the first two calls lower it
            // to 2 and then 1 and save the unit, and the third takes the delete branch.
            capacity--;
            WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
        }
        // or delete
        else
        {
            // The hand is detached before the unit goes. Next the removal is reported to quests
            // and the grid cells are freed before DeleteUnit; treasure-island bookkeeping and the
            // final chest roll come last.
            ResourceHand.transform.parent = null;
            QuestManager.instance.CheckAction("resource", "remove", this.sid, 1);
            replace.FreeAfterDelete();
            replace.DeleteUnit();
            if (WorldManager.instance.IsTreasureIslandWorld)
            {
                // remove number of the resource's id in dictionary from replaceController
                replace.unitIsland.CheckTreasureResource(replace.id);
            }
            GetFinalTreasure();
            removed = true;
        }

        return removed;
    }

    /// <summary>
    /// Rolls the unit's treasure with the RESOURCE_REMOVE type, adds the result to Stock and spawns
    /// the icons at the resource's position without Collect's upward offset.
    /// </summary>
    private void GetFinalTreasure()
    {
        // передача сундуков при деконструкции объекта:
        var chestMap = new Dictionary<int, int>(Treasures.instance.Generate(unitInfo["treasure"].ToString(), false, Treasures.TreasureType.RESOURCE_REMOVE));
        Stock.instance.AddAll(chestMap);
        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(chestMap, transform.position, false));
    }

    /// <summary>
    /// Each adrop entry applies only if the user level is within its inclusive lvl from..to range
    /// and it then passes a roll. Random.Range(0, 1000) returns 0..999, and the entry is skipped
    /// when chance * 10 is below the roll. So chance 30 passes on rolls 0..300, which is 301 in
    /// 1000, and chance 100 always passes. Counts are summed into existing keys, a null map is
    /// replaced by a new one, and the same map object is returned.
    /// </summary>
    private Dictionary<int, int> AddAdditionalDrop(Dictionary<int, int> allMaterials)
    {
        if (allMaterials == null) { allMaterials = new Dictionary<int, int>(); }
        // Read again from GameData at the same storage[sid] path that unitInfo came from.
        var unitJsonData = GameData.instance.jsonData["storage"][sid];
        if (!unitJsonData.Keys.Contains("adrop"))
        {
            return allMaterials;
        }

        var adrop = unitJsonData["adrop"];
        foreach (var item in adrop.Keys)
        {
            var drop = adrop[item];

            var levelFrom = int.Parse(drop["lvl"]["from"].ToString());
            var levelTo = int.Parse(drop["lvl"]["to"].ToString());

            if (levelFrom > User.instance.userLevel || levelTo < User.instance.userLevel)
            {
                continue;
            }

            var chance = int.Parse(drop["chance"].ToString());
            if (chance * 10 < Random.Range(0, 1000))
            {
                continue;
            }

            var additionalMaterials = drop["drop"];
            foreach (var mat in additionalMaterials.Keys)
            {
                var materialSid = int.Parse(mat);
                int count = int.Parse(drop["drop"][mat].ToString());
                if (allMaterials.ContainsKey(materialSid))
                {
                    allMaterials[materialSid] += count;
                }
                else
                {
                    allMaterials.Add(materialSid, count);
                }
            }
        }

        return allMaterials;
    }

    /// <summary>
    /// Clearing clicked first ends any running addResource loop. A call within one second of the
    /// previous accepted click stops there. Otherwise the main camera's RaycastThrow must allow
    /// entry; the one-second window opens only when the unit is not being dragged, but the click
    /// event and WorkersController are notified either way.
    /// </summary>
    public override void Clicked()
    {
        clicked = false;

        if (firstClick)
        {
            return;
        }

        var raycastThrow = ((Camera)Camera.main).GetComponent<RaycastThrow>();

        if (raycastThrow == null || !raycastThrow.canEnter)
        {
            return;
        }

        if (!replace.isDrag)
        {
            clicked = false;
            StartCoroutine(checkSeconds());
        }

        ResourceController.instance.InvokeClickResourceEvent(this);
        WorkersController.Instance.ResourceClick(this);
    }

    /// <summary>
    /// Acts only inside the one-second window after an accepted click: it sets clicked and starts
    /// addResource, so collection events repeat until Clicked clears the flag.
    /// </summary>
    public void MouseDown()
    {
        if (!firstClick)
        {
            return;
        }

        clicked = true;
        StartCoroutine(addResource());
    }

    /// <summary>
    /// Holds firstClick true for one second, which makes Clicked ignore clicks and lets MouseDown
    /// start repeated collection.
    /// </summary>
    private IEnumerator checkSeconds()
    {
        firstClick = true;
        yield return new WaitForSeconds(1f);
        firstClick = false;
    }

    /// <summary>
    /// Raises the click events every 0.1 seconds while clicked stays set, no window is queued, the
    /// unit is not dragged and the camera is not in replace mode. The first event comes after the
    /// first wait, and any failed condition ends the loop.
    /// </summary>
    private IEnumerator addResource()
    {
        while (clicked &&
               WindowManager.instance.WindowsQueue.Count == 0 &&
               !replace.isDrag &&
               !MainCameraController.instance.replaceMode)
        {
            yield return new WaitForSeconds(0.1f);
            ResourceController.instance.InvokeClickResourceEvent(this);
            WorkersController.Instance.ResourceClick(this);
        }
        yield return null;
    }

    /// <summary>
    /// Places the shared ResourceHand next to this resource. While briefly parented to the
    /// resource, the hand is mirrored when the resource's x scale is negative; it is then moved
    /// under the resource's parent. Local position uses half the sprite height and three quarters
    /// of its width, scaled by 0.01 and clamped to at least 1.0 and 0.75. A 100 by 100 sprite gives
    /// 0.5 and 0.75, so y is raised to 1.0; a 400 by 300 sprite gives x -3.0 and y 1.5.
    /// </summary>
    public void CreateHand(int resourceCapacity, int max_capacity)
    {
        if (ResourceHand == null) { return; }

        ResourceHand.replaceID = replace.id;
        ResourceHand resourceHand = ResourceHand;
        resourceHand.calledUnit = gameObject;
        resourceHand.transform.parent = transform;
        resourceHand.transform.position += new Vector3(-0.75f, 0.5f);
        var scale = resourceHand.transform.parent.localScale.x < 0.0f ? -1.0f : 1.0f;
        resourceHand.transform.localScale = new Vector3(0.75f * scale, 0.75f, 1.0f);
        resourceHand.transform.parent = transform.parent;

        float numY = this.spriteRenderer.sprite.rect.height * 0.01f * 0.5f;
        if (numY < 1.0f) { numY = 1.0f; }
        float numX = this.spriteRenderer.sprite.rect.width * 0.01f * 0.75f;
        if (numX < 0.75f) { numX = 0.75f; }
        resourceHand.transform.localPosition = new Vector3(-numX, numY, 0.0f);
        resourceHand.transform.localRotation = Quaternion.Euler(new Vector3(-20.0f, 0.0f, 0.0f));

        // Подготовка к коллекции ресурса
        string product_id = this.sidCountProductMaterial.Select(pair => pair.Key).FirstOrDefault().ToString();
        // product_id is the first key of the product table in enumeration order, or "0" when there
        // are no products, because FirstOrDefault yields 0 for int.
        resourceHand.Initialization(product_id, resourceCapacity, max_capacity);
    }


    /// <summary>
    /// The unit stays marked blocked while hits are applied. Each pass sums the unit's treasure,
    /// the island treasure on a treasure island and every product count. Those sums also go into
    /// dropBonusItems for the icons, while AddAdditionalDrop affects only the copy sent to Stock.
    /// Example: with capacity 2 and damage 3, pass one lowers capacity to 1, pass two deletes the
    /// unit and ends the coroutine, and pass three never runs.
    /// </summary>
    public IEnumerator MakeDamage()
    {
        spriteRenderer.color = Color.white;
        replace.isBlocked = true;

        var materials = new Dictionary<int, int>(); // словарь дропа с radiation-объекта 
        var dropBonusItems = new Dictionary<int, int>(); // словарь бонусов, собранных по всем мат-ам за все тычки (для всплывающих иконок)

        for (var i = 0; i < damage; i++)
        {
            var allMaterials = new Dictionary<int, int>(Treasures.instance.Generate(unitInfo["treasure"].ToString(), false));
            foreach (var pair in allMaterials)
            {
                if (materials.ContainsKey(pair.Key))
                {
                    materials[pair.Key] += pair.Value;
                }
                else
                {
                    materials.Add(pair.Key, pair.Value);
                }
            }

            if (WorldManager.instance.IsTreasureIslandWorld)
            {
                string w_treasure = GameData.instance.jsonData["storage"][WorldManager.instance.currentWorldName]["treasure"].ToString();
                var treasure = Treasures.instance.Generate(w_treasure, false);
                foreach (var pair in treasure)
                {
                    if (materials.ContainsKey(pair.Key))
                    {
                        materials[pair.Key] += pair.Value;
                    }
                    else
                    {
                        materials.Add(pair.Key, pair.Value);
                    }
                }
            }

            foreach (var pair in sidCountProductMaterial)
            {
                if (materials.ContainsKey(pair.Key))
                {
                    materials[pair.Key] += pair.Value;
                }
                else
                {
                    materials.Add(pair.Key, pair.Value);
                }
            }

            foreach (var pair in materials)
            {
                if (dropBonusItems.ContainsKey(pair.Key))
                {
                    dropBonusItems[pair.Key] += pair.Value;
                }
                else
                {
                    dropBonusItems.Add(pair.Key, pair.Value);
                }
            }

            materials = this.AddAdditionalDrop(materials);
            Stock.instance.AddAll(materials);
            // Cleared so the next hit starts empty; dropBonusItems keeps the running total.
            materials.Clear();

            if (capacity > 1)
            { // total number of materials in the object is not dinished yet (collection will repeat)
                capacity--;
                QuestManager.instance.CheckAction(type, "kick", sid, 1);
                WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
            }
            else
            { // delete	the resource and collect the last bonus
                // Last unit: the accumulated icons spawn first, then after 0.5 to 0.7 seconds the
                // removal is reported and the unit is freed, deleted and destroyed.
                float timeToWait = Random.Range(0.5f, 0.7f);
                Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(dropBonusItems, this.transform.position, false));
                yield return new WaitForSeconds(timeToWait);

                QuestManager.instance.CheckAction(type, "remove", sid, 1);
                replace.isBlocked = false;
                replace.FreeAfterDelete();
                replace.DeleteUnit();
                if (transform.parent.gameObject.GetComponentInChildren<ResourceHand>())
                {
                    ResourceHand.transform.parent = null;
                }
                Destroy(gameObject);
                if (WorldManager.instance.IsTreasureIslandWorld)
                {
                    // remove number of the resource's id in dictionary from replaceController
                    replace.unitIsland.CheckTreasureResource(replace.id);
                }
                yield break;
            }
        }

        // Reached only when capacity outlasted every hit: unblock, reset damage and show the
        // combined icons after 0.2 to 0.6 seconds.
        replace.isBlocked = false;
        damage = 0;

        float timeToWait2 = Random.Range(0.2f, 0.6f);
        yield return new WaitForSeconds(timeToWait2);
        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(dropBonusItems, this.transform.position, false));
    }

    /// <summary>
    /// Detaches the shared hand if it sits under the parent's hierarchy. Then, if
    /// ResourceController still exists, removes this resource from the open list unless replace is
    /// missing or still blocked.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (transform.parent.gameObject.GetComponentInChildren<ResourceHand>())
        {
            ResourceHand.transform.parent = null;
        }

        if (ResourceController.instance == null)
        {
            return;
        }

        if (this.replace != null && !this.replace.isBlocked)
        {
            ResourceController.instance.RemoveOpenResource(this); //Удаляем объект из списка открытых объектов
        }
    }

    /// <summary>
    /// Moves the sprite to the OverUnits layer at order 0 for TIME_UNDERLAYER seconds. If a restore
    /// is already pending, it is cancelled and the saved values are kept, so repeated calls extend
    /// the time without recording the temporary layer as the one to restore.
    /// </summary>
    public void UnderAll()
    {
        SpriteRenderer spr = this.spriteRenderer;
        if (IsInvoking("ResetSorting"))
        {
            CancelInvoke("ResetSorting");
        }
        else
        {
            prevLayerName = spr.sortingLayerName;
            prevSortingOrder = spr.sortingOrder;
        }

        spr.sortingLayerName = UnderlayerLayerName;
        spr.sortingOrder = underlayerSortingOrder;

        Invoke("ResetSorting", TIME_UNDERLAYER);
    }

    /// <summary>
    /// Restores the layer and order saved by the first UnderAll call of the current run.
    /// </summary>
    private void ResetSorting()
    {
        SpriteRenderer spr = this.spriteRenderer;
        spr.sortingLayerName = prevLayerName;
        spr.sortingOrder = prevSortingOrder;
    }

    // ПРОВЕРЯЕТ и инициалиирует словарь реквайрментов и китов
    private Dictionary<int, int> InitializeDictionary(string key)
    {
        // Keys are parsed as int and paired with the value at the same position, which relies on
        // Keys listing entries in index order. A missing or empty entry yields an empty map, and a
        // non-integer key or value throws FormatException.
        var dict = new Dictionary<int, int>();

        if (!CheckKey(this.unitInfo, key)) { return dict; }

        var td = this.unitInfo[key];
        var keys = td.Keys;
        var i = 0;
        foreach (var value in keys.Select(int.Parse))
        {
            dict.Add(value, int.Parse(td[i].ToString()));
            i++;
        }
        return dict;
    }

    // метод выщечитывания и проверки каких-либо параметров из JSON-файла
    public static bool CheckKey(JsonData data, string key)
    {
        // False for null data, a missing key, or a value whose string form is empty.
        if (data == null) { return false; }
        return data.Keys.Contains(key) && data[key].ToString() != string.Empty;
    }

    /// <summary>
    /// Searched first by InitializeCollectorSid, where a match sets CollectCharSid to "2"; only
    /// membership matters, not order.
    /// </summary>
    public static int[] martinRes = new int[]
    {
        5, // yama
        11, //forest 
        12, //forest
		19, //warehouse
        20, //warehouse
        21, //warehouse
        22, //warehouse
        23, //warehouse
        24, //warehouse
         25, //warehouse
		220, //wallmap
		221, //wallmap
		222, //wallmap
		223, //wallmap
		224, //wallmap
		225, //wallmap
		226, //wallmap
		227, //wallmap
        228, //wallmap	
        282, //peats
        330, // Сосуд
		423,  // Лого
		424,  // Лого
		425,  // Лого
        795, // СВЕЧА
        796,
        799,
        882, //humanmap
		883, //humanmap
		884, //humanmap
        910, //RingForDCD
		981, //NY_2018
		982, //NY_2018
		983, //NY_2018
		984, //NY_2018
		985, //NY_2018
		986, //NY_2018
		987, //NY_2018
		988, //NY_2018
        1052, //magicwolrd
        1053, //magicwolrd
        1054, //magicwolrd
        1055, //magicwolrd
        1056, //magicwolrd
        1057, //magicwolrd
        1438, //east
        1439, //east
        1440, //east
		// manavoda
		2503,//dia
		2504,//dia
		2505,//dia
		1243, //nature
		1244, //nature
		1245, //nature
        2956, //bar
        2957, //bar
        2958, //bar
        2959, //bar
        2960, //bar
        2961, //bar
        2965, //UtensilsForWater
        2966, //UtensilsForWater
        2967, //UtensilsForWater
        2968, //ATM
        2969, //ATM
        2970, //ATM
        3119, //hv_decoration_5
        3120, //hv_decoration_5
        3121, //hv_decoration_5
        3122, //hv_decoration_5
        3123, //hv_decoration_5
        3124, //hv_decoration_5
        3128, //jain_decoration_1
        3129, //jain_decoration_1
        3130, //jain_decoration_1
        3134, //jain_decoration_0
        3135, //jain_decoration_0
        3136, //jain_decoration_0
        3254, //water_resource_9
        3257, //water_resource_10
        3260, //water_resource_11
        3331,
        3351, //water_resource_14
        3352, //water_resource_15
        3389, //garbage1
        3390, //garbage1
        3391, //garbage1
        3395, //garbage1_para2
        3396, //garbage1_para2
        3397, //garbage1_para2
        3398,
        3399, //garbage2
        3400, //garbage2
        3401, //garbage2
        3402, //garbage2_para2
        3403, //garbage2_para2
        3404, //garbage2_para2
        3405, //garbage3
        3406, //garbage3
        3408, //garbage3_para2
        3409, //garbage3_para2
        3415  //busterfields
    };

    // для каких SID Джейн может собирать ресурсы
    public static int[] jainRes = new int[]
    {
        230, //wallmap
        231, //wallmap
        232, //wallmap
        235, //wallmap
        236, //wallmap
        237, //wallmap
        238, //wallmap
        239, //wallmap
        245, //wallmap
        246, //wallmap
        250, //wallmap
        251, //wallmap
        252, //wallmap
        253, //wallmap
        278, //peats
        279, //peats
        280, //peats
        281, //peats
        295, //peats castle
        296, //peats castle
        297, //peats castle
        793, //Снежинка
        879, //humanmap
        880, //humanmap
        881, //humanmap
        1240, //nature
        1241, //nature
        1242, //nature
        2506, //manna
        2507, //manna
        2508, //manna
        2509, //manna
        2510, //manna
        245,
        246,
        295,
        296,
        297,
        5,
        793,
        3131, //jain_decoration_4
        3132, //jain_decoration_4
        3133, //jain_decoration_4
        3137, //jain_decoration_3
        3138, //jain_decoration_3
        3139, //jain_decoration_3
        3116,
        3117,
        3118,
        3385, //water_resource_16
        3386, //water_resource_17
        3387, //water_resource_18
        3388, //water_resource_19
        3392, //garbage1_para2
        3393, //garbage1_para2
        3394, //garbage1_para2
        3410, //garbage3_para2
        3411, //garbage3_para2
        3412, //garbage3_para2
        3413, //garbage3_para2
        3414, //garbage3_para2
        3416, //bustersphere
        3417, //bustersphere
        3418, //bustersphere
        3578  //build_wood_2swirl_11x11_up
    };

    public enum CollectInstrument
    {
        Pick,
        Axe,
        Sickle,
        Gather,
        Collect
    }

    /// <summary>
    /// Dynamite is part of every result: both abilities give All, personage only gives
    /// PersonagesAndDynamite, worker only gives WorkersAndDynamite, and neither gives Dynamite.
    /// </summary>
    private Resource.CollectorType SetCollectorType(bool canCollectByPersonage, bool canCollectByWorker)
    {
        if (canCollectByPersonage && canCollectByWorker)
        {
            return CollectorType.All;
        }

        if (canCollectByPersonage)
        {
            return CollectorType.PersonagesAndDynamite;
        }

        if (canCollectByWorker)
        {
            return CollectorType.WorkersAndDynamite;
        }

        return CollectorType.Dynamite;
    }

    /// <summary>
    /// This and the two checks below test membership in the combined enum values, and All satisfies
    /// all three. For every value this class assigns, and for the default All, CanCollectByDynamite
    /// returns true.
    /// </summary>
    public bool CanCollectByPersonage()
    {
        return
            collectorType == CollectorType.Personages
            || collectorType == CollectorType.PersonagesAndDynamite
            || collectorType == CollectorType.PersonagesAndWorkers
            || collectorType == CollectorType.All;
    }

    public bool CanCollectByWorker()
    {
        return
            collectorType == CollectorType.Workers
            || collectorType == CollectorType.WorkersAndDynamite
            || collectorType == CollectorType.PersonagesAndWorkers
            || collectorType == CollectorType.All;
    }

    public bool CanCollectByDynamite()
    {
        return
            collectorType == CollectorType.Dynamite
            || collectorType == CollectorType.PersonagesAndDynamite
            || collectorType == CollectorType.WorkersAndDynamite
            || collectorType == CollectorType.All;
    }
}
