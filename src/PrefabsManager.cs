/*
 * Keeps loaded unit and territory prefabs in two dictionaries keyed by sid string, plus
 * inspector-assigned prefabs for UI pieces. TryLoadUnit calls its callback at once when a unit is
 * already cached. Otherwise it starts a coroutine that waits for
 * AssetBundleLoader.AddToPrefabsManager and then calls back. GetUIDropPrefab selects a UI drop
 * prefab by the concrete type of its IUIDropItem component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using UnityEngine;

public class PrefabsManager : MonoBehaviour
{
    private static PrefabsManager _instance;

    /// <summary>
    /// Found lazily with FindObjectOfType and cached; it is null while no PrefabsManager is in the
    /// scene.
    /// </summary>
    public static PrefabsManager instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<PrefabsManager>();
            return _instance;
        }
    }

    [SerializeField]
    private List<GameObject> UIDropPrefabs;

    [Header("Frefabs for units")] 

    public GameObject cell;

    public GameObject bonusItem;
    public GameObject bonusItemResource;

    public GameObject feedSample;
    public GameObject foodPlantSample;
    public GameObject materialSample;
    public GameObject materialSampleQueue;
    public GameObject dailyQuestSample;
    public GameObject progressBarSample;
    public GameObject notificationSample;
    public GameObject itemsLoss;
    public GameObject constructConfirm;

    [HideInInspector]
    public bool prefabOnLoad;
    [HideInInspector]
    public bool canLoadPrefab = true;

    private readonly Dictionary<string, GameObject> units = new Dictionary<string, GameObject>();
    private readonly Dictionary<string, GameObject> territories = new Dictionary<string, GameObject>();

    /// <summary>
    /// For an unknown sid, logs an error and returns null instead of throwing.
    /// </summary>
    public GameObject GetTerritory(string sid)
    {
        if (territories.ContainsKey(sid))
        {
            return territories[sid];
        }
        DebugLogger.Error(this, "Can't find territory " + sid);
        return null;
    }

    public GameObject GetUnit(string sid)
    {
        if (units.ContainsKey(sid))
        {
            return units[sid];
        }
        else
            DebugLogger.Error(this, "Can't find unit " + sid);

        return null;
    }

    /// <summary>
    /// The first registration wins; a later add with the same sid is ignored and the earlier prefab
    /// is kept.
    /// </summary>
    public void AddUnit(string unitSid, GameObject go)
    {
        if(!units.ContainsKey(unitSid))
        {
            units.Add(unitSid, go);
        }
    }

    /// <summary>
    /// Same first-wins rule as AddUnit.
    /// </summary>
    public void AddTerritory(string territorySid, GameObject go)
    {
        if (!territories.ContainsKey(territorySid))
        {
            territories.Add(territorySid, go);
        }
    }

    public bool ContainsUnit(string unitSid)
    {
        return units.ContainsKey(unitSid);
    }

    public bool ContainsTerritory(string territorySid)
    {
        return territories.ContainsKey(territorySid);
    }

    public delegate void GetUnitDelegate();

    /// <summary>
    /// A null callback returns before any loading starts.
    /// </summary>
    public void TryLoadUnit(string unitSid, GetUnitDelegate getUnitCallback)
    {
        if (getUnitCallback == null)
            return;

        if(units.ContainsKey(unitSid))
        {
            getUnitCallback();
            return;
        }

        StartCoroutine(LoadUnit(unitSid, getUnitCallback));
    }

    /// <summary>
    /// The sid must parse as an int, because int.Parse turns it into the callback's id and throws
    /// otherwise; for example, sid "42" gives 42.
    /// </summary>
    public void TryLoadUnit(string unitSid, Vector2 positionInGrid, Action<int, Vector2> getUnitCallback)
    {
        if (getUnitCallback == null)
            return;

        if (units.ContainsKey(unitSid))
        {
            getUnitCallback(int.Parse(unitSid), positionInGrid);
            return;
        }

        StartCoroutine(LoadUnit(unitSid, positionInGrid, getUnitCallback));
    }

    /// <summary>
    /// Waits for the asset bundle loader coroutine to finish, then calls back with the parsed id
    /// and the original grid position.
    /// </summary>
    private IEnumerator LoadUnit(string unitSid, Vector2 positionInGrid, Action<int, Vector2> getUnitCallback)
    {
        yield return StartCoroutine(AssetBundleLoader.instance.AddToPrefabsManager(unitSid, true));
        getUnitCallback(int.Parse(unitSid), positionInGrid);
    }

    private IEnumerator LoadUnit(string unitSid, GetUnitDelegate getUnitCallback)
    {
        yield return StartCoroutine(AssetBundleLoader.instance.AddToPrefabsManager(unitSid, true));
        getUnitCallback();
    }

    /// <summary>
    /// Returns the first prefab whose IUIDropItem component is an ItemType. Prefabs without that
    /// component give null from GetComponent and never match, and null is returned when nothing
    /// matches.
    /// </summary>
    public GameObject GetUIDropPrefab<ItemType>() where ItemType : IUIDropItem
    {
        var prefab = UIDropPrefabs.FirstOrDefault(itemObject => itemObject.GetComponent<IUIDropItem>() is ItemType);
        return prefab;
    }
}
