/*
 * Gathers gameplay counters into nested per-group dictionaries, saves them through PrefsManager,
 * uploads them as compressed requests, and also logs purchases and Facebook events. AddToStat
 * picks a group by StatisticType and walks a key path with MergeData, adding at the leaf; the
 * group fields point into statsList, so merges land in what PushToPlayerPrefs saves. statLog holds
 * day stamps; Initialization, run once after server time sync, either restores today's stats or
 * starts a new log. Uploads send one request per inner group, and the callback on each group's
 * last request clears storage and opens a fresh log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IAP;
using IAP.IAPSystem;
using IAPBridge = IAP.IAPSystem.IAPBridge;
using Facebook.Unity;
using MiniJSON;
using Newtonsoft.Json;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.Purchasing;

public class StatisticsCollector : MonoBehaviour
{
    /// <summary>
    /// Delay in seconds before TrySentDataInvoke starts the upload.
    /// </summary>
    private const float webRequestTIME = 1f;
    private static string PLATFORM = "Android";
    /// <summary>
    /// Root of the saved stats, keyed by group name ("crafts", "session", "costs", "advertising");
    /// the four group fields below point at its values.
    /// </summary>
    private Dictionary<string, object> statsList;
    private Dictionary<string, object> advertisingStat;
    private Dictionary<string, object> sessionStat;
    private Dictionary<string, object> craftsStat;
    private Dictionary<string, object> costsStat;
    /// <summary>
    /// Day stamps from UnixTime.GetTodayTime that label the collected stats; stored as a
    /// comma-separated string, e.g. [19000, 19001] becomes "19000,19001".
    /// </summary>
    private List<int> statLog;
    /// <summary>
    /// When set, TrySentDataInvoke still raises sendStatistics but schedules no upload.
    /// </summary>
    public bool dryRun;
    /// <summary>
    /// Depth index into the key path, shared by the recursive MergeData calls; each merge must
    /// start with it reset to 0.
    /// </summary>
    private int iterator;
    /// <summary>
    /// Guards against overlapping uploads: set when an upload is scheduled, and cleared on an early
    /// exit of TrySentDataWebRequest or by the upload callback.
    /// </summary>
    public bool sendStatistics;
    /// <summary>
    /// True while AddToStat changes the dictionaries, so TrySentDataWebRequest skips sending during
    /// that time.
    /// </summary>
    private bool isBusy;
    private List<IStatisticCollector> statisticCollectors;

    private static StatisticsCollector _instance;
    /// <summary>
    /// Found by a scene search on first access and cached; stays null if no StatisticsCollector
    /// exists.
    /// </summary>
    public static StatisticsCollector instance
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<StatisticsCollector>();
            return _instance;
        }
    }

    /// <summary>
    /// Builds a key path from a StatData and forwards it. A non-total path is [item id for objects,
    /// otherwise controller], then the action unless it is "crafts", then sid; for example
    /// controller "shop", action "buy", sid "wood" gives ["shop","buy","wood"]. With total set, the
    /// path is just [sid] and the type becomes total.
    /// </summary>
    public void AddToStat(StatData data, int count, string sid, bool total = false)
    {
        List<string> path = new List<string>();
        if (!total)
        {
            path.Add(data.StatType == StatisticType.objects ? data.Sid : data.Controller);
            if (data.Action != "crafts")
            {
                path.Add(data.Action);
            }
            path.Add(sid);
        }
        else
        {
            path.Add(sid);
        }

        // A zero count is treated as one occurrence; this writes back into the caller's StatData.
        if (data.CountStat == 0)
        {
            data.CountStat = 1;
        }

        var statType = !total ? data.StatType : StatisticType.total;
        AddToStat(statType, count, path, data.CountStat);
    }

    /// <summary>
    /// Adds value at the end of path in the group chosen by type, and for most types also adds
    /// count under a sibling "count" key. Example for actions with path ["shop","buy","wood"],
    /// value 5 and count 1: costs.actions.shop.buy.wood += 5, then the path becomes
    /// ["shop","buy","count"] and that leaf += 1.
    /// </summary>
    public void AddToStat(StatisticType type, int value, List<string> path, int count = 1)
    {
        isBusy = true;

        Dictionary<string, object> dict = null;
        string key = string.Empty;
        switch (type)
        {
            case StatisticType.total:
                key = "total";
                dict = costsStat;
                break;
            case StatisticType.objects:
                key = "objects";
                dict = costsStat;
                break;
            case StatisticType.actions:
                key = "actions";
                dict = costsStat;
                break;
            case StatisticType.session:
                key = "session";
                dict = sessionStat;
                break;
            case StatisticType.FB:
                key = "FB";
                dict = costsStat;
                break;
            case StatisticType.unityads:
                key = "unityads";
                dict = advertisingStat;
                break;
            case StatisticType.crafts:
                key = "crafts";
                dict = craftsStat;
                break;
        }

        // MergeData advances this shared index as it descends, so it is reset before every merge.
        iterator = 0;
        // A group missing from the restored stats leaves its field null; such calls record
        // nothing.
        if (dict == null)
        {
            isBusy = false;
            return;
        }
        if (!dict.ContainsKey(key))
        {
            dict = new Dictionary<string, object>();
            CreateNewStatLog(type);
        }

        // unityads records only the count, never the value.
        if (type != StatisticType.unityads)
        {
            dict[key] = MergeData(dict[key] as Dictionary<string, object>, value, path);
        }

        // crafts and total record only the value; the other types also count occurrences.
        if (type != StatisticType.crafts && type != StatisticType.total && type != StatisticType.unityads)
        {
            iterator = 0;
            // The last path element is swapped for "count" so the counter sits beside the value
            // leaf; id keeps the original so it can be restored.
            var id = path[path.Count - 1];
            path[path.Count - 1] = "count";
            dict[key] = MergeData(dict[key] as Dictionary<string, object>, count, path);

            // Objects also get a total across actions: dropping the action element turns
            // ["12","buy","wood"] into ["12","wood"] and then ["12","count"].
            if (type == StatisticType.objects)
            {
                path.RemoveAt(path.Count - 2);
                iterator = 0;
                path[path.Count - 1] = id;
                dict[key] = MergeData(dict[key] as Dictionary<string, object>, value, path);
                path[path.Count - 1] = "count";
                iterator = 0;
                dict[key] = MergeData(dict[key] as Dictionary<string, object>, count, path);
            }
        }

        if (type == StatisticType.unityads)
        {
            dict[key] = MergeData(dict[key] as Dictionary<string, object>, count, path);
        }
        // Every change is written to the prefs at once.
        PushToPlayerPrefs();
        isBusy = false;
    }

    /// <summary>
    /// Walks path recursively from index iterator, creating any missing intermediate dictionaries.
    /// At the last element it adds value to the stored number or inserts it. Leaves are read back
    /// through ToString and int.Parse, so they must hold integer text after JSON round-trips.
    /// </summary>
    private Dictionary<string, object> MergeData(Dictionary<string, object> node, int value, List<string> path)
    {
        // Every element before the last is a branch; the last one is the leaf.
        if (path.Count - 1 > iterator)
        {
            var key = path[iterator];
            if (!node.ContainsKey(key))
            {
                node.Add(path[iterator], new Dictionary<string, object>());
            }

            iterator++;
            node[key] = MergeData(node[key] as Dictionary<string, object>, value, path);
        }
        else
        {
            if (node.ContainsKey(path[iterator]))
            {
                int e = int.Parse((node[path[iterator]].ToString()));
                node[path[iterator]] = e + value;
            }
            else
            {
                node.Add(path[iterator], value);
            }
        }
        return node;
    }

    /// <summary>
    /// Restores statLog from the comma-separated prefs string. An empty string gives an empty list,
    /// and any non-integer piece makes int.Parse throw.
    /// </summary>
    private void ReadLog()
    {
        var lognumbers = PrefsManager.GetObj(PrefsTypes.StatisticsLog).ToString();
        statLog = new List<int>();
        if (lognumbers == string.Empty) return;

        string[] lognums = lognumbers.Split(',');
        foreach (var idstr in lognums)
        {
            statLog.Add(int.Parse(idstr));
        }
    }

    /// <summary>
    /// Raised on pause before saving, so listeners can add their pending stats first.
    /// </summary>
    public static event Action OnTakeStatistic = () => { };

    /// <summary>
    /// Collectors and the log are prepared before Initialization can fire from the server time
    /// sync.
    /// </summary>
    private void Awake()
    {
        if (statsList == null)
        {
            statsList = new Dictionary<string, object>();
        }

        PrepareCollectors();
        DontDestroyOnLoad(instance);
        ReadLog();
        UnixTime.instance.RunUnixTime();
        // Stats are restored or created only once server time exists, because logs are labelled by
        // its day stamp.
        UnixTime.OnServerTimeSync += Initialization;
        // Optional component; its saving starts only when it is present on the same object.
        var onlineStatistics = this.GetComponent<OnlineStatistics>();
        if (onlineStatistics)
        {
            onlineStatistics.StartSaveStatistics();
        }
    }

    private void PrepareCollectors()
    {
        statisticCollectors = new List<IStatisticCollector>()
        {
            new QuestStatisticCollector()
        };
        InitializeCollectors();
    }

    private void InitializeCollectors()
    {
        foreach (var statCollector in statisticCollectors)
        {
            statCollector.Initialize();
        }
    }

    /// <summary>
    /// Runs once, because it unsubscribes itself. If the newest log entry is today, it restores the
    /// saved stats; otherwise it appends today as a new entry with empty groups. An upload is
    /// attempted only when an older log existed.
    /// </summary>
    private void Initialization()
    {
        UnixTime.OnServerTimeSync -= Initialization;

        if (statLog.Count > 0)
        {
            // Proceed Collected Statistics
            if (statLog[statLog.Count - 1] == UnixTime.instance.GetTodayTime())
            {
                ReadFromPlayerPrefs(statLog[statLog.Count - 1]);
            }
            else
            {
                CreateNewStatLog();
            }

            if (!sendStatistics)
                TrySentDataInvoke();
        }
        else
        {
            CreateNewStatLog();
        }
    }

    /// <summary>
    /// Pausing raises OnTakeStatistic and saves; resuming waits for server time and then tries an
    /// upload.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        OnPauseForFB(pauseStatus);

        if (pauseStatus)
        {
            OnTakeStatistic();
            PushToPlayerPrefs();
        }
        else
        {
            StartCoroutine("WaitTime");
        }
    }

    /// <summary>
    /// Polls every 0.3 seconds until UnixTime reports that its time is available, then tries an
    /// upload.
    /// </summary>
    private IEnumerator WaitTime()
    {
        while (!UnixTime.instance.IsTimeGet)
        {
            yield return new WaitForSeconds(0.3f);
        }
        if (!sendStatistics)
            TrySentDataInvoke();
    }

    /// <summary>
    /// Returns at once if an upload is already pending. The flag stays raised until
    /// TrySentDataWebRequest exits early or the callback runs, so with dryRun set it stays raised
    /// and later calls do nothing.
    /// </summary>
    public void TrySentDataInvoke()
    {
        if (sendStatistics) return;
        sendStatistics = true;
        sendStatistics = true;
        if (!dryRun)
            Invoke("TrySentDataWebRequest", webRequestTIME); //а теперь отправка на стату, чтобы связь не грузило
    }

    /// <summary>
    /// Wraps one inner group as {logentry: {key: value}}, serializes it to JSON, gzips the UTF-8
    /// bytes and Base64-encodes them, then builds the POST fields with the action name, platform,
    /// device id and a paid flag.
    /// </summary>
    private static Dictionary<string, string> PackStatisticsToRequest(int logentry, KeyValuePair<string, object> statData, string actionName)
    {
        // containing dictionary - by logentry, containing dictionary - by action name, by stat data
        Dictionary<string, object> toTransits = new Dictionary<string, object>()
            {
                {
                    logentry.ToString(),
                    new Dictionary<string, object>()
                    {
                        {statData.Key, statData.Value}
                    }
                }
            };

        string postData = Json.Serialize(toTransits);
        byte[] fromC = System.Text.Encoding.UTF8.GetBytes(postData);
        var memory = new System.IO.MemoryStream();
        var gZipStream = new Unity.IO.Compression.GZipStream(memory, Unity.IO.Compression.CompressionMode.Compress);
        gZipStream.Write(fromC, 0, fromC.Length);
        gZipStream.Close();
        var compressedToGB64 = Convert.ToBase64String(memory.ToArray());
        memory.Close();

        // Swaps "+" and "/" for "-" and "_", the URL-safe Base64 alphabet; "=" padding is kept.
        compressedToGB64 = compressedToGB64.Replace("+", "-");
        compressedToGB64 = compressedToGB64.Replace("/", "_");

        string pay;

        // pay is "1" only when the vip pref holds 1; the cast throws if the stored object is not a
        // boxed int.
        if ((int)PrefsManager.GetObj(PrefsTypes.vip) == 1)
            pay = "1";
        else
            pay = "0";

        var packData = new Dictionary<string, string>()
            {
                { "ctr", "statistics" },
                { "act", actionName},
                { "platform", PLATFORM},
                { "uID", SystemInfo.deviceUniqueIdentifier},
                { "pay", pay},
                { "data", compressedToGB64}
            };
        return packData;
    }

    /// <summary>
    /// Sends the saved stats. With no internet, while AddToStat runs, or with an empty log, it
    /// clears sendStatistics so a later call can retry. Because of the break, the first statLog
    /// entry labels all the saved data; if the saved stats are empty or unreadable, nothing is sent
    /// and sendStatistics stays raised.
    /// </summary>
    public void TrySentDataWebRequest()
    {
        bool internet = NetworkManager.checkInternetQuick();

        if (!internet || isBusy || statLog.Count <= 0)
        {
            sendStatistics = false;
            return;
        }

        foreach (var logentry in statLog)
        {
            if (String.IsNullOrEmpty(PrefsManager.GetObj(PrefsTypes.CurStatLog).ToString()))
                continue;
            string header = PrefsManager.GetObj(PrefsTypes.CurStatLog).ToString();

            var deserializedDictionary = Json.Deserialize(header) as Dictionary<string, object>;

            if (deserializedDictionary == null) continue;

            // Each group value must be a dictionary, or the foreach cast throws.
            foreach (Dictionary<string, object> conceptDictionary in deserializedDictionary.Values)
            {
                // Each inner key, such as "total" or "crafts", must be a StatisticType name, since
                // Enum.Parse throws otherwise; GetStatName then maps it to the request action.
                var queueDataToSend = conceptDictionary
                    .Select(concreteStatData => new
                    {
                        concreteStatData,
                        statType = (StatisticType)Enum.Parse(typeof(StatisticType), concreteStatData.Key)
                    })
                    .Select(a => new { a, statName = GetStatName(a.statType) })
                    .Select(a => PackStatisticsToRequest(logentry, a.a.concreteStatData, a.statName))
                    .ToList();

                SendQueueToServer(queueDataToSend);
            }
            break;
        }
    }

    /// <summary>
    /// Posts each request, and only the last one, found by reference with Last(), carries
    /// SendStatisticsCallback. An empty queue sends nothing. Since this runs once per group, each
    /// group's last request gets its own callback.
    /// </summary>
    private void SendQueueToServer(List<Dictionary<string, string>> queueDataToSend)
    {
        foreach (var headerDataToSend in queueDataToSend)
        {
            if (queueDataToSend.Last() == headerDataToSend)
            {
                //last segment is different - here we add additional action
                WebRequestPost.StartSocketWebRequest(headerDataToSend, WebRequestPost.RouteType.STATISTICS,
                    SendStatisticsCallback);
            }
            else
            {
                WebRequestPost.StartSocketWebRequest(headerDataToSend, WebRequestPost.RouteType.STATISTICS, null);
            }
        }
    }

    /// <summary>
    /// Runs after a group's last request whatever the answer: an empty reply is only logged, then
    /// the stored log and stats are cleared and a new log for today is started in memory.
    /// </summary>
    private void SendStatisticsCallback(object result)
    {
        var webRequestFullResult = (WebRequestPost.WebRequestCallBackResult) result;

        if (String.IsNullOrEmpty(webRequestFullResult.ResultString))
        {
            Debug.LogWarning("Answer is empty!");
        }

        sendStatistics = false;
        PrefsManager.SetObj(PrefsTypes.StatisticsLog, "");
        PrefsManager.SetObj(PrefsTypes.CurStatLog, "");
        statLog.Clear();
        CreateNewStatLog();
    }

    /// <summary>
    /// total, actions and objects share the "costs" action; FB and any other type map to "none".
    /// </summary>
    private static string GetStatName(StatisticType statType)
    {
        switch (statType)
        {
            case StatisticType.total:
            case StatisticType.actions:
            case StatisticType.objects:
                return "costs";
            case StatisticType.session:
                return "sessions";
            case StatisticType.crafts:
                return "crafts";
            case StatisticType.unityads:
                return "advertising";
            default:
                return "none";
        }
    }

    /// <summary>
    /// Waits for a WebRequestResult to finish, then applies the same reset as the upload callback.
    /// </summary>
    private IEnumerator TrySentDataWebRequestCoro(WebRequestResult res)
    {
        while (!res.finish)
        {
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        }

        WebRequestPost_RequestComplete1(null, res);
    }

    private void WebRequestPost_RequestComplete1(System.Object sender, WebRequestResult e)
    {
        sendStatistics = false;
        PrefsManager.SetObj(PrefsTypes.StatisticsLog, "");
        PrefsManager.SetObj(PrefsTypes.CurStatLog, "");
        statLog.Clear();
        CreateNewStatLog();
    }

    /// <summary>
    /// Saves statLog joined with commas and statsList as JSON. Aggregate builds "19000,19001," and
    /// TrimEnd drops the trailing comma; an empty log saves "".
    /// </summary>
    private void PushToPlayerPrefs()
    {
        string strloglist = statLog.Aggregate(string.Empty, (current, s) => current + (s + ","));

        strloglist = strloglist.TrimEnd(',');
        PrefsManager.SetObj(PrefsTypes.StatisticsLog, strloglist);

        var strStatList = Json.Serialize(statsList);
        PrefsManager.SetObj(PrefsTypes.CurStatLog, strStatList);
    }

    /// <summary>
    /// Replaces statsList with the saved JSON. If the JSON can't be parsed or has none of the group
    /// keys, a new log is started. Otherwise each group field points into the restored root, and a
    /// missing group leaves its field null.
    /// </summary>
    private void ReadFromPlayerPrefs(int lognum)
    {
        var log = PrefsManager.GetObj(PrefsTypes.CurStatLog).ToString();

        statsList = new Dictionary<string, object>();
        statsList = Json.Deserialize(log) as Dictionary<string, object>;
        if (statsList == null || !statsList.ContainsKey("crafts") && !statsList.ContainsKey("advertising") &&
            !statsList.ContainsKey("costs") && !statsList.ContainsKey("session"))
        {
            CreateNewStatLog();
        }
        else
        {
            craftsStat = statsList.ContainsKey("crafts") ? statsList["crafts"] as Dictionary<string, object> : null;
            sessionStat = statsList.ContainsKey("session") ? statsList["session"] as Dictionary<string, object> : null;
            costsStat = statsList.ContainsKey("costs") ? statsList["costs"] as Dictionary<string, object> : null;
            advertisingStat = statsList.ContainsKey("advertising") ? statsList["advertising"] as Dictionary<string, object> : null;
        }
    }

    /// <summary>
    /// Posts one purchase record (editor flag, item data, localized price, currency, success, store
    /// id, platform) with the user id and level. Successful purchases are then also logged to
    /// Facebook. "sid" is filled from item.pos.
    /// </summary>
    public void SendOrderStatistics(PurchaseEventArgs e, IAPBridge.OrderData item, bool successfully)
    {
        var orderLog = new Dictionary<string, object>()
        {
            { "test", Convert.ToInt32(Application.isEditor).ToString() },
            { "type", item.type },
            { "pos", item.pos },
            { "sid", item.pos },
            { "cost", e.purchasedProduct.metadata.localizedPrice.ToString() },
            { "currency", e.purchasedProduct.metadata.isoCurrencyCode },
            { "status", Convert.ToInt32(successfully).ToString()},
            { "bonus", item.bonus },
            { "marketId", e.purchasedProduct.definition.storeSpecificId },
            { "platform", PLATFORM }
        };

        var postOrderLog =  JsonConvert.SerializeObject(orderLog);
        var data = new Dictionary<string, string>
        {
            {"ctr", "orders"},
            {"act", "set"},
            {"uID", User.instance.userID},
            {"level", User.instance.userLevel.ToString()},
            {"order", postOrderLog},
        };

        WebRequestPost.StartSocketWebRequest(data, WebRequestPost.RouteType.NULL, null);

        if (successfully)
        {
            FBstat_LogPurchase(e, item);
        }
    }

    /*////////CREATE NEW LOG////////*/

    private void CreateNewStatLog()
    {
        // Starts empty stats for all four groups and appends today's stamp to statLog; each call
        // appends, so repeated calls on one day add duplicate stamps.
        statsList = new Dictionary<string, object>();
        statLog.Add(UnixTime.instance.GetTodayTime());

        // Each group field is the same object stored in statsList, so later merges through the
        // field are saved by PushToPlayerPrefs.
        craftsStat = new Dictionary<string, object>()
        {
            {"crafts", new Dictionary<string,object>()}
        };
        if (!statsList.ContainsKey("crafts"))
        {
            statsList.Add("crafts", craftsStat);
        }

        sessionStat = new Dictionary<string, object>()
        {
            {"session", new Dictionary<string,object>()}
        };
        if (!statsList.ContainsKey("session"))
        {
            statsList.Add("session", sessionStat);
        }

        costsStat = new Dictionary<string, object>()
        {
            {"total", new Dictionary<string,object>()},
            {"actions", new Dictionary<string,object>()},
            {"objects", new Dictionary<string,object>()},
            {"FB", new Dictionary<string,object>()}
        };
        if (!statsList.ContainsKey("costs"))
        {
            statsList.Add("costs", costsStat);
        }

        advertisingStat = new Dictionary<string, object>()
        {
            {"unityads", new Dictionary<string,object>()}
        };
        if (!statsList.ContainsKey("advertising"))
        {
            statsList.Add("advertising", advertisingStat);
        }
    }

    /// <summary>
    /// Rebuilds only the group for type and keeps statsList, but still appends today's stamp, even
    /// for an unlisted type. The new group is added to statsList only when that group key is
    /// absent.
    /// </summary>
    private void CreateNewStatLog(StatisticType type)
    {
        if (statsList == null)
        {
            statsList = new Dictionary<string, object>();
        }
        statLog.Add(UnixTime.instance.GetTodayTime());

        switch (type)
        {
            case StatisticType.crafts:
                craftsStat = new Dictionary<string, object>()
                {
                    {"crafts", new Dictionary<string,object>()}
                };
                if (!statsList.ContainsKey("crafts"))
                {
                    statsList.Add("crafts", craftsStat);
                }
                break;
            case StatisticType.session:
                sessionStat = new Dictionary<string, object>()
                {
                    {"session", new Dictionary<string,object>()}
                };
                if (!statsList.ContainsKey("session"))
                {
                    statsList.Add("session", sessionStat);
                }
                break;
            case StatisticType.total:
            case StatisticType.actions:
            case StatisticType.objects:
            case StatisticType.FB:
                costsStat = new Dictionary<string, object>()
                {
                    {"total", new Dictionary<string,object>()},
                    {"actions", new Dictionary<string,object>()},
                    {"objects", new Dictionary<string,object>()},
                    {"FB", new Dictionary<string,object>()}
                };
                if (!statsList.ContainsKey("costs"))
                {
                    statsList.Add("costs", costsStat);
                }
                break;
            case StatisticType.unityads:
                advertisingStat = new Dictionary<string, object>()
                {
                    {"unityads", new Dictionary<string,object>()}
                };
                if (!statsList.ContainsKey("advertising"))
                {
                    statsList.Add("advertising", advertisingStat);
                }
                break;
            default:
                return;
        }
    }

    /*////ANALYTICS/////////*/

    public static string GetPlatform()
    {
        return PLATFORM;
    }

    /// <summary>
    /// Whitelist of object sids that are tracked; any other sid returns false.
    /// </summary>
    public static bool NeedInStatistics(int sid)
    {
        switch (sid)
        {
            case 26: //Хижина
            case 27: //Землянка
            case 28: //Шахтап
            case 121: //Шахтап
            case 124: //Шахтап
            case 34: //Плавильня
            case 150: //Наковальня
            case 156: //Костер
            case 249:
            case 440: //Сжигатель металлолома
            case 1159: //Копилка
            case 2776: //Click City shortcut
            case 3315: //Портал в темноту
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// On resume, sends an app-activation event; if the Facebook SDK isn't initialized yet, it
    /// initializes it first with activation as the callback.
    /// </summary>
    private static void OnPauseForFB(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            // Check the pauseStatus to see if we are in the foreground or background
            if (FB.IsInitialized)
            {
                // Signal an app activation App Event
                FB.ActivateApp();
            }
            else
            {
                // Initialize the FB SDK
                FB.Init(FB.ActivateApp);
            }
        }
    }
    private void SubscribeOnEventsForFacebook()
    {
    }

    /// <summary>
    /// Logs a purchase with its localized price and currency; a null purchaseData logs nothing.
    /// </summary>
    public void FBstat_LogPurchase(PurchaseEventArgs e, IAPBridge.OrderData purchaseData)
    {
        if (purchaseData == null)
            return;

        var eventParameters = new Dictionary<string, object>() {
            {"package_type",purchaseData.type},
            {"package_marketId",e.purchasedProduct.definition.storeSpecificId}
        };
        FB.LogPurchase(
                (float)e.purchasedProduct.metadata.localizedPrice,                  // Summ
                e.purchasedProduct.metadata.isoCurrencyCode,  // RUB or USD
                eventParameters                       // Advanced params
            );
    }
    /// <summary>
    /// The FBstat methods log standard Facebook app events with a level parameter; valueToSum is 1
    /// except for spent credits.
    /// </summary>
    public void FBstat_LevelAchived(string level)
    {
        var eventParameters = new Dictionary<string, object>() {
            {"current_level",level}
        };
        FB.LogAppEvent(
            "fb_mobile_level_achieved",
            valueToSum: 1,
            parameters: eventParameters
            );
    }
    public void FBstat_CompletedTutorial()
    {
        var eventParameters = new Dictionary<string, object>() {
            {"current_level",User.instance.userLevel}
        };
        FB.LogAppEvent(
            "fb_mobile_tutorial_completion",
            valueToSum: 1,
            parameters: eventParameters
            );
    }
    public void FBstat_CompletedRegistration()
    {
        var eventParameters = new Dictionary<string, object>() {
            {"current_level",User.instance.userLevel}
        };
        FB.LogAppEvent(
            "fb_mobile_complete_registration",
            valueToSum: 1,
            parameters: eventParameters
        );
    }
    /// <summary>
    /// valueToSum carries the gem amount, so Facebook totals add up the gems spent.
    /// </summary>
    public void FBstat_SpentCredits(int gemsAmount)
    {
        var eventParameters = new Dictionary<string, object>() {
            {"current_level",User.instance.userLevel},
            {"count",gemsAmount}
        };
        FB.LogAppEvent(
            "fb_mobile_spent_credits",
            valueToSum: gemsAmount,
            parameters: eventParameters
        );
    }
    public void FBstat_UnlockedAchievement(string achId)
    {
        var eventParameters = new Dictionary<string, object>() {
            {"current_level",User.instance.userLevel},
            {"achId",achId}
        };
        FB.LogAppEvent(
            "fb_mobile_achievement_unlocked",
            valueToSum: 1,
            parameters: eventParameters
        );
    }
}
