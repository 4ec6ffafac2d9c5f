/*
 * Keeps configured units and invaders on the map. Initialization hooks quest openings, level-ups
 * and the units-loaded event, and each trigger runs SpawnIfNotExist. That method walks
 * spawningUnits and applies each entry's SpawnBy rule when the entry is in the current world, not
 * yet spawned, and under its needed count. Quest triggers wait until the units-loaded handler has
 * set isUnitsLoaded, so map counts are real. All spawns go through the Spawn coroutine, which
 * waits, picks a free cell when none is given, and calls UpdateUnitsSpawner.HardSetOnIsland.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using LitJson;
using UnityEngine;
using Random = UnityEngine.Random;
/// <summary>
/// Manager for spawning units that should be re-spawned if they was dead(for example, invaders).
/// </summary>
public class SpawnerManager : MonoBehaviour
{
	private static SpawnerManager _instance;
	/// <summary>
	/// ID of invaders that respawns.
	/// </summary>
	[Header("ПРИ ДОБАВЛЕНИИ ИНВЕЙДЕРОВ ДОБАВИТЬ ИХ И ТУТ")]
	[SerializeField]
	List<string> invadersSids;
	/// <summary>
	/// ID of invaders that can's be spawned when player close it,
	/// because it should be killed.
	/// </summary>
	[Header("ДЛЯ УНИЧТОЖЕНИЯ ИНВЕЙДЕРОВ ДОБАВИТЬ ИХ И ТУТ")]
	public List<string> invadersToDestroySids;

	[SerializeField]
	[Header("ПРИ ЖЕЛАНИИ ЗАСПАВНИТЬ НОВЫХ ТИПОВ ПРОСТО НАПИШИ ИХ СИД СЮДА")]
	List<SpawningUnit> spawningUnits;

	/// <summary>
	/// Json data.
	/// </summary>
	JsonData _storageData;
	/// <summary>
	/// Replace for getting size of invader.
	/// </summary>
	Replace _invaderReplace;

	/// <summary>
	/// Only the parameterless SpawnIfNotExist sets this to true. The quest coroutine polls it
	/// before counting units.
	/// </summary>
	private bool isUnitsLoaded;

	bool sEvent;

	/// <summary>
	/// How unit will be spawned
	/// </summary>
	public enum SpawnBy
	{
		/// <summary>
		/// level spawns when userLevel is at least value. questAppear spawns when the opened quest
		/// id equals value. byEvent spawns when EventsManager reports the event ended and userLevel
		/// is at least value.
		/// </summary>
		level, questAppear, byEvent
	}

	/// <summary>
	/// Gets the instance of SpawnerManager class.
	/// </summary>
	/// <value>The instance.</value>
	public static SpawnerManager Instance
	{
		// Unity's == null override also re-searches after the cached manager is destroyed.
		get
		{
			if (_instance == null)
				_instance = FindObjectOfType<SpawnerManager>();
			return _instance;
		}
	}

	#region InitialSpawning

	/// <summary>
	/// Initialize manager.
	/// </summary>
	public void Initialization()
	{
		// This reset makes quest spawns started after Initialization wait for the next
		// units-loaded event.
		isUnitsLoaded = false;


		// Both handlers run on each opened quest, in subscription order. The first handles
		// invaders tied to the quest; the second handles questAppear entries.
		QuestManager.instance.OnOpenedChildQuests += CheckInviderSpawn;
		QuestManager.instance.OnOpenedChildQuests += SpawnForQuest;
		User.UserLvlUp += CheckSpawnByLevel;

		if (_storageData == null)
			_storageData = GameData.instance.jsonData["storage"];

		UnitsManager.instance.InvokedOnAllUnitsLoad += SpawnIfNotExist;
		
		// Invoke finds the method by its name string and calls it once after 30 seconds. Renaming
		// the method silently stops the call.
		Invoke("SpawnMonkeyInvadersIfNotExist", 30);
	}

	private void CheckSpawnByEvent()
	{
		sEvent = true;
		SpawnIfNotExist();
	}

	private void CheckSpawnByLevel(string level)
	{
		SpawnIfNotExist();
	}

	private void SpawnForQuest(string qID)
	{
		StartCoroutine(SpawnForQuestWithDelay(qID));
	}

	/// <summary>
	/// Checks the flag at the end of every frame. If units never load, the coroutine keeps waiting
	/// until this object is destroyed.
	/// </summary>
	private IEnumerator SpawnForQuestWithDelay(string qID)
	{
		while(!isUnitsLoaded)
		{
			yield return new WaitForEndOfFrame();
		}

		SpawnIfNotExist(qID);
	}

	/// <summary>
	/// C# picks this parameterless overload for no-argument calls and for the Action subscription.
	/// It passes a null quest id, so questAppear entries are skipped on this pass.
	/// </summary>
	private void SpawnIfNotExist()
	{
		isUnitsLoaded = true;
		SpawnIfNotExist(null);
	}

	#endregion



	/// <summary>
	/// Adds up map counts for all sids. For example, sids "10" and "11" with 1 and 2 on the map
	/// give 3. A non-numeric sid throws in int.Parse.
	/// </summary>
	private int GetCountOnMap(List<string> sids)
	{
		int count = 0;
		foreach(var item in sids)
		{
			count+= UnitsManager.instance.GetCount(int.Parse(item));			
		}
		return count;
	}

	private string GetRandomSid(List<string> sids)
	{
		return sids[Random.Range(0, sids.Count)];
	}

	/// <summary>
	/// Spawn if not exists on map.
	/// </summary>
	/// <param name="spawningUnit">Settings of the unit to spawn.</param>
	private void SpawnIfNotExistOnMap(SpawningUnit spawningUnit)
	{
		// Spawns from the current count up to neededCount, delaying each spawn by its loop index
		// in seconds. For example, with 1 on the map and 3 needed, spawns start after 1s and 2s.
		// The flag is set afterwards, so the entry never runs again this session.
		if(spawningUnit != null && spawningUnit.sids.Count > 0 && !spawningUnit.isSpawnedAlready)
		{
			int countOnMap = GetCountOnMap(spawningUnit.sids);
			for(int spawnCount = countOnMap; spawnCount < spawningUnit.neededCount; spawnCount++)
			{
				// The two branches differ only in the zone passed. An empty zoneID becomes null.
				// When positions are given, every spawn of the entry receives the same positions.
				if(string.IsNullOrEmpty(spawningUnit.zoneID))
				{
					string sId = GetRandomSid(spawningUnit.sids);
					float seconds = spawnCount;
					StartCoroutine(
							Spawn(
								sId, 
								null,
								seconds,
								spawningUnit.positions != null && !spawningUnit
								.positions.isEmpty() ? spawningUnit.positions : null));
				}	
				else 
				{
					StartCoroutine(
							Spawn(
								GetRandomSid(spawningUnit.sids), 
								spawningUnit.zoneID, 
								spawnCount, 
								spawningUnit.positions != null && !spawningUnit.positions
								.isEmpty() ? spawningUnit.positions : null));
				}
			}

			spawningUnit.isSpawnedAlready = true;
		}
	}

	/// <summary>
	/// Entries are skipped if they have already spawned, belong to another world, or already have
	/// enough units on the map. The survivors are checked against their SpawnBy rule.
	/// </summary>
	private void SpawnIfNotExist(string qID = null)
	{
		foreach(var item in spawningUnits)
		{
			if(item.isSpawnedAlready)
			{
				continue;
			}

			if(item.world != WorldManager.instance.worldState)
			{
				continue;
			}

			if(GetCountOnMap(item.sids) >= item.neededCount)
			{
				continue;
			}
			switch (item.spawnBy)
			{
				case SpawnBy.level:
					if(User.instance.userLevel >= int.Parse(item.value))
					{
						SpawnIfNotExistOnMap(item);
					}
					break;
				case SpawnBy.questAppear:
					if(!string.IsNullOrEmpty(qID))
					{
						if(!string.IsNullOrEmpty(item.value))
						{
							if(qID == item.value)
							{
								SpawnIfNotExistOnMap(item);
							}
						}
					}
					break;
				case SpawnBy.byEvent:
					if(EventsManager.isEventEnded)
					{
						if(User.instance.userLevel >= int.Parse(item.value))
						{
							SpawnIfNotExistOnMap(item);
						}
					}
					break;
			}
		}
	}


	/// <summary>
	/// Spawns the at random position.
	/// </summary>
	/// <param name="sid">I ds.</param>
	/// <param name="zoneId">Zone identifier.</param>
	/// <param name="seconds">Seconds.</param>
	/// <param name="positions">Positions.</param>
	public void SpawnAtRandomPos(string sid, string zoneId = null, float seconds = 1f, Positions positions = null)
	{
		StartCoroutine(Spawn(sid, zoneId, seconds, positions));
	}
	
	/// <summary>
	/// Logic for spawning
	/// </summary>
	/// <returns>The spawn.</returns>
	/// <param name="sid">I ds.</param>
	/// <param name="zoneId">Zone identifier.</param>
	/// <param name="seconds">Seconds.</param>
	/// <param name="positions">Positions.</param>
	private IEnumerator Spawn(string sid, string zoneId = null, float seconds = 1f, Positions positions = null)
	{
		// The free position is chosen after the wait, so it reflects the map at spawn time rather
		// than when the spawn was queued.
		yield return new WaitForSeconds(seconds);

		if(positions == null)
		{
			Positions pos = Island.GetIsland().GetRandomEmptyPositionOfTerrirory(zoneId);
			positions = pos;
		}
		UpdateUnitsSpawner.HardSetOnIsland(sid, new Vector2(positions.x, positions.y));
	}

	/// <summary>
	/// Spawn invader if not exist
	/// </summary>
	/// <param name="sid">I ds.</param>
	public void SpawnInvader(string sid)
	{
		// Reads the required count from the storage entry's spawnsettings "1" req. The zone is the
		// first mIDs entry, or "1" when mIDs is missing.
		JsonData reqData = _storageData[sid]["spawnsettings"]["1"]["req"];
		if (UnitsManager.instance.GetCount(int.Parse(sid)) >= int.Parse(reqData["count"].ToString()))
			return;
		
		if(reqData.Keys.Contains("mIDs"))
		{
			StartCoroutine(Spawn(sid, reqData["mIDs"][0].ToString(), 1));
		}
		else 
		{
			StartCoroutine(Spawn(sid, "1", 1));
		}
	}

	/// <summary>
	/// Spawns the monkey invaders if not exist.
	/// </summary>
	private void SpawnMonkeyInvadersIfNotExist()
	{
		// Runs only in the main world. Each of the four sids is handed to SpawnInvader when none
		// are on the map and zone "5" is open.
		List<string> findedSids = new List<string>() {"2861", "2862", "2863", "2864"};
		if (!WorldManager.instance.IsMainWorld) return;
		foreach (string findedSid in findedSids)
		{
			if (UnitsManager.instance.GetCount(int.Parse(findedSid)) == 0
				&& Island.GetIsland().IsOpenZone("5"))
				SpawnInvader(findedSid);
		}
	}

	#region On Quest Event
	/// <summary>
	/// Checks the inder spawn.
	/// </summary>
	/// <param name="questID">Quest I.</param>
	private void CheckInviderSpawn(string questID)
	{
		// Loads the storage data here as well, in case this runs before the cache is filled. Every
		// listed invader's req is assumed to hold QIDs and mIDs. An invader spawns in its first
		// mIDs zone when its first QIDs entry matches the opened quest and none exists yet.
		if (_storageData == null)
			_storageData = GameData.instance.jsonData["storage"];

		foreach (string invaderSid in invadersSids)
		{
			JsonData reqData = _storageData[invaderSid]["spawnsettings"]["1"]["req"];
			if (questID == reqData["QIDs"][0].ToString())
			{
				Debug.Log(invaderSid);
				if (UnitsManager.instance.GetCount(int.Parse(invaderSid)) == 0)
					StartCoroutine(Spawn(invaderSid, reqData["mIDs"][0].ToString(), 1));
			}
		}
	}

	/// <summary>
	/// Checks the invader destroy.
	/// </summary>
	/// <param name="questID">Quest I.</param>
	private void CheckInvaderDestroy(string questID)
	{
		// Invaders without rQIDs are skipped. For a match, the first unit found with that sid gets
		// DestroyMe called on its Invader component.
		foreach (string invaderSid in invadersSids)
		{
			JsonData reqData = _storageData[invaderSid]["spawnsettings"]["1"]["req"];
			if (reqData.Keys.Contains("rQIDs") == false)
				continue;
			
			if (questID == reqData["rQIDs"][0].ToString())
			{
				Unit invader = UnitsManager.instance.FindBySid(int.Parse(invaderSid), false, false);
				invader.GetComponent<Invader>().DestroyMe();
			}
		}
	}
	#endregion

	private void OnDestroy()
	{
		User.UserLvlUp -= CheckSpawnByLevel;
	}
}
