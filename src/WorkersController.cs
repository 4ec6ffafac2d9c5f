/*
 * Routes resource clicks to a worker and lends or returns hired workers, all through one lazily
 * created WorkersModel held by a static singleton. ResourceClick picks the friend or home path by
 * world type. The home path first tries the character the resource names, then a slave already on
 * that resource, then any free Worker or TempedWorker. If none is found it opens a stock or
 * purchase window instead. AttachWorkers and DetachWorkers move slaves out of and back into the
 * model's free pool, and ClearAll drops the model so the next access starts empty.
 * CreateTempedWorker spawns a temporary worker on the parent's island and registers it.
 */
using UnityEngine;
using System.Collections.Generic;


public class WorkersController {

	public static WorkersController Instance
	{
		get { return instance; }
	}	
	private static readonly WorkersController instance;

	static WorkersController()
	{
		instance = new WorkersController();
	}
	
	public Dictionary<int, Hero> freeHero = new Dictionary<int, Hero>();

	private WorkersController()
	{}
	
	private WorkersModel _mworkers;
	/// <summary>
	/// Created on first access, and again after ClearAll nulls the field, so any access after a
	/// reset gets an empty model.
	/// </summary>
	public WorkersModel mworkers
	{
		get { return _mworkers ?? (_mworkers = new WorkersModel()); }
	}
	
	private void HomeResourceClick(Resource resource)
	{
		WorkerModel mWorker = null;
		
		if (resource.CanCollectByPersonage())
		{
			var personageWorker = mworkers.getMworker(resource);
			mworkers.startWorkWithResource(personageWorker, resource);
			
			mWorker = personageWorker;
		}
		
		if (mWorker == null && resource.CanCollectByWorker())
		{
			// A slave already mapped to this resource is reused before a free one is taken;
			// getFreeSlave(Worker) itself already falls back to a free TempedWorker.
			WorkerModel slave = mworkers.getMworker(resource, true);
			if (slave == null)
			    slave = mworkers.getFreeSlave(WorkersModel.Worker) ?? mworkers.getFreeSlave(WorkersModel.TempedWorker);
			
			mWorker = slave;
		}

		if (mWorker != null)
		{
			mworkers.startWorkWithResource(mWorker, resource);
			mWorker.ResourceClick(resource);
		} else
		{
		    // With no worker available, resources collected by dynamite check stock for the id
		    // held in dynamite, which depends on the Winterfell flag. If it is in stock the stock
		    // window is highlighted, otherwise a purchase is offered. Every other resource offers
		    // to buy a worker.
		    if (resource.collectorType == Resource.CollectorType.Dynamite)
		    {
				var dynamite = WorldManager.instance.IsWinterfell ? 3212 : 645;
				if (Stock.instance.CheckMaterial(dynamite))
				{
					WindowManager.instance.AddWindowToQueue<StockWindow>(WindowPriority.Normal);
					WindowManager.instance.GetWindow<StockWindow>().Highlight(dynamite, true);
				}
				else
				{
					WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(dynamite);
				}
                return;
            }
            WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(Sid.Worker);
		}
	}


	void FriendResourceClick(Resource res)
	{
		var personage = mworkers.getMworker(res);

		if (personage == null) return;

		mworkers.startWorkWithResource(personage,res);
		personage.ResourceClick(res);
	}
	
	public void ResourceClick(Resource res)
	{
		if (WorldManager.instance.IsFriendOrTreasureIslandWorld())
		    FriendResourceClick(res);
		else
		    HomeResourceClick(res);
		
	}

	public List<WorkerModel> AttachWorkers(int sid, int count)
	{
		var slaves = new List<WorkerModel>();
		
		// Returns null, not an empty list, when fewer free slaves of sid exist than requested. For
		// Worker the count includes free TempedWorkers, matching getFreeSlave's fallback: asking
		// for 2 with 1 Worker and 1 TempedWorker free passes and yields both.
		if (count > mworkers.getFreeSlavesCount(sid))
			return null;
		
		for (var i = 0; i < count; i++)
		{
			WorkerModel slave = mworkers.getFreeSlave(sid);

			if (slave == null)
				return slaves;

			mworkers.StartWork(slave);
			slaves.Add(slave);
		}
		return slaves;
	}

	public void DetachWorkers(IEnumerable<WorkerModel> workers)
	{
		// Reads the field, not the property, so detaching after ClearAll does not create a fresh
		// model.
		if(workers == null || _mworkers == null) return;
		foreach (var worker in workers)
		{
			_mworkers.FinishWork(worker);
		}
	}

	public void ClearAll()
	{
		_mworkers = null;
	}

	public void DeleteUnit(WorkerModel worker)
	{
		mworkers.RemoveWorker(worker, worker.slave);
	}

    private static int GetLifeTime(Unit unit)
    {
        // Only a Wigwam parent supplies a worker lifetime; any other unit gives 0.
        if(!(unit is Wigwam)) return 0;

        var wigwam = (Wigwam) unit;
        return wigwam.workersLifeTime;
    }

    public static void CreateTempedWorker(Replace parentRep, bool fromShop = true)
    {
        var go = DuplicateController.instance.InstantiateGO(WorkersModel.TempedWorker.ToString());
        var rep = go.GetComponentInChildren<Replace>();
        rep.unitIsland = parentRep.unitIsland;

        var posibleToChange = false;
        // Draws random positions from the parent until one lands on a grid cell that is not a
        // wall.
        while (!posibleToChange)
        {
            var randomPosition = parentRep.GetRandomVector();
            rep.positionInGrid = randomPosition;
            var cell = parentRep.unitIsland.grid[(int) randomPosition.x, (int) randomPosition.y];

            posibleToChange = !cell.isWall;
        }

        go.transform.parent = parentRep.unitIsland.transform;
        go.transform.localPosition = (Vector3) Island.ConvertToUnityDimention(rep.positionInGrid);

        var slave = go.GetComponentInChildren<Slave>();
        slave.InitData();
        slave.ResetSpriteRenderer();

        var unit = go.GetComponentInChildren<Unit>();
        // Reports both a purchase and an instance action to quests before the unit joins the
        // world.
        QuestManager.instance.CheckAction(unit.type, "buy", unit.sid, 1);
        QuestManager.instance.CheckAction(unit.type, "instance", unit.sid, 1);

        WorldManager.instance.AddNewUnit(unit);

        var worker = go.GetComponentInChildren<TempedWorkerModel>();
        worker.FromShop = true;

        // Only workers not flagged as from the shop take their lifetime from the parent unit.
        if (fromShop) return;

        var parentUnit = parentRep.unit;
        var time = GetLifeTime(parentUnit);
        worker.cur_Life_time = time;
    }
}
