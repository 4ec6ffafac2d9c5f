/*
 * Finds which land's shop sells a material by reading the "storage" section of GameData's JSON.
 * FindWorlds collects the visible entries of type "Lands". IsSidOnTerritoryShop scans each mode
 * under a land's "shop" for the material flagged "1". TerritoryOfMat checks the lands in storage
 * key order and returns the first match. The private constructor leaves Instance as the only way
 * in.
 */
using System.Collections.Generic;
using LitJson;

public class TerritoryManager
{
    private static TerritoryManager _instance;

    private TerritoryManager() { }
    
    public static TerritoryManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TerritoryManager();
            }

            return _instance;
        }
    }

    public List<string> FindWorlds()
    {
        var worlds = new List<string>();
        var storage = GameData.instance.jsonData["storage"];
        foreach (string sid in storage.Keys)
        {
            var mat = storage[sid];
            
            // Only a visible value of "0" hides an entry; any other value counts as visible.
            if (mat["visible"].ToString() == "0")
            {
                continue;
            }

            if (mat["type"].ToString() == "Lands")
            {
                worlds.Add(sid);
            }
        }
        
        return worlds;
    }
    
    public bool IsSidOnTerritoryShop(string ter_sid, string matSid)
    {
        JsonData storage = GameData.instance.jsonData["storage"];
        // An unknown territory sid or a land with no "shop" simply returns false.
        if (!storage.Keys.Contains(ter_sid))
        {
            return false;
        }

        var storageMat = storage[ter_sid];
        if (!storageMat.Keys.Contains("shop"))
        {
            return false;
        }

        var shop = storageMat["shop"];
        // The shop maps each mode to a set of material sids; a material counts only when its
        // flag's text is "1".
        foreach (string mode in shop.Keys)
        {
            var mataria = shop[mode];
            foreach (string mat in mataria.Keys)
            {
                if (mat == matSid && mataria[mat].ToString() == "1")
                {
                    return true;
                }
            }
          
        }
        return false;
    }

    public string TerritoryOfMat(string matSid)
    {
        var territories = FindWorlds();
        // Stays null when no visible land sells the material, so callers must handle null.
        string key = null;
        foreach (var ter in territories)
        {
            if (IsSidOnTerritoryShop(ter, matSid))
            {
                key = ter;
                break;
            }
        }
        return key; 
    }
}
