/*
 * Runs the scene's startup in Awake. It raises SceneLoad, makes sure default user and world saves
 * exist in prefs, then has each game manager load its data. Scene JSON is parsed before the
 * managers read it and cleared after them. It also decides whether to start the tutorial, and
 * offers a static check of the app version against a server version string.
 */
using System;
using System.IO;
using System.Linq;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;
using CustomLogger;
using Observable;
using PushNotifications;
using Random = UnityEngine.Random;

public class LoadManager : MonoBehaviour {

    /// <summary>
    /// Raised at the very start of Awake, before any save data is loaded.
    /// </summary>
    public static event Action SceneLoad = () => { };
    public static bool LoadCompletedWithoutErrors = true;

	/// <summary>
	/// Steps run in the order shown. The tutorial check may set the world state to TUTORIAL before
	/// the friend-world test below reads it. ClearSceneJsonData runs only after the loaders above
	/// it.
	/// </summary>
	private void Awake()
    {
        SetCenterOfScreen();
        OnSceneLoad();

        CheckDefaultSave();
        GameData.instance.ReadAdminJson();
        SpriteManager.instance.InitializeSpriteManager();
        SceneGameData.instance.ParseSceneData();
        SceneGameData.instance.LoadShop();
        SceneGameData.instance.LoadShip();
        WorldManager.instance.LoadWorld();
        TopPanelBridge.SwitchPanel(WorldManager.instance.worldState);
        Stock.instance.LoadStockData();
        User.instance.LoadLevel();
        LoadUpdatesNewQuests();
        QuestManager.instance.LoadQuests();
        DailyQuestManager.instance.LoadQuests();
        AchivementManager.instance.LoadAchivements();
        FriendsManager.instance.ReadFriendData();
        EnergyManager.instance.LoadEnergy();
        FriendsWorkersHire.Instance.LoadWorkersHireData();
        GuestBonusManager.instance.LoadRewardData();

        CheckTutorialOrNot();

        // Unit data is merged for every world except a friend's world.
        if (WorldManager.instance.worldState != WorldState.FRIEND_WORLD)
        {
            WorldManager.instance.MergeUnitData();
        }

        TipsController.instance.Initialize();
        SalesManager.Instance.LoadActions();
        MainCameraController.instance.InitScreenInch();
        SceneGameData.instance.ClearSceneJsonData();
        TradeOrderManager.instance.LoadOrders();
        BarterManager.instance.LoadManager();
        MBoxManager.instance.DelayedStart();
        LeaderBoardSaveManager.LoadDataFromServer();
        TravelingManager.Instance.Load();
        UpdateUnitsSpawner.SubscribeOnUnitsLoad();
        FloorsManager.LoadFloorsData();
        PushManager.LoadDataFromPrefs();
        ObserverFactory.StartObservers();
        IAPNative.Instance.Initialize();
        if (SpawnerManager.Instance != null)
        {
            SpawnerManager.Instance.Initialization();
        }
        EventsManager.Instance.Initialization();
    }

    void AddMoney()
    {
        Stock.instance.Add(Sid.Gem,10000);
        Stock.instance.Add(Sid.Coin,500000);
        Stock.instance.Add(Sid.WorkerEnergy, 500);
        Stock.instance.Add(Sid.SeaShard, 1000);
    }

    /// <summary>
    /// Sets the viewport centre at the main camera's near plane, but only while it is still zero,
    /// meaning nothing has set it yet.
    /// </summary>
    private static void SetCenterOfScreen()
    {
        if (CameraControl.centerOfScreen == Vector3.zero)
        {
            CameraControl.centerOfScreen = new Vector3(0.5f, 0.5f, Camera.main.nearClipPlane);
        }
    }

    private static void LoadUpdatesNewQuests()
    {
        QuestManager.instance.CheckUpdatesInSave();
        UpdateNewsManager.instance.CheckUpdatesInQuests();
    }

