/*
 * Keeps a two-level index of placed units, keyed first by the integer form of a unit's sid and
 * then by the id of its Replace component, so units can be looked up, counted, listed or picked at
 * random. Units enter through AddUnit and leave through RemoveUnit. Both overloads resolve the
 * Unit and Replace components, then PushUnit or PopUnit edit the index. It also counts registered
 * buildings against buildings that have started producing, and raises a static event when the two
 * counts meet. A one-shot load event fires shortly after InvokedAllUnitsLoad is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitsManager : MonoBehaviour
{
    /// <summary>
    /// The outer key is the parsed sid and the inner key is the Replace id. An inner dictionary can
    /// be left empty after removals, because PopUnit never drops the outer entry.
    /// </summary>
    private readonly Dictionary<int, Dictionary<int, Unit>> sidsAndUnits = new Dictionary<int, Dictionary<int, Unit>>();

    private static class ErrorText
    {
        public const string OBJECT_IS_NULL = "Added unit is empty";
        public const string UNIT_IS_NULL = "No Unit component";
        public const string REPLACE_IS_NULL = "No Replace component";
        public const string NOT_CONTAINS_SID = "No unit with such SID";
    }

    public delegate void invokedAfterLoad();

    private static UnitsManager _instance;

    public Dictionary<string, UnitData> unitData;

    private int uId;

    private int buildingCount;

    private int curBuildingStartProduct;

    /// <summary>
    /// Resolved lazily on first access by searching the scene and cached afterwards; it stays null
    /// while no UnitsManager exists.
    /// </summary>
    public static UnitsManager instance
    {
        get
        {
            if (_instance == null)
            {

                _instance = FindObjectOfType<UnitsManager>();
            }
            return _instance;
        }
    }


    /// <summary>
    /// Cleared after its single run in AllUnitsLoad, so handlers added later fire only after
    /// another call to InvokedAllUnitsLoad.
    /// </summary>
    public event invokedAfterLoad InvokedOnAllUnitsLoad;

    public int id
    {
        get
        {
            return uId;
        }

        // Only ever raises the stored value, so it tracks the highest id seen: assigning 7 while
        // it holds 10 keeps 10, and assigning 12 stores 12.
        set
        {
            if (value > uId)
                uId = value;
        }
    }

    /// <summary>
    /// Static, so subscribers stay attached whichever instance raises it.
    /// </summary>
    public static event Action AllBuildingsStartProduct;

    /// <summary>
    /// Resolves the Unit component and defers to the Unit overload, which logs an error if that
    /// component is missing.
    /// </summary>
    public void AddUnit(GameObject addedUnit)
    {
        if (addedUnit != null)
        {
            AddUnit(GetUnitComponent(addedUnit));
        }
        else
        {
            Debug.LogError(ErrorText.UNIT_IS_NULL);
        }
    }

    /// <summary>
    /// A unit is indexed only if it also carries a Replace component, whose id becomes the inner
    /// key; otherwise an error is logged and the index is unchanged.
    /// </summary>
    public void AddUnit(Unit unit)
    {
        if (unit != null)
        {
            Replace unitReplace = unit.GetComponent<Replace>();

            if (unitReplace != null)
            {
                PushUnit(unit, unitReplace);
            }
            else
            {
                Debug.LogError(ErrorText.REPLACE_IS_NULL);
            }
        }
        else
        {
            Debug.LogError(ErrorText.UNIT_IS_NULL);
        }
    }

    public void RemoveUnit(GameObject addedUnit)
    {
        if (addedUnit != null)
        {
            RemoveUnit(GetUnitComponent(addedUnit));
        }
        else
        {
            Debug.LogError(ErrorText.UNIT_IS_NULL);
        }
    }

    public void RemoveUnit(Unit unit)
    {
        if (unit != null)
        {
            Replace unitReplace = unit.GetComponent<Replace>();

            if (unitReplace != null)
            {
                PopUnit(unit, unitReplace);
            }
            else
            {
                Debug.LogError(ErrorText.REPLACE_IS_NULL);
            }
        }
        else
        {
            Debug.LogError(ErrorText.UNIT_IS_NULL);
        }
    }

    /// <summary>
    /// Returns the first unit of the sid, or a random one when randomUnit is set, and null for an
    /// unknown sid or an empty inner dictionary. With onlyUnlocked, units whose Replace is missing
    /// or blocked are dropped, and null is returned if none remain. Units in open zones of the
    /// current island are then preferred, but the whole candidate set is kept if none qualify.
    /// </summary>
    public Unit FindBySid(int sid, bool randomUnit = false, bool onlyUnlocked = false)
    {
        if (sidsAndUnits.ContainsKey(sid) && sidsAndUnits.Count > 0)
        {
            int elementNumberInDictionary = 0;

            Dictionary<int, Unit> goodBuildings = new Dictionary<int, Unit>();
            if (onlyUnlocked)
            {
                foreach (KeyValuePair<int, Unit> pair in sidsAndUnits[sid].Select(pair => new { pair, unitReplace = pair.Value.GetComponent<Replace>() }).Where(@t => @t.unitReplace != null && !@t.unitReplace.isBlocked).Select(@t => @t.pair))
                {
                    goodBuildings.Add(pair.Key, pair.Value);
                }
                if (goodBuildings.Count <= 0) return null;
            }
            // Candidates are still empty here only when onlyUnlocked was off, because an empty
            // filtered set has already returned null.
            if (goodBuildings.Count == 0)
            {
                if (sidsAndUnits[sid].Count > 0)
                    goodBuildings = sidsAndUnits[sid];
                else
                    return null;
            }
            Dictionary<int, Unit> onCurrentIsland = new Dictionary<int, Unit>();
            foreach (KeyValuePair<int, Unit> unit in goodBuildings)
            {
                // Each grid position is mapped to a zone id, and that id's string form is mapped
                // to map ids. The first map id decides whether the zone is open, and LINQ First
                // throws if the sequence is empty.
                string zoneIdString = Island.GetIsland().GetUnitZoneId(unit.Value.replace.positionInGrid).ToString();
                if(Island.GetIsland().IsOpenZone(Island.GetIsland().zoneManager.GetMapId(zoneIdString).First()))
                {
                    onCurrentIsland.Add(unit.Key, unit.Value);
                }
            }
            // Falls back to all candidates rather than returning null when none sit in an open
            // zone.
            if (onCurrentIsland.Count > 0)
            {
                goodBuildings = onCurrentIsland;
            }
            if (randomUnit)
            {
                // The int overload of Random.Range excludes the upper bound, so with 3 candidates
                // the index is 0, 1 or 2.
                elementNumberInDictionary = UnityEngine.Random.Range(0, goodBuildings.Count);
            }

            // The enumerator moves index plus one times: for index 2 it moves three times and
            // lands on the third entry in the dictionary's enumeration order.
            var i = goodBuildings.GetEnumerator();

            i.MoveNext();

            for (var k = 0; k < elementNumberInDictionary; k++)
            {
                i.MoveNext();
            }

            return i.Current.Value;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Direct two-key lookup that returns null if either key is absent.
    /// </summary>
    public Unit FindById(int sid, int replaceID)
    {
        if (sidsAndUnits.ContainsKey(sid) && sidsAndUnits[sid].ContainsKey(replaceID))
        {
            return sidsAndUnits[sid][replaceID];
        }
        return null;
    }

    /// <summary>
    /// Scans the sid buckets for the first one holding this Replace id. If several sids share an
    /// id, whichever bucket enumerates first wins.
    /// </summary>
    public Unit FindById(int replaceID)
    {
        Dictionary<int, Unit> units = sidsAndUnits.FirstOrDefault(sidPair => sidPair.Value.Any(replaceIDPair => replaceIDPair.Key == replaceID)).Value;
        if (units == null) return null;

        Unit tmp = units.FirstOrDefault(replaceIDPair => replaceIDPair.Key == replaceID).Value;

        return tmp;
    }

    public Unit FindOnIsland(int sid, Island island)
    {
        if (island != null)
        {
            string islandName = island.islandName;

            Unit unit = FindOnIsland(sid, islandName);

            return unit;
        }
        return null;
    }

    /// <summary>
    /// Returns the first unit of the sid whose Replace component belongs to the island with this
    /// name. Units without a Replace component are skipped.
    /// </summary>
    public Unit FindOnIsland(int sid, string islandName)
    {
        if (string.IsNullOrEmpty(islandName)) return null;
        if (sidsAndUnits.ContainsKey(sid))
        {
            Unit tmp = sidsAndUnits[sid].Select(pair => new { pair, unitReplace = pair.Value.GetComponent<Replace>() }).Where(@t => @t.unitReplace != null).Where(@t => @t.unitReplace.unitIsland.islandName == islandName).Select(@t => @t.pair.Value).FirstOrDefault();

            return tmp;
        }
        return null;
    }

    /// <summary>
    /// ToList builds a new list, so callers can change it without touching the index. An unknown
    /// sid gives null, not an empty list.
    /// </summary>
    public List<Unit> FindAllBySid(int sid)
    {
        if (sidsAndUnits.ContainsKey(sid))
        {
            List<Unit> tmp = sidsAndUnits[sid].Values.Select(u => u).ToList();

            return tmp;
        }
        return null;
    }

    /// <summary>
    /// Zero both for an unknown sid and for a sid whose units have all been removed.
    /// </summary>
    public int GetCount(int sid)
    {
        if (sidsAndUnits.ContainsKey(sid))
            return sidsAndUnits[sid].Count;
        return 0;
    }

    /// <summary>
    /// Compares exact runtime types, so units of subclasses of the given type are left out.
    /// </summary>
    public List<Unit> GetUnitsByType(Type type)
    {
        List<Unit> totalUnitsList = sidsAndUnits.SelectMany(keyValue => keyValue.Value, (keyValue, unit) => unit.Value).ToList();

        return totalUnitsList.Where(unit => unit.GetType() == type).ToList();
    }

    /// <summary>
    /// The sid is stored as a string on Unit and parsed here, so a non-numeric sid throws
    /// FormatException. Adding the same Replace id twice is ignored, and the first unit is kept.
    /// </summary>
    private void PushUnit(Unit unit, Replace unitReplace)
    {
        int sid = int.Parse(unit.sid);
        int replaceID = unitReplace.id;

        if (sidsAndUnits.ContainsKey(sid))
        {
            Dictionary<int, Unit> tempDictionary = sidsAndUnits[sid];

            if (!tempDictionary.ContainsKey(replaceID))
            {
                tempDictionary.Add(replaceID, unit);
            }

        }
        else
        {
            sidsAndUnits.Add(sid, new Dictionary<int,Unit>(1){{replaceID, unit}});
        }

    }

    /// <summary>
    /// Only the inner entry is removed; the outer sid entry stays even when it becomes empty.
    /// </summary>
    private void PopUnit(Unit unit, Replace unitReplace)
    {
        int sid = int.Parse(unit.sid);
        int replaceID = unitReplace.id;

        if (sidsAndUnits.ContainsKey(sid))
        {
            if (sidsAndUnits[sid].ContainsKey(replaceID))
            {
                sidsAndUnits[sid].Remove(replaceID);
            }
            else
            {
                Debug.LogError(ErrorText.OBJECT_IS_NULL);
            }

        }
        else
        {
            Debug.LogError(ErrorText.NOT_CONTAINS_SID);
        }
    }

    public void InvokedAllUnitsLoad()
    {
        // The 0.1 second delay goes through Invoke by method name, so AllUnitsLoad must keep this
        // exact name.
        Invoke("AllUnitsLoad", 0.1f);
    }

    private void AllUnitsLoad()
    {
        Debug.Log("AllUnitsLoad");
        if (InvokedOnAllUnitsLoad != null)
        {
            // Each handler runs separately, so an exception in one is reported to the server and
            // the remaining handlers still run.
            var subscribers = InvokedOnAllUnitsLoad.GetInvocationList();

            foreach (var subscriber in subscribers)
            {
                try
                {
                    subscriber.DynamicInvoke();
                }
                catch (Exception e)
                {
                    ActionsFromServer.SendErrorToServer(e);
                }
            }
            InvokedOnAllUnitsLoad = null;
        }
    }

    private Unit GetUnitComponent(GameObject unit)
    {
        Unit unitComponent = unit.GetComponent<Unit>();

        return unitComponent;
    }

    private static void OnAllBuildingsStartProduct()
    {
        // Copied to a local before the null check so an unsubscribe between the check and the call
        // cannot leave it null.
        var handler = AllBuildingsStartProduct;
        if (handler != null) handler();
    }

    public void AddBuilding()
    {
        buildingCount++;
    }

    /// <summary>
    /// Fires only at the call that makes the counts equal. With 4 buildings added, the fourth start
    /// fires the event, and later starts push the count past 4 without firing. With no buildings
    /// added, the count starts at 1 and never matches.
    /// </summary>
    public void BuildingStartProduct()
    {
        curBuildingStartProduct++;
        if (curBuildingStartProduct == buildingCount)
        {
            OnAllBuildingsStartProduct();
            Debug.LogError("AllBuildingsStartProduct");
        }
    }
}
