/*
 * Runs a unit with a row of head slots, each drawn by its own animator, and a repeating reward
 * timer. formulaId keeps its state in slot 0 ("0" while counting, "1" once a reward is waiting),
 * and the other slots hold the head enum values. Once the level reaches the count of qdevel.obj
 * entries, StartWorkLikeGolden counts productTime down through Tick. At zero, Product rolls
 * treasures and shows a bonus icon, and Collect grants them and starts the next cycle. A unit
 * whose config capacity is above zero loses one use per collect and is destroyed after its last
 * one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class Changer : Unit, EventDrivenCore.IProduct {

    [SerializeField]
    private List<Animator> headsAnimatorsList = null;

    /// <summary>
    /// Parallel to headsAnimatorsList by index, so it must hold at least as many entries as there
    /// are animators.
    /// </summary>
    public List<Heads> headsList;
    public enum Heads { Empty, Eagle, Fox, Bear, Moose, Elephant, Owl }
    CapsuleCollider capsuleCollider;
    public bool needAdditional;
    int productTime;
    int startTime;
    int finishTime;
    Dictionary<int, int> bonus;

    /// <summary>
    /// Rebuilds formulaId from slot 0 plus each head's enum value. With slot 0 "0" and heads Fox,
    /// Empty, Owl, it gives ["0","2","0","6"] and headsCount 2, which then sets the collider size.
    /// </summary>
    public void UpdateHeads()
    {

        int i = 0;

		string fid = formulaId.Count > 0 ? formulaId[0] : "0";
        formulaId.Clear();
        headsCount = 0;
        formulaId.Add(fid);
        foreach (var headAnimator in headsAnimatorsList)
        {
            if (headsList[i].ToString() != "Empty")
            {
                headsCount++;
            }
            headAnimator.Play(headsList[i].ToString());
            formulaId.Add(((int)headsList[i]).ToString());
            i++;
        }

        SetCollider();
		
		WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
		

		//для того чтобы запустился процесс стимуляции после покупки
		if(unitLevel == openProductLevel){
			isBuildComplete = true;
			StartWorkLikeGolden();
		}

        
    }
    JsonData unitInfo;
    //-first val if minigolden
    // 0 - crafting
    // 1,2,3,4,... - production heads with interval

    bool capacityZero;
    bool isBuildComplete;
    override public void Start ()
    {
        isPurchase = false; 
		isBuildComplete = false;
        base.Start ();

		unitState = UnitState.Product;

        headsList = new List<Heads>();

        unitInfo = GameData.instance.jsonData ["storage"][sid];
        // The open level is the number of entries in qdevel.obj.
        openProductLevel = unitInfo ["qdevel"]["obj"].Count;

        type = unitInfo ["type"].ToString().ToLower();

		// Only a unit bought from the shop takes its capacity from the config; capacityZero is
		// true when the config value is 0 or missing.
		if(unitInfo.Keys.Contains("capacity")){
			if(replace.fromShop){
				capacity = int.Parse(unitInfo["capacity"].ToString());
			}
			capacityZero = int.Parse(unitInfo["capacity"].ToString()) == 0;
		} else {
			capacityZero = true;
		}
		//костыль для показа бонуса не из shopItem, а из storageItem
		if(!replace.fromShop)
		{
			if(WorldManager.instance.worldState == WorldState.FRIEND_WORLD && unitLevel >= openProductLevel)
			{
				CreateFriendBonus();
			}
			else
			{
				UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
			}
		}

        capsuleCollider = GetComponent<CapsuleCollider>();
		
		if(unitLevel == openProductLevel){
			isBuildComplete = true;
		}
	}

    /// <summary>
    /// The collider grows with the number of heads; counts outside 0 to 6 leave it as it is.
    /// </summary>
    public void SetCollider()
    {
        switch (headsCount)
        {
            case 0:
            case 1:
                capsuleCollider.center = new Vector3(capsuleCollider.center.x, 0.73f, capsuleCollider.center.z);
                capsuleCollider.height = 1.25f;
                break;
            case 2:
                capsuleCollider.center = new Vector3(capsuleCollider.center.x, 0.925f, capsuleCollider.center.z);
                capsuleCollider.height = 1.64f;
                break;
            case 3:
                capsuleCollider.center = new Vector3(capsuleCollider.center.x, 1.17f, capsuleCollider.center.z);
                capsuleCollider.height = 2.12f;
                break;
            case 4:
                capsuleCollider.center = new Vector3(capsuleCollider.center.x, 1.37f, capsuleCollider.center.z);
                capsuleCollider.height = 2.55f;
                break;
            case 5:
                capsuleCollider.center = new Vector3(capsuleCollider.center.x, 1.6f, capsuleCollider.center.z);
                capsuleCollider.height = 3;
                break;
            case 6:
                capsuleCollider.center = new Vector3(capsuleCollider.center.x, 1.88f, capsuleCollider.center.z);
                capsuleCollider.height = 3.58f;
                break;
        }
    }

    

    /// <summary>
    /// Skipped during purchase. Enum.Parse also accepts the stored numeric strings, so "2" becomes
    /// Fox.
    /// </summary>
    void StartWorkOnAllUnitsLoad()
    {
        if (isPurchase) return;

        //production not avalible
        if (unitLevel < openProductLevel)
        {
            CreateNotification(type, 0);
        }

        UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;

        for (int i = 1; i < formulaId.Count; i++)
        {
            headsList.Add((Heads)System.Enum.Parse(typeof(Heads), (formulaId[i].ToString())));
        }
        
        HideNotification();
        UpdateHeads();
    }

    bool isPurchase = false;
    int headsCount = 0;
    /// <summary>
    /// Fills one Empty head per animator; isPurchase keeps the load-time handler from adding heads
    /// again meanwhile.
    /// </summary>
    override public void AfterPurchase(){
        isPurchase = true;
        foreach(var headAnimator in headsAnimatorsList)
        {
            headsList.Add(Heads.Empty);
        }
        UpdateHeads();
        isPurchase = false;
    }
    override public void Clicked(){

        if(WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
		{
			GuestClicked();
			return;
		}

		// Collecting is only possible after the build is complete and a reward is waiting.
		if(isBuildComplete && unitState == UnitState.NeedCollect)
        {
			Collect(false); 
			return;
		}

		base.Clicked();
		
		OpenWindow();
	}

	/// <summary>
	/// Blocked units open nothing; a finished unit opens the speed-up window, and an unfinished one
	/// opens the head editor.
	/// </summary>
	override public void OpenWindow(){
		if(replace != null && !replace.isBlocked) {
			if(isBuildComplete){
				var speedUpParams = new Hashtable() { { "startTime", startTime }, { "finishTime", finishTime } };
				WindowManager.instance.AddWindowToQueue<SpeedWindowExtended> (WindowPriority.Low, speedUpParams);
			} else {
				Hashtable param = new Hashtable() {{"changerRef",this}};
				WindowManager.instance.AddWindowToQueue<ChangerWindow>(WindowPriority.Normal, param);
			}
		}
	}

	/// <summary>
	/// Counts down to crafted. Example: crafted 5000 and now 4900 give 100 ticks; a crafted value
	/// already past gives 1 tick, so Product always runs through Tick.
	/// </summary>
	private void StartWorkLikeGolden() {
		unitState = UnitState.Product;

		((EventDrivenCore.IProduct)this).StartProduct();

		int currentUnix = UnixTime.instance.GetNowTime();

		finishTime = crafted;

        int productionTimer = crafted - currentUnix;

        if (productionTimer <= 0)
        {
            productionTimer = 1;
		}

        var requireSeconds = int.Parse (unitInfo ["time"].ToString ());
        startTime = finishTime - requireSeconds;
        cantClick = true;
        productTime = productionTimer;
		
		UnixTime.OnServerTimeSync += RefreshTime;
		Timer.OnTick += Tick;
	}

	/// <summary>
	/// Waits until the build is complete. It skips the reward if the unit is destroyed or a bonus
	/// icon already exists, and "1" in slot 0 marks a reward as waiting.
	/// </summary>
	protected override void Product(){
		//ожидание stepStimuls
		if(!isBuildComplete) return;
		
		base.Product();
		
		unitState = UnitState.NeedCollect;

		((EventDrivenCore.IProduct)this).FinishProduct(); 
        if (!this
		//shield, in case we cant collect
        || GetComponentInChildren<BonusItem>() != null) return;

		//успешное завершение крафта 
		//1 в буфер
		//дальше действия в коллекте

		
		formulaId[0] = "1";

		string treasureName = unitInfo["treasure"].ToString();
		Dictionary<int, int> treasures = Treasures.instance.Generate(treasureName, needAdditional, Treasures.TreasureType.SIMPLE);
		bonus = new Dictionary<int, int>(treasures);

        GameObject _bonusItem;
      
        _bonusItem = CreateBasicNotification(PrefabsManager.instance.bonusItem);

        BonusItem test_bonus = _bonusItem.GetComponent<BonusItem>();

		test_bonus.Create(this, int.Parse(sid));

		// The icon shows coins if they are among the rewards, and otherwise the first reward key.
		var keyTreasure = Sid.Coin.ToString();
		if(!bonus.Keys.Contains(Sid.Coin))
        {
			keyTreasure = bonus.Keys.First().ToString();
		}

		string _currency = GameData.instance.jsonData["storage"][keyTreasure]["collection"].ToString();
		
		// Uses the item's collection sprite when it has one, and otherwise the sprite named by the
		// sid.
		if (_currency != string.Empty)
			_bonusItem.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(GameData.instance.jsonData["storage"][keyTreasure]["collection"].ToString());
		else
			_bonusItem.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(keyTreasure);

        BonusItem bonusI = _bonusItem.GetComponent<BonusItem>();
        if (bonusI != null)
        {
            bonusI.SetPos(gameObject);
        }

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
	}

	/// <summary>
	/// Lowers productTime once per tick, and at zero unsubscribes both handlers before producing.
	/// </summary>
	void Tick() {
		if (productTime > 0)
        {
			productTime--;
		} else {
			UnixTime.OnServerTimeSync -= RefreshTime;
			Timer.OnTick -= Tick;
			Product();
		}	
	}

	/// <summary>
	/// Grants the stored bonus and sets the next crafted time to now plus the config time. On the
	/// unit's last capacity use, it unsubscribes, disables the collider and destroys the parent
	/// after 2 s.
	/// </summary>
	public override void Collect(bool isConstruct){

		GetComponentInChildren<BonusItem>().MakeBonus(bonus);
		Stock.instance.AddAll(bonus);
		needCollect = false;
		formulaId[0] = "0";
		int crafted = UnixTime.instance.GetNowTime();
		this.crafted = crafted + int.Parse(unitInfo ["time"].ToString());
		
		StartWorkLikeGolden();
		
		if(unitInfo.Keys.Contains("capacity")){
			if(int.Parse(unitInfo["capacity"].ToString()) > 0){
				if(capacity > 1) {
					capacity--;
				} else {
					UnixTime.OnServerTimeSync -= RefreshTime;
					Timer.OnTick -= Tick;
					GetComponent<Collider>().enabled = false;
					WorldManager.instance.DestroyUnit(replace);

					//changer destroy code
					Destroy(transform.parent.gameObject, 2);

					replace.FreeAfterDelete();
				}
			}
		}
	}
	
	
	/// <summary>
	/// Product runs before crafted is set to now, so the reward is rolled first and the next cycle
	/// starts from now.
	/// </summary>
	public override void FinishWork(){
		UnixTime.OnServerTimeSync -= RefreshTime;
		Timer.OnTick -= Tick;

		Product();
		int crafted = UnixTime.instance.GetNowTime();
		productTime = 0;
		this.crafted = crafted;
	}

	/// <summary>
	/// Recomputes the remaining ticks from crafted after a server time sync.
	/// </summary>
	protected override void RefreshTime(){
		if(WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
			return;

		var currentUnix = UnixTime.instance.GetNowTime();
		productTime = crafted - currentUnix;
		
	}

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
		return UnitCratedType.Single;
	}
}
