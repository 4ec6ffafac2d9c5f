/*
 * Tracks collectible material sets. Start groups every visible collection-type material from the
 * storage game data by its collection id, then seeds owned counts from the stock. Stock add events
 * keep adding to those counts while the component is enabled, and RemoveCollection spends one set.
 * Each change ends in UpdateMark, which recomputes how many full sets the player holds and sends
 * that number to the top panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CollectionManager : MonoBehaviour {
    private static CollectionManager _instance;

    public static CollectionManager instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<CollectionManager>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Sum of complete sets across all collections, as last sent to the top panel.
    /// </summary>
    private int collectionCount;

    /// <summary>
    /// Owned count per member material of one collection, keyed by material sid.
    /// </summary>
    private class CollectionHolder {
        private Dictionary<int, int> materialsSidAndCount;

        private int count;

        public CollectionHolder(int materialSid) {
            materialsSidAndCount = new Dictionary<int, int>();
            materialsSidAndCount.Add(materialSid, 0);
            count = 0;
        }

        public Dictionary<int, int> MaterialSidAndCount {
            get { return materialsSidAndCount; }
        }

        public void AddMaterial(int sid, int count) {
            if (materialsSidAndCount.ContainsKey(sid)) {
                materialsSidAndCount[sid] += count;
            } else {
                materialsSidAndCount.Add(sid, count);
            }
        }

        /// <summary>
        /// A collection counts only when it has at least five members; the result is the smallest
        /// member count, capped at 999. Example: counts 2, 3, 1, 4, 2 give 1, while a collection
        /// with four members gives 0 whatever its counts.
        /// </summary>
        public int GetCount() {
            if (materialsSidAndCount.Count < 5)
                return 0;

            return materialsSidAndCount.Select(pair => pair.Value).Concat(new[] {999}).Min();
        }

        public void RemoveCollection() {
            // Keys are copied first because writing values while enumerating the dictionary itself
            // would invalidate the enumerator. Each member loses one.
            var materialSidsKeys = new List<int>(materialsSidAndCount.Keys);
            foreach (var sid in materialSidsKeys) {
                materialsSidAndCount[sid]--;
            }
        }
    }

    /// <summary>
    /// Reverse lookup from material sid to its collection id, used to route stock changes.
    /// </summary>
    private Dictionary<int, int> collectionMaterials;
    private Dictionary<int, CollectionHolder> allCollections = new Dictionary<int, CollectionHolder>();

    private void Start() {
        collectionMaterials = new Dictionary<int, int>();
        var dataStorage = GameData.instance.jsonData["storage"];
        var i = 0;
        foreach (string mSID in dataStorage.Keys) {
            // i follows the position of mSID, so the indexed entry is the same one the key names.
            if (dataStorage[i]["type"].ToString() == "Material") {
                MaterialType type = (MaterialType) int.Parse(dataStorage[i]["mtype"].ToString());
                if (type == MaterialType.Collection && dataStorage[i]["visible"].ToString() == "1") {
                    var sid = int.Parse(mSID);
                    var collectionElementId = int.Parse(dataStorage[i]["collection"].ToString());
                    if (allCollections.ContainsKey(collectionElementId)) {
                        allCollections[collectionElementId].AddMaterial(sid, 0);
                    } else {
                        allCollections.Add(collectionElementId, new CollectionHolder(sid));
                    }

                    collectionMaterials.Add(sid, collectionElementId);
                }
            }

            i++;
        }

        var storageEnumerator = Stock.instance.GetStock(false).GetEnumerator();
        while (storageEnumerator.MoveNext()) {
            UpdateCollection(storageEnumerator.Current.Key, storageEnumerator.Current.Value);
        }

        UpdateMark();
    }

    /// <summary>
    /// Counts from stock events are added as deltas, not assigned.
    /// </summary>
    private void UpdateCollectionEvent(StockAddEventArgs item) {
        UpdateCollection(item.SID, item.Count);
        UpdateMark();
    }

    public void RemoveCollection(int sid) {
        // The argument is used as a key of allCollections, so it must be a collection id.
        allCollections[sid].RemoveCollection();
        UpdateMark();
    }

    public void UpdateMark() {
        collectionCount = allCollections.Sum(pair => pair.Value.GetCount());
        TopPanelBridge.UIPanel.CheckCollectionsCounter(collectionCount);
    }

    public List<int> GetSidsInCollection(int collectionElement) {
        var nameMarks = new List<int>();
        foreach (var pair in allCollections[collectionElement].MaterialSidAndCount) {
            nameMarks.Add(pair.Key);
        }

        return nameMarks;
    }

    private void UpdateCollection(int sid, int count) {
        // Materials outside any collection are ignored.
        if (collectionMaterials.ContainsKey(sid)) {
            var id = collectionMaterials[sid];
            allCollections[id].AddMaterial(sid, count);
        }
    }

    private void OnEnable() {
        Stock.instance.StockAddEvent += UpdateCollectionEvent;
    }

    private void OnDisable() {
        Stock.instance.StockAddEvent -= UpdateCollectionEvent;
    }
}
