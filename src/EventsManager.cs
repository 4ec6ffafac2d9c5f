/*
 * Drives a timed event button on the main screen and several per-tick quest checks, and holds
 * loaded event save data for other code to read. Initialization sets the finish timestamp, loads
 * pet material data and subscribes quest-check handlers to Timer.OnTick based on the current
 * world. When all units have loaded, StartEvent polls each tick until the user's level passes 9.
 * It then shows the icon and hands ticking to Tick, which rewrites the countdown label until
 * finish and then hides the icon. Most handlers unsubscribe themselves after reporting once, but
 * KostulDrakona stays subscribed.
 */
using System.Collections.Generic;
using GeneralMine.Miscellaneous;
using UnityEngine;

public class EventsManager : MonoBehaviour
{
	/// <summary>
	/// Cached instance, filled lazily by Instance.
	/// </summary>
	static EventsManager _instance;

    [Header("Иконка ивента (ее обьект и текст)")]
    [Header("UI_Root/Camera/MainPanel/Main/EventButton")]
    [SerializeField] private GameObject fortunaIcon;
    [Header("UI_Root/Camera/MainPanel/Main/EventButton/TimeLabel")]
    [SerializeField] private UILabel fortunaIconLabelText;
    [Header("UI_Root/Camera/MainPanel/Main/MineEventButton")]
    [SerializeField] private GameObject mineIcon;
    [Header("UI_Root/Camera/MainPanel/Main/EventButton/MineTimeLabel")]
    [SerializeField] private UILabel mineIconLabelText;

	[HideInInspector] public int starMGPoints;
	[HideInInspector] public bool starMGIsInit = false;
	[HideInInspector] public StarObservatoryWindowRewardWindowRewardItem.RewardSave starMGrewardSave = null;
    [HideInInspector] public ChemicalLaboratorySave ChemicalLaboratorySave = null;
    [HideInInspector] public MineSaveData mineSaves = null;
    [HideInInspector] public Dictionary<int, bool> traderItems = null;
    [HideInInspector] public PetMaterialData petMaterialData = null;

    /// <summary>
    /// Finds the scene's EventsManager on first access and caches it. If none exists, it returns
    /// null and searches again on the next access.
    /// </summary>
    public static EventsManager Instance
	{
		get {
			if (_instance == null)
				_instance = (EventsManager)FindObjectOfType (typeof(EventsManager));
			return _instance;
		}
	}

	public delegate void EventStart();
	int start, now;
	/// <summary>
	/// Unix time in seconds at which the event ends. Tick, CheckStartEvent and CheckEventTimeEnded
	/// all compare UnixTime.instance.GetNowTime() against it.
	/// </summary>
	public int finish;

    /// <summary>
    /// Never unsubscribes itself, so while a unit with sid 3600 exists in the main world it reports
    /// the tribute buy action to QuestManager on every tick.
    /// </summary>
    private void KostulDrakona()
    {
        if (!WorldManager.instance.IsMainWorld)
        {
            return;
        }
        if (UnitsManager.instance.FindBySid(3600) != null)
        {
            QuestManager.instance.CheckAction("tribute", "buy","3600", 1);
        }
    }

    /// <summary>
    /// True exactly when quest "1485" is among the open quests; finish plays no part.
    /// </summary>
    public static bool isEventEnded
    {
        get
        {
            if (QuestManager.instance.openQuests.ContainsKey("1485")) return true;
            return false;
        }
    }

    /// <summary>
    /// Creates and stores an empty MineSaveData on the first call, so every later caller gets the
    /// same instance.
    /// </summary>
    public MineSaveData GetSaveData()
    {
        MineSaveData data;
        if (mineSaves == null)
        {
            data = new MineSaveData();
            mineSaves = data;
        }
        else
        {
            data = mineSaves;
        }
        return data;
    }

    /// <summary>
    /// The world is rechecked on every tick. Once material 3462 is in stock and quest "1445" is
    /// known, it reports the stock add action and unsubscribes, so it fires at most once per
    /// subscription.
    /// </summary>
    private void KostulKlucha()
    {
        if (!WorldManager.instance.IsWeather){return;}
        if (Stock.instance.CheckMaterial(3462) && QuestManager.instance.questDataDictionary.ContainsKey("1445"))
        {
            QuestManager.instance.CheckAction("stock", "add", "3462", 1);
            Timer.OnTick -= KostulKlucha;
        }
    }


