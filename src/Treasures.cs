/*
 * Turns treasure definitions from the game's JSON data into rolled rewards and spawns matching
 * pickup objects in the world. FillAllDictionaries picks one treasure block and loads its parallel
 * item, count, probability and try arrays into four index-keyed dictionaries held as fields.
 * GetAll, GenerateOne and Generate each refill those fields first and then read them, so the
 * fields only ever hold the latest call's data. Generate also adds a random material and random
 * collection pieces, rolls each entry, and expands collection rewards into member sids.
 * InstantiateBonus and BankWindowDrop spawn pickups over time as coroutines.
 */
using System.Linq;
using UnityEngine;
using Core;
using System.Collections;
using System;
using System.Collections.Generic;
using CustomLogger;

public class Treasures : MonoBehaviour
{
    /// <summary>
    /// Lazily finds the scene's Treasures component and caches it; while none is found the search
    /// repeats on every access.
    /// </summary>
    public static Treasures instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<Treasures>();
            }
            return _instance;
        }

    }

    private static Treasures _instance;
    public GameObject bonusItem;

    public Dictionary<string, List<int>> collections = new Dictionary<string, List<int>>();
    LitJson.JsonData storageData;
    /// <summary>
    /// Parallel tables keyed 0..n-1: entry i is described by item[i] (sid), count[i] (amount),
    /// probability[i] (percent chance in Generate, relative weight in GenerateOne) and _try[i]
    /// (number of rolls).
    /// </summary>
    private Dictionary<int, int> item = new Dictionary<int, int>(),
        count = new Dictionary<int, int>(),
        probability = new Dictionary<int, int>(),
        _try = new Dictionary<int, int>();
    /// <summary>
    /// Number of random collection items Generate appends; parsed from "rcount" and clamped to at
    /// least zero.
    /// </summary>
    private int randomCollectibleCount;

    private LitJson.JsonData generateTreasure;
    private LitJson.JsonData additionalTreasure;

    /// <summary>
    /// Stays null until CollectionItems first builds it; after that it is reused for every later
    /// call.
    /// </summary>
    private Dictionary<int, int> collectionItems = null;

    /// <summary>
    /// Whether Generate merges additionalTreasure; FillAllDictionaries clears it when no extra
    /// block is found or when the guest branch is taken.
    /// </summary>
    private bool needAdditional = false;

    /// <summary>
    /// Caches the storage table that Generate and FindCollectionItems use for per-sid visibility
    /// and type, so Start must run before either of them.
    /// </summary>
    private void Start()
    {
        storageData = GameData.instance.jsonData["storage"];
    }

    /// <summary>
    /// Lists every entry with its count, ignoring probability and tries; item sids must be unique
    /// in the block, because Dictionary.Add throws on a duplicate key.
    /// </summary>
    public Dictionary<int, int> GetAll(string treasure)
    {
        Dictionary<int, int> newList = new Dictionary<int, int>();
        FillAllDictionaries(treasure, false);
        for (int i = 0; i < item.Count; i++)
        {
            newList.Add(item[i], count[i]);
        }
        return newList;
    }

    /// <summary>
    /// Built once on first access; values are member sids, keyed by position as FillDictionary
    /// assigns them.
    /// </summary>
    public Dictionary<int, int> CollectionItems
    {
        get
        {
            if (collectionItems == null)
            {
                collectionItems = new Dictionary<int, int>();
                FindCollectionItems();
            }

            return collectionItems;
        }
    }

    public enum TreasureType
    {
        SIMPLE,
        FRIEND,
        RESOURCE_REMOVE
    }

    /// <summary>
    /// In a friend world with needAdditional set, it uses treasure.guestkick, or default.guestkick
    /// if that lookup throws, and no extra block. RESOURCE_REMOVE uses treasure.remove with no
    /// fallback. Otherwise it uses treasure.kick with treasure.&lt;treasure&gt; as the extra block,
    /// or, if kick is absent, treasure.&lt;treasure&gt; as the main block and kick as the extra.
    /// The fallbacks rely on the lookup throwing when a key is missing. GetAll and GenerateOne pass
    /// false, so they never take the guest branch.
    /// </summary>
    private void FillAllDictionaries(string treasure, bool needAdditional, TreasureType treasureType = TreasureType.SIMPLE)
    {
        this.needAdditional = needAdditional;
        // Fresh dictionaries are required because FillDictionary appends after existing keys;
        // reusing the old ones would stack the previous call's entries.
        item = new Dictionary<int, int>();
        count = new Dictionary<int, int>();
        probability = new Dictionary<int, int>();
        _try = new Dictionary<int, int>();

        generateTreasure = GameData.instance.jsonData["treasures"];
        additionalTreasure = GameData.instance.jsonData["treasures"];
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD && needAdditional)
        {
            this.needAdditional = false;
            try
            {
                generateTreasure = generateTreasure[treasure]["guestkick"];
            }
            catch
            {
                generateTreasure = generateTreasure["default"]["guestkick"];
            }
        }
        else if (treasureType == TreasureType.RESOURCE_REMOVE)
        {
            generateTreasure = generateTreasure[treasure]["remove"];
        }
        else
        {
            try
            {
                generateTreasure = generateTreasure[treasure]["kick"];

                if (needAdditional)
                {
                    try
                    {
                        additionalTreasure = additionalTreasure[treasure][treasure];
                    }
                    catch
                    {
                        this.needAdditional = false;
                    }
                }
            }
            catch
            {
                generateTreasure = generateTreasure[treasure][treasure];
                if (needAdditional)
                {
                    try
                    {
                        additionalTreasure = additionalTreasure[treasure]["kick"];
                    }
                    catch
                    {
                        this.needAdditional = false;
                    }
                }
            }
        }
        // All four arrays must have the same length, since callers index every table with the same
        // i.
        item = FillDictionary(item, generateTreasure["item"]);
        count = FillDictionary(count, generateTreasure["count"]);
        probability = FillDictionary(probability, generateTreasure["probability"]);
        _try = FillDictionary(_try, generateTreasure["try"]);
        // Expects a numeric JSON value; negative values are clamped to zero on the next line.
        randomCollectibleCount = int.Parse(generateTreasure["rcount"].ToJson());
        randomCollectibleCount = randomCollectibleCount > 0 ? randomCollectibleCount : 0;
    }

    /// <summary>
    /// Weighted pick of exactly one entry. With weights 50, 30 and 20, max is 100; a roll of 65
    /// gives 65-50=15 and then 15-30=-15, so the second entry wins. If max is 0, the roll is 0, it
    /// never drops below zero, and the result is empty.
    /// </summary>
    public Dictionary<int, int> GenerateOne(string treasure, TreasureType treasureType = TreasureType.SIMPLE)
    {
        FillAllDictionaries(treasure, false, treasureType);

        Dictionary<int, int> newDict = new Dictionary<int, int>();
        int max = 0;
        // Summing over Keys matches the index loop below only because the keys run 0..n-1.
        foreach (int key in probability.Keys)
        {
            max += probability[key];
        }

        int roll = UnityEngine.Random.Range(0, max);
        for (int i = 0; i < item.Count; i++)
        {
            roll -= probability[i];
            if (roll < 0)
            {
                newDict.Add(item[i], count[i]);
                break;
            }
        }
        return newDict;
    }

    public Dictionary<int, int> Generate(string treasure, bool needAdditional = false, TreasureType treasureType = TreasureType.SIMPLE)
    {
        this.needAdditional = needAdditional;

        FillAllDictionaries(treasure, needAdditional, treasureType);

        // randomMaterial maps sid to amount. One key is chosen uniformly by position and appended
        // with a 100 percent chance and one try; for keys {5:10, 7:3} and rndCount 1 the entry is
        // sid 7 with amount 3. A block that is a plain 0, is empty, or has no entries is skipped.
        if (generateTreasure.Keys.Contains("randomMaterial"))
        {
            LitJson.JsonData rndMaterial = generateTreasure["randomMaterial"];

            if (!string.IsNullOrEmpty(rndMaterial.ToString()) && rndMaterial.ToString() != "0" && rndMaterial.Count > 0)
            {
                int rndCount = UnityEngine.Random.Range(0, rndMaterial.Count);
                int cnt = 0;
                foreach (string key in rndMaterial.Keys)
                {
                    if (cnt == rndCount)
                    {
                        // Appending at key Count keeps the four tables aligned at the same new
                        // index.
                        item.Add(item.Count, int.Parse(key.ToString()));
                        count.Add(count.Count, int.Parse(rndMaterial[key.ToString()].ToString()));
                        probability.Add(probability.Count, 100);
                        _try.Add(_try.Count, 1);
                        break;
                    }

                    cnt++;
                }
            }
        }

        // Each of the randomCollectibleCount draws is independent and with replacement, so the
        // same sid can be added more than once; its amounts are summed in the roll loop.
        if (randomCollectibleCount > 0 && CollectionItems.Count > 0)
        {
            for (int c = 0; c < randomCollectibleCount; c++)
            {
                int rndCount = UnityEngine.Random.Range(0, CollectionItems.Count);
                int cnt = 0;
                foreach (int sid in CollectionItems.Keys)
                {
                    if (cnt == rndCount)
                    {
                        item.Add(item.Count, int.Parse(CollectionItems[sid].ToString()));
                        count.Add(count.Count, 1);
                        probability.Add(probability.Count, 100);
                        _try.Add(_try.Count, 1);
                        break;
                    }

                    cnt++;
                }
            }
        }

        // Extra entries are appended after all the others and rolled the same way.
        if (this.needAdditional)
        {
            item = FillDictionary(item, additionalTreasure["item"]);
            count = FillDictionary(count, additionalTreasure["count"]);
            probability = FillDictionary(probability, additionalTreasure["probability"]);
            _try = FillDictionary(_try, additionalTreasure["try"]);
        }

        Dictionary<int, int> newDict = new Dictionary<int, int>();
        // Sids whose storage "visible" is "0" are skipped. Each of _try[i] attempts succeeds when
        // Random.Range(0,1000) is at most probability*10, so 30 succeeds on 301 of 1000 values and
        // 100 always succeeds. Successful amounts for the same sid accumulate.
        for (int i = 0; i < item.Count; i++)
        {
            if (storageData[item[i].ToString()]["visible"].ToString() == "0")
            {
                continue;
            }

            for (int j = 0; j < _try[i]; j++)
            {
                if (probability[i] * 10 < UnityEngine.Random.Range(0, 1000))
                {
                    continue;
                }

                if (newDict.ContainsKey(item[i]))
                {
                    newDict[item[i]] += count[i];
                }
                else
                {
                    newDict.Add(item[i], count[i]);
                }
            }
        }

        // The loop below changes newDict, so it iterates a copy; enumerating newDict itself while
        // changing it would throw.
        Dictionary<int, int> collectionDict = new Dictionary<int, int>(newDict);

        // Each visible reward whose storage type is "Collection" is replaced by that many single
        // pieces drawn at random from its member sids. For example, amount 3 with draws A, B, A
        // gives A:2 and B:1. The collection sid itself is then removed.
        foreach (KeyValuePair<int, int> pair in collectionDict.Where(pair
            => storageData[pair.Key.ToString()]["visible"].ToString() != "0")
            .Where(pair =>
            storageData[pair.Key.ToString()]["type"].ToString() == "Collection"))
        {
            for (int i = 0; i < pair.Value; i++)
            {
                List<int> collections = CollectionManager.instance.GetSidsInCollection(pair.Key);

                int sid = collections[UnityEngine.Random.Range(0, collections.Count)];
                if (newDict.ContainsKey(sid))
                {
                    newDict[sid]++;
                }
                else
                {
                    newDict.Add(sid, 1);
                }
            }
            newDict.Remove(pair.Key);
        }

        return newDict;
    }

    
    /// <summary>
    /// Appends data's elements at keys continuing from dict.Count and returns the same instance.
    /// With 3 existing entries and data [5, 8], the new keys are 3 and 4. Existing keys must be
    /// 0..Count-1 or Add may collide. Values are parsed from each element's JSON text.
    /// </summary>
    private Dictionary<int, int> FillDictionary(Dictionary<int, int> dict, LitJson.JsonData data)
    {
        int dictCount = dict.Count;
        for (int i = dictCount; i < data.Count + dictCount; i++)
        {
            dict.Add(i, int.Parse(data[i - dictCount].ToJson()));
        }
        return dict;
    }

    /// <summary>
    /// Coroutine that plays the collect sound once, then spawns pickups per sid one at a time. An
    /// amount of 1 or less spawns one pickup. The listed sids use log scaling: sid 26 with 500
    /// gives floor(ln 500)+1 = 7, and with 2000 gives min(2000, 76) = 76. Other sids use
    /// ceil(amount / CalculateDivider), so 30 gives 15.
    /// </summary>
    public IEnumerator InstantiateBonus(Dictionary<int, int> bonusSidCount, Vector3 position, bool showHUD = true)
    {
        SoundManager.Instance.PlaySingle("TreasureCollect");

        foreach (var pair in bonusSidCount)
        {
            int count;
            if (pair.Value <= 1)
            {
                count = 1;
            }
            else
            {
                switch (pair.Key)
                {
                    case 26:
                        if (pair.Value < 1000)
                            count = (int)Mathf.Floor(Mathf.Log(pair.Value)) + 1;
                        else
                            count = Mathf.Min(pair.Value, (int)(Mathf.Log(pair.Value) * 10));
                        break;
                    case 3643:
                        if (pair.Value < 15)
                            count = (int)Mathf.Floor(Mathf.Log(pair.Value)) + 1;
                        else
                            count = Mathf.Min(pair.Value, (int)(Mathf.Log(pair.Value) * 10));
                        break;
                    case 28:
                        count = Mathf.Min(pair.Value, (int)(Mathf.Log(pair.Value) * 2.5f));
                        break;
                    case 27:
                        count = Mathf.Min(pair.Value, (int)(Mathf.Log(pair.Value) * 7));
                        break;
                    case 29:
                        count = Mathf.Min(pair.Value, (int)(Mathf.Log(pair.Value) * 2.5f));
                        break;
                    default:
                        count = (int)Mathf.Ceil(pair.Value / CalculateDivider(pair.Value));
                        break;
                }
            }

            // Fewer than 5 pickups are spaced 0.1 s apart; otherwise the spacing is 1/count, so
            // one sid's burst takes about a second (20 pickups, 0.05 s each).
            float time = count < 5 ? 0.1f : 1f / count;

            GameObject parent_to_go = null;
            for (int i = 0; i < count; i++)
            {
                // Rotated about X by CameraControl.CAMERA_Z_ROTATION.
                GameObject go = Instantiate(bonusItem, position, Quaternion.Euler(new Vector3(CameraControl.CAMERA_Z_ROTATION, 0f, 0f)));
                BonusItemResource resourceComponent = go.GetComponent<BonusItemResource>();
                resourceComponent.sid = pair.Key;
                SpriteRenderer bonusItemSprite = resourceComponent.SpriteRenderer;
                bonusItemSprite.sortingLayerName = "OverUnits";
                bonusItemSprite.sortingOrder = 32000;
                // The last spawned pickup is kept so the "+amount" text can be attached to it; the
                // text shows the full amount, not the pickup count.
                parent_to_go = go;
                yield return new WaitForSeconds(time);
            }

            if (parent_to_go != null && showHUD)
                HUDText.CreateTextUnparent("+" + pair.Value, 32000, Vector3.zero, parent_to_go.transform);
        }
    }

    /// <summary>
    /// Maps an amount to a drop count through fixed bands; isExp uses tighter bands, so 600 gives 5
    /// normally and 12 for exp. A count of zero or below matches no band and also gives 12.
    /// </summary>
    public int FindDropCount(int Count, bool isExp = false)
    {
        int dropCount = 1;

        if (!isExp)
        {
            if (Count > 0 && Count <= 50)
                dropCount = 1;
            else if (Count > 50 && Count <= 100)
                dropCount = 2;
            else if (Count > 100 && Count <= 250)
                dropCount = 3;
            else if (Count > 250 && Count <= 750)
                dropCount = 5;
            else if (Count > 750 && Count <= 1500)
                dropCount = 7;
            else if (Count > 1500 && Count <= 3000)
                dropCount = 10;
            else
                dropCount = 12;
        }
        else
        {
            if (Count > 0 && Count <= 10)
                dropCount = 1;
            else if (Count > 10 && Count <= 25)
                dropCount = 2;
            else if (Count > 25 && Count <= 75)
                dropCount = 3;
            else if (Count > 75 && Count <= 125)
                dropCount = 5;
            else if (Count > 125 && Count <= 200)
                dropCount = 7;
            else if (Count > 200 && Count <= 300)
                dropCount = 10;
            else
                dropCount = 12;
        }
        return dropCount;

    }

    /// <summary>
    /// Divider for InstantiateBonus's default case; amounts of 5 or less, including zero and
    /// negatives, give 1, 30 gives 2, and above 80 gives 5. Callers divide an int by this float, so
    /// the division is fractional before rounding up.
    /// </summary>
    public float CalculateDivider(int count)
    {
        float divider;
        if (count <= 5)
        {
            divider = 1;
        }
        else if (count > 5 && count <= 10)
        {
            divider = 1.2f;
        }
        else if (count > 10 && count <= 21)
        {
            divider = 1.5f;
        }
        else if (count > 21 && count <= 40)
        {
            divider = 2f;
        }
        else if (count > 40 && count <= 80)
        {
            divider = 3f;
        }
        else
        {
            divider = 5f;
        }
        return divider;
    }

    
    /// <summary>
    /// Sizes 1 to 6 map to 10 to 50 pickups of one sid, spaced so each burst lasts about a second;
    /// any other size spawns nothing. Unlike InstantiateBonus, it uses PrefabsManager's prefab and
    /// the "OverCloud" sorting layer.
    /// </summary>
    public IEnumerator BankWindowDrop(int dropSize, int sid, Vector3 position)
    {
        int count = 0;
        switch (dropSize)
        {
            case 1:
                count = 10;
                break;
            case 2:
                count = 15;
                break;
            case 3:
                count = 20;
                break;
            case 4:
                count = 30;
                break;
            case 5:
                count = 40;
                break;
            case 6:
                count = 50;
                break;
            default:
                break;
        }
        float time;
        if (count < 5)
        {
            time = 0.1f;
        }
        else
        {
            time = 1f / count;
        }
        GameObject go;
        for (int i = 0; i < count; i++)
        {
            go = Instantiate(PrefabsManager.instance.bonusItemResource, position, Quaternion.Euler(new Vector3(CameraControl.CAMERA_Z_ROTATION, 0f, 0f)));
            go.GetComponent<BonusItemResource>().sid = sid;
            SpriteRenderer bonusItemSprite = go.GetComponent<SpriteRenderer>();
            bonusItemSprite.sortingLayerName = "OverCloud";
            bonusItemSprite.sortingOrder = 32000;
            yield return new WaitForSeconds(time);
        }
    }

    /// <summary>
    /// Creates an unparented host object whose FallingProduct takes over the dictionary and parent;
    /// GenerateAskanceObjects differs only in calling InitializationAskance.
    /// </summary>
    public void GenerateFallingObjects(Dictionary<int, int> dict, GameObject parent)
    {
        GameObject empty = new GameObject();
        empty.AddComponent<FallingProduct>();
        empty.GetComponent<FallingProduct>().InitializationFalling(dict, parent);
    }

    public void GenerateAskanceObjects(Dictionary<int, int> dict, GameObject parent)
    {
        GameObject empty = new GameObject();
        empty.AddComponent<FallingProduct>();
        empty.GetComponent<FallingProduct>().InitializationAskance(dict, parent);
    }

    /// <summary>
    /// For each sid in collectionIndex whose "visible" is exactly "1", appends its "items" array to
    /// collectionItems, so the values list every member sid across collections in order. A visible
    /// collection without "items" logs an error naming the sid and is skipped.
    /// </summary>
    private void FindCollectionItems()
    {
        foreach (string sid in GameData.instance.jsonData["collectionIndex"].Keys)
        {
            if (storageData[sid]["visible"].ToString() == "1")
            {
                if (storageData[sid].Keys.Contains("items"))
                {
                    collectionItems = FillDictionary(collectionItems, storageData[sid]["items"]);
                }
                else
                {
                    Debug.LogError("В админке вы не заполнили поле \"Вид\" в колекции: " + sid);
                }
            }
        }
    }
}
