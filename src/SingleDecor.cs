/*
 * Decoration that is built level by level until openProductLevel, which is the number of devel.obj
 * entries. In the owner's world it waits for all units to load, then shows a build notification
 * and resumes pending work. In a friend's world a fully built one creates a friend bonus instead.
 * Upgrade marks the unit NeedCollect and spawns a confirm marker. Collect raises the level, grants
 * the reward, updates the animator's Level and saves through WorldManager.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Object = UnityEngine.Object;

public class SingleDecor : Unit
{
	public bool lastRewardRecieved = false;
	
	Animator _animator;
	JsonData unitInfo;
	float _spriteHeight;

	public override void Start()
	{
		base.Start();
		unitInfo = GameData.instance.jsonData["storage"][sid];
		replace.oldSortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
		openProductLevel = unitInfo["devel"]["obj"].Count;

		if (!replace.fromShop)
		{
			if ((WorldManager.instance.worldState == WorldState.FRIEND_WORLD) && (unitLevel >= openProductLevel))
			{
				CreateFriendBonus();
			}
			else
			{
				// The handler unsubscribes itself, so it runs once per load.
				UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
			}
		}
		type = unitInfo["type"].ToString().ToLower();
		_animator = GetComponent<Animator>();
		_animator.SetInteger("Level", unitLevel);
		unitState = UnitState.None;
	}
	
	void StartWorkOnAllUnitsLoad()
	{
		if (unitLevel < openProductLevel)
		{
			CreateNotification(type);
		}
		
		UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
		
		// An empty formulaId[0] means there is no pending work to resume.
		if (string.IsNullOrEmpty(formulaId[0])) return;
		StartWork(upgrade, crafted, formulaId[0]);
	}

	public override void AfterPurchase()
	{
		if (unitLevel < openProductLevel)
		{
			CreateNotification(type);
		}
		base.AfterPurchase();
	}

	public override void Clicked()
	{
		base.Clicked();

		// This sid opens the trader help window instead of the normal click handling.
		if (sid == "3186")
		{
			WindowManager.instance.AddWindowToQueue<TraderHelpWindow>(WindowPriority.Normal);
			return;
		}
		
		if (WorldManager.instance.IsFriendWorld)
		{
			GuestClicked();
			return;
		}

		if (unitState == UnitState.NeedCollect)
		{
			Collect(false);
		}
	}

	public override void StartWork(int upgrade, int crafted, string fId)
	{
		base.StartWork(upgrade, crafted, fId);

		// fId "0" with a nonzero upgrade marks a finished build waiting for collection;
		// CreateConfirmNotification writes that "0".
		if ((fId == "0") && (upgrade != 0))
		{
			Upgrade();
		}
	}

	protected override void Upgrade()
	{
		SoundManager.Instance.PlaySingle("FinishBuilding");
		unitState = UnitState.NeedCollect;
		CreateConfirmNotification();
	}
	
	public override void Collect(bool isConstruct)
	{
		// The level is raised before the reward lookup. Example: with openProductLevel 3, going
		// from 2 to 3 queues the final reward, then drops back to 2 and returns, leaving state
		// uncleared until a later Collect with lastRewardRecieved set.
		unitLevel++;
		QuestManager.instance.CheckAction(type, "storage", sid, 1);
		
		if (!lastRewardRecieved)
		{
			upgrade = 0;
			GetUpgradeReward();

			if (unitLevel >= openProductLevel)
			{
				unitLevel--;
				return;
			}
		}
		
		ParticleManager.instance.GenerateConstructParticle(transform);
		formulaId.Clear();
		unitState = UnitState.None;
		_animator.SetInteger("Level", unitLevel);
		
		if(unitLevel < openProductLevel)
		{
			CreateNotification(type);
		}
		else
		{
			HideNotification();
		}

		WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
	}

	void CreateConfirmNotification()
	{
		_spriteHeight = GetComponent<SpriteRenderer>().sprite.rect.height;
		
		GameObject go = Instantiate(PrefabsManager.instance.constructConfirm,
			Vector3.zero, Quaternion.identity) as GameObject;

		if (go == null) return;

		go.transform.parent = transform;

		// Places the marker at 90% of the sprite's pixel height scaled by 0.01; a 200-pixel sprite
		// gives 1.8.
		float YValue = _spriteHeight * 0.01f * 0.9f;
		go.transform.localPosition = new Vector3(0, YValue, 0);
		go.transform.localEulerAngles = Vector3.zero;

		ConstructConfirm cc = go.GetComponent<ConstructConfirm>();
		
		cc.Initialization(0);
		HideNotification();
		
		formulaId[0] = "0";
		cc.SetPos(gameObject);
	}

	void GetUpgradeReward()
	{
		// At the final level the reward comes from devel.rew[unitLevel-1] and is shown in a
		// CongratulationWindow. Earlier levels use ConstructConfirm.GetReward.
		if (!(unitLevel < openProductLevel))
		{
			JsonData jsonLevel = unitInfo["devel"]["rew"][unitLevel - 1];
			Dictionary<int, int> reward = new Dictionary<int, int>(jsonLevel.Count);
			
			foreach (string key in jsonLevel.Keys)
			{
				reward.Add(int.Parse(key), int.Parse(jsonLevel[key].ToString()));
			}
			
			ConstructConfirm cc = GetComponentInChildren<ConstructConfirm>();
			
			if (cc)
			{
				Destroy(cc.gameObject);
			}

			Hashtable hashtable = new Hashtable
			{
				{"Rewards", reward},
				{"CalledUnit", gameObject}
			};
			WindowManager.instance.AddWindowToQueue<CongratulationWindow>(WindowPriority.Normal, hashtable);
		}
		else
		{
			ConstructConfirm.GetReward(gameObject, unitInfo, unitLevel);
		}

	}

	public override void OpenWindow()
	{
		// A fully built decoration has no construct window.
		if (unitLevel >= openProductLevel)
			return;

		Hashtable data = new Hashtable();
		data.Add("data", unitInfo["devel"]);
		data.Add("currentUnit", this);
		WindowManager.instance.AddWindowToQueue<ConstructWindow>(WindowPriority.Low, data);
	}
	
	public override void OnHelp(object param)
	{
		base.OnHelp(param);
		// Only a bool false triggers a click; other bools and other types are ignored.
		if (param.GetType() == typeof(bool))
		{
			if (!(bool)param)
			{
				Clicked();
			}
		}
	}
}