    /// <summary>
    /// Turns a string of 't'/'f' flags into consecutive keys from 0. Any other character is skipped
    /// without advancing the index, so "t,f" gives {0: true, 1: false}.
    /// </summary>
    private Dictionary<int, bool> FromStringToDictionary(string inputStr)
    {
        Dictionary<int, bool> output = new Dictionary<int,bool>();
        int index = 0;
        foreach (char temp in inputStr)
        {
            if (temp == 'f')
            {
                output.Add(index, false);
                index++;
            }

            if (temp == 't')
            {
                output.Add(index, true);
                index++;
            }
        }
        return output;
    }

	/// <summary>
	/// Returns true while the current time is before finish and false from finish onward. For
	/// example, with finish 1000 it gives true at 999 and false at 1000.
	/// </summary>
	public bool CheckEventTimeEnded()
    {
        if (UnixTime.instance.GetNowTime() >= finish)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Order matters here. Pet data loading and the weather-world subscription come before the
    /// early return, so they apply in every world. The dragon, pet and StartEvent subscriptions
    /// apply only in the main or tutorial world.
    /// </summary>
    public void Initialization()
    {
        finish = 1535025600; 
        LoadPetMaterialData();
        LoadChemicalLaboratory();
        LoadStarObservatory();
        LoadMine();
        if (fortunaIcon != null)
        {
            fortunaIcon.SetActive(false);
        }
        if (WorldManager.instance.IsWeather)
        {
            Timer.OnTick += KostulKlucha;
        }
        if (!WorldManager.instance.IsMainWorld && !WorldManager.instance.IsTutorial)
        {
            return;
        }

        Timer.OnTick += KostulDrakona;
        // KostulPet is subscribed only if the event has not yet ended at load time.
        if (UnixTime.instance.GetNowTime() < finish)
        {
            Timer.OnTick += KostulPet;
        }
        UnitsManager.instance.InvokedOnAllUnitsLoad += StartEvent;
	}

    /// <summary>
    /// Until quest "1497" is known it rechecks every tick. Then it reports the first pet's sid as
    /// the pet choice and unsubscribes.
    /// </summary>
    private void KostulPet()
    {
        if (QuestManager.instance.questDataDictionary.ContainsKey("1497"))
        {
            var pets = UnitsManager.instance.GetUnitsByType(typeof(Pet));
            if (pets != null)
            {
                QuestManager.instance.CheckAction("pet", "choice", pets[0].sid, 1);
                Timer.OnTick -= KostulPet;
            }
        }
    }

	/// <summary>
	/// Hides the icon, removes CheckEventTime from the tick and drops the all-units-loaded
	/// subscription.
	/// </summary>
	public void EndEvent()
	{
		fortunaIcon.gameObject.SetActive(false);
		Timer.OnTick -= CheckEventTime;
		UnitsManager.instance.InvokedOnAllUnitsLoad -= StartEvent;
	}

    private void LoadChemicalLaboratory()
    {
        if (SceneGameData.instance.UserJson.Keys.Contains("ChemicalLaboratory") && SceneGameData.instance.UserJson["ChemicalLaboratory"] != null)
        {
            ChemicalLaboratorySave = Newtonsoft.Json.JsonConvert.DeserializeObject<ChemicalLaboratorySave>(SceneGameData.instance.UserJson["ChemicalLaboratory"].ToJson());
        }
        else
        {
            ChemicalLaboratorySave = new ChemicalLaboratorySave() { currentChemical = 0, currentLvl = 0 };
        }
    }

    /// <summary>
    /// The mine's floor and map as the last save left them; none (GetSaveData makes a new one) when there are none.
    /// </summary>
    private void LoadMine()
    {
        if (SceneGameData.instance.UserJson.Keys.Contains("Mine1") && SceneGameData.instance.UserJson["Mine1"] != null)
        {
            mineSaves = Newtonsoft.Json.JsonConvert.DeserializeObject<MineSaveData>(SceneGameData.instance.UserJson["Mine1"].ToJson());
        }
    }

    /// <summary>
    /// The star observatory's points and taken tier rewards as the last save left them; a new
    /// RewardSave (no tier taken) when there are none.
    /// </summary>
    private void LoadStarObservatory()
    {
        if (SceneGameData.instance.UserJson.Keys.Contains("StarMGPoints5"))
        {
            starMGPoints = System.Convert.ToInt32(SceneGameData.instance.UserJson["StarMGPoints5"].ToString());
        }
        if (SceneGameData.instance.UserJson.Keys.Contains("StarMGRewards5") && SceneGameData.instance.UserJson["StarMGRewards5"] != null)
        {
            starMGrewardSave = Newtonsoft.Json.JsonConvert.DeserializeObject<StarObservatoryWindowRewardWindowRewardItem.RewardSave>(SceneGameData.instance.UserJson["StarMGRewards5"].ToJson(),
                new Newtonsoft.Json.JsonSerializerSettings { ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace });
        }
        else
        {
            starMGrewardSave = new StarObservatoryWindowRewardWindowRewardItem.RewardSave();
        }
    }

    /// <summary>
    /// Uses the saved PetMaterialData only when the key exists and is not null. The LitJson node is
    /// turned back into text with ToJson and read by Json.NET. Otherwise it starts from a new
    /// PetMaterialData.
    /// </summary>
    private void LoadPetMaterialData()
    {
        if (SceneGameData.instance.UserJson.Keys.Contains("PetMaterialData") && SceneGameData.instance.UserJson["PetMaterialData"] != null)
        {
            petMaterialData = Newtonsoft.Json.JsonConvert.DeserializeObject<PetMaterialData>(SceneGameData.instance.UserJson["PetMaterialData"].ToJson());
        }
        else {
            petMaterialData = new PetMaterialData();
        }
    }

	private void StartEvent()
	{
        Timer.OnTick += CheckStartEvent;
	}

    /// <summary>
    /// Polling stops for good as soon as the level passes 9. The icon and Tick start only if finish
    /// is still in the future at that moment, so a user who reaches level 10 after finish never
    /// sees the icon.
    /// </summary>
    private void CheckStartEvent()
    {
        int userLevel = User.instance.userLevel;
        if (userLevel > 9)
        {
            Timer.OnTick -= CheckStartEvent;
            if ((finish - UnixTime.instance.GetNowTime()) > 0)
            {
                Timer.OnTick += Tick;
                fortunaIcon.SetActive(true);
            }
        }
    }

	public void OnOpenFortunaWindow(){
        PetWindowManager.OpenPetWindow(1);
    }

    public void OpenPirateExchangeWindow()
    {
        WindowManager.instance.AddWindowToQueue<PirateExchangeWindow>(WindowPriority.Normal);
    }

	/// <summary>
	/// Each tick writes the time left until finish to the label, formatted by
	/// TimeConverter.timeToDays. Once finish is reached, it unsubscribes and hides the icon.
	/// </summary>
	private void Tick()
	{
		int timeLeft = finish - UnixTime.instance.GetNowTime();
		if (timeLeft > 0) {
			timeLeft--;
			fortunaIconLabelText.text = TimeConverter.timeToDays (timeLeft);
		} else {
			Timer.OnTick -= Tick; 
			fortunaIcon.SetActive (false);
		}
	}

    /// <summary>
    /// Returns one of two fixed timestamps: the first for EventTime.start and the second for any
    /// other value.
    /// </summary>
    public int GetFortunaEventTime(EventTime eventTime)
    {
        if (eventTime == EventTime.start)
        {
            return 1516113323;
        }
        return 1517669523;
    }

    private void CheckEventTime()
	{
        if ( !WorldManager.instance.IsMainWorld )
            return;

        now = UnixTime.instance.GetNowTime ();

        if (now < start)
            return;

        if (now >= start)
            fortunaIcon.gameObject.SetActive (true);

        if (now > finish) {
            fortunaIcon.gameObject.SetActive (false);
            Timer.OnTick -= CheckEventTime;
        }

        fortunaIconLabelText.text = TimeConverter.timeToDays (finish - now);
	}
}
