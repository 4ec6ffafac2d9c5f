/*
 * Loads the game's static JSON from Resources, adjusts it for this platform and manages the big
 * sale event schedule. ReadStaticJsonData must run before ReadAdminJson. ReadAdminJson copies the
 * static data into the instance and then runs the server merge, recipe loading, translation,
 * update hiding, productor loading and big sale reading. A non-null jsonData keeps it from running
 * again. The big sale model read at startup is kept in a field shared by the startup scheduling
 * and the level-up handler. When a reached level is listed, that handler schedules a fresh sale
 * and records its start time in prefs for the next startup.
 */
using System.Collections.Generic;
using Advertising;
using CustomLogger;
using GameDataModel;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;

public class GameData
{
    private static GameData _instance;
    private readonly ScriptableObjectManager scriptableObjectManager;
    public static JsonData staticJsonData;
    public JsonData jsonData;
    public const string SOCIAL = "Android";
    public const string PLATFORM = "Android";
    public MaterialProductorsDataModel materialsProductors { get; private set; }

    private GameData()
    {
        scriptableObjectManager = new ScriptableObjectManager();
    }
    
    /// <summary>
    /// Created on first access, and the private constructor leaves this as the only way to get an
    /// instance.
    /// </summary>
    public static GameData instance
    {
        get
        {
            if (_instance == null)
                _instance = new GameData();

            return _instance;
        }
    }

    /// <summary>
    /// Runs once per process: later calls return while static data is loaded, so ClearJson does not
    /// cause a reread from Resources.
    /// </summary>
    static public void ReadStaticJsonData()
    {
        if (staticJsonData != null)
            return;

        string path = "dataJSON/game"; 
        string data = ReadFromResources(path);
        staticJsonData = JsonMapper.ToObject(data);    
    }

    public void ReadAdminJson()
    {
        if (jsonData != null) return;
        jsonData = staticJsonData;

        GameDataFromServer.GetActualGameData(jsonData);
        ProductFieldWindowNew.LoadRecipes();
        Lang.TranslateGameData(jsonData);
        CheckUpdates();
        LoadMaterialsProductors();
        ReadBigSaleRubbyData();
        // Removing before adding keeps exactly one level-up handler even if ClearJson lets this
        // method run again.
        User.UserLvlUp -= InstanceOnUserLvlUp;
        User.UserLvlUp += InstanceOnUserLvlUp;
    }

    private void ReadBigSaleRubbyData()
    {
        _bigSaleAdminData = BigSaleRubbyModel.ReadData(jsonData);
        AddBigSaleRubbyFromStartGame();
    }

    private void AddBigSaleRubbyFromStartGame()
    {
        var startData = int.Parse(_bigSaleAdminData.DateStart);
        var endData = int.Parse(_bigSaleAdminData.DateEnd);
        var duration = int.Parse(_bigSaleAdminData.Duration);

        var startEventHour = (int)PrefsManager.GetObj(PrefsTypes.BigSaleRubbyStarted);

        // The event ends at the later of the admin end time and the stored start plus the duration
        // in hours. For example, a stored start of 1000 with a duration of 2 gives 8200, which
        // replaces an admin end of 5000.
        var adTimeOutDataEnds = startEventHour + duration * 3600;

        endData = adTimeOutDataEnds > endData ? adTimeOutDataEnds : endData;
        
        AdvertisingEvents.Instance.AddEvent(new EventModel
        {
            DataBegin = startData,
            DataEnded =  endData, //If Admin Data < then Start event
            IsStarted = false
        }, AdvertisingType.BIGSALE);
    }

    BigSaleRubbyModel _bigSaleAdminData; 

    void InstanceOnUserLvlUp(string lvl)
    {
        CheckBigsale(lvl);
        CalendarWindowController.instance.CheckCalendar(lvl);
    }

    private void CheckBigsale(string lvl)
    {
        var lvls = _bigSaleAdminData.BigSaleLvls;
        var duration = int.Parse(_bigSaleAdminData.Duration);

        if (lvls == null)
            return;

        // Only levels in the admin list start a sale, which begins now and lasts the duration in
        // hours. The start is saved so the next startup can extend the event's end.
        if (!lvls.Contains(lvl))
            return;

        var nowTime = UnixTime.instance.GetNowTime();
        AdvertisingEvents.Instance.AddEvent(new EventModel
        {
            DataBegin = nowTime,
            DataEnded = nowTime + duration * 3600,
            IsStarted = true
        }, AdvertisingType.BIGSALE);

        PrefsManager.SetObj(PrefsTypes.BigSaleRubbyStarted, nowTime);
    }

    static public string ReadFromResources(string path)
    {
        var resource = (TextAsset)Resources.Load(path, typeof(TextAsset));

        var memoryStream = new System.IO.MemoryStream(resource.bytes);
        var reader = new System.IO.StreamReader(memoryStream);

        string data = string.Empty;
        // Lines are appended with no separator, so the returned text has its line breaks removed.
        while (!reader.EndOfStream)
        {
            data += reader.ReadLine();
        }

        reader.Close();

        return data;
    }

    private void CheckUpdates()
    {
        JsonData storage = jsonData["storage"];
        JsonData updates = jsonData["updates"];

        for (int i = 0; i < updates.Count; i++)
        {
            try
            {
                // Updates whose social object lists this platform are left as they are. For the
                // others, each seed under items is hidden by setting its storage visible flag to
                // zero.
                bool isFound = updates[i]["social"].Keys.Contains(SOCIAL);
                if (isFound)
                    continue;

                if (updates[i]["items"].ToString() == string.Empty)
                    continue;

                var nothing = updates[i]["items"].Keys;
                foreach (var key in nothing)
                {
                    // A seed missing from storage only logs a warning, so the remaining seeds of
                    // the update are still hidden.
                    try
                    {
                        storage[key]["visible"] = 0L;
                    }
                    catch { DebugLogger.Warning(this, "Сид не найден в storage: " + key); }
                }
            }
            catch(System.Exception e) {
                // Any other failure logs the update's title and the exception, then moves on to
                // the next update.
                DebugLogger.Log(this, updates[i]["title"], LogColor.Orange);
                DebugLogger.Log(this, e);
            }
        }
    }

    public void ClearJson()
    {
        jsonData = null;
    }

    public static T GetScriptableObject<T>() where T : ScriptableObject
    {
        return instance.scriptableObjectManager.GetData<T>();
    }

    private void LoadMaterialsProductors()
    {
        materialsProductors = GameData.GetScriptableObject<MaterialProductorsDataModel>();
    }
    public class BigSaleRubbyModel
    {
        public string DateStart { get; set; }
        public string DateEnd { get; set; }
        public string Duration { get; set; }
        public List<string> BigSaleLvls { get; set; }

        public static BigSaleRubbyModel ReadData(JsonData sourceData)
        {
            var admData = new BigSaleRubbyModel
            {
                BigSaleLvls = new List<string>()
            };

            JsonData moneyData = sourceData["money"];

            // Only the entry for the platform constant is read. Level values are kept as strings,
            // with duplicates dropped.
            JsonData platformDataString = moneyData[GameData.SOCIAL];

            admData.Duration = platformDataString["duration"].ToString();
            admData.DateStart = platformDataString["date_from"].ToString();
            admData.DateEnd = platformDataString["date_to"].ToString();

            var lvlData = platformDataString["level"];
            for (int i = 0; i < lvlData.Count; i++)
            {
                var dataValue = lvlData[i].ToString();

                if (!admData.BigSaleLvls.Contains(dataValue))
                    admData.BigSaleLvls.Add(dataValue);
            }

            return admData;
        }
    }
}
