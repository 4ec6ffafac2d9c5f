/*
 * Tracks which workers exist, which are idle and which resource each one works. personages holds
 * characters, slaves holds hired workers, and freeSlaves holds the idle subset of slaves.
 * resourceCollected maps a resource key (its Replace id, else its parsed sid) to the single worker
 * on it. Collections are created lazily by whichever method touches them first, and workers are
 * matched by sid compared as a string. Most mutators raise ChangeWorkers, which starts with an
 * empty handler so it can be raised with no subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class WorkersModel
{
	public static int Worker = 177;
	public static int TempedWorker = 178;
	public static int WorkerEnergy = 150;

	public event EventHandler<EventArgs> ChangeWorkers = delegate { };

	private Dictionary<int, WorkerModel> resourceCollected;

	private List<WorkerModel> personages;

	private List<WorkerModel> slaves;

	private List<WorkerModel> freeSlaves;
	
	public static bool CheckForWorker(int sid)
	{
		return sid == Worker || sid == TempedWorker || sid == Sid.Professor;
	}

	public int CurID;

	private static bool isContains(List<WorkerModel> list, WorkerModel worker)
	{
		return list.Any(t => t == worker);
	}

	private bool isContainsResource(int res)
	{
		if(resourceCollected == null) resourceCollected = new Dictionary<int, WorkerModel>();
		return resourceCollected.Any(keyValue => keyValue.Key == res);
	}

	private bool isContainsWorker(WorkerModel worker)
	{
		if(resourceCollected == null) resourceCollected = new Dictionary<int, WorkerModel>();
		return resourceCollected.Any(keyValue => keyValue.Value == worker);
	}

	private bool isPersonage(WorkerModel worker)
	{
		if(personages == null) personages = new List<WorkerModel>();
		return personages.Any(t => t == worker);
	}

	private bool isSlave(WorkerModel worker)
	{
		if(slaves == null) slaves = new List<WorkerModel>();
		return slaves.Any(t => t == worker);
	}

	/// <summary>
	/// Returns a free slave with exactly this sid. When asking for Worker and none is free, it
	/// falls back to a free TempedWorker, but never the other way round.
	/// </summary>
	public WorkerModel getFreeSlave(int sid)
	{
		if(freeSlaves == null) freeSlaves = new List<WorkerModel>();
		var freeSlavesCount = freeSlaves.Count(model => model.sid == sid.ToString());
		if (freeSlavesCount > 0)
		{
			return freeSlaves.First(model => model.sid == sid.ToString());
		} 

		if (sid == Worker)
		{
			freeSlavesCount = freeSlaves.Count(model => model.sid == TempedWorker.ToString());
			return freeSlavesCount > 0 ? freeSlaves.First(model => model.sid == TempedWorker.ToString()) : null;
		} 
		
		return null;
	}

	/// <summary>
	/// Returns the key of the first resource this worker is on, or 0 when it holds none.
	/// </summary>
	private int getRes(WorkerModel worker)
	{
		int res = 0;

        if (resourceCollected == null)
            resourceCollected = new Dictionary<int, WorkerModel>();

        foreach (var keyValue in resourceCollected.Where(keyValue => keyValue.Value == worker))
		{
			res = keyValue.Key;
			return res;
		}

		return res;
	}

	private List<int> getResList(WorkerModel worker)
	{
        if (resourceCollected == null)
            resourceCollected = new Dictionary<int, WorkerModel>();

        return resourceCollected.Where(keyValue => keyValue.Value == worker).Select(keyValue => keyValue.Key).ToList();
	}

	/// <summary>
	/// Without slave, looks up the character the resource names. With slave, returns whichever
	/// worker is already mapped to the resource's key, or null.
	/// </summary>
	public WorkerModel getMworker(Resource res, bool slave = false)
	{
		WorkerModel m = null;
        if (!slave)
			return getMworkerPersonage(res);
		
		// int.Parse throws if sid is not numeric; a Replace id, when present, takes precedence as
		// the key.
		int resSid = int.Parse(res.sid);
		var replace = res.GetComponent<Replace>();
		if (replace != null) resSid = replace.id;
		
		if (!isContainsResource(resSid)) return null;
		foreach (var keyValue in resourceCollected.Where(keyValue => keyValue.Key == resSid))
		{
			m = keyValue.Value;
		}

		return m;
	}
	
	private WorkerModel BaseGetMworkerPersonage(Resource res, bool friendWorld = false)
	{
		string resCharSid = res.CollectCharSid;

		// In a friend world, a resource naming no character falls to the character with sid "2".
		if (friendWorld && resCharSid == null)
		{
			resCharSid = 2.ToString();
		}
		
		if(personages == null) personages = new List<WorkerModel>();
		return personages.FirstOrDefault(worker => worker.sid == resCharSid);
	}
	
	public WorkerModel getMworkerPersonage(Resource res)
	{
		bool isFriendWorld = WorldManager.instance.IsFriendWorld;
		return BaseGetMworkerPersonage(res, isFriendWorld);
	}

	/// <summary>
	/// Adds a worker to its list only once. A slave also enters the free pool, so a newly added
	/// slave starts idle.
	/// </summary>
	public void AddWorker(WorkerModel worker, bool slave = false)
    {
        var workerList = slave ? slaves : personages;

        if (workerList == null)
        {
	        if (slave)
		        slaves = new List<WorkerModel>();
	        else
		        personages = new List<WorkerModel>();

	        workerList = slave ? slaves : personages;
        }
        
        if (!isContains(workerList, worker))
			workerList.Add(worker);

		if (slave)
		{
			if(freeSlaves == null) freeSlaves = new List<WorkerModel>();
			if (!isContains(freeSlaves, worker))
				freeSlaves.Add(worker);
		}

		ChangeWorkers(this, EventArgs.Empty);
	}

	/// <summary>
	/// Removes the worker from the matching list and from the free pool; any resource mappings it
	/// holds are left in place.
	/// </summary>
	public void RemoveWorker(WorkerModel worker, bool slave = false)
    {
        var workerList = slave ? slaves : personages;

        if (workerList == null)
            workerList = new List<WorkerModel>();

        var list = workerList;

		if (isContains(list, worker))
			list.Remove(worker);

        if (freeSlaves != null && isContains(freeSlaves, worker))
            freeSlaves.Remove(worker);

		ChangeWorkers(this, EventArgs.Empty);
	}

	public int getAllSlavesCount(int sid)
    {
        if (slaves == null)
            slaves = new List<WorkerModel>();

        return slaves.Count(model => model.sid == sid.ToString());
    }
	
	/// <summary>
	/// For Worker the count includes free TempedWorkers, mirroring getFreeSlave. With 2 Workers and
	/// 1 TempedWorker free, this gives 3 for Worker and 1 for TempedWorker.
	/// </summary>
	public int getFreeSlavesCount(int workerSid)
	{
		if(freeSlaves == null) freeSlaves = new List<WorkerModel>();
		var count = freeSlaves.Count(model => model.sid == workerSid.ToString());
		if (workerSid == Worker)
		{
			count += freeSlaves.Count(model => model.sid == TempedWorker.ToString());
		}
		
		return count;
	}

	public void startWorkWithResource(WorkerModel worker, Resource res)
	{
		int resSid = int.Parse(res.sid);
		var replace = res.GetComponent<Replace>();
		if (replace != null) resSid = replace.id;
		
		if (resourceCollected == null) resourceCollected = new Dictionary<int, WorkerModel>();
        
        // The first worker mapped to a resource keeps it. If the key is already taken, the new
        // worker is not recorded and stays free, though the event still fires. A slave that does
        // get the resource leaves the free pool.
        if (!isContainsResource(resSid))
		{
			if (isSlave(worker))
			{
				if (freeSlaves == null) freeSlaves = new List<WorkerModel>();
				freeSlaves.Remove(worker);
			}

			resourceCollected.Add(resSid, worker);
		}

		ChangeWorkers(this, EventArgs.Empty);
	}

	/// <summary>
	/// StartWork and FinishWork move a slave out of and into the free pool without touching
	/// resource mappings; AttachWorkers and DetachWorkers rely on this pair.
	/// </summary>
	public void StartWork(WorkerModel worker)
	{
		if (freeSlaves == null)
			freeSlaves = new List<WorkerModel>();

		freeSlaves.Remove(worker);

		InvokeChangeWorkers();
	}

	public void FinishWork(WorkerModel worker)
	{
		if (freeSlaves == null)
			freeSlaves = new List<WorkerModel>();
		
		freeSlaves.Add(worker);
		
		InvokeChangeWorkers();
	}

	void InvokeChangeWorkers()
	{
		ChangeWorkers(this, EventArgs.Empty);
	}
	
	private void RemoveResourcesWithWorker(WorkerModel worker, bool lastClick = false )
	{
		int res = getRes(worker);

		List<int> resList = getResList(worker);

		// With lastClick, only the first resource found for the worker is unmapped; otherwise
		// every resource it holds is unmapped.
		if (lastClick)
			resourceCollected.Remove(res);
		else
		{
			foreach (int r in resList)
			{
				resourceCollected.Remove(r);
			}
		}
	}

	public void finishWorkWithResource(WorkerModel worker, bool lastRes = false)
	{
		if (resourceCollected == null)
			resourceCollected = new Dictionary<int, WorkerModel>();
		
		var res = getRes(worker);
		// Acts only if the worker holds a resource: a slave returns to the free pool, then its
		// mappings are removed according to lastRes.
		if (isContainsResource(res))
		{
			if (freeSlaves == null) freeSlaves = new List<WorkerModel>();
			if (isSlave(worker))
				freeSlaves.Add(worker);

			RemoveResourcesWithWorker(worker, lastRes);
		}


		ChangeWorkers(this, EventArgs.Empty);
	}

	public void ClearAllResources()
	{
		if (resourceCollected == null)
			resourceCollected = new Dictionary<int, WorkerModel>();
		
		resourceCollected.Clear();
	}

	public void StopAllWorks()
	{
		var workers = new List<WorkerModel>();
		if(personages != null)
			workers.AddRange(personages);
		
		if(slaves != null)
			workers.AddRange(slaves);
		
		// Skips entries whose bool conversion is false and workers crafting a recipe, then stops
		// the rest.
		foreach (var worker in workers.Where(worker => (bool)worker).Where(worker => !worker.isCraftingRecipe))
		{
			worker.StopAllWorkActions();
		}

		ChangeWorkers(this, EventArgs.Empty);
	}

	public bool IsWorking()
	{
		if (resourceCollected == null)
			resourceCollected = new Dictionary<int, WorkerModel>();

		if (resourceCollected.Count <= 0) return false;
		// True when at least one mapped worker is not a slave. Two slave-held resources give
		// false; adding one character-held resource gives true. An empty map gives false.
		return !resourceCollected.Select(resKeyValue => resKeyValue.Value.slave).All(isSlave => isSlave);
	}

	public bool IsFree(WorkerModel model)
	{
		return freeSlaves != null && freeSlaves.Any(worker => worker == model);
	}

	public static int GetWorkerSidFromJson(JsonData itemsData)
	{
		// Returns Worker if its sid appears as a key, else 2742 if that appears, else 0.
		if (itemsData.Keys.Contains(Worker.ToString())) return Worker;

		return itemsData.Keys.Contains(2742.ToString()) ? 2742 : 0;
	}
}
