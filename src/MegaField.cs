/*
 * Runs a field unit that charges the price of a storage recipe, counts down its duration and then
 * pays the recipe's outputs into Stock when the player collects. On a normal load it waits for the
 * units-loaded event and resumes from the saved capacity, crafted and formula values; in a
 * friend's world it only plays the grown animation. Action charges the price, sets crafted to now
 * plus the recipe duration and calls StartWork, which reads the recipe outputs, subscribes Tick
 * and RefreshTime and shows a sample of the first output. Tick counts productTime down to
 * EndCycle, which puts the field in NeedCollect; Collect pays out and sets the formula back to
 * "0".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EventDrivenCore;
using LitJson;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MegaField : Unit, IProduct
{
	/// <summary>
	/// Sample object shown above the field, created by EnablePlantSample the first time it finds
	/// none and reused after that.
	/// </summary>
	private MaterialSample activePlantSample;
	/// <summary>
	/// Raised at the end of each StartWork that gets past the idle-formula check, with this field
	/// as sender.
	/// </summary>
	public static event EventHandler FieldProductionStartEvent;

	public GameObject sample;
	public int productTime;
	private string fId;
	public string productSid;
	/// <summary>
	/// Output sid to count for the current recipe, filled by StartWork from the recipe's "outs";
	/// Collect and EnablePlantSample read it, so StartWork must have run first.
	/// </summary>
	private Dictionary<int, int> outSidAndCount;
	public int outSid;
	/// <summary>
	/// Remaining seconds below which the grown look is shown; StartWork sets it to two thirds of
	/// the recipe duration.
	/// </summary>
	private int plantTime;
	/// <summary>
	/// Whether the animator "SID" has been set for this cycle; Product clears it so the next cycle
	/// can set it again.
	/// </summary>
	private bool grownAnimation;
	private int startTime;
	private int finishTime;

	private Animator animator;
	public Animator animator2;

	private JsonData data;

	public int AnimatedSid;

	public override void Start()
	{
		base.Start();

		// Child particle emission stays off until Product turns it on at harvest time.
		ParticleSystem output = GetComponentInChildren<ParticleSystem>();

		if (output != null)
		{
			ParticleSystem.EmissionModule em = output.emission;
			em.enabled = false;
		}
		grownAnimation = false;
		animator = GetComponent<Animator>();
		data = GameData.instance.jsonData["storage"][sid];

        // Units placed from the shop skip restoring; otherwise the saved state comes from unitData
        // and work resumes once every unit has loaded, or, in a friend's world, only the animation
        // is shown.
        if (!replace.fromShop) {
            if (unitData != null) {
                crafted = unitData.crafted;
                capacity = unitData.capacity;
            }

            if (WorldManager.instance.worldState != WorldState.FRIEND_WORLD) {
                UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
            }
            else {
                FriendWorldAnimation(formulaId[0]);
            }
        }

        type = data["type"].ToString().ToLower();

        if(replace != null && !replace.fromShop)
            replace.duplicatedDecor = true;
    }

	/// <summary>
	/// Runs after every unit exists, then unsubscribes itself so it runs once.
	/// </summary>
	void StartWorkOnAllUnitsLoad(){
		StartWork(capacity, crafted, formulaId[0]);
		UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
	}

	public override void OnHelp(object param)
	{
		// Moves the camera to the field's x and 2 units below its parent's y over 2 seconds before
		// acting on the help request.
		iTween.MoveTo(Camera.main.gameObject, iTween.Hash("x", transform.position.x, "y", transform.parent.transform.position.y - 2f, "time", 2f));

        OnHelpParameter helpedObj = param as OnHelpParameter;
		if(helpedObj == null) return;
        
        if (helpedObj.Collect)
        {
            Clicked();
        }
        else if (!cantClick)
        {
            Clicked();
        }

        if (helpedObj != null && !needCollect && !cantClick)
            return;

        Debug.LogError("Field Help: help parameter is null");
    }
	// menu -> seed selection
    public override void Clicked()
	{
		if(WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
		{
			GuestClicked();
			return;
		}

		// A ready field is harvested directly; any other state goes to the base click handling.
		if(unitState == UnitState.NeedCollect)
			Collect(false);
		else
		    base.Clicked();
	}

	public override void OpenWindow()
	{
		// While production runs, the speed-up window gets the start and finish times instead of
		// the seed menu.
		if(cantClick)
		{
			Hashtable param = new Hashtable();
			param.Add("startTime", startTime);
			param.Add("finishTime", finishTime);
			WindowManager.instance.AddWindowToQueue<SpeedWindow>(WindowPriority.Low, param);
			return;
		}

		WindowManager.instance.AddWindowToQueue<MegaFieldWindow>(WindowPriority.Low, null);

	}

	//menu -> seed selection -> set seed window
	public override void Action(string paramsString)
	{
		// paramsString is "Gather" or a recipe's storage sid: a ready field with "Gather" is
		// collected and returns, a ready field with anything else returns, and an idle field with
		// "Gather" also returns.
		if(cantClick)
			return;
		
		if(unitState == UnitState.NeedCollect)
		{
			if(paramsString != "Gather")
				return;
			Collect(false);
		}
		if(paramsString == "Gather")
			return;
		
		// Price keys are material sids; coin and energy are checked before TakeAll, and the first
		// shortage opens a purchase window and returns, so nothing is taken.
		Dictionary<int, int> prices = new Dictionary<int, int>();
		JsonData craftJson = GameData.instance.jsonData["storage"][paramsString];
		foreach(string priceKey in craftJson["price"].Keys)
			prices.Add(int.Parse(priceKey), int.Parse(craftJson["price"][priceKey].ToString()));
		
		foreach(KeyValuePair<int, int> price in prices)
		{
			if(price.Key == Sid.Coin)
			{
				if(Stock.instance.GetMaterialCount(Sid.Coin) < price.Value)
				{
					CreateHoldWindowForBank();
					return;
				}
			}
			if(price.Key == Sid.Energy)
			{
				if(Stock.instance.GetMaterialCount(Sid.Energy) < price.Value)
				{
					CreateHoldWindowForPurchase();
					return;
				}
			}
		}
		Stock.instance.TakeAll(prices, null, false);
		
		// crafted is the finish time, e.g. now 1000 with duration 300 gives 1300, which StartWork
		// turns into productTime 300.
		int t = UnixTime.instance.GetNowTime();
		crafted = t + int.Parse(GameData.instance.jsonData["storage"][paramsString]["duration"].ToString());

		ParticleManager.instance.GenerateParticle(ParticleType.LightAir, transform, new Vector3(), 5, new Vector3());
		
		QuestManager.instance.CheckAction(type, "crafting", paramsString, 1);
		StartWork(0, crafted, paramsString);
	}
	
	private void CreateHoldWindowForBank()
	{
		WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(Sid.Coin, WindowPriority.Count);
	}
	private void PurWin_CloseWindowEvent(object sender, EventArgs e)
	{
	}
	
	private void CreateHoldWindowForPurchase()
	{
		WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(Sid.Energy, WindowPriority.Count);
	}
	public override void AfterPurchase()
	{
		base.AfterPurchase();
	}
	
	/// <summary>
	/// Used both for new and for saved work; a formula of "0" or empty stores the values and stops.
	/// For a saved finish time already past, productTime is zero or negative and the first Tick
	/// ends the cycle.
	/// </summary>
	public override void StartWork(int upgrade, int crafted, string fId)
	{
		animator.SetInteger("SID", 0);

		this.capacity = upgrade;
		this.crafted = crafted;
		formulaId[0] = fId;

		if(formulaId[0] == "0" || formulaId[0] == string.Empty)
			return;

		productTime = crafted - UnixTime.instance.GetNowTime();
		finishTime = this.crafted;
		
		JsonData data = GameData.instance.jsonData["storage"][fId];
		JsonData outsJson = data["outs"];
		outSidAndCount = new Dictionary<int, int>();

		// Every output goes into outSidAndCount, but outSid and fId take only the first key in the
		// JSON order.
		var dataKeys = outsJson.Keys;
		outSid = 0;
		foreach(var key in dataKeys)
		{
			outSidAndCount.Add(int.Parse(key), int.Parse(outsJson[key].ToString()));
			
			if(outSid == 0)
			{
				outSid = int.Parse(key);
				
				this.fId = key;
			}
		}
		int duration = int.Parse(data["duration"].ToString());
		// E.g. duration 300 gives plantTime 200, so the grown look appears once fewer than 200
		// seconds remain.
		plantTime = duration * 2 / 3;

		this.startTime = finishTime - duration;
		cantClick = true;
		unitState = UnitState.Product;

		animator.SetTrigger("Product");
		animator2.SetTrigger("Product");
		// Both subscriptions are removed in EndCycle and OnDestroy.
		Timer.OnTick += Tick;
		UnixTime.OnServerTimeSync += RefreshTime;

		EnablePlantSample(true);

		WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
		if(FieldProductionStartEvent != null)
			FieldProductionStartEvent(this, EventArgs.Empty);
	}

	void Tick()
	{
		// Each tick takes one from productTime; RefreshTime resets it from the server clock.
		if (productTime > 0) 
		{
			if(!grownAnimation)
				CheckForAnimation();
			
			productTime--;
		}

		if (productTime <= 0)
			EndCycle();
	}
	
	//grow animation
	public void Product(int sid, int count)
	{
		// Sets the grown SID even if the cycle ended before Tick reached plantTime.
		if(!grownAnimation)
			CheckForAnimation();

		animator2.SetTrigger("Collect");
		animator.SetTrigger("Grown");
		
		grownAnimation = false;
		iTween.PunchScale(gameObject, iTween.Hash("y", -0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));

		if(GetComponentInChildren<ParticleSystem>() != null)
		{
			ParticleSystem.EmissionModule em = GetComponentInChildren<ParticleSystem>().emission;
			em.enabled = true;
		}
		// From here Clicked routes to Collect.
		needCollect = true;
		cantClick = false;
		unitState = UnitState.NeedCollect;
	}

	void CheckForAnimation()
	{
		if(plantTime > productTime)
		{
			animator.SetInteger("SID", outSid);
			grownAnimation = true;
		}
	}

	//grown collect
	public override void Collect(bool isConstruct)
	{
		// With isConstruct true the payout, particles and bonus are skipped, but the field is
		// still reset.
		if(!isConstruct)
		{
			foreach(KeyValuePair<int, int> outSidAndCount in outSidAndCount)
			{
				int sid = outSidAndCount.Key;
				int count = outSidAndCount.Value;
				Stock.instance.Add(sid, count);

                // A quest check that throws for one output is logged and does not stop the rest of
                // the payout.
                try {
                    QuestManager.instance.CheckAction(transform.parent.GetComponentInChildren<Unit>().type, "storage", 
                        sid.ToString(), count);
                }
                catch {
                    Debug.LogError("No pair TYPE-EVENT in quest.json");
                }
			}

			if(GetComponentInChildren<ParticleSystem>() != null)
			{
				ParticleSystem.EmissionModule em = GetComponentInChildren<ParticleSystem>().emission;
				em.enabled = false;
			}

				Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(outSidAndCount, transform.position, true));
		}
		unitState = UnitState.None;
		EnablePlantSample(false);
		animator.SetTrigger("Collect");
		QuestManager.instance.CheckAction(type, "storage", sid, 1);

		needCollect = false;
		// Formula "0" marks the field idle, which StartWork and FriendWorldAnimation treat as
		// nothing to grow.
		this.formulaId[0] = "0";
		crafted = 0;
		WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);

		GameObject particle = ParticleManager.instance.GetParticle(ParticleType.Gather);
		Vector3 pos = particle.transform.localPosition;
		Vector3 angle = particle.transform.localEulerAngles;
		ParticleManager.instance.GenerateParticle(ParticleType.Gather, transform, pos, 5, angle);
	}

	protected override void Product()
	{
		EndCycle();
	}

	/// <summary>
	/// Ends production and saves with crafted set to now, so on reload StartWork finds no remaining
	/// time and the first Tick ends the cycle again.
	/// </summary>
	public void EndCycle()
	{
		int currentTime = UnixTime.instance.GetNowTime();
		productTime = 0;
		Product(0, 0);
		Timer.OnTick -= Tick;
		UnixTime.OnServerTimeSync -= RefreshTime;
		crafted = currentTime;
		//save to UPDATE
		WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
	}

	protected override void RefreshTime() 
	{
		if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
			return;

		productTime = crafted - UnixTime.instance.GetNowTime();
	}

	void FriendWorldAnimation(string formulaID)
	{
		if(formulaID == string.Empty || int.Parse(formulaID) == 0)
			return;

		// Unlike StartWork, this loop leaves outSid at the last output key.
		var dataKeys = GameData.instance.jsonData["storage"][formulaID]["outs"].Keys;
		foreach(var key in dataKeys)
			outSid = int.Parse(key);
			
		animator.SetTrigger("Product");
		animator.SetInteger("SID", outSid);
		animator.SetTrigger("Grown");
	}

    protected override void OnDestroy() {
        base.OnDestroy();
        Timer.OnTick -= Tick;
        UnixTime.OnServerTimeSync -= RefreshTime;
    }

    private void EnablePlantSample(bool product)
	{
		// productSid is the first key of outSidAndCount.
		var enumerator = outSidAndCount.Keys.GetEnumerator();
		enumerator.MoveNext();
		productSid = enumerator.Current.ToString();
		if(activePlantSample == null)
		{
			GameObject newSample = Instantiate(sample, Vector3.zero, Quaternion.identity) as GameObject;
			newSample.transform.parent = transform;
			// E.g. a sprite 200 px tall gives 190 × 0.01 × 0.85 = 1.615; one 100 px tall gives
			// 0.765, raised to the 0.9 minimum.
			float height = (GetComponent<SpriteRenderer>().sprite.rect.height - 10) * 0.01f * 0.85f;
			if(height < 0.9f)
			{
				height = 0.9f;
			}
			newSample.transform.localPosition = new Vector3(0f, height, 0f);
			newSample.transform.localScale = Vector3.one * 0.65f;
			newSample.transform.localEulerAngles = Vector3.zero;
			activePlantSample = newSample.GetComponent<MaterialSample>();

			//place ontop of map
			 SpriteRenderer[] renderers = newSample.GetComponentsInChildren<SpriteRenderer>();
			 foreach(var rend in renderers)
			 {
			     // Cloud renderers keep their own sorting.
			     if(Cloud.CheckCloud(rend))
			         continue;

			     rend.sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
			     // Keeps the sample's inner order and puts it 2 above the field's own sprite.
			     rend.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + rend.sortingOrder + 2;
			 }

		}
		// Starting production passes the recipe duration to the sample; ending it calls MouseUp
		// instead.
		if(product)
		{
			activePlantSample.Initialization(this, productSid, finishTime - startTime);
		}
		else
			activePlantSample.MouseUp();

	}

	void IProduct.StartProduct() {
	}

	void IProduct.FinishProduct() {
	}
}
