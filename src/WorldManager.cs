using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;
using UserSaveExtensions;

public class WorldManager : MonoBehaviour
{
    private static WorldManager _instance;

    /// <summary>
    /// Set on the scene's WorldManager; NONE is taken from the world file (isTreasureIsland).
    /// </summary>
    public WorldState worldState;

    /// <summary>
    /// Island name -> unit id -> unit record of the loaded world.
    /// </summary>
    public Dictionary<string, Dictionary<string, UnitData>> unitData = new Dictionary<string, Dictionary<string, UnitData>>();

    /// <summary>
    /// Open zone sid -> island name of the loaded world.
    /// </summary>
    public Dictionary<string, string> zonesData = new Dictionary<string, string>();

    /// <summary>
    /// Open zones and territories of the player, kept in the user save.
    /// </summary>
    public List<int> openZones = new List<int>();

    public readonly WorldManagerHelper helper = new WorldManagerHelper();

    public static WorldManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<WorldManager>();
            }
            return _instance;
        }
    }

    public string currentWorldName
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    public static string GetCurrentWorldName()
    {
        return instance.currentWorldName;
    }

    public bool IsMainWorld { get { return worldState == WorldState.MAIN_WORLD; } }
    public bool IsFriendWorld { get { return worldState == WorldState.FRIEND_WORLD; } }
    public bool IsTreasureIslandWorld { get { return worldState == WorldState.TREASURE_WORLD; } }
    public bool IsAbandonedTown { get { return worldState == WorldState.ABANDONED_TOWN; } }
    public bool IsWinterfell { get { return worldState == WorldState.WINTERFELL; } }
    public bool IsWeather { get { return worldState == WorldState.WEATHER; } }
    public bool IsTutorial { get { return worldState == WorldState.TUTORIAL; } }

    public bool IsFriendOrTreasureIslandWorld()
    {
        return IsFriendWorld || IsTreasureIslandWorld;
    }

    public bool IsCurrentTerritory(string sid)
    {
        return currentWorldName == sid;
    }

    public IEnumerable<string> openTerrirories
    {
        get
        {
            var storage = GameData.instance.jsonData["storage"];
            return openZones.Select(zone => zone.ToString())
                .Where(sid => storage.Keys.Contains(sid) && storage[sid]["type"].ToString() == "Lands");
        }
    }

    /// <summary>
    /// Reads the world (the friend's in a friend world, otherwise SceneGameData's world file), the
    /// open zones of the user save and the unit changes not merged yet.
    /// </summary>
    public void LoadWorld()
    {
        unitData.Clear();
        zonesData.Clear();
        var isTreasureIsland = false;

        foreach (var island in JObject.Parse(GetWorldFile().ToJson()).Properties())
        {
            var units = island.Value["units"] as JObject;
            unitData[island.Name] = units == null
                ? new Dictionary<string, UnitData>()
                : units.ToObject<Dictionary<string, UnitData>>();
            foreach (var unit in unitData[island.Name].Values)
            {
                UnitsManager.instance.id = unit.id;
            }

            var zones = island.Value["zones"] as JArray;
            if (zones != null)
            {
                foreach (var zone in zones)
                {
                    zonesData[zone.ToString()] = island.Name;
                }
            }

            isTreasureIsland |= (int?) island.Value["isTreasureIsland"] == 1;
        }

        if (worldState == WorldState.NONE)
        {
            worldState = isTreasureIsland ? WorldState.TREASURE_WORLD : WorldState.MAIN_WORLD;
        }

        openZones = new List<int>();
        var user = SceneGameData.instance.UserJson;
        var openZonesKey = UserSaveType.OpenZones.GetSaveName();
        if (user.Keys.Contains(openZonesKey) && user[openZonesKey] != null && user[openZonesKey].IsArray)
        {
            for (var i = 0; i < user[openZonesKey].Count; i++)
            {
                openZones.Add(int.Parse(user[openZonesKey][i].ToString()));
            }
        }

        if (IsFriendWorld)
        {
            return;
        }

        var changes = PrefsManager.GetObj(PrefsTypes.CurrentSceneChanges).ToString();
        if (changes == string.Empty)
        {
            return;
        }

        var savedChanges = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, UnitData>>>(changes);
        foreach (var island in savedChanges)
        {
            foreach (var unit in island.Value)
            {
                helper.AddToCurrentChanges(island.Key, unit.Key, unit.Value);
            }
        }
    }

    private JsonData GetWorldFile()
    {
        var friendData = FriendData.instance.GetFriendData();
        if (!IsFriendWorld || friendData == null)
        {
            return SceneGameData.instance.userCurrentWorldFile;
        }

        // A server reply holds the friend's worlds under data.json.worlds; the offline friend is a
        // world file.
        return friendData.Keys.Contains("data") ? friendData["data"]["json"]["worlds"] : friendData;
    }

    /// <summary>
    /// Merges the unit changes into unitData and stores the whole world in the scene's world save.
    /// </summary>
    public bool MergeUnitData()
    {
        try
        {
            helper.MergeUnitData();
            var world = unitData.Keys.ToDictionary(island => island, GetIslandData);
            PrefsManager.SetObj(PrefsTypes.SceneName, JsonConvert.SerializeObject(world));
            return true;
        }
        catch (Exception e)
        {
            ActionsFromServer.SendErrorToServer(e);
            return false;
        }
    }

    private Dictionary<string, object> GetIslandData(string island)
    {
        Dictionary<string, UnitData> units;
        if (!unitData.TryGetValue(island, out units))
        {
            units = new Dictionary<string, UnitData>();
        }

        return new Dictionary<string, object>
        {
            {"isTreasureIsland", IsTreasureIslandWorld ? 1 : 0},
            {"zones", zonesData.Where(zone => zone.Value == island).Select(zone => zone.Key).ToList()},
            {"units", units}
        };
    }

    /// <summary>
    /// The current world in the server's form, with the temped workers of the scene.
    /// </summary>
    public object GetCurrentWorldServer()
    {
        var world = GetIslandData(currentWorldName);
        world.Add("Temped_Workers", TempedWorkerModel.ReadStringSave());
        return world;
    }

    public void UpdateUnit(string islandName, Unit unit)
    {
        var data = unit.unitData;
        data.id = unit.replace.id;
        helper.AddToCurrentChanges(islandName, data.id.ToString(), data);
    }

    public void AddNewUnit(Unit unit)
    {
        UnitsManager.instance.id++;
        unit.replace.id = UnitsManager.instance.id;
        unit.unitData.id = unit.replace.id;
        UnitsManager.instance.AddUnit(unit);
        UpdateUnit(unit.replace.unitIsland.islandName, unit);
    }

    /// <summary>
    /// A record with id 0 makes the next merge drop the unit from unitData.
    /// </summary>
    public void DestroyUnit(Replace replace)
    {
        UnitsManager.instance.RemoveUnit(replace.unit);
        helper.AddToCurrentChanges(replace.unitIsland.islandName, replace.id.ToString(),
            new UnitData { sid = replace.unit.unitData.sid, id = 0 });
    }
}
