/*
 * Holds the player's item counts by sid, each stored XOR-masked in one of two dictionaries: one
 * for the treasure world and one for every other world state, with currencies always in the
 * latter. Every public add, take and check goes through the nested StockDictionary indexer, which
 * picks the dictionary from WorldManager's world state at the moment of the call. Adding fires
 * quest, achievement and add events and drives level-ups from the exp sid. Taking checks
 * availability first, then records statistics and hard-spend events. LoadStockData reads both user
 * and game JSON, so it needs both loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using LitJson;
using UnityEngine;

public class Stock
{
    public delegate void stockDelegate();
    /// <summary>
    /// Sids treated as currencies, filled by LoadSystemSids. IsCurrency and the indexer's world
    /// routing both read it.
    /// </summary>
    private static readonly List<int> systemSids = new List<int>();

    private static Stock _instance;

    /// <summary>
    /// Created on first access, and every later call returns the same object, so all callers share
    /// one stock.
    /// </summary>
    public static Stock instance
    {
        get
        {
            if (_instance == null)
                _instance = new Stock();

            return _instance;
        }
    }

    public static event stockDelegate OnStockUpdate;
    public static event stockDelegate OnGuestAction;

    public static event Action OnHardSpend;
    public static event Action<int> OnHardSpendWithCount;
    public event Action<StockAddEventArgs> StockAddEvent;
    private readonly StockDictionary sidAndCount = new StockDictionary();

    public int energyLimit { get; private set; }
    public Dictionary<int, int> tempSidAndCount;
    public int backPackValue;
    public int backPackLimit;
    public int freeGuestAction;

    public StockHelper helper = new StockHelper();

    public Stock()
    {
        energyLimit = 0;
    }

    public void LoadStockData()
    {
        LoadSystemSids();
        LoadStock();
    }

    public Dictionary<int, int> GetStock(bool encryptedStock = false)
    {
        return sidAndCount.GetStock(encryptedStock);
    }

    public Dictionary<int, int> GetStockByWorldState(WorldState state)
    {
        return sidAndCount.GetStockByWorldState(state);
    }

    /// <summary>
    /// Negative values are clamped to 0 and logged. Unlike Add, this fires no update, quest or add
    /// events.
    /// </summary>
    public void SetStockValue(int sid, int value)
    {
        if (value < 0)
        {
            value = 0;
            Debug.LogError("Strange value set to sid " + sid + " in STOCK");
        }

        sidAndCount[sid] = value;
    }

    /// <summary>
    /// Reading sid 249 through the indexer inserts a zero entry if it is absent.
    /// </summary>
    public bool CheckGuestAction()
    {
        return sidAndCount[249] > 0 || freeGuestAction > 0;
    }

    /// <summary>
    /// Free actions are used before stocked sid 249, and only the stocked path goes through Take
    /// and records a guestkick statistic. Listeners and the quest check fire in both cases.
    /// </summary>
    public void MakeGuestAction()
    {
        if (sidAndCount[249] <= 0 && freeGuestAction <= 0)
            return;

        if (freeGuestAction > 0)
            freeGuestAction--;
        else
            Take(249, 1, new StatData
            {
                StatType = StatisticType.actions,
                Controller = "user",
                Action = "guestkick"
            });

        if (OnGuestAction != null)
            OnGuestAction();

        QuestManager.instance.CheckAction("user", "guestkick", 440.ToString(), 1);
    }

    /// <summary>
    /// Always returns true, even for zero or negative counts, which AddToStock applies as given.
    /// </summary>
    public bool Add(int sid, int count = 1)
    {
        if (sid == Sid.Gem && count > 0)
            TopPanelBridge.UIPanel.GetPurchaseTip().ShowHint(count);

        AddToStock(sid, count);

        if (OnStockUpdate != null)
            OnStockUpdate();

        return true;
    }

    /// <summary>
    /// Each item is handled as in Add, but OnStockUpdate fires once after all items rather than per
    /// item.
    /// </summary>
    public bool AddAll(Dictionary<int, int> addSidCount)
    {
        foreach (var item in addSidCount)
        {
            if (item.Key == Sid.Gem && item.Value > 0)
                TopPanelBridge.UIPanel.GetPurchaseTip().ShowHint(item.Value);

            AddToStock(item.Key, item.Value);
        }

        if (OnStockUpdate != null)
            OnStockUpdate();

        return true;
    }

    /// <summary>
    /// Returns false and changes nothing if the count is not available. AddToStatistic may change
    /// the passed statData.
    /// </summary>
    public bool Take(int sid, int count = 1, StatData statData = null)
    {
        if (CheckMaterial(sid, count) == false)
            return false;

        RemoveFromStock(sid, count);

        if (sid == Sid.Gem && count > 0)
            TopPanelBridge.UIPanel.GetPurchaseTip().ShowHint(-count);

        if (OnStockUpdate != null)
            OnStockUpdate();

        AddToStatistic(sid, count, statData);

        return true;
    }

    /// <summary>
    /// All-or-nothing: CheckMaterial validates every entry before anything is removed. With
    /// needSlaves, worker sids are checked against free workers instead of stock, and
    /// WorkersModel.Worker entries are skipped during removal. For crafts, per-material statistics
    /// are skipped and a single entry of count 1 is recorded for the sid parsed from statData.Sid;
    /// for example, Sid "512" records one craft of 512.
    /// </summary>
    public bool TakeAll(Dictionary<int, int> removeSidCount, StatData statData = null, bool needSlaves = false)
    {
        if (CheckMaterial(removeSidCount, needSlaves) == false)
            return false;

        foreach (var item in removeSidCount)
        {
            var sid = item.Key;
            var count = item.Value;

            if (needSlaves && sid == WorkersModel.Worker)
                continue;

            RemoveFromStock(sid, count);

            if (sid == Sid.Gem && count > 0)
                TopPanelBridge.UIPanel.GetPurchaseTip().ShowHint(-count);
            if (statData == null || statData.Action != "crafts")
                AddToStatistic(sid, count, statData);
        }

        if (statData != null && statData.Action == "crafts")
            AddToStatistic(int.Parse(statData.Sid), 1, statData);

        if (OnStockUpdate != null)
            OnStockUpdate();

        return true;
    }

    public static bool IsCurrency(int sid)
    {
        return systemSids.Contains(sid);
    }

    /// <summary>
    /// A sid is visible only if it has a storage entry, is not a currency, and has an mtype that is
    /// neither 4 nor 6. A missing mtype counts as visible.
    /// </summary>
    public bool IsVisibleInStock(int sid)
    {
        if (!GameData.instance.jsonData["storage"].Keys.Contains(sid.ToString()))
            return false;
        if (IsCurrency(sid))
            return false;
        if (!GameData.instance.jsonData["storage"][sid.ToString()].Keys.Contains("mtype"))
            return true;

        var mtype = int.Parse(GameData.instance.jsonData["storage"][sid.ToString()]["mtype"].ToString());
        return mtype != 4 && mtype != 6;
    }

    /// <summary>
    /// ContainsKey admits currencies, so a currency passes whenever its count is positive, whatever
    /// the world.
    /// </summary>
    public bool CheckMaterial(int sid)
    {
        return sidAndCount.ContainsKey(sid) && sidAndCount[sid] > 0;
    }

    /// <summary>
    /// Uses &gt;=, so a count of 0 passes for any sid ContainsKey accepts, including a currency
    /// that was never stocked.
    /// </summary>
    public bool CheckMaterial(int sid, int count)
    {
        return sidAndCount.ContainsKey(sid) ? sidAndCount[sid] >= count : false;
    }

    /// <summary>
    /// Sid 2742 counts only its own free slaves. Every other sid gets the sum of free Worker and
    /// TempedWorker slaves.
    /// </summary>
    public static int GetSlavesCount(int sid)
    {
        if (sid == Sid.Professor)
            return WorkersController.Instance.mworkers.getFreeSlavesCount(Sid.Professor);

        return WorkersController.Instance.mworkers.getFreeSlavesCount(WorkersModel.Worker)
               + WorkersController.Instance.mworkers.getFreeSlavesCount(WorkersModel.TempedWorker);
    }

    /// <summary>
    /// Returns false at the first shortfall, and true for an empty dictionary. Example: need {5:3}
    /// with 5 stocked at 2 gives 2 &lt; 3, so false.
    /// </summary>
    public bool CheckMaterial(Dictionary<int, int> need, bool needSlaves = false)
    {
        foreach (var item in need)
        {
            var sid = item.Key;
            var count = item.Value;

            if (needSlaves && WorkersModel.CheckForWorker(sid))
            {
                var enough = GetSlavesCount(sid) >= count;
                if (!enough)
                    return false;
                continue;
            }

            if (sidAndCount.ContainsKey(sid))
            {
                if (sidAndCount[sid] < count)
                    return false;
            }
            else
                return false;
        }

        return true;
    }

    /// <summary>
    /// A non-currency sid that is absent gives 0 without being inserted.
    /// </summary>
    public int GetMaterialCount(int sid)
    {
        return sidAndCount.ContainsKey(sid) ? sidAndCount[sid] : 0;
    }

    /// <summary>
    /// The += reads and then writes through the indexer, so a missing sid starts from 0. Exp gains
    /// skip the quest and achievement checks.
    /// </summary>
    private void AddToStock(int sid, int count)
    {
        sidAndCount[sid] += count;

        if (sid == Sid.Exp)
        {
            // Repeats LevelUp while exp still reaches needExp, so one large gain can raise several
            // levels. The loop ends only once LevelUp changes needExp or the exp count.
            while (sidAndCount[Sid.Exp] >= User.instance.needExp)
                User.instance.LevelUp();
        }
        else
        {
            QuestManager.instance.CheckAction("stock", "add", sid.ToString(), count);
            AchivementManager.instance.CheckAction("stock", "add", sid, count);
        }

        ExecuteStockAddEvent(sid, count);
    }

    /// <summary>
    /// Empties only the main-world dictionary; treasure-world counts stay.
    /// </summary>
    public void ClearStock()
    {
        sidAndCount.Clear();
    }

    private void ExecuteStockAddEvent(int sid, int count)
    {
        if (StockAddEvent != null)
            StockAddEvent(new StockAddEventArgs {SID = sid, Count = count});
    }

    /// <summary>
    /// Returns early for sids the collector does not track, unless the action is crafts. A null
    /// statData is logged and ends the call, so sid 27 hard-spend events then do not fire. An
    /// objects stat is recorded once as objects, then switched to actions on the caller's object
    /// and recorded again, and switched back to objects afterwards. Non-craft actions get one more
    /// record with the last flag set.
    /// </summary>
    private static void AddToStatistic(int sid, int count, StatData statData)
    {
        if (!StatisticsCollector.NeedInStatistics(sid) && (statData == null || statData.Action != "crafts"))
            return;

        if (statData == null)
        {
            CustomLogger.DebugLogger.Error(null, "Статистика по затратам не была добавлена. SID материала не попавшего в статистику: " + sid, LogColor.debug, LogPriority.none);
            return;
        }

        var wasObjects = statData.StatType == StatisticType.objects;
        if (wasObjects)
        {
            StatisticsCollector.instance.AddToStat(statData, count, sid.ToString());
            statData.StatType = StatisticType.actions;
        }

        StatisticsCollector.instance.AddToStat(statData, count, sid.ToString());

        if (statData.Action != "crafts")
            StatisticsCollector.instance.AddToStat(statData, count, sid.ToString(), true);

        if (wasObjects)
            statData.StatType = StatisticType.objects;

        if (sid == Sid.Gem)
        {
            if (OnHardSpendWithCount != null)
                OnHardSpendWithCount(count);
            OnSpendGems();
        }
    }

    private static void OnSpendGems()
    {
        if (OnHardSpend != null)
            OnHardSpend();
    }

    /// <summary>
    /// Clamps at zero instead of going negative, then deletes zero entries so ContainsKey reports
    /// them absent. Example: 5 minus 8 clamps to 0 and the sid is removed.
    /// </summary>
    public void RemoveFromStock(int sid, int count)
    {
        sidAndCount[sid] = Mathf.Clamp(sidAndCount[sid] - count, 0, int.MaxValue);
        if (sidAndCount[sid] == 0)
            sidAndCount.Remove(sid);
    }

    /// <summary>
    /// Makes no availability check; each item is clamped at zero, and listeners are notified once.
    /// </summary>
    public void RemoveAllFromStock(Dictionary<int, int> items)
    {
        foreach (var stockItem in items)
            RemoveFromStock(stockItem.Key, stockItem.Value);
        if (OnStockUpdate != null)
            OnStockUpdate();
    }

    /// <summary>
    /// Switches the world state so the indexer routes each parse. Island stock goes into the
    /// treasure dictionary, skipped when visiting a friend's world, then the main stock goes into
    /// the main dictionary, and the previous state is restored. Errors are sent to the server
    /// rather than thrown.
    /// </summary>
    private void LoadStock()
    {
        try
        {
            var oldWorldState = WorldManager.instance.worldState;

            if (oldWorldState != WorldState.FRIEND_WORLD)
            {
                WorldManager.instance.worldState = WorldState.TREASURE_WORLD;
                if (SceneGameData.instance.UserJson.Keys.Contains("IslandStock"))
                {
                    JsonData IslandStockData = SceneGameData.instance.UserJson["IslandStock"];
                    ParseStockData(IslandStockData);
                }
            }

            WorldManager.instance.worldState = WorldState.MAIN_WORLD;
            JsonData StockData = SceneGameData.instance.JsonFile["stock"];
            ParseStockData(StockData);

            WorldManager.instance.worldState = oldWorldState;
        }
        catch (Exception e)
        {
            ActionsFromServer.SendErrorToServer(e);
        }
    }

    /// <summary>
    /// Overwrites counts by sid. A null node changes nothing, and a non-numeric key or value throws
    /// to LoadStock's handler.
    /// </summary>
    private void ParseStockData(JsonData stockData)
    {
        if (stockData == null) return;
        foreach (string key in stockData.Keys)
        {
            var sid = int.Parse(key);
            var count = int.Parse(stockData[key].ToString());
            sidAndCount[sid] = count;
        }
    }

    /// <summary>
    /// Reads the limit for the user's current level, so it must be called again after the level
    /// changes.
    /// </summary>
    public void RefreshEnergyLimit()
    {
        var level = User.instance.userLevel;
        var energy = int.Parse(GameData.instance.jsonData["levels"][level.ToString()]["energy"].ToString());
        energyLimit = energy;
    }

    /// <summary>
    /// Returns decoded counts for the current world only.
    /// </summary>
    public Dictionary<int, int> GetBuildings()
    {
        // 1. Имеются в наличии.
        // 2. Не является энергией
        // 3. Не является материалом из хранилища(в хранилище лежат книги и т.п. - их не показываем в книге строений)

        return sidAndCount.GetStock()
            .Where(stockItem => !IsCurrency(stockItem.Key) && GameData.instance.jsonData["storage"].Keys.Contains(stockItem.Key.ToString()))
            .Select(stockItem => new
            {
                stockItem,
                objectData = GameData.instance.jsonData["storage"][stockItem.Key.ToString()]
            })
            .Where(a => !a.objectData.Keys.Contains("type") || a.objectData["type"].ToString() != "Material")
            .Select(a => a.stockItem)
            .ToDictionary(
                stockItem => stockItem.Key,
                stockItem => stockItem.Value);
    }

    /// <summary>
    /// Compares against each subscriber in OnStockUpdate's invocation list. A null handler or no
    /// subscribers gives false.
    /// </summary>
    private static bool IsEventHandlerRegistered(stockDelegate searchDel)
    {
        return OnStockUpdate != null && searchDel != null && OnStockUpdate.GetInvocationList().Any(curDelegate => curDelegate == (Delegate)searchDel);
    }

    /// <summary>
    /// Every storage entry needs a type field, since it is read unconditionally. Calls append to
    /// the list without clearing it.
    /// </summary>
    public static void LoadSystemSids()
    {
        var storage = GameData.instance.jsonData["storage"];
        foreach (var key in storage.Keys)
        {
            if (storage[key]["type"].ToString() == "Techno")
            {
                systemSids.Add(int.Parse(key));
                continue;
            }

            if (!storage[key].Keys.Contains("mtype"))
                continue;

            var mtype = int.Parse(storage[key]["mtype"].ToString());

            if (mtype == 3) //virtual material
                systemSids.Add(int.Parse(key));
        }
    }

    /// <summary>
    /// Adds or removes the handler only when that changes the list, so repeated calls never
    /// subscribe a method twice.
    /// </summary>
    public void SubscribeMethod(bool subscribeNow, stockDelegate method)
    {
        if (subscribeNow)
        {
            if (!IsEventHandlerRegistered(method))
                OnStockUpdate += method;
        }
        else if (IsEventHandlerRegistered(method))
            OnStockUpdate -= method;
    }

    #region Nested type: StockDictionary

    /// <summary>
    /// Counts are stored XORed with a per-instance key from KeyGenerator, and XORing again on read
    /// restores them. For example, with key 3, the value 5 is stored as 6, and 6 ^ 3 gives back 5.
    /// </summary>
    private class StockDictionary
    {
        private readonly int XORKey;
        private readonly Dictionary<int, int> globalStock = new Dictionary<int, int>();
        private readonly Dictionary<int, int> localStock = new Dictionary<int, int>();

        public StockDictionary()
        {
            XORKey = KeyGenerator.GenerateXORKey();
        }

        /// <summary>
        /// Reading a missing sid inserts a masked zero and returns 0, so reads grow the
        /// dictionaries. In the treasure world non-currency sids use localStock; currencies and all
        /// other worlds use globalStock.
        /// </summary>
        public int this[int key]
        {
            get
            {
                if (WorldManager.instance.worldState == WorldState.TREASURE_WORLD && !IsCurrency(key))
                {
                    if (localStock.ContainsKey(key))
                        return localStock[key] ^ XORKey;
                    else
                    {
                        localStock.Add(key, 0 ^ XORKey);
                        return 0;
                    }
                }
                
                if (globalStock.ContainsKey(key))
                    return globalStock[key] ^ XORKey;
                else
                {
                    globalStock.Add(key, 0 ^ XORKey);
                    return 0;
                }
            }
            set
            {
                if (WorldManager.instance.worldState == WorldState.TREASURE_WORLD && !IsCurrency(key))
                {
                    if (localStock.ContainsKey(key))
                        localStock[key] = value ^ XORKey;
                    else
                        localStock.Add(key, value ^ XORKey);
                }
                else
                {
                    if (globalStock.ContainsKey(key))
                        globalStock[key] = value ^ XORKey;
                    else
                        globalStock.Add(key, value ^ XORKey);
                }
            }
        }

        /// <summary>
        /// With encryptedStock true this returns the live masked dictionary itself. Otherwise it
        /// returns a new decoded copy.
        /// </summary>
        public Dictionary<int, int> GetStock(bool encryptedStock = false)
        {
            var stock = WorldManager.instance.worldState == WorldState.TREASURE_WORLD ? localStock : globalStock;
            return encryptedStock ? stock : EncodeStock(stock);
        }

        public Dictionary<int, int> GetStockByWorldState(WorldState state)
        {
            var stock = state == WorldState.TREASURE_WORLD ? localStock : globalStock;
            return EncodeStock(stock);
        }

        /// <summary>
        /// XOR is its own inverse, so applying the key again turns the stored masked values into
        /// plain counts in a new dictionary.
        /// </summary>
        private Dictionary<int, int> EncodeStock(Dictionary<int, int> stock)
        {
            Dictionary<int, int> encodedStock = new Dictionary<int, int>();
            foreach (var item in stock)
            {
                int key = item.Key;
                int value = item.Value ^ XORKey;
                
                encodedStock.Add(key, value);
            }

            return encodedStock;
        }

        /// <summary>
        /// Currency sids always count as present, even when never stored, so callers go on to read
        /// them through the indexer and get 0.
        /// </summary>
        public bool ContainsKey(int key)
        {
            return (localStock.ContainsKey(key) && WorldManager.instance.worldState == WorldState.TREASURE_WORLD)
                   || (globalStock.ContainsKey(key) && WorldManager.instance.worldState != WorldState.TREASURE_WORLD)
                   || Stock.IsCurrency(key);
        }

        public void Clear()
        {
            globalStock.Clear();
        }

        /// <summary>
        /// Removes the sid from the current world's dictionary only.
        /// </summary>
        public void Remove(int key)
        {
            var stock = WorldManager.instance.worldState == WorldState.TREASURE_WORLD ? localStock : globalStock;
            stock.Remove(key);
        }
    }

    #endregion
}
