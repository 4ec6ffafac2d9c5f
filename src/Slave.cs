/*
 * Temporary worker hero that walks around its grid position. It stays for workerHireTime seconds
 * counted from its crafted timestamp, decreasing a counter on each Timer tick. When the counter
 * runs out, Product removes it from the world and destroys its parent after 2 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class Slave : Hero
{
	int workTime;
	private const int workerHireTime = 28800;

	public override void Start()
	{
		base.Start();
		
		animator = GetComponent<Animator>();
		
		walk.walkCenter = replace.positionInGrid;
		StartCoroutine(StartWalk());
	}

	public override void Clicked()
	{
		if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
			return;
		
		TempedWorkerModel workEffect = gameObject.GetComponentInChildren<TempedWorkerModel>();

		// Shows the info window only while the child model still has time left, converting that
		// remaining time to an absolute finish time.
		if (!workEffect || workEffect.leftTimeView <= 0) return;

		Hashtable data = new Hashtable
		{
			{"finishTime", workEffect.leftTimeView + UnixTime.instance.GetNowTime()}, 
			{"isWorker", true}
		};

		WindowManager.instance.AddWindowToQueue<WigwamInfoWindow>(WindowPriority.Normal, data);
	}

	public override void StartWork(int upgrade, int crafted, string fId)
	{
		WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
		base.StartWork(upgrade, crafted, fId);

		int time = UnixTime.instance.GetNowTime();
		// Example: crafted 1000 seconds ago leaves 28800-1000 = 27800 ticks.
		workTime = (crafted + workerHireTime) - time;
		Timer.OnTick += Tick;
	}

	public override void AfterPurchase()
	{
		// int.Parse throws if sid is not numeric.
		int intSid = int.Parse(sid);
		WorkersController.Instance.freeHero.Add(intSid, GetComponent<Hero>());
	}

	protected override void Product()
	{
		Timer.OnTick -= Tick;
		WorldManager.instance.DestroyUnit(replace);
		Destroy(transform.parent.gameObject, 2);
	}

	public override void Unblock(string zoneId)
	{
		try
		{
			// Stops when the Unity object is already destroyed, so blocking state is not written
			// to it.
			if (gameObject == null)		
				return;		
		}
		catch
		{			
			return;		
		}
		
		replace.isBlocked = false;
	}

	private void Tick()
	{
		if (workTime > 0)
		{
			workTime--;
		}
		else
		{
			Product();
		}
	}

	public void InitData()
	{
		UnitData ud = new UnitData(sid, 0, 0, 0, 1, 0, 0, 0, new List<string>(), 0);
	
		// The sid passed to UnitData is then replaced with the TempedWorker name.
		unitData = ud;
		unitLevel = 1;
		unitData.sid = WorkersModel.TempedWorker.ToString();
	}

	public void ResetSpriteRenderer()
	{
		if (replace == null)
		{
			replace = GetComponent<Replace>();
		}
		
		// Keeps each renderer's offset from the first one while moving all of them to the unit's
		// depth. Example: orders 10 and 12 with depth 50 become 50 and 52. At least one renderer
		// is needed.
		SpriteRenderer[] srs = GetComponentsInChildren<SpriteRenderer>(true);
		int childCrt = srs[0].sortingOrder;

		foreach (SpriteRenderer sr in srs)
		{
			int deltaOrder = sr.sortingOrder - childCrt;
			int order = Replace.CalculateUnitDepth(replace.positionInGrid, this);
			sr.sortingOrder = order + deltaOrder;
		}
	}
}
