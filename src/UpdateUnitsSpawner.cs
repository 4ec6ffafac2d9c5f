/*
 * Places units listed under "objOnMap" in the "updates" game data onto the current island, but
 * only for updates newer than the one last recorded for that island. After SubscribeOnUnitsLoad,
 * SetUnitsFromUpdate runs on the units-loaded event, skips objects already standing on their cell,
 * saves the newest update name and unsubscribes. HardSetOnIsland, also called from SpawnerManager,
 * asks PrefabsManager to load the prefab. Its callback SetUnitOnIsland instantiates the unit,
 * places it, fills its data from "storage" and registers it with WorldManager.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Newtonsoft.Json.Utilities;
using UnityEngine;

public static class UpdateUnitsSpawner
{
	/// <summary>
	/// Last checked update for every territory.
	/// </summary>
	public static UpdateUnitsSaveData UpdateUnitsData { get; private set; }


	/// <summary>
	/// Subscribes the on units load.
	/// </summary>
	public static void SubscribeOnUnitsLoad() { UnitsManager.instance.InvokedOnAllUnitsLoad += SetUnitsFromUpdate; }

	/// <summary>
	/// Sets the units from update.
	/// </summary>
	static void SetUnitsFromUpdate()
	{
		JsonData updatesData = GameData.instance.jsonData["updates"];
		Island island = Object.FindObjectOfType<Island>().GetComponent<Island>();
		string islandName = island.name;

		// An empty or unknown saved name gives index -1, so processing starts at 0 and covers
		// every update. For example, with keys [u1,u2,u3] and u2 saved, only u3 is processed.
		int lastUpdateIndex = updatesData.Keys.ToList().IndexOf(GetLastUpdateName(islandName));
		int nextIndex = lastUpdateIndex != -1 ? lastUpdateIndex + 1 : 0;

		//from name of last update to the end of list
		for(int i = nextIndex; i < updatesData.Count; i++)
		{
			if(!updatesData[i].Keys.Contains("objOnMap"))
				continue;

			// The object, territory, x and y arrays are read in parallel by index j, so they must
			// be the same length.
			JsonData objOnMapData = updatesData[i]["objOnMap"];

			for(int j = 0; j < objOnMapData["object"].Count; j++)
			{
				if(objOnMapData["territory"][j].ToString() != islandName)
					continue;

				string sid = objOnMapData["object"][j].ToString();
				if(string.IsNullOrEmpty(sid))
					continue;

				string xStr = objOnMapData["x"][j].ToString();
				string yStr = objOnMapData["y"][j].ToString();

				int x, y;
				// When either coordinate is blank, a random empty cell of the island is used
				// instead.
				if(xStr == null || yStr == null || string.IsNullOrEmpty($"{xStr}") || string.IsNullOrEmpty($"{yStr}"))
				{
					var pos = Island.GetIsland().GetRandomEmptyPositionOfTerrirory(null);
					x = pos.x;
					y = pos.y;
				}
				else
				{
					x = int.Parse(xStr);
					y = int.Parse(yStr);
				}

				// Skips the object if a unit with the same sid already occupies that cell, so
				// running this again does not duplicate it.
				List<Unit> unitsOnGrid = island.grid[x, y].obj;
				bool isOnGrid = unitsOnGrid.Any(unitOnGrid => unitOnGrid != null && unitOnGrid.sid == sid);
				if(isOnGrid)
					continue;

				HardSetOnIsland(sid, new Vector2(x, y));
			}
		}

		// Saves the newest update key even when nothing matched, so the next run starts after it.
		// UpdateUnitsData is non-null here because GetLastUpdateName created it. Unsubscribing
		// makes the handler run once per subscription.
		UpdateUnitsData.checkedUpdateList[islandName] = updatesData.Keys.Last();
		UnitsManager.instance.InvokedOnAllUnitsLoad -= SetUnitsFromUpdate;
	}

	/// <summary>
	/// Gets the name of the last update.
	/// </summary>
	/// <returns>The last update name.</returns>
	/// <param name="islandName">Island name.</param>
	static string GetLastUpdateName(string islandName)
	{
		// Loads the save data lazily, the first time it is needed. If UpdateUnits is missing from
		// the user JSON, a new record starts with this island marked as never checked. Otherwise
		// all territory-to-update pairs are copied in.
		if(UpdateUnitsData.checkedUpdateList == null)
		{
			JsonData unitsData = SceneGameData.instance.UserJson.Keys.Contains("UpdateUnits") ?
				SceneGameData.instance.UserJson["UpdateUnits"] : null;

			if(unitsData == null || unitsData["checkedUpdateList"] == null)
			{
				UpdateUnitsData = new UpdateUnitsSaveData(new Dictionary<string, string>() {{islandName, string.Empty}});
				return string.Empty;
			}

			Dictionary<string, string> myTasks = unitsData["checkedUpdateList"].Keys.ToDictionary(territoryId => territoryId, 
				territoryId => unitsData["checkedUpdateList"][territoryId].ToString());
			UpdateUnitsData = new UpdateUnitsSaveData(myTasks);
		}

		if(UpdateUnitsData.checkedUpdateList.ContainsKey(islandName))
			return UpdateUnitsData.checkedUpdateList[islandName];

		UpdateUnitsData.checkedUpdateList.Add(islandName, string.Empty);
		return string.Empty;
	}

	/// <summary>
	/// Hards the set on island.
	/// </summary>
	/// <param name="unitSid">Unit sid.</param>
	/// <param name="positionInGrid">Position in grid.</param>
	public static void HardSetOnIsland(string unitSid, Vector2 positionInGrid)
	{
		// Units 3601 and 3602 are dropped unless EventsManager reports that the event has ended.
		if(!EventsManager.isEventEnded)
		{
			if(unitSid == "3601" || unitSid == "3602")
			{
				return;
			}
		}

		// SetUnitOnIsland is passed as the callback and receives the sid as an int along with the
		// same grid position.
		PrefabsManager.instance.TryLoadUnit(unitSid, positionInGrid, SetUnitOnIsland);

		Debug.Log("HARD SET SPAWNER");

	}

	/// <summary>
	/// Sets the unit on island.
	/// </summary>
	/// <param name="unitSid">Unit sid.</param>
	/// <param name="positionInGrid">Position in grid.</param>
	static void SetUnitOnIsland(int unitSid, Vector2 positionInGrid)
	{
		GameObject myPrefab = PrefabsManager.instance.GetUnit(unitSid.ToString());

		GameObject unit = Object.Instantiate(myPrefab);
		Unit unitScript = unit.GetComponentInChildren<Unit>();
		// The unit is marked static. Resources also have their capacity read from the storage
		// entry.
		unitScript.replace.isStatic = true;

		SetPositionSettings(unit, positionInGrid);

		if(unitScript as Resource)
			unitScript.unitData.capacity = int.Parse(GameData.instance.jsonData["storage"][unitSid.ToString()]["capacity"].ToString());

		SetUnitSettings(unitScript, unitSid);
		WorldManager.instance.AddNewUnit(unitScript);
	}

	/// <summary>
	/// Sets the position settings.
	/// </summary>
	/// <param name="unitGO">Unit.</param>
	/// <param name="positionInGrid">Position in grid.</param>
	static void SetPositionSettings(GameObject unitGO, Vector2 positionInGrid)
	{
		Island island = Object.FindObjectOfType<Island>();
		unitGO.transform.parent = island.transform;
		// Maps grid cells to local coordinates using the absolute values of the indices. For
		// example, cell (2,1) gives x = -(1-2)*0.44175/2 ≈ 0.221 and y = -(1+2)*0.24225/2 ≈
		// -0.363, and the result then goes through CheckMaxCoords.
		float xGlobal = -(Mathf.Abs(positionInGrid.y) - Mathf.Abs(positionInGrid.x)) *
				0.44175f / 2;

		float yGlobal = -(Mathf.Abs(positionInGrid.y) + Mathf.Abs(positionInGrid.x)) *
						0.24225f / 2;
		unitGO.transform.localPosition = MainCameraModel.Instance.CheckMaxCoords(new Vector3(xGlobal, yGlobal, 0f));

		// The grid position and island are set before UpdateSortOrder is called. Walkers get a 1x1
		// footprint.
		Replace replace = unitGO.GetComponentInChildren<Replace>();
		replace.positionInGrid = positionInGrid;
		replace.unitIsland = island;
		replace.UpdateSortOrder();

		if(replace.isWalker)
			unitGO.GetComponentInChildren<Unit>().lengthXwidth = Vector2.one;
	}

	/// <summary>
	/// Sets the unit settings.
	/// </summary>
	/// <param name="unitScript">Unit script.</param>
	/// <param name="unitSid">Unit sid.</param>
	static void SetUnitSettings(Unit unitScript, int unitSid)
	{
		// The sid and start level are set before Start is called directly, so Start sees them. A
		// missing "start" key leaves unitLevel unchanged, and an empty value gives 0.
		unitScript.unitData.sid = unitSid.ToString();

		JsonData currentUnitData = GameData.instance.jsonData["storage"][unitSid.ToString()];
		if(currentUnitData.Keys.Contains("start"))
		{
			int startLevel = !string.IsNullOrEmpty(currentUnitData["start"].ToString()) ? int.Parse(currentUnitData["start"].ToString()) : 0;
			unitScript.unitLevel = startLevel;
		}

		unitScript.Start();
	}
}
