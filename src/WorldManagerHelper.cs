/*
 * Buffers unit and zone changes per island and later applies them to WorldManager's unit and zone
 * tables in one pass. AddToCurrentChanges and AddZoneToCurrentChanges fill a two-level dictionary
 * keyed first by island name and then by unit id, with zones stored under keys prefixed "zone".
 * MergeUnitData walks that buffer, updates, adds or removes entries in
 * WorldManager.instance.unitData, records zones in zonesData, and empties the buffer at the end.
 */
using System;
using System.Collections.Generic;
using CustomLogger;

public class WorldManagerHelper
{

    private readonly Dictionary<string, Dictionary<string, UnitData>> currentUnitChanges = new Dictionary<string, Dictionary<string, UnitData>>();
    /// <summary>
    /// The getter returns the buffer itself, so callers can change its contents even though the
    /// field cannot be reassigned.
    /// </summary>
    public Dictionary<string, Dictionary<string, UnitData>> CurrentUnitChanges { get { return currentUnitChanges; } }

    public void MergeUnitData()
    {
        foreach (var island in currentUnitChanges.Keys)
        {
            foreach (var units in currentUnitChanges[island])
            {
                // Any key containing "zone" takes the zone branch, so a unit key must not contain
                // that text.
                if (!units.Key.Contains("zone"))
                {
                    try
                    {
                        if (WorldManager.instance.unitData[island].ContainsKey(units.Key))
                        {
                            // An existing unit whose incoming id is 0 is treated as deleted: it is
                            // logged and removed rather than stored.
                            if (units.Value.id != 0)
                            {
                                WorldManager.instance.unitData[island][units.Key] = units.Value;
                            }
                            else
                            {
                                DebugLogger.Error(this, "[Error]:(unitWithId = 0):" + units.Value.sid, LogColor.BlueViolet);
                                WorldManager.instance.unitData[island].Remove(units.Key);
                            }
                        }
                        else
                        {
                            if (units.Value != null && units.Value.id != 0) // On ASYNC_CREATE all units with id > 0
                            {
                                WorldManager.instance.unitData[island].Add(units.Key, units.Value);
                                // Each added unit's id is written to UnitsManager.instance.id, so
                                // after the loop it holds the id of the last new unit visited.
                                UnitsManager.instance.id = units.Value.id;
                            }
                            else
                            {
                                if (units.Value != null)
                                {
                                    DebugLogger.Error(this, "[Error]:(unitWithId = 0):" + units.Value.sid, LogColor.BlueViolet);
                                }
                                else
                                {
                                    DebugLogger.Error(this, "UnitData is null!", LogColor.BlueViolet);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors inside the try, such as unitData having no entry for this island,
                        // are logged, and the loop continues with the next unit.
                        DebugLogger.Error(this, e, LogColor.red);
                        DebugLogger.Error(this, "Wrong unit island. Current island is: " + island, LogColor.DarkCyan);
                    }
                }
                else
                {
                    // For a zone the UnitData id holds the zone sid, so zonesData maps that sid to
                    // the island. A zone already recorded keeps its first island.
                    if (!WorldManager.instance.zonesData.ContainsKey(units.Value.id.ToString()))
                        WorldManager.instance.zonesData.Add(units.Value.id.ToString(), island);
                }
            }
        }
        // The buffer is cleared only after both loops, so it is never changed while it is being
        // iterated.
        currentUnitChanges.Clear();
    }

    public void AddToCurrentChanges(string islandName, string id, UnitData uData)
    {
        // Last write wins: a second change for the same island and id replaces the first.
        if (currentUnitChanges.ContainsKey(islandName))
        {
            if (currentUnitChanges[islandName].ContainsKey(id))
            {
                currentUnitChanges[islandName][id] = uData;
            }
            else
            {
                currentUnitChanges[islandName].Add(id, uData);
            }
        }
        else
        {
            var tempDictionary = new Dictionary<string, UnitData> { { id, uData } };
            currentUnitChanges.Add(islandName, tempDictionary);
        }
    }

    public void AddZoneToCurrentChanges(string zoneSid, string islandName)
    {
        var tempUnitData = new UnitData { id = int.Parse(zoneSid) };
        if (currentUnitChanges.ContainsKey(islandName))
        {
            // This uses Add, so buffering the same zone twice for one island before a merge throws
            // ArgumentException.
            currentUnitChanges[islandName].Add("zone" + zoneSid, tempUnitData);
        }
        else
        {
            var tempDictionary = new Dictionary<string, UnitData> { { "zone" + zoneSid, tempUnitData } };
            currentUnitChanges.Add(islandName, tempDictionary);
        }
    }

}
