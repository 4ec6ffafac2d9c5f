/*
 * Defines data types for configuring unit spawning and for saving a string-keyed dictionary.
 * SpawningUnit is serializable, so its public fields can be edited in the Unity inspector. It
 * holds unit ids, a count, a zone, a trigger and its value, a world state, an optional position,
 * and a hidden already-spawned flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CustomLogger;

[Serializable]
public class SpawningUnit{
	/// <summary>
	/// The constructor never assigns spawnBy, so it keeps the enum's default value unless something
	/// sets it later. isSpawnedAlready always starts false.
	/// </summary>
	public SpawningUnit(List<string> sid, int neededCount, string zoneID, string value, WorldState world, Positions positions){
		isSpawnedAlready = false;
		sids = sid;
		this.neededCount = neededCount;
		this.zoneID = zoneID;
		this.value = value;
		this.world = world;
		this.positions = positions;
	}

	[Header("Сид и количество юнитов для спавна: ")]
	public List<string> sids;
	public int neededCount;
	[Header("Сид зоны, на которой заспавнится (оставить пустым если на всех зонах): ")]
	public string zoneID;
	[Header("События после которого начинает спавниться: ")]
	public SpawnerManager.SpawnBy spawnBy;
	[Header("Значение (левел / id территории/ id квеста): ")]
	public string value;
	public WorldState world;
	[HideInInspector]
	public bool isSpawnedAlready = false;
	[Header("Заспавнить на указанной позиции (Ноли если не на позиции): ")]
	public Positions positions;
}

public struct UpdateUnitsSaveData{
	public UpdateUnitsSaveData(Dictionary<string, string> checkedUpdateList){
		this.checkedUpdateList = checkedUpdateList;
	}

	public Dictionary<string, string> checkedUpdateList;
}
