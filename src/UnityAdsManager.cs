/*
 * Runs rewarded video ads. It loads limits and reward lists from a resource asset, restores
 * per-user progress from the user JSON, and starts the ad service, retrying until an ad is ready.
 * IsCanShowAds sets the canShow flag from a per-session count, a cooldown, a daily count and the
 * player level, and mirrors the flag onto the top panel icon. ShowWindow offers a reward preview
 * and ShowAds plays the video. On a finished view, HandleShowResult grants a treasure through
 * OpenGiftWindow, which raises the counters and rechecks the limits. All of these read and write
 * the shared save object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsManager : MonoBehaviour
{
    public const string androidGameId = "ANDROID_GAME_ID_PLACEHOLDER";
    public const string iosGameId = "IOS_GAME_ID_PLACEHOLDER";	
    public string currentGameId;
    [SerializeField]
    private bool enableTestMode = false;

    public string videoType;
    /// <summary>
    /// Held from ShowAds until HandleShowResult and then cleared, so each caller is notified for
    /// one video only.
    /// </summary>
    public CallBackMethod callBackMethod;

    [SerializeField]
    private UnityAdsSaveData save;
    private UnityAdsDataScriptableObject data;

    /// <summary>
    /// Daily cap, compared against save.dailyVideoCount.
    /// </summary>
    public const int maxDayliVidoCount = 25;

    [SerializeField]
    private UILabel iconTimer;

    /// <summary>
    /// Only IsCanShowAds changes this flag.
    /// </summary>
    private bool canShow = false;

    public bool isCanShow
    {
        get
        {
            return canShow;
        }
    }

    /// <summary>
    /// Minimum user level before ads can become available.
    /// </summary>
    public const int startLevel = 5;

    [HideInInspector]
    public int lastEnergyAdsShowTime;
    
    /// <summary>
    /// Leaves -1 when the user JSON has no EnergyAdsTimer entry. A stored value that is not numeric
    /// throws FormatException.
    /// </summary>
    public void GetLastEnergyAdsShowTimeFromPrefs()
    {        
        lastEnergyAdsShowTime = -1;

        if (SceneGameData.instance.UserJson.Keys.Contains("EnergyAdsTimer"))
        {
            string buff = SceneGameData.instance.UserJson["EnergyAdsTimer"].ToString();
            lastEnergyAdsShowTime = int.Parse(buff);
        }        
    }

    public delegate void CallBackMethod(bool succes);

    private static UnityAdsManager _instance;
    /// <summary>
    /// Resolved lazily by searching the scene and cached once found.
    /// </summary>
    public static UnityAdsManager Instance
    {
        get
        {
            if (_instance == null)
            {

                _instance = FindObjectOfType<UnityAdsManager>();
            }
            return _instance;
        }
    }

    void Start()
    {
        Initialization();
    }

    public void Initialization()
    {
        // LoadData runs first, so the save exists even in treasure-island or friend worlds, where
        // ad setup is then skipped.
        LoadData();
        if (WorldManager.instance.IsTreasureIslandWorld || WorldManager.instance.IsFriendWorld) return;

        string gameId = null;

        gameId = androidGameId;


        // The branches below read isInitialized after this call, so the retry coroutine starts
        // only while it still reports false.
        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize(gameId);
        }

        if (string.IsNullOrEmpty(gameId))
        {
            Debug.LogError("Failed to initialize Unity Ads. Game ID is null or empty.");
        }
        else if (!Advertisement.isSupported)
        {
            Debug.Log(Advertisement.version);
            Debug.LogWarning("Unable to initialize Unity Ads. Platform not supported.");
        }
        else if (Advertisement.isInitialized)
        {
            Debug.Log("Unity Ads is already initialized.");
        }
        else
        {
            Debug.Log(string.Format("Initialize Unity Ads using Game ID {0} with Test Mode {1}.",
                gameId, enableTestMode ? "enabled" : "disabled"));
            StartCoroutine(StartShow(gameId));
        }
        
        GetLastEnergyAdsShowTimeFromPrefs();        
        StartCoroutine(CheckAds());
    }

    /// <summary>
    /// Stored progress is used only when its ID matches the asset's ID. Otherwise, or when the
    /// UnityAds entry is missing or empty, a fresh save is built. Every listed field must be
    /// present and numeric, or parsing throws.
    /// </summary>
    private void LoadData()
    {
        data = Resources.Load("ScriptableObjects/DataContainers/UnityAdsDataScriptableObject", typeof(UnityAdsDataScriptableObject)) as UnityAdsDataScriptableObject;

        if (data == null)
        {
            Debug.LogError("UnityAdsData is null");
            return;
        }

        LitJson.JsonData jsonSave = SceneGameData.instance.UserJson;

        if (CheckSaveValid(jsonSave))
        {
            save = new UnityAdsSaveData();
            jsonSave = jsonSave["UnityAds"];

            save.coldawnEndTime = int.Parse(jsonSave["coldawnEndTime"].ToString());
            save.currVideoCount = int.Parse(jsonSave["currVideoCount"].ToString());
            save.dailyVideoCount = int.Parse(jsonSave["dailyVideoCount"].ToString());
            save.ID = int.Parse(jsonSave["ID"].ToString());
            save.resetDailyVidoCountTime = int.Parse(jsonSave["resetDailyVidoCountTime"].ToString());
            save.rewardID = int.Parse(jsonSave["rewardID"].ToString());
            save.getFirstAdsReward = int.Parse(jsonSave["getFirstAdsReward"].ToString());
        }
        else
        {
            ResetSaveData(false);
        }
    }

    /// <summary>
    /// Sets the reset time from UnixTime's tomorrow time and sets rewardID to -1, meaning no reward
    /// has been chosen yet; other fields keep UnityAdsSaveData's defaults. getFirstAdsReward is set
    /// to 1 only when getFirstReward is true, so the call with false on first load leaves the
    /// first-treasure reward pending.
    /// </summary>
    private void ResetSaveData(bool getFirstReward = true)
    {
        save = new UnityAdsSaveData();
        
        save.ID = data.ID;
        save.resetDailyVidoCountTime = UnixTime.instance.GetTommorowTime();
        save.rewardID = -1;
        if (getFirstReward)
        {
            save.getFirstAdsReward = 1;
        }        
    }

    /// <summary>
    /// The ID comparison makes a changed asset ID discard old progress.
    /// </summary>
    private bool CheckSaveValid(LitJson.JsonData jsonSave)
    {
        if (jsonSave != null && jsonSave.Keys.Contains("UnityAds") && jsonSave["UnityAds"].Keys.Count != 0 && data.ID == int.Parse(jsonSave["UnityAds"]["ID"].ToString()))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Runs for the object's lifetime and calls Initialize every half second while the service is
    /// uninitialized or has no ad ready.
    /// </summary>
    private IEnumerator StartShow(string gameId)
    {
        while (true)
        {
            if (!Advertisement.isInitialized || !Advertisement.IsReady())
            {
                Advertisement.Initialize(gameId, enableTestMode);
                Debug.Log("Return Initialized is " + Advertisement.isInitialized + " IsReady " + Advertisement.IsReady());
            }
            yield return new WaitForSeconds(0.5f);
        }
    }    

    public void ShowWindow()
    {
        if (canShow && Advertisement.isInitialized && Advertisement.IsReady())
        {
            Dictionary<int, int> treasure = GetRewardItemsAndCount();

            // GetRewardItemsAndCount may pick and store a random rewardID, so the preview and the
            // later gift use the same treasure.
            Hashtable args = new Hashtable {
              { "rewardSidAndCount", GetRewardItemsAndCount() }
            };

            WindowManager.instance.AddWindowToQueue<AdsMainWindow>(WindowPriority.Normal, args);
        }
        else
        {
            Hashtable windowArgs = new Hashtable() { { "title", Lang.localeDictionary["flash:1507283886866"] }, { "message", Lang.localeDictionary["flash:1507284054249"] } };
            WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.Normal, windowArgs);
        }
    }

    /// <summary>
    /// Until the first reward is claimed (getFirstAdsReward is 0), the fixed first treasure is
    /// used. After that, a random index into data.treasures is drawn once and kept in
    /// save.rewardID; with 4 treasures the index is 0 to 3.
    /// </summary>
    private Dictionary<int, int> GetRewardItemsAndCount()
    {
        Dictionary<int, int> treasureItems = new Dictionary<int, int>();

        if (save.getFirstAdsReward == 0)
        {
            treasureItems = Treasures.instance.GetAll(data.firstTreasure);
        }
        else
        {
            if (save.rewardID == -1)
            {
                save.rewardID = UnityEngine.Random.Range(0, data.treasures.Count);
            }

            treasureItems = Treasures.instance.GetAll(data.treasures[save.rewardID]);
        }

        return treasureItems;
    }

    /// <summary>
    /// Makes the same choice as GetRewardItemsAndCount, so the granted treasure matches the
    /// previewed one.
    /// </summary>
    private string GetTreasureName()
    {
        if (save.getFirstAdsReward == 0)
        {
            return data.firstTreasure;
        }
        else
        {
            if (save.rewardID == -1)
            {
                save.rewardID = UnityEngine.Random.Range(0, data.treasures.Count);

                return data.treasures[save.rewardID];
            }

            return data.treasures[save.rewardID];
        }
    }

    /// <summary>
    /// While ads are on, reaching the session cap starts a cooldown of data.coldawnTime from now
    /// and resets the session count, while reaching the daily cap only turns ads off. While ads are
    /// off, they turn back on once the cooldown end has passed, the daily cap is not reached and
    /// the user level is at least startLevel. Example: with a session cap of 3 and a cooldown of
    /// 600, the third finished video sets coldawnEndTime to now plus 600.
    /// </summary>
    public void IsCanShowAds()
    {
        if (canShow == true)
        {
            if (save.currVideoCount >= data.oneTimeMaxVideCount || save.dailyVideoCount >= maxDayliVidoCount)
            {
                if (save.currVideoCount >= data.oneTimeMaxVideCount)
                {
                    save.coldawnEndTime = UnixTime.instance.GetNowTime() + data.coldawnTime;
                    save.currVideoCount = 0;
                }

                canShow = false;
                CheckCanShowIcon();
            }
        }
        else if(save.coldawnEndTime - UnixTime.instance.GetNowTime() <= 0 && save.dailyVideoCount < maxDayliVidoCount && User.instance.userLevel >= startLevel)
        {
            canShow = true;
            CheckCanShowIcon();
        }
    }

    private IEnumerator CheckAds()
    {
        while (true)
        {
            if (save.resetDailyVidoCountTime != 0 && save.resetDailyVidoCountTime < UnixTime.instance.GetTommorowTime())
            {
                ResetSaveData();
            }

            IsCanShowAds();
            
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Pushes canShow to the top panel so the icon follows the flag.
    /// </summary>
    public void CheckCanShowIcon()
    {
        TopPanelBridge.UIPanel.ShowAdsIcon(canShow);
    }

    private void ShowVideo()
    {
        ShowAds("rewardedVideo");
    }

    /// <summary>
    /// Shows with a null placement and passes the result straight to the caller's method, so
    /// HandleShowResult is not involved and no reward or counter change happens on this path.
    /// </summary>
    public void ShowAds(System.Action<ShowResult> method)
    {
        if (!Advertisement.isInitialized || !Advertisement.IsReady()) return;

        string _videoType = null;

        ShowOptions options = new ShowOptions();
        options.resultCallback = method;

        Advertisement.Show(_videoType, options);
    }

    /// <summary>
    /// Returns without calling method when the service is not ready, so callers get no callback in
    /// that case. An empty type is turned into null before showing.
    /// </summary>
    public void ShowAds(string _videoType = "", CallBackMethod method = null)
    {
        if (!Advertisement.isInitialized || !Advertisement.IsReady()) return;

        callBackMethod = method;

        if (_videoType == string.Empty) _videoType = null;

        ShowOptions options = new ShowOptions();
        options.resultCallback = new System.Action<ShowResult>(HandleShowResult);

        Advertisement.Show(_videoType, options);

        Debug.Log(Advertisement.isSupported);
        Debug.Log(Advertisement.isShowing);
    }

    private bool IsReady(string _videoType)
    {
        if (!string.IsNullOrEmpty(_videoType))
        {
            return Advertisement.IsReady(_videoType);
        }

        return Advertisement.IsReady();
    }

    /// <summary>
    /// Only Finished grants the reward. callBackMethod is cleared afterwards in every case, so an
    /// old callback never fires for a later video.
    /// </summary>
    public void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                OpenGiftWindow();
                Debug.Log("Vidosik succes");
                if (callBackMethod != null) callBackMethod(true);
                break;
            case ShowResult.Skipped:
                Debug.Log("Vidosik skipp");
                if (callBackMethod != null) callBackMethod(false);
                break;
            case ShowResult.Failed:
                Debug.Log("Vidosik failed");
                if (callBackMethod != null) callBackMethod(false);
                break;
        }
        callBackMethod = null;
    }

    private void OpenGiftWindow()
    {
        // Generates one simple treasure from the chosen name, queues the gift window and adds the
        // items to stock. It then raises both counters, clears rewardID so the next offer draws
        // again, and marks the first reward as taken.
        string key = GetTreasureName();

        Dictionary<int, int> dictionary = new Dictionary<int, int>();
        dictionary = Treasures.instance.GenerateOne(key, Treasures.TreasureType.SIMPLE);

        Hashtable args = new Hashtable {
          { "rewardToGive", dictionary }
        };

        WindowManager.instance.AddWindowToQueue<AdsGiftWindow>(WindowPriority.Normal, args);

        Stock.instance.AddAll(dictionary);

        save.currVideoCount++;
        save.dailyVideoCount++;
        save.rewardID = -1;
        save.getFirstAdsReward = 1;
        // Applies the caps right after the counters change, so the session or daily limit takes
        // effect at once.
        IsCanShowAds();

        List<string> addInfo = new List<string>()
        {
            save.currVideoCount.ToString(),
            dictionary.First().Key.ToString()
        };
        // The statistics use the first generated item, so the generated dictionary must not be
        // empty or First throws.
        StatisticsCollector.instance.AddToStat(StatisticType.unityads, dictionary.First().Value, addInfo, 1);

        // Started by name, so the coroutine method must keep this exact name.
        if (!canShow) StartCoroutine("OpenSimpleWindow");        
    }

    /// <summary>
    /// Waits 5 seconds, then checks again in 5-second steps until the window queue is empty. Only
    /// then does it queue the same localized notice that ShowWindow uses when ads cannot be
    /// offered.
    /// </summary>
    private IEnumerator OpenSimpleWindow()
    {
        yield return new WaitForSeconds(5.0f);
        while (!WindowManager.instance.IsQueueEmpty())
        {
            yield return new WaitForSeconds(5.0f);
        }

        Hashtable windowArgs = new Hashtable() { { "title", Lang.localeDictionary["flash:1507283886866"] }, { "message", Lang.localeDictionary["flash:1507284054249"] } };
        WindowManager.instance.AddWindowToQueue<SimpleWindow>(WindowPriority.Normal, windowArgs);
    }

    public UnityAdsSaveData GetSaveData()
    {
        // Returns a new empty object instead of null before LoadData has set save.
        return (save == null)? new UnityAdsSaveData() : save;
    }
}
