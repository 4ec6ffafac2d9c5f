/*
 * Tracks which timed offers a player may see and keeps them in _offers, keyed as sid plus "_" plus
 * category, for the top panel's sales scroll. LoadActions starts a coroutine that waits for
 * ActionsFromServer. LoadPromo then rebuilds four per-category archives from the user save, and
 * UpdateOffers re-evaluates every definition in "actions", "sales", "bulks" and "bigsale". Each
 * pass either adds a qualifying entry to its archive and to _offers or removes it from both. The
 * Buy methods flag the archived item as bought, rerun UpdateOffers and raise static events, so
 * they rely on LoadPromo having filled the archives and cached definitions first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using TimeExtensions;

public class SalesManager : MonoBehaviour
{

    public List<string> sidsForBuildingActions;
    public String miraAction;
    public String winterAction;

    private static SalesManager _instance;

    /// <summary>
    /// Finds the component in the scene on first access and caches it; it returns null while none
    /// exists, and a destroyed instance compares equal to null in Unity, so it is looked up again.
    /// </summary>
    public static SalesManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(SalesManager)) as SalesManager;
            }
            return _instance;
        }
    }

    /// <summary>
    /// Scratch reference to the category being walked by UpdatePromo; it is only meaningful during
    /// that call.
    /// </summary>
    private JsonData _data;
    /// <summary>
    /// Category definitions cached by LoadPromo; BuyAction indexes _actions, so it must not run
    /// before LoadPromo.
    /// </summary>
    private JsonData _actions;
    private JsonData _bigsale;
    private JsonData _sales;
    private JsonData _bulks;

    /// <summary>
    /// Platform name set by LoadActions; it must match a key under an offer's "price" and its
    /// "social" value, otherwise HaveSocialPrice hides the offer.
    /// </summary>
    private string CurrentSocialNetwork;

    /// <summary>
    /// Each event starts with an empty handler, so raising it never hits a null delegate, even with
    /// no subscribers.
    /// </summary>
    public static event Action ActionBuyed = () =>
    {
        return;
    };
    public static event Action BigsaleBuyed = () =>
    {
        return;
    };
    public static event Action GemsBuyed = () =>
    {
        return;
    };
    public static event Action CoinsBuyed = () =>
    {
        return;
    };

    //creation from Promo
    public readonly Dictionary<string, SalesItem> _offers = new Dictionary<string, SalesItem>();
    /// <summary>
    /// Per-category archives keyed by bare sid; each entry holds the start time the offer's window
    /// is measured from and whether it was bought.
    /// </summary>
    public readonly Dictionary<string, SalesItem> _actionsArchive = new Dictionary<string, SalesItem>();
    public readonly Dictionary<string, SalesItem> _bigsaleArchive = new Dictionary<string, SalesItem>();
    public readonly Dictionary<string, SalesItem> _salesArchive = new Dictionary<string, SalesItem>();
    public readonly Dictionary<string, SalesItem> _bulksArchive = new Dictionary<string, SalesItem>();

    //any actions, promo
    public readonly Dictionary<string, SalesItem> actionsPromo = new Dictionary<string, SalesItem>();
    public readonly Dictionary<string, SalesItem> actionsUnique = new Dictionary<string, SalesItem>();
    public readonly Dictionary<string, SalesItem> actionsPremium = new Dictionary<string, SalesItem>();


    /// <summary>
    /// Reads the platform before the coroutine starts, because UpdatePromo filters every definition
    /// by it.
    /// </summary>
    public void LoadActions()
    {
        CurrentSocialNetwork = StatisticsCollector.GetPlatform();
        StartCoroutine("LoadActionsCoro");
    }

    private IEnumerator LoadActionsCoro()
    {
        // Polls once per frame until the server request reports ready; no offers are built before
        // that.
        ActionsFromServer.TryLoadActions(UpdateNewsManager.instance.maxTime, UpdateNewsManager.instance.UpdateId);
        while (!ActionsFromServer.IsReady)
        {
            yield return null;
        }

        // Hands the shared game JSON to ActionsFromServer before LoadPromo and UpdatePromo read
        // definitions from it.
        ActionsFromServer.GetActualActions(GameData.instance.jsonData);

        yield return new WaitForSeconds(1);
        if (IAPNative.Instance.GetProductLocalizedPriceString("20_actions") == null)
        {
            yield return null;
        }

        LoadPromo();
        UpdateOffers();
    }

    /// <summary>
    /// Only "actions" entries get a recalculated start: subtype "0" keeps the saved value, and any
    /// other subtype takes the definition's "time" field. Example: a sid with type "2" and time
    /// "1500" returns 1500 whatever was saved. A missing key or an unparsable number returns 0.
    /// Other categories return defaultStartTime unchanged.
    /// </summary>
    private static int CalculateStartTime(string type, string sid, int defaultStartTime)
    {
        var promoData = GameData.instance.jsonData[type];
        var startTime = defaultStartTime;
        if (type != "actions")
        {
            return startTime;
        }

        try
        {
            var actionType = promoData[sid]["type"].ToString();
            if (actionType == "0")
            {
                return startTime;
            }
            var delayAction = promoData[sid]["time"].ToString();
            {
                startTime = int.Parse(delayAction);
                return startTime;
            }
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>
    /// Copies saved offer records into the archive and drops those whose sid no longer has a
    /// definition; nothing is read when the category has no definitions. Saved entries need "type",
    /// "sid" and "buyed", while "startTime" defaults to 0.
    /// </summary>
    private void ReadSale(JsonData dataSave, JsonData dataApp, IDictionary<string, SalesItem> archive)
    {
        if (dataApp.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < dataSave.Count; i++)
        {
            var item = dataSave[i];
            var type = item["type"].ToString();
            var sid = item["sid"].ToString();
            if (!dataApp.Keys.Contains(sid))
            {
                continue;
            }

            var startTimeS = 0;
            if (item.Keys.Contains("startTime"))
            {
                startTimeS = Int32.Parse(item["startTime"].ToString());
            }
            int startTime = startTimeS;
            // Premium offers keep the saved start, so their countdown survives restarts;
            // StringToActionType needs a numeric "type" on the definition in every category.
            if (StringToActionType(dataApp[sid]["type"].ToString()) != ActionType.Premium)
            {
                startTime = CalculateStartTime(type, sid, startTimeS);
            }
            
            var data = new SalesItem(sid, startTime, bool.Parse(item["buyed"].ToString()), type);

            // A sid saved twice keeps its first record.
            if (!archive.ContainsKey(sid))
            {
                archive.Add(sid, data);
            }
        }
    }

    /// <summary>
    /// Save arrays and definition maps are paired by category name; the definitions cached here are
    /// reused later by BuyAction.
    /// </summary>
    private void LoadPromo()
    {
        JsonData actionsSave = SceneGameData.instance.UserJson["actions"];
        JsonData bigsaleSave = SceneGameData.instance.UserJson["bigsale"];
        JsonData salesSave = SceneGameData.instance.UserJson["sales"];
        JsonData bulksSave = SceneGameData.instance.UserJson["bulks"];

        _actions = GameData.instance.jsonData["actions"];
        _bigsale = GameData.instance.jsonData["bigsale"];
        _sales = GameData.instance.jsonData["sales"];
        _bulks = GameData.instance.jsonData["bulks"];

        ReadSale(actionsSave, _actions, _actionsArchive);
        ReadSale(bigsaleSave, _bigsale, _bigsaleArchive);
        ReadSale(salesSave, _sales, _salesArchive);
        ReadSale(bulksSave, _bulks, _bulksArchive);
    }


    /// <summary>
    /// Nothing changes while a friend's world is shown; otherwise each category is evaluated and
    /// the whole _offers map is handed to the sales scroll.
    /// </summary>
    public void UpdateOffers()
    {
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
        {
            return;
        }

        UpdatePromo("actions", _actionsArchive);
        UpdatePromo("sales", _salesArchive);
        UpdatePromo("bulks", _bulksArchive);
        UpdatePromo("bigsale", _bigsaleArchive);

        TopPanelBridge
            .UIPanel
            .GetSalesPresenter()
            .UpdateSalesScroll(_offers);
    }

    /// <summary>
    /// Decides, for every definition of a category, whether it belongs in the offers. Entries
    /// rejected by NeedSkipAction are left as they are; all others are either added or removed, so
    /// this pass also prunes offers whose window or unlock no longer holds.
    /// </summary>
    private void UpdatePromo(string type, IDictionary<string, SalesItem> promoArchive)
    {
        _data = GameData.instance.jsonData[type];
        if (_data.Count <= 0)
        {
            return;
        }

        foreach (var actionDataId in _data.Keys)
        {
            var actionData = _data[actionDataId];
            SalesItem salesItem = promoArchive.ContainsKey(actionDataId) ? promoArchive[actionDataId] : null;
            if (NeedSkipAction(salesItem, actionData, CurrentSocialNetwork, type))
            {
                continue;
            }
            
            int? questUnlockItem = GetUnlockData(actionData, "quest");
            int? levelUnlockItem = GetUnlockData(actionData, "level");
            ActionType actionType = GetActionType(actionData, type);
            int actionDurationTime = GetActionDuration(actionData);
            int timeNow = UnixTime.instance.GetNowTime();
            // Actions that are neither Unique nor Referal are timed from now, so a fresh archive
            // entry starts its countdown on first appearance; Unique, Referal and the other
            // categories use the definition's fixed "time".
            int actionTime = (type == "actions" && actionType != ActionType.Unique) ?
                timeNow : int.Parse(actionData["time"].ToString());
            if (actionType == ActionType.Referal)
            {
                actionTime = int.Parse(actionData["time"].ToString());
            }

            bool shouldAdd = false;
            switch (actionType)
            {
                case ActionType.Promo:
                case ActionType.Premium:
                    bool questIsDone = questUnlockItem != null && QuestManager.instance.openQuests.ContainsKey(questUnlockItem.ToString());
                    bool okLevel = levelUnlockItem != null &&
                        levelUnlockItem != null && User.instance.userLevel >= levelUnlockItem;

                    bool actionTimeNotPassed;
                    // Once archived, a Promo or Premium offer stays while its saved start plus
                    // duration is still ahead of now, even if the unlock checks would fail.
                    actionTimeNotPassed = promoArchive.ContainsKey(actionDataId) && actionDurationTime > timeNow - promoArchive[actionDataId].startTime;

                    // Otherwise it needs the level unlock with no quest set, the quest unlock with
                    // no level set, or both together.
                    if (actionTimeNotPassed ||
                        (questUnlockItem == null && okLevel ||
                        levelUnlockItem == null && questIsDone ||
                        okLevel && questIsDone))
                    {
                        shouldAdd = true;
                    }
                    break;
                case ActionType.Unique:
                case ActionType.Referal:
                case ActionType.Bigsale:
                case ActionType.Sales:
                case ActionType.Bulks: 
                    // Fixed-window types show only strictly between time and time plus duration,
                    // and only once the level unlock is reached. Example: time 1000, duration
                    // 3600, now 2000 gives 1000 < 2000 and 4600 > 2000, so it qualifies if the
                    // level check holds.
                    if (actionTime < timeNow && actionDurationTime > timeNow - actionTime)
                    {
                        if (levelUnlockItem != null && User.instance.userLevel >= levelUnlockItem)
                        {
                            shouldAdd = true;
                        }
                    }
                    break;
            }
            if (shouldAdd)
            {                
                TryAddAction(promoArchive, salesItem, actionDataId, actionTime, type);
            }
            else
            {
                // Removing also drops the archive record, so an offer that qualifies again later
                // gets a new, unbought item with a new start time.
                RemoveAction(promoArchive, actionDataId, type);
            }
        }
    }

    /// <summary>
    /// Archives a new item when none exists, then publishes it. Publishing is skipped when an
    /// archived "actions" item has already expired relative to startTime. It is also skipped when a
    /// non-actions definition has "enabled" set to anything but 1.
    /// </summary>
    private void TryAddAction(
        IDictionary<string, SalesItem> promoArchive, 
        SalesItem salesItem, 
        string actionId, 
        int startTime,
        string type)
    {
        var actionData = GameData.instance.jsonData[type][actionId];
        int actionDurationTime = GetActionDuration(actionData);

        if (salesItem == null)
        {
            salesItem = AddToPromoArchive(promoArchive, actionId, startTime, type);
        }
        else if (type == "actions")
        {
            // For timed actions startTime is now, so an archived action whose window has ended is
            // not shown again.
            if (startTime - promoArchive[actionId].startTime > actionDurationTime)
            {
                return;
            }
        }
        if (type != "actions" && actionData.Keys.Contains("enabled"))
        {
            if (int.Parse(actionData["enabled"].ToString()) != 1)
            {
                return;
            }
        }

        // actionsPromo collects every published "actions" offer whatever its subtype; entries are
        // only ever added to it.
        if (type == "actions" && !actionsPromo.ContainsKey(actionId))
        {
            actionsPromo.Add(actionId, salesItem);
        }
        AddToOffers(salesItem, actionId, type);
    }

    /// <summary>
    /// Clears both the archive entry and the composite-key offer; missing keys are ignored.
    /// </summary>
    private void RemoveAction(IDictionary<string, SalesItem> promoArchive, string actionId, string type)
    {
        if (promoArchive.ContainsKey(actionId))
        {
            promoArchive.Remove(actionId);
        }
        if (_offers.ContainsKey(actionId + "_" + type))
        {
            _offers.Remove(actionId + "_" + type);
        }
    }

    private static SalesItem AddToPromoArchive(
    IDictionary<string, SalesItem> promoArchive,
    string actionId,
    int startTime,
    string type
)
    {
        SalesItem item = new SalesItem(actionId, startTime, false, type);
        promoArchive.Add(actionId, item);
        return item;
    }

    /// <summary>
    /// Only a first insertion reaches the aggressive check, so an auto-opened window appears once
    /// each time the offer enters _offers.
    /// </summary>
    private void AddToOffers(SalesItem salesItem, string actionId, string type)
    {
        if (_offers.ContainsKey(actionId + "_" + type))
        {
            return;
        }
        _offers.Add(actionId + "_" + type, salesItem);
        CheckAgressiveAction(actionId, type);
    }

    /// <summary>
    /// Opens the offer's window automatically when its definition has "aggressive" equal to "1" and
    /// the window helper exists; any other value or a missing key does nothing.
    /// </summary>
    private void CheckAgressiveAction(string actionId, string openActionType)
    {
        JsonData data = GameData.instance.jsonData[openActionType];
        if (!data.Keys.Contains(actionId))
        {
            return;
        }

        string action = data[actionId].ToString();
        if (String.IsNullOrEmpty(action))
        {
            return;
        }

        JsonData curData = data[actionId];
        if (!curData.Keys.Contains("aggressive"))
        {
            return;
        }

        string agr =  curData["aggressive"].ToString();
        if(String.IsNullOrEmpty(agr) || agr != "1")
        {
            return;
        }
        
        if (WindowManager.instance.helper != null && !String.IsNullOrEmpty(actionId))
        {
            WindowManager.instance.helper.OpenActionWindow(actionId);
        }
    }

    private static int? GetUnlockData(JsonData saleData, string type)
    {
        return 1;
    }

    /// <summary>
    /// Only "actions" carry their own subtype; the other categories map to one fixed type each, and
    /// an unknown category name is treated as Promo.
    /// </summary>
    private ActionType GetActionType(JsonData saleData, string type)
    {
        ActionType actionType;
        switch (type)
        {
            case "actions":
                actionType = StringToActionType(saleData["type"].ToString());
                break;
            case "bigsale":
                actionType = ActionType.Bigsale;
                break;
            case "sales":
                actionType = ActionType.Sales;
                break;
            case "bulks":
                actionType = ActionType.Bulks;
                break;
            default:
                actionType = ActionType.Promo;
                break;
        }
        return actionType;
    }

    /// <summary>
    /// Reads "duration" as a non-negative whole number of hours, so a negative value throws; a
    /// converted value that is not positive becomes Int32.MaxValue.
    /// </summary>
    private static int GetActionDuration(JsonData saleData)
    {
        uint duration = uint.Parse(saleData["duration"].ToString());
        int timeTemp = ((int)duration).HoursToSeconds() > 0 ? ((int)duration).HoursToSeconds() : Int32.MaxValue;
        return timeTemp;
    }

    /// <summary>
    /// Casts the parsed number to ActionType without a range check; non-numeric text throws
    /// FormatException.
    /// </summary>
    public ActionType StringToActionType(string actionType)
    {
        int type = Int32.Parse(actionType);
        return (ActionType)type;
    }

    /// <summary>
    /// An "actions" entry is also skipped when it is bought and not repeatable, when one of its
    /// items is missing from storage, or when one of its zone items is already placed. Every
    /// category is skipped when it lacks a price for the platform, has not reached its start time,
    /// or is marked pay "1" for a user whose vip pref is positive.
    /// </summary>
    private static bool NeedSkipAction(SalesItem salesItem, JsonData saleData, string socialNetwork, string type)
    {
        if (type == "actions")
        {
            if (SaleBuyed(salesItem, saleData) ||
            !IsMaterialsExist(saleData) || IsZoneOpen(saleData))
            {
                return true;
            }
        }
        return !HaveSocialPrice(saleData, socialNetwork) ||
            !IsTimeToOpen(saleData) ||
            !OpenForNonPremiumUser(saleData);
    }

    /// <summary>
    /// True only for a bought item whose definition has no "more" key or has "more" equal to "0";
    /// any other "more" value lets it be offered again.
    /// </summary>
    private static bool SaleBuyed(SalesItem salesItem, JsonData saleData)
    {
        if (salesItem == null || !salesItem.buyed)
        {
            return false;
        }

        return !saleData.Keys.Contains("more") || saleData["more"].ToString() == "0";
    }

    /// <summary>
    /// Example with platform "Android": a "price" map without an "Android" key fails; with no
    /// "price" key the check falls to "social", which must be absent or exactly "Android".
    /// </summary>
    private static bool HaveSocialPrice(JsonData saleData, string socialNetwork)
    {
        if (saleData.Keys.Contains("price") && !saleData["price"].Keys.Contains(socialNetwork))
        {
            return false;
        }
        return !saleData.Keys.Contains("social") || saleData["social"].ToString().Equals(socialNetwork);
    }

    /// <summary>
    /// A missing or empty "time" never opens; otherwise the entry opens once the current Unix time
    /// reaches it.
    /// </summary>
    private static bool IsTimeToOpen(JsonData saleData)
    {
        if (!saleData.Keys.Contains("time") || string.IsNullOrEmpty(saleData["time"].ToString()))
        {
            return false;
        }
        return UnixTime.instance.GetNowTime() >= int.Parse(saleData["time"].ToString());
    }


    /// <summary>
    /// Entries with "pay" equal to "1" are hidden while the vip pref is above 0; all other entries
    /// pass.
    /// </summary>
    private static bool OpenForNonPremiumUser(JsonData saleData)
    {
        if (!saleData.Keys.Contains("pay"))
        {
            return true;
        }
        return ((int)SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.vip)) <= 0 || saleData["pay"].ToString() != "1";
    }

    /// <summary>
    /// True when every key under "items" is also a key of "storage"; an empty "items" map passes.
    /// </summary>
    private static bool IsMaterialsExist(JsonData saleData)
    {
        var items = (from string key in saleData["items"].Keys select key);
        return
            !
                items.Except(
                    from string key in GameData.instance.jsonData["storage"].Keys select key
                    ).Any();
    }

    /// <summary>
    /// Looks at the offer's items that are storage entries of type "Zones" and reports whether any
    /// of them already exists in the world's zone data.
    /// </summary>
    private static bool IsZoneOpen(JsonData saleData)
    {
        var commonItems = (from string key in GameData.instance.jsonData["storage"].Keys select key)
            .Intersect(from string key in saleData["items"].Keys select key);
        var zonesIds = commonItems.Where(sid =>
                GameData.instance.jsonData["storage"][sid]["type"].ToString() == "Zones");
        var haveItemInZone = zonesIds.Any(sid => WorldManager.instance.zonesData.ContainsKey(sid));
        return haveItemInZone;
    }


    /// <summary>
    /// With no "more" key nothing happens and no event fires. "more" equal to "0" marks the
    /// archived item bought and drops its offer, and it throws if that sid is not archived. Any
    /// other value leaves the offer in place but still refreshes and raises ActionBuyed.
    /// </summary>
    public void BuyAction(string saleId)
    {
        if (!_actions[saleId].Keys.Contains("more"))
        {
            return;
        }

        string more = _actions[saleId]["more"].ToString();
        if (more == "0")
        {
            _actionsArchive[saleId].buyed = true;
            _offers.Remove(saleId + "_" + _actionsArchive[saleId].type);
        }


        UpdateOffers();
        OnActionBuyed();
    }

    private static void OnActionBuyed()
    {
        ActionBuyed();
    }

    /// <summary>
    /// Marks the archived sale bought and refreshes; the sid must be archived or the indexer
    /// throws. No event is raised.
    /// </summary>
    public void BuySale(string saleId)
    {
        _salesArchive[saleId].buyed = true;
        UpdateOffers();
    }

    /// <summary>
    /// Same as BuySale, but it also raises BigsaleBuyed after the refresh.
    /// </summary>
    public void BuyBigsale(string saleId)
    {
        _bigsaleArchive[saleId].buyed = true;
        UpdateOffers();
        OnBigsaleBuyed();
    }

    private static void OnBigsaleBuyed()
    {
        BigsaleBuyed();
    }

    /// <summary>
    /// Bulk counterpart of BuySale, with no event.
    /// </summary>
    public void BuyBulk(string saleId)
    {

        _bulksArchive[saleId].buyed = true;
        UpdateOffers();
    }

    /// <summary>
    /// Only raises GemsBuyed; nothing is stored here.
    /// </summary>
    public void BuyGems()
    {
        OnGemsBuyed();
    }

    private static void OnGemsBuyed()
    {
        GemsBuyed();
    }

    public void BuyCoins()
    {
        OnCoinsBuyed();
    }

    private static void OnCoinsBuyed()
    {
        CoinsBuyed();
    }
}
