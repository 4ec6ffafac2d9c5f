/*
 * Runs a building that hires temporary workers, shows a working sprite for the "time" in its
 * storage data and, once that time is up, gives a generated treasure and deletes itself when
 * clicked. Action starts a new hire with formula "0", which loads the worker prefab and creates
 * capacity workers; saved work resumes through StartWork after all units load. Tick counts
 * productTime down to FinishWork, which shows the finished sprite and sets NeedCollect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class Wigwam : Unit
{	
	/// <summary>
	/// Index 1 is shown while working and index 2 when finished.
	/// </summary>
	[SerializeField]
	private Sprite[] stages;

	private int productTime;
	private int startTime;
	private int finishTime;
	private Animator animator;

	public JsonData unitInfo;
	public int bigAmountOfEnergy;
	public int workersLifeTime;

    public override void Start()
	{
		base.Start();

		unitInfo = GameData.instance.jsonData["storage"][sid];

		bigAmountOfEnergy = int.Parse(unitInfo["energy"].ToString());
		type = unitInfo["type"].ToString().ToLower();

		// The first "outs" value is the number of workers HireWorker creates.
		if(unitInfo["outs"].Keys.Count > 0)
			capacity = int.Parse(unitInfo["outs"][0].ToString());

        if(!replace.fromShop) {
            if (WorldManager.instance.worldState != WorldState.FRIEND_WORLD) {
                UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
            }
        }
        else {
            unitState = UnitState.None;
        }
        
        workersLifeTime = JsonDataExtended.GetInt(unitInfo, "time");
	}
	public override void OnHelp(object param)
	{
		iTween.MoveTo(Camera.main.gameObject, iTween.Hash("x", transform.position.x, "y", transform.parent.transform.position.y - 2f, "time", 2f));
		Clicked();
	}
	void StartWorkOnAllUnitsLoad(){
		StartWork(0, crafted, formulaId[0]);
		UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
	}
	public override void Clicked()
	{
		if(WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
		{
			GuestClicked();
			return;
		}

		if(unitState == UnitState.NeedCollect)
		{
			// The treasure is added to Stock and shown as a bonus before the building is deleted.
			string treasure = unitInfo["treasure"].ToString();
			Dictionary<int, int> gift = new Dictionary<int, int>(Treasures.instance.Generate(treasure, false, Treasures.TreasureType.SIMPLE));
			Stock.instance.AddAll(gift);
			Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(gift, transform.position, true));
			
			replace.FreeAfterDelete();
			replace.DeleteUnit();
		}else{
		    base.Clicked();
		}
	}

	public override void OpenWindow()
	{
		Hashtable param = new Hashtable();
		if(unitState == Unit.UnitState.Product)
		{		
			if(RaycastThrow.Instance.pickedUnit != gameObject)
				RaycastThrow.Instance.pickedUnit = gameObject;	
			param.Add("finishTime", finishTime);
			WindowManager.instance.AddWindowToQueue<WigwamInfoWindow>(WindowPriority.Low, param);
		}
		else
		{			
			WindowManager.instance.AddWindowToQueue<WorkersHireWindowView>(WindowPriority.Low, param);
		}
	}
	
	public override void Action(string paramsString)
	{
		if(unitState == UnitState.Product)
			return;	
		// crafted becomes now, and formula "0" marks a new hire.
		StartWork(0, UnixTime.instance.GetNowTime(), "0");
	}

	public override void StartWork(int upgrade, int crafted, string fId)
	{
		// Only a new hire sets unitLevel 1 and loads the worker prefab with HireWorker as
		// callback; fId is empty before the base call.
		if(fId == "0")
		{	
			fId = string.Empty;
			unitLevel = 1;
			PrefabsManager.instance.TryLoadUnit(WorkersModel.TempedWorker.ToString(), HireWorker);
		}

		base.StartWork(upgrade, crafted, fId);
		int duration = int.Parse(unitInfo["time"].ToString());
		startTime = crafted;
		// E.g. crafted 1000 and time 600 give finish 1600; at now 1100 productTime is 500.
		finishTime = crafted + duration;
		productTime = finishTime - UnixTime.instance.GetNowTime();

		// Only at unitLevel 1 is the timer started; a finish time already past goes straight to
		// FinishWork.
		if(unitLevel == 1)
		{
			if(productTime > 0)
			{
				GetComponent<SpriteRenderer>().sprite = stages[1];
				unitState = UnitState.Product;
				UnixTime.OnServerTimeSync += RefreshTime;
				Timer.OnTick += Tick;
			}
			else
			{
				FinishWork();
			}
		}
	}

	void Tick()
	{
		if(productTime > 0)
		{			
			productTime--;
		}
		else
		{
			// Unsubscribes before FinishWork so the finish runs once.
			UnixTime.OnServerTimeSync -= RefreshTime;
			Timer.OnTick -= Tick;
			FinishWork();
		}
	}

	public override void FinishWork()
	{
		GetComponent<SpriteRenderer>().sprite = stages[2];
		unitState = UnitState.NeedCollect;
	}

	private void HireWorker()
	{
		
		Replace wigwamReplace = replace;
		// One "hire" quest check and one temped worker per unit of capacity.
		for(int i = 0; i < capacity; i++)
		{
			QuestManager.instance.CheckAction(type, "hire", sid, 1); 
			WorkersController.CreateTempedWorker(wigwamReplace, false);
		}
	}
	
	protected override void RefreshTime()
	{
		if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
			return;

		int duration = int.Parse(unitInfo["time"].ToString());
		// Same remaining time as StartWork computes, from the server clock.
		productTime = crafted + duration - UnixTime.instance.GetNowTime();
	}

    protected override void OnDestroy() {
		UnixTime.OnServerTimeSync -= RefreshTime;
		Timer.OnTick -= Tick;
    }

    public int GetEnergyNeeded()
	{
		return int.Parse(unitInfo["energy"].ToString());
	}

	#region Save Manager
	public static string SaveData()
	{
        return TempedWorkerModel.GetSaveData();
	}
	#endregion
}