    /// <summary>
    /// Starts the tutorial only when the user JSON's isTutorial value parses as true. A missing or
    /// unreadable value logs an error and counts as false. When true, it creates a
    /// TutorialController at phase 1 and a TalkDialogManager, and sets the world state to TUTORIAL.
    /// </summary>
    private static void CheckTutorialOrNot()
    {
        var json = SceneGameData.instance.UserJson;
        var tutorial = false;

        try
        {
            tutorial = Boolean.Parse(json["isTutorial"].ToString());
        }
        catch
        {
            DebugLogger.Error(null, "Check Tutorial Phase in Save.json");
        }

        if (!tutorial)
        {
            return;
        }

        var tutorialController = new GameObject {name = "TutorialController"};
        var tutorialControllerComponent = tutorialController.AddComponent<TutorialController>();
        tutorialControllerComponent.tutoPhase = 1;
        WorldManager.instance.worldState = WorldState.TUTORIAL;

        var dialogManager = new GameObject {name = "DialogManager"};
        dialogManager.AddComponent<TalkDialogManager>();
    }

    /// <summary>
    /// Writes the bundled default user save when the user pref is empty, and the active scene's
    /// bundled world file when the world pref is empty; values already there are kept. A stored
    /// world equal to the literal below only logs an error, and loading goes on.
    /// </summary>
    private static void CheckDefaultSave()
    {
        var save = PrefsManager.GetObj(PrefsTypes.User).ToString();
        if (save == string.Empty)
        {
            var user = GameData.ReadFromResources("DefaultSaveData/Save");
            PrefsManager.SetObj(PrefsTypes.User, user);
        }

        var worldJson = PrefsManager.GetObj(PrefsTypes.SceneName).ToString();
        if (worldJson == "{\"1\":{\"isTreasureIsland\":0,\"zones\":null,\"units\":{}}}")
        {
            Debug.LogError("incorect save");
        }
        if (worldJson != string.Empty)
        {
            return;
        }

        var world = GameData.ReadFromResources("Worlds/" + SceneManager.GetActiveScene().name);
        PrefsManager.SetObj(PrefsTypes.SceneName, world);
    }

    /// <summary>
    /// Reads a text asset under Worlds and joins its lines with no separator, so line breaks are
    /// lost.
    /// </summary>
    private string ReadDefaultSaveFile(string fileName)
    {
        var textAsset = (TextAsset)Resources.Load("Worlds/" + fileName, typeof(TextAsset));
        var stream = new MemoryStream(textAsset.bytes);
        var reader = new StreamReader(stream);

        var result = string.Empty;

        while (!reader.EndOfStream)
        {
            result += reader.ReadLine();
        }

        reader.Close();

        return result;
    }

    /// <summary>
    /// Returns false only when the app version is lower than the server version. Parts are compared
    /// as numbers from the left, and only as many parts as both strings have. Example: app 1.2.10
    /// against server 1.2.9 returns true at the third part. App 1.2 against 1.2.1 also returns
    /// true, because only two parts are compared.
    /// </summary>
    public static bool CheckVersion(string gameVersion)
    {
        var appVersion = Application.version;
        const int maxValue = 4;
        var appVersionSplit = appVersion.Split(new[] { '.' }, maxValue);
        var serverVersionSplit = gameVersion.Split(new[] { '.' }, maxValue);

        var maxCount = Mathf.Min(appVersionSplit.Length, serverVersionSplit.Length);

        for (var i = 0; i < maxCount; i++)
        {
            var appPart = int.Parse(appVersionSplit[i]);
            var serverPart = int.Parse(serverVersionSplit[i]);

            if (appPart < serverPart) {
                return false;
            }

            if (appPart > serverPart) {
                return true;
            }
        }

        return true;
    }

    private void CreateTimer()
    {
        var obj = new GameObject {name = "Timer"};
        obj.AddComponent<Timer>();
    }

    private static void OnSceneLoad()
    {
        SceneLoad();
    }
}
