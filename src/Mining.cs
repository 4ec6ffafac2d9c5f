/*
 * A building unit that runs a timed construction or upgrade until its level reaches
 * openProductLevel, then turns out items over time into a capped pile the player collects. Start
 * reads this sid's config row and, in the player's own world, waits for all units to load before
 * calling StartWork with the saved upgrade, crafted and formulaId values. StartWork branches on
 * formulaId "0" (construction) or anything else (production). Tick counts workTime down and calls
 * FinishWork, which finishes the upgrade or adds a batch through Product, while RefreshTime
 * rebuilds the same numbers from server time. Collect either raises the level or moves the pile
 * into Stock and restarts production through RefreshData; a MaterialSample child shows the pile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using EventDrivenCore;
using WindowDic = System.Collections.Hashtable;


public class Mining : Unit, IProduct
{
	/// <summary>
	/// Last sample instance made by CreateItem; UpdateMaterialSample and LazySampleUpdate
	/// reposition this one.
	/// </summary>
	private GameObject _material;
	/// <summary>
	/// Config row read with the keys devel.req, devel.obj, out, type and time.
	/// </summary>
	private JsonData _miningData; //gameObject specific
	private string productSid;
    /// <summary>
    /// Building sprite height recorded on each state change; LazySampleUpdate compares against it
    /// to notice a sprite swap.
    /// </summary>
    private float _spriteHeight;
	/// <summary>
	/// startTime and finishTime are only passed on to SpeedWindow: construction sets finishTime to
	/// upgrade and startTime to finishTime minus the "time" config value, while production sets
	/// both to crafted.
	/// </summary>
	private int startTime = 0;
	private int finishTime = 0;
	private bool helpFromQuest = false;

	/// <summary>
	/// Timer ticks left before the current upgrade ends or the next batch is produced; Tick calls
	/// FinishWork once it is no longer positive.
	/// </summary>
	public int workTime = 0;
	public int minedItems = 0;

	/// <summary>
	/// Per-level production values copied from devel.req[unitLevel - 1]: "tm" ticks per batch, "cm"
	/// items per batch; capacity comes from "c".
	/// </summary>
	public int itemBuildTime = 0;
	public int itemsPerTime = 1;
	private Animator _animator;
	private Animator animator
	{
		get
		{
			return _animator ?? (_animator = GetComponent<Animator>());
		}
		set { _animator = value; }
	}

	/// <summary>
	/// Stores the current sprite height for LazySampleUpdate and clears the "Product" trigger so it
	/// is set only while the state is Product.
	/// </summary>
	protected override void UnitStateChangeState()
	{
		base.UnitStateChangeState();

		_spriteHeight = GetComponent<SpriteRenderer>().sprite.rect.height;
		animator.ResetTrigger("Product");
		if(unitState == UnitState.Product)
		animator.SetTrigger("Product");
	}

	public override void Start()
	{
		base.Start();
		helpFromQuest = false;

		_miningData = GameData.instance.jsonData["storage"][sid]; //connect game object and exel table
		
		// Levels below the number of "req" entries are construction-only; production needs
		// unitLevel >= openProductLevel.
		openProductLevel = _miningData["devel"]["req"].Count;
		if (!replace.fromShop)
		{
			if (WorldManager.instance.IsFriendWorld && unitLevel >= openProductLevel)
			{
				CreateFriendBonus();
			}
			else
			{
				// StartWork runs once after every unit has loaded, and the tick and server-sync
				// handlers keep workTime current from then on.
				UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
				UnixTime.OnServerTimeSync += RefreshTime;
				SubscribeTimer(true, Tick);
			}
		}
		else
			unitState = UnitState.None;

		maxLevel = _miningData["devel"]["obj"].Count;

		productSid = _miningData["out"].ToString();
		type = _miningData["type"].ToString().ToLower();

		animator = GetComponent<Animator>();
		animator.SetInteger("Level", unitLevel);

		if (unitLevel < openProductLevel)
			CreateNotification(type);

	}

    private void StartWorkOnAllUnitsLoad()
	{
		// Unsubscribing right after the call makes the load handler run only once.
		StartWork(upgrade, crafted, formulaId[0]);
		UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
	}

	public override void OnHelp(object param)
	{
		base.OnHelp(param);
		UnitMarkArrow.MarkWithArrow(gameObject);
	}


    public override void AfterPurchase()
    {
        if (unitLevel < openProductLevel)
            CreateNotification(type);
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
			Collect();
		else
			base.Clicked();
	}

	public override void OpenWindow()
	{
		// Ignores the click unless the picked unit carries a Mining component.
		if (RaycastThrow.Instance.pickedUnit.GetComponent<Mining>() == false) return;
		
		// While the building is locked with no time left, the speed-up window is shown instead of
		// the normal one.
		if (cantClick && workTime <= 0)
		{
			WindowDic shed = new WindowDic(){{"startTime",startTime},{"finishTime",finishTime}};
			WindowManager.instance.AddWindowToQueue<SpeedWindow>(WindowPriority.Low, shed);
			return;
		}
            
		if (unitLevel >= openProductLevel)
		{
            if (helpFromQuest)
            {
                WindowDic dic = new WindowDic() { { "needButtonShine", true } };
                WindowManager.instance.AddWindowToQueue<MiningWindow>(WindowPriority.Low, dic);
                // The quest highlight is one-shot: the flag is cleared after opening the window
                // with it.
                helpFromQuest = false;
            }
            else
            {
                WindowManager.instance.AddWindowToQueue<MiningWindow>();
            }
        }
		else
		{
			// Below the production level the construction window gets the whole devel block and
			// this unit.
			WindowDic shed = new WindowDic() { { "data", _miningData["devel"] }, { "currentUnit", this } };
			WindowManager.instance.AddWindowToQueue<ConstructWindow>(WindowPriority.Low, shed);
		}	
	}

	/// <summary>
	/// fId "0" treats upgrade as the timestamp when construction ends; any other fId treats crafted
	/// as the time the current production run began.
	/// </summary>
	public override void StartWork(int upgrade, int crafted, string fId)
	{
		base.StartWork(upgrade, crafted, fId);
		// This local shadows the startTime field and holds the current time; the field is set
		// through this.startTime.
		int startTime = UnixTime.instance.GetNowTime();

		if (fId == "0")//construct
		{
			// Construction neither ticks nor follows server sync, and any pile sample is removed.
			UnixTime.OnServerTimeSync -= RefreshTime;
			SubscribeTimer(false, Tick);
			
			MaterialSample material = GetComponentInChildren<MaterialSample>();
			if (material != null)
				Destroy(material.gameObject);

			workTime = 0;
			finishTime = upgrade;
			// Example: upgrade 1000 at time 940 gives 60 ticks left; a past finish time clamps to
			// 0 and leaves the unit clickable.
			int startWorkTime = finishTime - startTime;
			if (startWorkTime <= 0)
				startWorkTime = 0;
			else
			{
				cantClick = true;

				//count bonus for exp-job
				JsonData temp = _miningData["devel"]["obj"][unitLevel];
				// The top panel is refreshed only when the current level's "obj" entry has a key
				// named after WorkersModel.Worker.
				if (temp.Keys.Contains(WorkersModel.Worker.ToString()))
					TopPanelBridge.UIPanel.Refresh();
			}

			this.startTime = finishTime - int.Parse(_miningData["time"].ToString());

			workTime = startWorkTime;

			if (this.upgrade != 0)//Upgrade
			{
				unitState = UnitState.Upgrade;
				var go = Instantiate(PrefabsManager.instance.constructConfirm, Vector3.zero, Quaternion.identity);
				go.transform.parent = transform;
				var sprite = GetComponent<SpriteRenderer>();
				// The marker sits above the sprite: a 170-pixel-high sprite gives (170 + 30) *
				// 0.01 * 0.9 = 1.8 units.
				float yPos = (sprite.sprite.rect.height + 30) * 0.01f * 0.9f;
				go.transform.localPosition = new Vector3(0, yPos, 0);
				go.transform.localEulerAngles = Vector3.zero;

				SpriteRenderer[] sprites = go.GetComponentsInChildren<SpriteRenderer>();
				foreach (SpriteRenderer item in sprites.Where(sprite1 => Cloud.CheckCloud(sprite1) == false))
				{
					item.sortingLayerName = sprite.sortingLayerName;
					// Child sprites other than clouds move to the building's layer and sort above
					// it by their own order plus 2.
					item.sortingOrder = sprite.sortingOrder + item.sortingOrder + 2;
				}
            
				go.GetComponent<ConstructConfirm>().Initialization(startWorkTime);

				HideNotification();

				formulaId[0] = "0";
			}
			// Upgrade() sets the state to NeedCollect, replacing the Upgrade state set just above.
			Upgrade();
		}
		else//product
		{
            // Production cannot start before the building reaches the production level.
            if (unitLevel < openProductLevel)
				return;
			unitState = UnitState.Product;
            
			((IProduct)this).StartProduct();

			// Level 1 reads req[0], so the "req" entry for a level is one index below it.
			itemBuildTime = int.Parse(_miningData["devel"]["req"][unitLevel - 1]["tm"].ToString());
			itemsPerTime = int.Parse(_miningData["devel"]["req"][unitLevel - 1]["cm"].ToString());
			capacity = int.Parse(_miningData["devel"]["req"][unitLevel - 1]["c"].ToString());

			if (itemBuildTime == 0) return;

			// Integer division counts only finished batches: 250 ticks elapsed with tm 100 and cm
			// 2 give 2 batches, 4 items.
			minedItems = (startTime - this.crafted) / itemBuildTime * itemsPerTime;
			if (minedItems > capacity) minedItems = capacity;
			// Ticks left in the running batch: for the example above 100 - (250 - 2 * 100) = 50.
			// When the pile was capped the result can be zero or negative, so the next Tick calls
			// FinishWork.
			workTime = itemBuildTime - (startTime - minedItems / itemsPerTime * itemBuildTime - this.crafted);
            
			// crafted becomes the anchor for both window times.
			this.startTime = this.finishTime = this.crafted;
			
			// A sample is only created when none exists, counting inactive ones, so reloading does
			// not stack piles.
			if (minedItems > 0 && GetComponentsInChildren<MaterialSample>(true).Length == 0)
			{
				CreateItem();
				unitState = UnitState.NeedCollect;
				((IProduct)this).FinishProduct();
			}
		}
	}

	void Tick()
	{
		// Tick subtracts one per call; FinishWork is called on every tick while workTime stays at
		// or below zero.
		if (workTime > 0)
			workTime--;
		else
			FinishWork();
	}

	/// <summary>
	/// Finish process start prprocess
	/// </summary>
	protected override void Upgrade()
	{
		SoundManager.Instance.PlaySingle("FinishBuilding");

		TopPanelBridge.UIPanel.Refresh();

		unitState = UnitState.NeedCollect;
	}

	/// <summary>
	/// Finish process start processitem
	/// </summary>
	protected override void Product()
	{
		base.Product();

		// The pile becomes collectable after each batch, even before capacity.
		unitState = UnitState.NeedCollect;

		minedItems += itemsPerTime;
		workTime = itemBuildTime;
		// FinishProduct is pushed only when the count lands exactly on capacity; the clamp below
		// keeps overshoot from passing the cap.
		if (minedItems == capacity)
			((IProduct)this).FinishProduct();
		if (minedItems >= capacity)
			minedItems = capacity;
		RefreshItem();
	}

	public void RefreshItem()
	{
		// Unity's destroyed-object check: a destroyed building does nothing.
		if (!this) return;

		unitState = UnitState.NeedCollect;

		MaterialSample material = GetComponentInChildren<MaterialSample>(); //get sample on building
		var allSample = GetComponentsInChildren<MaterialSample>(true); //get sample on building
		if (!material)
		{
			// If only an inactive sample exists, its count is left as is and no new one is made.
			if (allSample.Length > 0) return;
			GameObject createed = CreateItem();
			if (createed)
				material = createed.GetComponent<MaterialSample>();
			else
				return;
		}
		material.count = minedItems;
	}

	public GameObject CreateItem()
	{
		_material = Instantiate(PrefabsManager.instance.materialSample, Vector3.zero, Quaternion.identity);
		// The sample gets this unit, the product sid and the ticks left when it is created.
		_material.GetComponent<MaterialSample>().Initialization(this, productSid, workTime);

		UpdateMaterialSample();
		return _material;
	}

	public override void Collect(bool isConstruct = false)
	{
		unitState = UnitState.None;

		// Both timers stop here; RefreshData subscribes them again when production restarts.
		UnixTime.OnServerTimeSync -= RefreshTime;
		SubscribeTimer(false, Tick);

		// A nonzero upgrade marks a finished upgrade, because FinishWork stamps it with the
		// current time.
		if (upgrade != 0)//if Upgrade
		{
			ParticleManager.instance.GenerateConstructParticle(transform);
			
			unitLevel++;
			upgrade = 0;
			animator.SetInteger("Level", unitLevel);
			// The reward is looked up for the new level, so the increment must come first.
			ConstructConfirm.GetReward(gameObject, _miningData, unitLevel);
			if (unitLevel < openProductLevel)
			{
				CreateNotification(type);
				formulaId[0] = "0";
			}
			else
			{
				// RefreshData passes "1" to StartWork itself, so production starts before
				// formulaId[0] is set to "1".
				RefreshData();
				formulaId[0] = "1";
			}

			return;
		}
		MaterialSample material = GetComponentInChildren<MaterialSample>(); //get sample on building

		if (material != null)
			material.Take();

		// The whole pile goes to Stock and is reported to quests with the same count.
		Stock.instance.Add(int.Parse(productSid), minedItems);
		QuestManager.instance.CheckAction(type, "storage", sid, minedItems);

		int currentTime = UnixTime.instance.GetNowTime();

		// With time still left the next run is anchored at now; otherwise formulaId and crafted
		// are reset to "0" and 0.
		if (workTime > 0)
		{
			formulaId[0] = "1";
			upgrade = 0;
			crafted = currentTime;
		}
		else
		{
			formulaId[0] = "0";
			upgrade = 0;
			crafted = 0;
		}

		animator.SetInteger("Level", unitLevel);
		animator.ResetTrigger("Ready");
		
		// In a friend's world nothing is restarted or saved.
		if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
			return;
		if (unitLevel >= openProductLevel)
			RefreshData();

		// Saves this unit's new level, formula and crafted time on its island.
		WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
	}

	void RefreshData()
	{
		int time = UnixTime.instance.GetNowTime();

		UnixTime.OnServerTimeSync += RefreshTime;
		SubscribeTimer(true, Tick);
		// Production restarts with the current time passed as crafted, so the new run counts from
		// zero items.
		StartWork(0, time, "1");
	}

	public override void FinishWork()
	{
		// Negative leftovers from a capped pile are clamped before finishing.
		if (workTime > 0)
			workTime = 0;
		switch (unitState)
		{
			case UnitState.Upgrade:
				// Stamping upgrade with the current time makes it nonzero, so Collect runs its
				// level-up path.
				upgrade = UnixTime.instance.GetNowTime();
				Upgrade();
				GetComponentInChildren<ConstructConfirm>().CompleteProduct();
				break;
			case UnitState.Product:
			case UnitState.NeedCollect:
				Product();
				break;
		}
	}

	protected override void RefreshTime()
	{
		if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
			return;
		if (formulaId[0] == "0") //Upgrade
		{			
			// For construction, workTime is the distance from now to the finish timestamp stored
			// in upgrade.
			workTime =  upgrade - UnixTime.instance.GetNowTime();
		}
		else //Product
		{
			// Level 0 or a zero build time would give no batches or a division by zero, so
			// production is not recomputed.
			if (unitLevel == 0) return;
			if (itemBuildTime == 0) return;
			// Same batch count and remaining time as in StartWork, taken from the synced clock.
			minedItems = (UnixTime.instance.GetNowTime() - crafted) / itemBuildTime * itemsPerTime;
			workTime = itemBuildTime - (UnixTime.instance.GetNowTime() - minedItems / itemsPerTime * itemBuildTime - crafted);

			startTime = finishTime = crafted;
			
			if (minedItems > 0)
			{
				if (minedItems > capacity) minedItems = capacity;
				RefreshItem();
			}
			else if (minedItems > 0 && GetComponentsInChildren<MaterialSample>(true).Length == 0)
				CreateItem();
		}
	}

	void UpdateMaterialSample()//we dont update in building rotation
	{
		_material.transform.parent = transform;
		var sprite = GetComponent<SpriteRenderer>();
		// Same height offset as the construction marker in StartWork.
		float yPos = (sprite.sprite.rect.height + 30) * 0.01f * 0.9f;
		_material.transform.localPosition = new Vector3(0, yPos, 0);
		_material.transform.localEulerAngles = Vector3.zero;
		_material.GetComponent<MaterialSample>().count = minedItems; //set mining res text
		_material.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(productSid); //get res icon

		// Cloud sprites keep their own sorting; the rest sort just above the building.
		SpriteRenderer[] sprs = _material.GetComponentsInChildren<SpriteRenderer>(); //exclud farm cloud
		foreach (SpriteRenderer item in sprs.Where(sprite1 => Cloud.CheckCloud(sprite1) == false))
		{
			item.sortingLayerName = sprite.sortingLayerName;
			item.sortingOrder = sprite.sortingOrder + item.sortingOrder + 2;
		}

		StartCoroutine(LazySampleUpdate());
	}

	private IEnumerator LazySampleUpdate()
	{
		// Checks at most 10 times at 0.1-second steps, about one second.
		var maxTicksCount = 10;
		var buildingSprite = transform.GetComponent<SpriteRenderer>();
		var firstSpriteHeight = _spriteHeight;
		
		while (maxTicksCount > 0)
		{
			yield return new WaitForSeconds(0.1f);
			maxTicksCount--;

			// Get the height and update the position of the sample if it is necessary
			_spriteHeight = buildingSprite.sprite.rect.height;

			// A change in sprite height moves the notification and the sample to the new top, then
			// stops checking.
			if (Math.Abs(firstSpriteHeight - _spriteHeight) > 0.001f)
			{
				var note = transform.GetComponentInChildren<NotificationSample>();
				if(note)
					note.SetPos(gameObject);
				if (_material)
				{
					// UpdateMaterialSample starts this coroutine again, so checking restarts from
					// the new height.
					UpdateMaterialSample();
				}
				break;
			}
		}
	}

	public string GetProductSid()
	{
		return productSid;
	}

	public override void DeleteUnit()
	{
		base.DeleteUnit();
		// A full pile is collected into Stock before the timers are dropped and the component is
		// disabled.
		if (unitState == UnitState.NeedCollect)
			Collect();
		UnixTime.OnServerTimeSync -= RefreshTime;
		SubscribeTimer(false, Tick);
		enabled = false;
	}

	public override SearchUnit.SearchUnitModule.UnitSearchResult FindUnit(List<int> sids, bool needCollect , string targetSid = "")
	{
		SearchUnit.SearchUnitModule.findUnitArg[] flags;
		// Both lists give every entry UNIT_LVL_NOT_ZERO; without needCollect FREE comes first and
		// UNFINISHED is included, while with needCollect COLLECTED comes first and UNFINISHED is
		// left out.
		if (needCollect == false)
		{
			flags = new[]
			{
			new SearchUnit.SearchUnitModule.findUnitArg()
            {
                argEnum = SearchUnit.SearchUnitModule.findUnitEnum.FREE,
                addArg = new[] { SearchUnit.SearchUnitModule.findUnitEnum.UNIT_LVL_NOT_ZERO },
                del = null
            },
			new SearchUnit.SearchUnitModule.findUnitArg()
            {
                argEnum = SearchUnit.SearchUnitModule.findUnitEnum.COLLECTED,
                addArg = new[] { SearchUnit.SearchUnitModule.findUnitEnum.UNIT_LVL_NOT_ZERO },
                del = null
            },
			new SearchUnit.SearchUnitModule.findUnitArg()
            {
                argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BUSY,
                addArg = new SearchUnit.SearchUnitModule.findUnitEnum[] { SearchUnit.SearchUnitModule.findUnitEnum.UNIT_LVL_NOT_ZERO },
                del = null
            },
			new SearchUnit.SearchUnitModule.findUnitArg()
            {
                argEnum = SearchUnit.SearchUnitModule.findUnitEnum.UNFINISHED,
                addArg = new[] { SearchUnit.SearchUnitModule.findUnitEnum.UNIT_LVL_NOT_ZERO },
                del = null
            },
			new SearchUnit.SearchUnitModule.findUnitArg()
            {
                argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BLOCKED,
                addArg = new[] { SearchUnit.SearchUnitModule.findUnitEnum.UNIT_LVL_NOT_ZERO },
                del = null
            }
			};
		}
		else
		{
			flags = new[]
			{
			new SearchUnit.SearchUnitModule.findUnitArg()
            {
                argEnum = SearchUnit.SearchUnitModule.findUnitEnum.COLLECTED,
                addArg = new[] { SearchUnit.SearchUnitModule.findUnitEnum.UNIT_LVL_NOT_ZERO },
                del = null
            },
			new SearchUnit.SearchUnitModule.findUnitArg()
            {
                argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BUSY,
                addArg = new[] { SearchUnit.SearchUnitModule.findUnitEnum.UNIT_LVL_NOT_ZERO },
                del = null
            },
			new SearchUnit.SearchUnitModule.findUnitArg()
            {
                argEnum = SearchUnit.SearchUnitModule.findUnitEnum.FREE,
                addArg = new[] { SearchUnit.SearchUnitModule.findUnitEnum.UNIT_LVL_NOT_ZERO },
                del = null
            },
			new SearchUnit.SearchUnitModule.findUnitArg()
            {
                argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BLOCKED,
                addArg = new[] { SearchUnit.SearchUnitModule.findUnitEnum.UNIT_LVL_NOT_ZERO },
                del = null
            }
			};
		}
		var res = SearchUnit.SearchUnitModule.Instance.ChooseUnitBySids(sids, flags);
		return res;
	}

	void IProduct.StartProduct()
	{
		// These explicit IProduct members send the start and finish push triggers.
		Push(PushTriggers.StartProduct);
	}

	void IProduct.FinishProduct()
	{
		Push(PushTriggers.FinishProduct);
	}

	public override UnitCratedType GetCraftedType()
	{
		return Unit.UnitCratedType.Mining;
	}
}
