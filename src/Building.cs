/*
 * Runs a production building whose formulaId list is a job queue: the entry "0" means an upgrade,
 * and any other entry is a recipe id from the crafting config. Start reads the building's storage
 * config and sets the level at which production opens. It then shows a guest bonus or a
 * notification, or waits for all units to load before resuming saved work. StartProduct and
 * StartUpgrade work out finishTime and workTime, Tick counts workTime down once per timer tick,
 * and at zero it calls Upgrade or Product. Product moves to the next queued recipe and starts it,
 * while Collect credits the finished recipes to the stock and removes them from the front of the
 * queue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using System.Collections;


public class Building : Unit, EventDrivenCore.IProduct {


    [UnityEngine.SerializeField]
    private ParticleSystem specialEffect;


	/// <summary>
	/// Start timestamp of the recipe now in the queue: StartProduct adds the recipe time to it to
	/// get finishTime, and Product moves it to finishTime so the next recipe starts where the last
	/// one ended.
	/// </summary>
	[HideInInspector]
    public int lastCrafted;

	GameObject _material;
	
	/// <summary>
	/// Workers attached to the recipe in progress; Product releases them through DetachWorkers.
	/// </summary>
	List<WorkerModel> curWorkers;
	MaterialSampleQueue materialSampleQueue;

	Animator animator;

	JsonData unitInfo;

	float _spriteHeight;
	
	/// <summary>
	/// Index in formulaId of the recipe in progress, and so also the number of finished recipes
	/// waiting for Collect.
	/// </summary>
	int currentQueueNumber;
	
	/// <summary>
	/// Seconds left on the current job; Tick lowers it by one and RefreshTime sets it again from
	/// server time.
	/// </summary>
	int workTime;
	/// <summary>
	/// Unix seconds when the current job began; OpenWindow passes startTime and finishTime to the
	/// speed-up window during an upgrade.
	/// </summary>
	int startTime;
	int finishTime;

	//delegate
	public event buildingDelegate OnProduct;
	public delegate void buildingDelegate();

	public override void Start () {
		base.Start();
		// Sprite height in pixels; UpdateMaterialSample and LazySampleUpdate use it to place the
		// sample icon.
		_spriteHeight = GetComponent<SpriteRenderer>().sprite.rect.height;
		currentQueueNumber = 0;

		UnitsManager.instance.AddBuilding();
		unitInfo = GameData.instance.jsonData["storage"][sid];		
		
		type = unitInfo["type"].ToString().ToLower();

		curWorkers = new List<WorkerModel>();

		animator = GetComponent<Animator>();
		
		//для переопределения слоя в случае прохода за графон
		GetComponent<Replace>().oldSortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
		// Only the first key of devel.craft is read, because the loop breaks at once; with keys
		// "3" and "5", openProductLevel becomes 3.
		var da = unitInfo["devel"]["craft"];
		var c = da.Keys;
		foreach ( string i in c ) {
			openProductLevel = int.Parse(i);
			break;
		}

		//StartWork

		if(!replace.fromShop)
		{
			
			// In a friend's world, a building that has reached production level shows a guest
			// bonus and resumes no timers.
			if(WorldManager.instance.worldState == WorldState.FRIEND_WORLD && unitLevel >= openProductLevel)
			{
				CreateFriendBonus();
			}
			else
			{
				unitState = UnitState.None;
				if(formulaId.Count > 0)
				{
					lastCrafted = crafted;
					// Saved work resumes only after all units are loaded, and the handler
					// unsubscribes itself once it has run.
					UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
				}
				//production not avalible
                else if (unitLevel < openProductLevel)
                {
                    CreateNotification(type, 0);
                }
			}
		} else {
			unitState = UnitState.None;
		}

		// The loop does not break, so maxLevel ends as the last key of devel.obj.
		var t = unitInfo["devel"]["obj"];
		foreach ( string i in t.Keys ) {
			maxLevel = int.Parse(i);
		}

		animator.SetInteger("Level", unitLevel);

		// Restores the production animation if a timer is already running.
		if(workTime > 0){
			animator.ResetTrigger("Ready");
			animator.SetTrigger("Product");
		} 
	}

	/// <summary>
	/// Resumes saved work: a leading "0" in the queue means an upgrade, and anything else means a
	/// recipe.
	/// </summary>
	void StartWorkOnAllUnitsLoad()
	{
		SubscribeTimer(true, Tick);

		if(formulaId[0] == "0")
			StartUpgrade();
		else
			StartProduct();
		
		UnixTime.OnServerTimeSync += RefreshTime;
		
		UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
	}
	
	override public void OnHelp(System.Object param){
		StartCoroutine(help_cor(param));
	}

	/// <summary>
	/// Waits one frame, then collects any pending output before opening the help window for the
	/// building's state.
	/// </summary>
	IEnumerator help_cor(System.Object param){
		yield return null;
		if(unitState == UnitState.NeedCollect) {
			Collect(false);
		}
		Clicked();
		
		var hp = param as OnHelpParameter;
		if(unitLevel > 0){
			UnitWindowHelp.Instance.WindowHelpSub(hp.jsonData,UnitWindowHelp.WindowType.ProductionWindow);
		}
		else{
			UnitWindowHelp.Instance.WindowHelpSub(null,UnitWindowHelp.WindowType.ConstructionWindow);
		}
		
	}

	public override void AfterPurchase(){	
		if(WorldManager.instance.worldState != WorldState.TUTORIAL)
		base.AfterPurchase();

		int lvl;
		
		// The start level from the config; an empty value counts as 0, and the level is only ever
		// raised, never lowered.
		lvl = (!String.IsNullOrEmpty(unitInfo["start"].ToString())) ? int.Parse(unitInfo["start"].ToString()) : 0;
		
		if(lvl > unitLevel)
			unitLevel = lvl;
		
		// Buildings that have already reached production level get no construction notification.
		if(unitLevel >= openProductLevel) return;

		CreateNotification(type, 0);

		StartCoroutine (LazySampleUpdate ());
	}

	public override void Clicked(){
		Click();
	}
	
	public void Click(){
		
		if(WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
		{
			GuestClicked();
			return;
		}
		
		// While output is waiting, a click collects it instead of opening a window.
		if(unitState == UnitState.NeedCollect) {
			Collect(false);
			return;
		}

		base.Clicked();

	}
	
	/// <summary>
	/// Picks the window by state: the speed-up window while upgrading, production once the level
	/// allows it, and otherwise construction.
	/// </summary>
	public override void OpenWindow(){
		if(unitState == UnitState.Upgrade)
        {
			WindowManager.instance.helper.OpenSpeedWindow(startTime, finishTime);
		}
		else if(unitLevel >= openProductLevel)
        {
			WindowManager.instance.AddWindowToQueue<ProductionWindow>(WindowPriority.Normal);
		}
        else
        {
			Hashtable param = new Hashtable() { { "data", unitInfo["devel"] },
				{"currentUnit",this}};
			WindowManager.instance.AddWindowToQueue<ConstructWindow>(WindowPriority.Normal, param);
		}
	}

	/// <summary>
	/// Queue rules, for example: an empty list given "12" becomes ["12"] and starts at once. A list
	/// holding only "" or "0" has that entry replaced. A list already running "12" and given "15"
	/// just appends it and returns, and Product starts it later. fId "0" writes to slot 0, so the
	/// list must already hold an entry.
	/// </summary>
	public override void StartWork(int upgrade, int crafted, string fId){
		WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);

		if(fId == "0") {
            formulaId[0] = "0";
		}
		else if(formulaId.Count == 0) {
            formulaId.Add(fId);
		}
		else if(formulaId.Count == 1 && (formulaId[0] == string.Empty || formulaId[0] == "0"))
        {
            formulaId[0] = fId;
            currentQueueNumber = 0;
        } 
		else
        {
            formulaId.Add(fId);
            // Returning here leaves the timers and state of the running recipe as they are.
            return;
        }

		this.upgrade = upgrade;
        lastCrafted = this.crafted = crafted;

		if(fId == "0") {
			StartUpgrade();
		} else {
			StartProduct();
		}
		
		UnixTime.OnServerTimeSync += RefreshTime;
		
		SubscribeTimer(true, Tick);
		
	}

	/// <summary>
	/// A capacity of 0 counts as 1 before the increment, so 0 becomes 2, 1 becomes 2 and 2 becomes
	/// 3.
	/// </summary>
	public void OpenProductSlot() {
		if(capacity == 0) {
			capacity = 1;
		}
		capacity++;
	}

	/// <summary>
	/// Example: lastCrafted 1000, recipe time 300 and now 1100 give finishTime 1300 and workTime
	/// 200. If now is 1400, workTime is set to 0 and Product runs at the end, which chains on to
	/// the next recipe.
	/// </summary>
	void StartProduct() {
		((EventDrivenCore.IProduct)this).StartProduct();

		// Keeps NeedCollect when earlier results are still waiting, so they stay collectable while
		// the next recipe runs.
		if(unitState != UnitState.NeedCollect)
			unitState = UnitState.Product;
		
		JsonData product = GameData.instance.jsonData["crafting"][formulaId[currentQueueNumber]];
	
		var productTimer = Int32.Parse(product["time"].ToString());

		finishTime = lastCrafted + productTimer;	

	    workTime = finishTime - UnixTime.instance.GetNowTime();
		
		if(workTime <= 0) {
			workTime = 0;
		} else {
			if(specialEffect != null){
				var main = specialEffect.emission;
				main.enabled = true;
			}


            // Workers are attached only while time remains; the worker sid comes from the recipe's
            // items, and the count is that entry's value.
            if (product.Keys.Contains("items"))
            {
                var itemsProduct = product["items"];

                var currentWorkerSid = WorkersModel.GetWorkerSidFromJson(itemsProduct);
                if(currentWorkerSid != 0)
                {
                    JsonData JWorker = itemsProduct[currentWorkerSid.ToString()];
                    var countWorkerForWork = int.Parse(JWorker.ToString());

                    AttachWorkers(currentWorkerSid, countWorkerForWork);
                }
            }
        }

		TopPanelBridge.UIPanel.Refresh();

		int requireSeconds = int.Parse(product["time"].ToString());
        startTime = finishTime - requireSeconds;

        animator.ResetTrigger("Ready");
		animator.SetTrigger("Product");

		// The first recipe creates the sample queue object under the building, and later recipes
		// are appended to it.
		if(materialSampleQueue == null) {
			_material = Instantiate(PrefabsManager.instance.materialSampleQueue);
			materialSampleQueue = _material.GetComponent<MaterialSampleQueue>();
			materialSampleQueue.Create(this, formulaId[currentQueueNumber], workTime);
			UpdateMaterialSample();
		} else {
			materialSampleQueue.Add(formulaId[currentQueueNumber], workTime);
		}
		
		// Finishing instantly comes after the sample queue is set up, because Product and Collect
		// work on that sample.
		if(workTime <= 0) {
			Product();
		}
        
	}

	/// <summary>
	/// If the controller returns null, the previous worker list is kept; each worker gets its index
	/// in the list.
	/// </summary>
	void AttachWorkers(int workerSid, int count)
    {
		var workers = WorkersController.Instance.AttachWorkers(workerSid, count);
		if (workers == null)
			return;
		curWorkers = workers;
		for (int i = 0; i < curWorkers.Count; i++)
		{
			curWorkers[i].StartWorkWithReceipe(this, i);		
		}	
	}
	public void DetachWorkers()
    {
		WorkersController.Instance.DetachWorkers(curWorkers);	
		foreach (var worker in curWorkers)
		{
			worker.StopCreateReceipe();
		}
		curWorkers.Clear();
	}

    /// <summary>
    /// finishTime is the stored upgrade timestamp, and startTime comes from the duration "t" of the
    /// current level in devel.req.
    /// </summary>
    void StartUpgrade() {
		unitState = UnitState.Upgrade;

        finishTime = upgrade;
		workTime = upgrade - UnixTime.instance.GetNowTime();
		
		if(workTime <= 0) {
			workTime = 0;
		} else {
            if (unitInfo["devel"]["obj"][unitLevel].Keys.Contains(WorkersModel.Worker.ToString()))
            {
                TopPanelBridge.UIPanel.Refresh();
            }


        }

        startTime = finishTime - int.Parse(unitInfo["devel"]["req"][unitLevel]["t"].ToString());
        //createConfirm - start upgrade
        if (upgrade != 0)
        {
			var constructConfirm = CreateBasicNotification(PrefabsManager.instance.constructConfirm);

			constructConfirm.GetComponent<ConstructConfirm>().Initialization(workTime);
            
        }
        HideNotification();
		// An upgrade whose time has already passed completes at once through FinishWork.
		if(workTime <= 0) {
			FinishWork();
		}
		
	}
	
	/// <summary>
	/// Called once per timer tick; when workTime reaches zero, it finishes an upgrade or a recipe.
	/// In NeedCollect, a non-zero upgrade chooses Upgrade.
	/// </summary>
	void Tick(){
		//tick for end upgrade
		if(workTime > 0){
			workTime--;
			return;
		}

		switch(unitState){
			case UnitState.Upgrade: 
				Upgrade();
			break;
			case UnitState.Product: 
				Product();
			break;
			case UnitState.NeedCollect:
				if(upgrade != 0){
					Upgrade();
				} else {
					Product();
				}
			break;
		}
		
	}

	/// <summary>
	/// Resyncs the countdown after a server time sync, and does nothing in a friend's world or when
	/// idle.
	/// </summary>
	protected override void RefreshTime() {
		if(WorldManager.instance.worldState == WorldState.FRIEND_WORLD || unitState == UnitState.None)
			return;

		workTime = finishTime - UnixTime.instance.GetNowTime();
		if(unitState == UnitState.Product) {
			if(materialSampleQueue != null){
				materialSampleQueue.RefreshTime(workTime);
			}
		}
	}

	/// <summary>
	/// Marks the upgrade as ready to collect and stops both the timer and the time-sync
	/// subscriptions.
	/// </summary>
	protected override void Upgrade()
	{
		base.Upgrade();
		TopPanelBridge.UIPanel.Refresh();

		unitState = UnitState.NeedCollect;
		
		UnixTime.OnServerTimeSync -= RefreshTime;
		SubscribeTimer(false, Tick);
	}
	
	/// <summary>
	/// Closes the recipe in progress: it moves the index on and sets lastCrafted to finishTime, so
	/// a chained StartProduct carries on from that time.
	/// </summary>
	protected override void Product ()
	{
        if(specialEffect != null){
				var main = specialEffect.emission;
				main.enabled = false;
		}

		TopPanelBridge.UIPanel.Refresh();
		DetachWorkers();
		currentQueueNumber++;

		lastCrafted = finishTime;
        
        unitState = UnitState.NeedCollect;
		((EventDrivenCore.IProduct)this).FinishProduct();

        // More recipes queued: start the next one. Otherwise stop the timers and show the Ready
        // animation.
        if (formulaId.Count > currentQueueNumber)
        {
            StartProduct();
        }
        else
        {
            UnixTime.OnServerTimeSync -= RefreshTime;
            SubscribeTimer(false, Tick);
            
            animator.ResetTrigger("Product");
            animator.SetTrigger("Ready");
        }
		
	}

	/// <summary>
	/// A non-zero upgrade means a finished upgrade: the level rises, the queue is cleared and the
	/// construction reward is granted.
	/// </summary>
	public override void Collect(bool isConstruct) {
		if(upgrade != 0 ) {

			ParticleManager.instance.GenerateConstructParticle(transform);

			unitLevel++;

			// create production notification
            if (unitLevel < openProductLevel){
                CreateNotification(string.Empty, 0);
            }

			upgrade = 0;
			animator.SetInteger("Level", unitLevel);
			formulaId.Clear();

			ConstructConfirm.GetReward(gameObject, unitInfo, unitLevel);
			
			WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
			unitState = UnitState.None;
            
            return;
		}

		if(unitState == UnitState.NeedCollect) {
			MaterialSampleQueue _material = GetComponentInChildren<MaterialSampleQueue>();		
			if(_material != null) {
				_material.Take();
			}
		}


        // Production branch. Example: queue ["12","15","20"] with currentQueueNumber 2 credits the
        // "out" items of recipes 12 and 15 by their "count", leaves ["20"] and sets the state to
        // Product.
        crafted = lastCrafted;

        try
        {
            for (int i = 0; i < currentQueueNumber; i++)
            {
                var unitProduct = formulaId[i];
                var product = GameData.instance.jsonData["crafting"][unitProduct];

                int craftedId = int.Parse(product["out"].ToString());
                int count = int.Parse(product["count"].ToString());

                // The inner catch keeps a failed quest check from stopping the stock credit; the
                // outer catch logs and goes on to reset the index.
                try
                {
                    QuestManager.instance.CheckAction(type, "storage", craftedId.ToString(), count);
                }
                catch
                {
                    Debug.LogError("No pair TYPE-EVENT in quest.json");
                }
                Stock.instance.Add(craftedId, count);
                AchivementManager.instance.CheckAction(type, "storage", craftedId, count);
                AchivementManager.instance.CheckAction(type, "storage", int.Parse(sid), 1);
            }

            for (int i = 0; i < currentQueueNumber; i++)
            {
                formulaId.RemoveAt(0);
            }
        }
        catch
        {
            Debug.LogError("CATCH EXEPTION: BUILDING 454| currentQueueNumber - " + currentQueueNumber + " | formulaId.Count - " + formulaId.Count);
        }


        currentQueueNumber = 0;

        if (formulaId.Count == 0) {
            animator.ResetTrigger("Ready");
            crafted = 0;
			unitState = UnitState.None;
		} else {
			unitState = UnitState.Product;
		}
		WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
	}

	/// <summary>
	/// Speed-up. Setting upgrade to now keeps it non-zero, so Collect takes the upgrade branch. For
	/// production, finishTime and crafted are moved back by workTime, so the job ends now.
	/// </summary>
	public override void FinishWork(){
		switch(unitState){
			case UnitState.Upgrade:
				SoundManager.Instance.PlaySingle("FinishBuilding");
				Upgrade();
				upgrade = UnixTime.instance.GetNowTime();
				GetComponentInChildren<ConstructConfirm>().CompleteProduct();
			break;
			case UnitState.Product:
			case UnitState.NeedCollect:
				finishTime -= workTime;
				crafted -= workTime;
				workTime = 0;
				materialSampleQueue.Finish();
				WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
				Product();	
                if (OnProduct != null)
                {
                    OnProduct();
                }
                break;
		}
	}

	/// <summary>
	/// Parents the sample to the building at 0.7 of the sprite height, scaled by 0.01; a height of
	/// 200 gives y 1.4. Sprites other than clouds are drawn 2 above the building's sorting order
	/// plus their own.
	/// </summary>
	void UpdateMaterialSample() {
		_material.transform.parent = transform;
		
		float S = _spriteHeight * 0.01f * 0.7f;
		_material.transform.localPosition = new Vector3 (0, S, 0);
		_material.transform.localEulerAngles = Vector3.zero;
		
		SpriteRenderer[] sprites = _material.GetComponentsInChildren<SpriteRenderer>();
		var nonCloudSprites = sprites.Where(sprite => !Cloud.CheckCloud(sprite));
        foreach (SpriteRenderer sprite in nonCloudSprites)
        {
			sprite.sortingLayerName = GetComponent<Replace>().oldSortingLayerName;
			sprite.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + sprite.sortingOrder + 2;
        }
	
		StartCoroutine (LazySampleUpdate ());
	}

	/// <summary>
	/// Checks the sprite height up to 10 times, 0.1 s apart (about 1 s). On the first change it
	/// moves the notification and the sample, then stops.
	/// </summary>
	IEnumerator LazySampleUpdate(){
		int maxTicksCount = 10;
		SpriteRenderer buildingSprite = GetComponent<SpriteRenderer> ();
		float firstSpriteHeight = _spriteHeight;
		
		while (maxTicksCount > 0) {
			yield return new WaitForSeconds(0.1F);
			maxTicksCount--;
			_spriteHeight = buildingSprite.sprite.rect.height;
			if (Math.Abs (firstSpriteHeight - _spriteHeight) > 0.001) {
				NotificationSample sample = GetComponentInChildren<NotificationSample>();
				if(sample)
					sample.SetPos(gameObject);
				if(_material){
					UpdateMaterialSample();
				}
				break;
			}
		}	
	}

	/// <summary>
	/// Passes the six search criteria to ChooseUnitBySids in this order, with level-zero units
	/// matched only by the unfinished criterion.
	/// </summary>
	public override SearchUnit.SearchUnitModule.UnitSearchResult FindUnit(List<int> sids, bool needCollect, string targetSid = "")
    {
		var freeUnitParam = new[] { SearchUnit.SearchUnitModule.findUnitEnum.UNIT_LVL_NOT_ZERO };
		var freeUnit = new SearchUnit.SearchUnitModule.findUnitArg() {
			argEnum = SearchUnit.SearchUnitModule.findUnitEnum.FREE,
			addArg = freeUnitParam
		};

		//need collect
		var collectedParams = new[] { SearchUnit.SearchUnitModule.findUnitEnum.UNIT_LVL_NOT_ZERO };
		var collectedUnit = new SearchUnit.SearchUnitModule.findUnitArg()
        {
			argEnum = SearchUnit.SearchUnitModule.findUnitEnum.COLLECTED,
			addArg = collectedParams
		};

        var collectedUnitEncLvl = new SearchUnit.SearchUnitModule.findUnitArg()
        {
            argEnum = SearchUnit.SearchUnitModule.findUnitEnum.COLLECTED,
            addArg = collectedParams
        };

		//busy
		var busyParams = new[] { SearchUnit.SearchUnitModule.findUnitEnum.UNIT_LVL_NOT_ZERO };
        var busyUnit = new SearchUnit.SearchUnitModule.findUnitArg()
        {
			argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BUSY,
		    addArg = busyParams
		};

		//upgradeImperfect
		var upgradeImperfectParams = new[] { SearchUnit.SearchUnitModule.findUnitEnum.UNIT_LVL_ZERO };
		var upgradeImperfect = new SearchUnit.SearchUnitModule.findUnitArg() {
			argEnum = SearchUnit.SearchUnitModule.findUnitEnum.UNFINISHED,
			addArg = upgradeImperfectParams
		};

		//blocked
		var blocked = new SearchUnit.SearchUnitModule.findUnitArg()
		{
			argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BLOCKED
		};

		SearchUnit.SearchUnitModule.findUnitArg[] searchUnitsParams = {
			freeUnit, //Free
			collectedUnit,   //NeedCollect +
            collectedUnitEncLvl,//NeedCollect -
            busyUnit,
            upgradeImperfect,
			blocked,
		};


		var res = SearchUnit.SearchUnitModule.Instance.ChooseUnitBySids(sids, searchUnitsParams, targetSid);

		return res;
	}

	/// <summary>
	/// Explicit interface methods that push the start and finish production triggers to the event
	/// core.
	/// </summary>
	void EventDrivenCore.IProduct.StartProduct()
    {
		Push(EventDrivenCore.PushTriggers.StartProduct);
	}

	void EventDrivenCore.IProduct.FinishProduct()
    {
		Push(EventDrivenCore.PushTriggers.FinishProduct);
	}
	public override UnitCratedType GetCraftedType()
	{
		return UnitCratedType.Recipe;
	}		
}
