/*
 * Keeps three trade ports, each with a ship slot and three cargo boxes, along with each port's
 * state. LoadOrders starts loading the ship prefabs. If the user has reached the first ship's
 * minimum level, it then loads saved orders or generates random ones and subscribes to level-ups
 * and timer ticks. Level-ups unlock ports, and ticks mark ships whose delivery time has passed as
 * Returned and fade them back in. Ship objects are spawned only once the prefabs have arrived, and
 * currentPortStates and TradeOrderData are both indexed by port id 0–2.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System.Linq;
using System;

public class TradeOrderManager : MonoBehaviour
{
	private static TradeOrderManager _instance;
	/// <summary>
	/// Searches the scene when nothing is cached or the cached object was destroyed, since Unity's
	/// null check is true for destroyed objects.
	/// </summary>
	public static TradeOrderManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<TradeOrderManager>();
			}
			return _instance;
		}
	}

	[SerializeField]
	BoatSpawner boatSpawner;

	[HideInInspector]
	public int portsAvailable = 3;
	/// <summary>
	/// Count of owned ships, used as the number of leading ports (0 to n-1) to spawn, generate and
	/// check. ParseData recounts it from isBoughtShip, and ShowShipsOnWater(true) raises it by one.
	/// </summary>
	int shipsAvailable = 1;

	[Header("СТОИМОСТЬ В РУБИНАХ ЗА РЕФРЕШ ПОРТА:")]
	public int refreshGemsCost;

	[Header("-----------------------------")]
	List<GameObject> shipsPrefabs;

	[HideInInspector]
	public List<PortState> currentPortStates;
	/// <summary>
	/// A null value marks a port that has no save data.
	/// </summary>
	[HideInInspector]
	public Dictionary<int, TradePortDataSaves> TradeOrderData;
	JsonData shipsData;

	GameObject[] ships;

	bool _isPrefabsLoaded;
	/// <summary>
	/// Queues spawn requests made before the prefabs are ready. WaitPrefabsLoading runs them once
	/// and then resets the queue.
	/// </summary>
	Action OnPrefabsLoaded = () => { };

	/// <summary>
	/// Ship keys are one-based port numbers. For example, at level "5", ship "2" with minLevel 4
	/// moves currentPortStates[1] from Locked to WaitBuyShip. Ports in any state other than Locked
	/// are left unchanged.
	/// </summary>
	private void CheckUnlockPort(string level)
	{
		if (shipsData == null) return;
		var ships = shipsData.Keys.Select(ship => new { ship, minLevelToOpen = shipsData[ship]["minLevel"].ToString() })
			.Where(a => int.Parse(level) >= int.Parse(a.minLevelToOpen) && currentPortStates[int.Parse(a.ship) - 1] == PortState.Locked).Select(a => a.ship);

		foreach (string ship in ships)
		{
			currentPortStates[int.Parse(ship) - 1] = PortState.WaitBuyShip;
		}
	}

	public void LoadOrders()
	{
		// Subscribes before starting the bundle coroutine, so WaitPrefabsLoading fills
		// shipsPrefabs when UnitPool reports all units loaded.
		UnitPool.OnAllUnitsLoad += WaitPrefabsLoading;

		var coroutine = AssetBundleLoader.instance.AddToPrefabsManager(new[] { 2745.ToString(), 2746.ToString(), 2747.ToString() }, true);
		StartCoroutine(coroutine);
		
		shipsData = GameData.instance.jsonData["ships"];
		// The first ship entry's minLevel gates the whole feature. Below it, no data is loaded and
		// neither the level-up nor the tick handler is attached.
		var minLevel = shipsData[shipsData.Keys.First()]["minLevel"].ToString();

		if (User.instance.userLevel < int.Parse(minLevel)) return;
		LoadData();
		User.UserLvlUp += CheckUnlockPort;
		Timer.OnTick += CheckShipReturnReady;
	}

	/// <summary>
	/// Checks only the owned ports. A port becomes Returned just once, because the check requires
	/// the Sended state.
	/// </summary>
	private void CheckShipReturnReady()
	{
		for (int i = 0; i < shipsAvailable; i++)
		{
			if (currentPortStates[i] == PortState.Sended && TradeOrderData[i].timeFinishDeliver < UnixTime.instance.GetNowTime())
			{
				currentPortStates[i] = PortState.Returned;
				ShipAppear(i);
			}
			SwitchPortReady();
		}
	}

	/// <summary>
	/// Shows the arrival marker when any port is Returned and no marker exists yet, and destroys it
	/// otherwise. Does nothing when no TradePort is in the scene.
	/// </summary>
	private void SwitchPortReady()
	{
		var tradePort = FindObjectOfType<TradePort>();

		if (!tradePort) return;
		if (currentPortStates.Contains(PortState.Returned))
		{
			if (tradePort.switchReadyMaterial == null)
			{
				tradePort.ShowShipArrived();
			}
		}
		else
		{
			if (tradePort.switchReadyMaterial)
				Destroy(tradePort.switchReadyMaterial);
		}
	}

	public void ShowShipsOnWater(bool isAddNew = false)
	{
		// Counts a newly bought ship first, so the spawn loop reaches the new slot.
		if (isAddNew)
		{
			shipsAvailable++;
		}
		if (_isPrefabsLoaded)
		{
			InstantiateShips();
		}
		else
		{
			OnPrefabsLoaded += InstantiateShips;
		}
	}

	/// <summary>
	/// Fills only the empty slots of a fixed three-slot array, so repeated calls spawn just the new
	/// ships. Ships of ports that are already Sended fade out at once.
	/// </summary>
	void InstantiateShips()
	{
		if (ships == null)
		{
			ships = new GameObject[3];
		}

		for (int i = 0; i < shipsAvailable; i++)
		{
			if (ships[i] != null) continue;
			ships[i] = Instantiate(shipsPrefabs[i]);
			boatSpawner.AttachBoat(ships[i],i);
			if (currentPortStates != null && currentPortStates[i] == PortState.Sended)
			{
				ShipDisappear(i);
			}
		}
	}

	void WaitPrefabsLoading()
	{
		shipsPrefabs = new List<GameObject>();
		// These are the same unit ids requested in LoadOrders, in the same order, so
		// shipsPrefabs[i] belongs to port i.
		List<int> itemsSidStock = new List<int>() { 2745, 2746, 2747 };
		foreach (var item in itemsSidStock)
		{
			shipsPrefabs.Add(PrefabsManager.instance.GetUnit(item.ToString()));
		}
		_isPrefabsLoaded = true;

		OnPrefabsLoaded();
		OnPrefabsLoaded = () => { };
	}

	public void ShipAppear(int shipId)
	{
		if (ships == null || ships.Length <= shipId || ships[shipId] == null) return;
		var tweenAlpha = ships[shipId].GetComponentInChildren<TweenAlpha>();
		if (tweenAlpha)
		{
			tweenAlpha.PlayForward();
		}
	}

	public void ShipDisappear(int shipId)
	{
		if (ships.Length <= shipId) return;
		var tweenAlpha = ships[shipId].GetComponentInChildren<TweenAlpha>();
		if (tweenAlpha)
		{
			tweenAlpha.PlayReverse();
		}
	}

	/// <summary>
	/// Block b of port p reads trade entry p * 3 + b; for example, port 1 block 2 reads entry 5. A
	/// sid qualifies when bLevel &lt;= userLevel &lt;= eLevel. If none qualifies, it returns 0,
	/// otherwise it returns one at random, since the integer Random.Range excludes its upper bound.
	/// </summary>
	public int GetRandomSidFromJSON(int portId, int blockId)
	{
		var jsonElements = GameData.instance.jsonData["trades"][portId * 3 + blockId]["sids"];
		var availableSids = jsonElements.Keys.Where(element => User.instance.userLevel >= int.Parse(jsonElements[element]["bLevel"].ToString()) &&
			!(User.instance.userLevel > int.Parse(jsonElements[element]["eLevel"].ToString()))).ToList();
		return availableSids.Count == 0 ? 0 : int.Parse(availableSids[UnityEngine.Random.Range(0, availableSids.Count)]);
	}

	/// <summary>
	/// Owned ports get random boxes and the WaitReady state, while the rest get null data and
	/// Locked. States are appended to currentPortStates, not replacing its contents.
	/// </summary>
	public void GenerateRandomTradeOrderData()
	{
		TradeOrderData = new Dictionary<int, TradePortDataSaves>();
		for (int i = 0; i < 3; i++)
		{
			if (i >= shipsAvailable)
			{
				currentPortStates.Add(PortState.Locked);
				TradeOrderData.Add(i, null);
				continue;
			}
			TradePortDataSaves tradePortDataSaves = GenerateRandomPortItemData(i);
			TradeOrderData.Add(i, tradePortDataSaves);

			currentPortStates.Add(PortState.WaitReady);
		}
	}

	/// <summary>
	/// Each box draws two independent random sids, one for its current item and one for its next.
	/// Only port 0 starts with its ship marked as bought.
	/// </summary>
	public TradePortDataSaves GenerateRandomPortItemData(int portId)
	{
		if (portId >= portsAvailable) return null;
		Dictionary<int, BoxPortDataSaves> boxesData = new Dictionary<int, BoxPortDataSaves>();

		for (int i = 0; i < 3; i++)
		{
			int sidCurrent = GetRandomSidFromJSON(portId, i);
			int sidNext = GetRandomSidFromJSON(portId, i);
			boxesData.Add(i, new BoxPortDataSaves(false, sidNext, sidCurrent));
		}

		int timeFinishDeliver = 2 * UnixTime.instance.GetNowTime();
		return new TradePortDataSaves(timeFinishDeliver, false, portId == 0, boxesData, UnixTime.instance.GetNowTime() - TimeExtensions.TimeExtensions.HoursToSeconds(24));
	}

	private void LoadData()
	{
		JsonData tradeData = null;
		if (SceneGameData.instance.UserJson.Keys.Contains("TradeOrder"))
		{
			tradeData = SceneGameData.instance.UserJson["TradeOrder"];
		}
		ParseData(tradeData);
	}

	/// <summary>
	/// Without saved TradeOrder data, it generates random orders and spawns ships in the main world
	/// if none exist yet. Otherwise it rebuilds each port and recounts the owned ships.
	/// </summary>
	private void ParseData(JsonData stockData)
	{
		if (stockData == null)
		{
			GenerateRandomTradeOrderData();
			if (ships == null && WorldManager.instance.IsMainWorld)
			{
				ShowShipsOnWater();
			}
			return;
		}

		TradeOrderData = new Dictionary<int, TradePortDataSaves>();
		shipsAvailable = 0;
		foreach (string key in stockData.Keys)
		{
			int portId = int.Parse(key);
			if (stockData[key] == null)
			{
				TradeOrderData.Add(portId, null);
				continue;
			}
			JsonData boxData = stockData[key]["boxes"];

			Dictionary<int, BoxPortDataSaves> boxesData = new Dictionary<int, BoxPortDataSaves>();
			foreach (string id in boxData.Keys)
			{
				bool isReady = bool.Parse(boxData[id]["isReady"].ToString());
				int newSid = int.Parse(boxData[id]["newSid"].ToString());
				int nextSid = int.Parse(boxData[id]["nextSid"].ToString());

				BoxPortDataSaves boxPortDataSaves = new BoxPortDataSaves(isReady, newSid, nextSid);

				int boxId = int.Parse(id);
				boxesData.Add(boxId, boxPortDataSaves);
			}
			int timeFinishDeliver = int.Parse(stockData[key]["timeFinishDeliver"].ToString());
			bool isSended = bool.Parse(stockData[key]["isSended"].ToString());
			bool isBoughtShip = bool.Parse(stockData[key]["isBoughtShip"].ToString());
			// A save without refreshItemsTime gets a time 24 hours in the past.
			int refreshItemsTime = stockData[key].Keys.Contains("refreshItemsTime") ? int.Parse(stockData[key]["refreshItemsTime"].ToString()) : UnixTime.instance.GetNowTime() - TimeExtensions.TimeExtensions.HoursToSeconds(24);
			if (isBoughtShip)
			{
				shipsAvailable++;
			}
			TradeOrderData.Add(portId, new TradePortDataSaves(timeFinishDeliver, isSended, isBoughtShip, boxesData, refreshItemsTime));
		}
		GetCurrentPortState();
	}

	/// <summary>
	/// A null port is Locked or WaitBuyShip depending on that ship's minLevel. A port without a
	/// bought ship is WaitBuyShip. A sent port is Returned once its finish time has passed, and
	/// Sended before that. Any other port is WaitReady.
	/// </summary>
	void GetCurrentPortState()
	{
		currentPortStates = new List<PortState>();
		foreach (int key in TradeOrderData.Keys)
		{
			if (TradeOrderData[key] == null)
			{
				currentPortStates.Add((PortState)(int.Parse(shipsData[key]["minLevel"].ToString()) > User.instance.userLevel ? PortState.Locked : PortState.WaitBuyShip));
				continue;
			}

			if (!TradeOrderData[key].isBoughtShip)
			{
				currentPortStates.Add(PortState.WaitBuyShip);
				continue;
			}

			if (TradeOrderData[key].isSended)
			{
				currentPortStates.Add(TradeOrderData[key].timeFinishDeliver < UnixTime.instance.GetNowTime() ? PortState.Returned : PortState.Sended);
				continue;
			}

			currentPortStates.Add(PortState.WaitReady);
		}
	}

	/// <summary>
	/// Overwrites an existing port's state and data in place, so portId must already exist in both
	/// collections.
	/// </summary>
	public void SetDataToSave(PortState portState, int portId, TradePortDataSaves tradePortDataSaves)
	{
		currentPortStates[portId] = portState;
		TradeOrderData[portId] = tradePortDataSaves;
	}

	private void OnDestroy()
	{
		// Detaching from the static events stops them from calling into a destroyed manager.
		Unscribe();
	}

	void Unscribe()
	{
		User.UserLvlUp -= CheckUnlockPort;
		Timer.OnTick -= CheckShipReturnReady;
		UnitPool.OnAllUnitsLoad -= WaitPrefabsLoading;
	}
}
