using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuestManager : MonoBehaviour
{
	private static QuestManager _instance;

	public int needSellFromQuestCount;

	/// <summary>
	/// Unfinished quests keyed by quest id; each entry is the same object stored under that id in
	/// questDataDictionary, so counter changes show in both.
	/// </summary>
	public Dictionary<string, QuestItemData> openQuests;

	/// <summary>
	/// Quest id whose children Start opens when none of them appear in the saved quests.
	/// </summary>
	[SerializeField]
	private string needOpenQuest;

	/// <summary>
	/// Every quest the player has reached, open or finished, with its finish time (0 while open),
	/// level and mission counters.
	/// </summary>
	public Dictionary<string, QuestItemData> questDataDictionary = new Dictionary<string, QuestItemData>();

	/// <summary>
	/// Both Action events start with a no-op handler, so they can be invoked without any
	/// subscriber.
	/// </summary>
	public event Action<string> OnOpenedChildQuests = delegate
	{
	};

	public event Action<string> OnQuestComplete = delegate
	{
	};

	/// <summary>
	/// questsIndex: controller name, then event name, then a list of quest ids that react to that
	/// action.
	/// </summary>
	private JsonData questsData;

	/// <summary>
	/// Quest definitions, read both by id (data[qId]) and by position (data[i]).
	/// </summary>
	private JsonData data;

	/// <summary>
	/// Ids flagged as new from an update; OpenChildQuests passes the flag on to the children of a
	/// flagged parent.
	/// </summary>
	private List<int> newUpdateQuestsID = new List<int>();

	private Coroutine showDialog;

	private const int CHAPTER_START = 2;

	private const int CHAPTER_END = 4;

	private const int CHAPTER_STORY = 6;

	/// <summary>
	/// Highest chapter whose start window has been queued; restored from the user save and returned
	/// by GetChapterDataToSave.
	/// </summary>
	private int openedChapter;

	/// <summary>
	/// On first access, or after the cached object is destroyed (Unity's == treats a destroyed
	/// object as null), searches the scene for a QuestManager and caches it.
	/// </summary>
	public static QuestManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = UnityEngine.Object.FindObjectOfType<QuestManager>();
			}
			return _instance;
		}
	}

	public event EventHandler<MissionEventArgs> MissionCompleteEvent;

	public event EventHandler<QuestEventArgs> QuestCompleteEvent;

	public event EventHandler<QuestEventArgs> NoneMissionsQuestAddEvent;

	public event EventHandler<QuestEventArgs> NoneMissionsQuestCloseEvent;

	/// <summary>
	/// Static counterpart raised right after QuestCompleteEvent, so listeners need no reference to
	/// the instance.
	/// </summary>
	public static event EventHandler<QuestEventArgs> QuestCompleteAction;

	/// <summary>
	/// Start subscribes ShowQuestDialogWindow here, so after Start each call queues a quest dialog
	/// window.
	/// </summary>
	public void CallNoneMissionsQuestAddEvent(object obj, QuestEventArgs eventArgs)
	{
		if (this.NoneMissionsQuestAddEvent != null)
		{
			this.NoneMissionsQuestAddEvent(obj, eventArgs);
		}
	}

	public void CallNoneMissionsQuestCloseEvent(object obj, QuestEventArgs eventArgs)
	{
		if (this.NoneMissionsQuestCloseEvent != null)
		{
			this.NoneMissionsQuestCloseEvent(obj, eventArgs);
		}
	}

	private void Start()
	{
		ReadQuestsControllers();
		// Territory checks run 0.7 s later, not during Start.
		Invoke("CheckTerritoryQuestsComplete", 0.7f);
		if (SceneGameData.instance.UserJson.Keys.Contains("openedChapter") && SceneGameData.instance.UserJson["openedChapter"] != null)
		{
			openedChapter = int.Parse(SceneGameData.instance.UserJson["openedChapter"].ToString());
		}
		if (!string.IsNullOrEmpty(needOpenQuest))
		{
			// checkQuest is true when any child of the quest is already in the save, which
			// prevents the children from being opened twice.
			bool alreadyOpened = checkQuest(needOpenQuest);
			if (!alreadyOpened)
			{
				OpenChildQuests(needOpenQuest);
				TopPanelBridge.UIPanel.GetQuestsPresenter().UpdateQuestScroll();
			}
		}
		// These handlers are attached only after the needOpenQuest branch. Until then,
		// OpenChildQuests sees no subscriber and falls back to the delayed ShowDialog coroutine.
		NoneMissionsQuestAddEvent += ShowQuestDialogWindow;
		NoneMissionsQuestCloseEvent += ShowQuestWindowAfterNonMission;
	}

	/// <summary>
	/// Controller and event names are compared in lower case. Nothing is counted in the tutorial,
	/// daily quests included. count is added to each matching mission counter.
	/// </summary>
	public void CheckAction(string questController, string questEvent, string fId, int count = 1)
	{
		string controller = questController.ToLower();
		string eventName = questEvent.ToLower();
		if (WorldManager.instance.worldState == WorldState.TUTORIAL)
		{
			return;
		}
		DailyQuestManager.instance.CheckAction(controller, eventName, fId, count);
		List<string> matchedQuests = new List<string>();
		// Any exception while reading the index, such as a controller or event absent from it, is
		// swallowed, which leaves no matches.
		try
		{
			for (int i = 0; i < questsData[controller][eventName].Count; i++)
			{
				if (openQuests.ContainsKey(questsData[controller][eventName][i].ToString()))
				{
					matchedQuests.Add(questsData[controller][eventName][i].ToString());
				}
			}
		}
		catch
		{
		}
		List<string> changedQuests = new List<string>();
		foreach (string questId in matchedQuests)
		{
			string currentWorldName = WorldManager.instance.currentWorldName;
			bool isInWorld = false;
			// A quest with no dream list counts only in the main, tutorial or friend world. One
			// with a dream list counts only when the current world name is listed.
			if ((data[questId]["dream"] == null || string.IsNullOrEmpty(data[questId]["dream"].ToString())) && (WorldManager.instance.worldState == WorldState.MAIN_WORLD || WorldManager.instance.worldState == WorldState.TUTORIAL || WorldManager.instance.worldState == WorldState.FRIEND_WORLD))
			{
				isInWorld = true;
			}
			else if (data[questId]["dream"] != null && !string.IsNullOrEmpty(data[questId]["dream"].ToString()))
			{
				for (int j = 0; j < data[questId]["dream"].Count; j++)
				{
					if (data[questId]["dream"][j].ToString() == currentWorldName)
					{
						isInWorld = true;
					}
				}
			}
			if (!isInWorld)
			{
				continue;
			}
			// Definition missions are keyed "1".."n", and position k matches counter key k+1. For
			// example, a match on mission "2" adds count to missionAndCount[2].
			for (int k = 0; k < data[questId]["missions"].Count; k++)
			{
				string missionKey = (k + 1).ToString();
				if (eventName != data[questId]["missions"][missionKey]["event"].ToString())
				{
					continue;
				}
				// When a mission's target list can't be read, the catch branch counts the event
				// for any id. A quest can be listed more than once, and CheckQuestComplete removes
				// duplicates.
				try
				{
					for (int l = 0; l < data[questId]["missions"][missionKey]["target"].Count; l++)
					{
						string target = data[questId]["missions"][missionKey]["target"][l].ToString();
						if (fId == target)
						{
							changedQuests.Add(questId);
							openQuests[questId].missionAndCount[k + 1] += count;
							// Removing and re-adding stores the open quest's object under its id,
							// adding it when it was absent.
							questDataDictionary.Remove(questId);
							questDataDictionary.Add(questId, openQuests[questId]);
							break;
						}
					}
				}
				catch
				{
					changedQuests.Add(questId);
					openQuests[questId].missionAndCount[k + 1] += count;
					questDataDictionary.Remove(questId);
					questDataDictionary.Add(questId, openQuests[questId]);
				}
			}
		}
		CheckQuestComplete(changedQuests);
	}

	/// <summary>
	/// Checks missions in the dictionary's key order and stops at the first one below its need, so
	/// later missions are not announced until it is met. A mission that reaches need raises
	/// MissionCompleteEvent once and is then pinned at 999999. For example, with need 5, a count of
	/// 6 raises the event and becomes 999999, and later calls see 999999 and stay silent.
	/// </summary>
	public void CheckQuestComplete(List<string> changedQuests)
	{
		foreach (string changedQuest in changedQuests.Distinct())
		{
			Dictionary<int, int> missionAndCount = openQuests[changedQuest].missionAndCount;
			bool allComplete = true;
			List<int> missionIds = new List<int>(missionAndCount.Keys);
			foreach (int missionId in missionIds)
			{
				if (int.Parse(data[changedQuest]["missions"][missionId.ToString()]["need"].ToString()) <= missionAndCount[missionId])
				{
					if (missionAndCount[missionId] < 999999)
					{
						EventHandler<MissionEventArgs> missionCompleteEvent = this.MissionCompleteEvent;
						if (missionCompleteEvent != null)
						{
							missionCompleteEvent(this, new MissionEventArgs
							{
								QuestID = changedQuest,
								MissionID = missionId
							});
						}
					}
					missionAndCount[missionId] = 999999;
					continue;
				}
				allComplete = false;
				break;
			}
			if (allComplete)
			{
				CompleteQuest(changedQuest);
			}
		}
	}

	/// <summary>
	/// OnQuestComplete fires before rewards apply. Bonus amounts are split by sign: for example,
	/// {"5":10,"7":-3} adds 10 of material 5 and removes 3 of material 7. Only the positive part
	/// reaches the reward window.
	/// </summary>
	private void CompleteQuest(string qId)
	{
		Dictionary<int, int> receivedReward = new Dictionary<int, int>();
		Dictionary<int, int> removedMaterials = new Dictionary<int, int>();
		if (OnQuestComplete != null)
		{
			OnQuestComplete(qId);
		}
		if (data[qId].Keys.Contains("bonus") && data[qId]["bonus"] != null)
		{
			JsonData materials = data[qId]["bonus"]["materials"];
			foreach (string key in materials.Keys)
			{
				int materialId = int.Parse(key);
				int amount = int.Parse(materials[key].ToString());
				if (amount > 0)
				{
					receivedReward.Add(materialId, amount);
				}
				else
				{
					removedMaterials.Add(materialId, Mathf.Abs(amount));
				}
			}
		}
		Stock.instance.AddAll(receivedReward);
		Stock.instance.RemoveAllFromStock(removedMaterials);
		// Stamps the finish time and player level, keeps the quest in questDataDictionary and
		// drops it from openQuests before the completion events are raised.
		QuestItemData questData = openQuests[qId];
		int nowTime = UnixTime.instance.GetNowTime();
		questData.finish = nowTime;
		int userLevel = User.instance.userLevel;
		questData.level = userLevel;
		questDataDictionary[qId] = questData;
		openQuests.Remove(qId);
		QuestEventArgs questArgs = CreateQuestArgs(qId, questData);
		OnQuestCompleteEvent(questArgs);
		StartCoroutine(InvokeCompleteQuest(qId, receivedReward));
	}

	/// <summary>
	/// The reward window and the child quests come 0.2 s after completion. During that gap the
	/// finished quest has no open children yet.
	/// </summary>
	private IEnumerator InvokeCompleteQuest(string qId, Dictionary<int, int> receivedReward)
	{
		yield return new WaitForSeconds(0.2f);
		Hashtable hashtable = new Hashtable
		{
			{
				"id",
				qId
			},
			{
				"bonuses",
				receivedReward
			}
		};
		WindowManager.instance.AddWindowToQueue<QuestRewardWindow>(WindowPriority.High, hashtable);
		OpenChildQuests(qId);
		TopPanelBridge.UIPanel.GetQuestsPresenter().UpdateQuestScroll();
		SalesManager.Instance.UpdateOffers();
	}

	/// <summary>
	/// Flattens the quest into string keys, for example
	/// {"finished":100,"level":12,"1":999999,"2":3}. It expects mission keys 1..Count with no gaps.
	/// </summary>
	private QuestEventArgs CreateQuestArgs(string qId, QuestItemData qData)
	{
		Dictionary<string, int> missionData = new Dictionary<string, int>
		{
			{
				"finished",
				qData.finish
			},
			{
				"level",
				qData.level
			}
		};
		int count = qData.missionAndCount.Count;
		for (int i = 0; i < count; i++)
		{
			missionData.Add((i + 1).ToString(), qData.missionAndCount[i + 1]);
		}
		return new QuestEventArgs
		{
			QuestID = qId,
			missionData = missionData
		};
	}

	private void OnQuestCompleteEvent(QuestEventArgs questArgs)
	{
		if (this.QuestCompleteEvent != null)
		{
			this.QuestCompleteEvent(this, questArgs);
		}
		if (QuestManager.QuestCompleteAction != null)
		{
			QuestManager.QuestCompleteAction(this, questArgs);
		}
	}

	/// <summary>
	/// Fallback used before Start subscribes: after 5 s it shows the dialog and opens the children.
	/// Children that are already registered are skipped.
	/// </summary>
	private IEnumerator ShowDialog(string qid, JsonData questData)
	{
		yield return new WaitForSeconds(5f);
		ShowQuestDialogWindow(this, new QuestEventArgs
		{
			QuestID = qid
		});
		OpenChildQuests(qid);
	}

	public void OpenChildQuests(string qId)
	{
		JsonData updates = GameData.instance.jsonData["updates"];
		JsonData quests = GameData.instance.jsonData["quests"];
		Dictionary<string, string> completedQuests = new Dictionary<string, string>();
		// Quest ids must be numeric, because they are parsed as ints here.
		bool isNewUpdate = newUpdateQuestsID.Contains(int.Parse(qId));
		for (int i = 0; i < data.Count; i++)
		{
			// Skips definitions that are not children of qId or are already known, which keeps
			// repeated calls for the same parent from adding duplicates.
			if (!(data[i]["parent"].ToString() == qId) || questDataDictionary.ContainsKey(data[i]["ID"].ToString()))
			{
				continue;
			}
			// A quest tied to an update opens only when that update exists and lists "Android"
			// under its social keys.
			if (data[i]["update"].ToString() != string.Empty)
			{
				string updateKey = data[i]["update"].ToString();
				if (!updates.Keys.Contains(updateKey))
				{
					continue;
				}
				if (!updates[updateKey]["social"].Keys.Contains("Android"))
				{
					continue;
				}
			}
			if (data[i]["enable"].ToString() == "0")
			{
				continue;
			}
			// Listeners hear about every enabled child, including the id skipped just below, which
			// LoadQuests also leaves out of the save.
			if (OnOpenedChildQuests != null)
			{
				OnOpenedChildQuests(data[i]["ID"].ToString());
			}
			if (data[i]["ID"].ToString() == "1497")
			{
				continue;
			}
			// A quest without missions is recorded as finished at once, never enters openQuests,
			// and its own children are opened recursively. A chain of such steps is therefore
			// walked depth first in one call. Types 2, 4 and 6 queue chapter windows; other types
			// raise the dialog event.
			if (data[i]["missions"] == null)
			{
				string qid = data[i]["ID"].ToString();
				switch (int.Parse(data[i]["type"].ToString()))
				{
				case 2:
					CheckChapterStart(qid);
					break;
				case 4:
					CheckChapterEnd(qid);
					break;
				case 6:
					CheckChapterStory(qid);
					break;
				default:
				{
					CallNoneMissionsQuestAddEvent(this, new QuestEventArgs
					{
						QuestID = qid
					});
					// Compares against the newest update (the last key). The PlayerPrefs key
					// limits this branch to one run per update, and only while the parent quest is
					// not still open.
					string lastUpdate = updates.Keys.Last();
					if (quests[qid]["update"].ToString() == lastUpdate && !openQuests.ContainsKey(quests[qid]["parent"].ToString()) && PlayerPrefs.GetString("CheckUpdateForOpenStartDialog") != lastUpdate)
					{
						PlayerPrefs.SetString("CheckUpdateForOpenStartDialog", lastUpdate);
						if (this.NoneMissionsQuestAddEvent == null)
						{
							StartCoroutine(ShowDialog(qid, quests));
						}
					}
					break;
				}
				}
				questDataDictionary.Add(qid, new QuestItemData(UnixTime.instance.GetNowTime(), new Dictionary<int, int>()));
				if (isNewUpdate)
				{
					newUpdateQuestsID.Add(int.Parse(qid));
				}
				OpenChildQuests(qid);
				continue;
			}
			// Every mission starts at 0. Missions with score "1" are credited from current game
			// state, so progress that already exists counts when the quest opens.
			Dictionary<int, int> missionCounts = new Dictionary<int, int>();
			int completedMissions = 0;
			for (int j = 1; j < data[i]["missions"].Count + 1; j++)
			{
				string missionKey = j.ToString();
				missionCounts.Add(j, 0);
				JsonData mission = data[i]["missions"][missionKey];
				if (mission["score"].ToString() != "1")
				{
					continue;
				}
				// A scored mission must have a target list, because the first target is read
				// before the event is checked.
				string target = mission["target"][0].ToString();
				if (!mission.Keys.Contains("event"))
				{
					continue;
				}
				switch (mission["event"].ToString())
				{
				case "exchange":
				{
					if (!(mission["controller"].ToString() == "barter"))
					{
						break;
					}
					BarterDataSaves barterData = BarterManager.instance.BarterData;
					if (barterData.isQuestCompleted)
					{
						missionCounts[j] = int.Parse(mission["need"].ToString());
						completedMissions++;
						break;
					}
					// Until the barter quest is done, the counter is the number of selected barter
					// items whose state is true.
					int selectedCount = barterData.selectedItemsStates.Count((KeyValuePair<string, bool> pair) => pair.Value);
					missionCounts[j] = selectedCount;
					if (missionCounts[j] >= int.Parse(mission["need"].ToString()))
					{
						completedMissions++;
					}
					break;
				}
				case "instance":
				case "buy":
					// Owning any unit with this id counts the mission as complete, whatever its
					// need.
					if (UnitsManager.instance.GetCount(int.Parse(target)) > 0)
					{
						missionCounts[j] = UnitsManager.instance.GetCount(int.Parse(target));
						completedMissions++;
					}
					break;
				case "improve":
					if (UnitsManager.instance.GetCount(int.Parse(target)) > 0)
					{
						// Sums unitLevel minus openProductLevel over units whose sid matches, plus
						// 1 for each upgraded unit. For example, levels 3 and 2 with
						// openProductLevel 1 and one upgrade give 2+1+1=4.
						List<Unit> units = UnitsManager.instance.FindAllBySid(int.Parse(target));
						foreach (Unit unit in units)
						{
							int unitLevel = unit.unitLevel - unit.openProductLevel;
							if (unit.sid == target)
							{
								missionCounts[j] += unitLevel;
								if (unit.upgrade > 0)
								{
									missionCounts[j]++;
								}
							}
						}
						if (missionCounts[j] >= int.Parse(mission["need"].ToString()))
						{
							completedMissions++;
						}
					}
					break;
				case "upgrade":
					if (UnitsManager.instance.GetCount(int.Parse(target)) > 0)
					{
						List<Unit> units = UnitsManager.instance.FindAllBySid(int.Parse(target));
						foreach (Unit unit in units)
						{
							if (unit.sid == target)
							{
								missionCounts[j] += unit.unitLevel;
								if (unit.upgrade > 0)
								{
									missionCounts[j]++;
								}
							}
						}
						if (missionCounts[j] >= int.Parse(mission["need"].ToString()))
						{
							completedMissions++;
						}
					}
					else if (mission["controller"].ToString().ToLower() == "qboss")
					{
						missionCounts[j] = 999;
						completedMissions++;
					}
					break;
				case "openzone":
					if (WorldManager.instance.worldState != WorldState.TREASURE_WORLD)
					{
						if (WorldManager.instance.zonesData.ContainsKey(target))
						{
							missionCounts[j]++;
						}
						if (missionCounts[j] >= int.Parse(mission["need"].ToString()))
						{
							completedMissions++;
						}
					}
					break;
				case "facebook":
					if (mission["controller"].ToString() == "social")
					{
						int fbConnected = (int)PrefsManager.GetObj(PrefsTypes.NeedConnectFb);
						if (fbConnected == 1)
						{
							missionCounts[j]++;
						}
						if (missionCounts[j] >= int.Parse(mission["need"].ToString()))
						{
							completedMissions++;
						}
					}
					break;
				case "rate":
					if (mission["controller"].ToString() == "social")
					{
						int rateClicked = (int)PrefsManager.GetObj(PrefsTypes.ClickRateButton);
						if (rateClicked == 1)
						{
							missionCounts[j]++;
						}
						if (missionCounts[j] >= int.Parse(mission["need"].ToString()))
						{
							completedMissions++;
						}
					}
					break;
				case "state":
					if (WorldManager.instance.currentWorldName == target)
					{
						missionCounts[j]++;
						if (missionCounts[j] >= int.Parse(mission["need"].ToString()))
						{
							completedMissions++;
						}
					}
					break;
				}
			}
			// Only scored missions can raise completedMissions, so a quest with any unscored
			// mission never qualifies here.
			if (completedMissions == data[i]["missions"].Count)
			{
				string questId = data[i]["ID"].ToString();
				completedQuests.Add(questId, questId);
			}
			SoundManager.Instance.PlaySingle("NewQuest");
			// Finish 0 marks the quest as open; the same object goes into both maps.
			QuestItemData value = new QuestItemData(0, missionCounts);
			openQuests.Add(data[i]["ID"].ToString(), value);
			questDataDictionary.Add(data[i]["ID"].ToString(), value);
			if (isNewUpdate)
			{
				newUpdateQuestsID.Add(int.Parse(data[i]["ID"].ToString()));
			}
		}
		// Runs after every child is registered. Fully prefilled quests can complete here, which in
		// turn opens their own children after the reward delay.
		checkWhenClose(new List<string>(completedQuests.Keys));
	}

	private IEnumerator ShopUpdatesDialog(string qid)
	{
		yield return new WaitForSeconds(3f);
		CallNoneMissionsQuestAddEvent(this, new QuestEventArgs
		{
			QuestID = qid
		});
	}

	private void checkWhenClose(List<string> list)
	{
		CheckQuestComplete(list);
	}

	/// <summary>
	/// Returns false when key has no children or none of them is in the save.
	/// </summary>
	private bool checkQuest(string key)
	{
		JsonData savedQuests = SceneGameData.instance.JsonFile["quests"];
		List<string> childIds = new List<string>();
		for (int i = 0; i < data.Count; i++)
		{
			if (data[i]["parent"].ToString() == key)
			{
				childIds.Add(data[i]["ID"].ToString());
			}
		}
		List<string> keys = new List<string>(savedQuests.Keys);
		return childIds.Any((string t1) => keys.Any((string t) => t1 == t));
	}

	/// <summary>
	/// Same world rule as CheckAction, but dream entries are compared as numbers with the active
	/// scene's name, which must therefore parse as an int. Quests that are not open are never
	/// shown.
	/// </summary>
	public bool ShowThisQuestInThisWorld(string qId)
	{
		int sceneNumber = int.Parse(SceneManager.GetActiveScene().name);
		JsonData quests = GameData.instance.jsonData["quests"];
		bool result = false;
		if (openQuests.ContainsKey(qId))
		{
			if ((quests[qId]["dream"] == null || string.IsNullOrEmpty(quests[qId]["dream"].ToString())) && (WorldManager.instance.worldState == WorldState.MAIN_WORLD || WorldManager.instance.worldState == WorldState.TUTORIAL || WorldManager.instance.worldState == WorldState.FRIEND_WORLD))
			{
				result = true;
			}
			else if (quests[qId]["dream"] != null && !string.IsNullOrEmpty(quests[qId]["dream"].ToString()))
			{
				for (int i = 0; i < quests[qId]["dream"].Count; i++)
				{
					if (int.Parse(quests[qId]["dream"][i].ToString()) == sceneNumber)
					{
						result = true;
						break;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// questDataDictionary is not cleared here and is expected to start empty; a saved id already
	/// present makes Add throw.
	/// </summary>
	public void LoadQuests()
	{
		data = GameData.instance.jsonData["quests"];
		openQuests = new Dictionary<string, QuestItemData>();
		JsonData savedQuests = SceneGameData.instance.JsonFile["quests"];
		foreach (string key in savedQuests.Keys)
		{
			JsonData questInfo = savedQuests[key];
			if (!(key == "1497"))
			{
				Dictionary<int, int> missionCount = LoadMissionAndCount(questInfo);
				int finish = LoadFinished(questInfo);
				int level = LoadUserLevel(questInfo);
				QuestItemData questItemData = new QuestItemData(finish, missionCount, level);
				questDataDictionary.Add(key, questItemData);
				// A finish of 0 or less means the quest is still open.
				if (finish <= 0)
				{
					openQuests.Add(key, questItemData);
				}
			}
		}
		CheckForNewUpdateQuest();
	}

	/// <summary>
	/// Finds definitions missing from the save whose parent is known and finished, such as quests
	/// added by newer data, and opens that parent's children. A parent with several new children is
	/// processed again each time, and the repeats add nothing.
	/// </summary>
	private void CheckForNewUpdateQuest()
	{
		for (int i = 0; i < data.Count; i++)
		{
			string parentId = data[i]["parent"].ToString();
			string questId = data[i]["ID"].ToString();
			if (!questDataDictionary.ContainsKey(questId) && questDataDictionary.ContainsKey(parentId) && !openQuests.ContainsKey(parentId))
			{
				OpenChildQuests(parentId);
			}
		}
	}

	private int LoadUserLevel(JsonData questInfo)
	{
		// Saves without a level read as 0.
		int result = ((!questInfo.Keys.Contains("level")) ? 0 : int.Parse(questInfo["level"].ToString()));
		return result;
	}

	/// <summary>
	/// Handles two save layouts: a "missionAndCount" array mapped by position to keys 1..n, or
	/// numeric properties on the quest itself. For example, {"finish":0,"1":3,"2":0} gives
	/// {1:3,2:0}, and "finish" is skipped because it is not numeric.
	/// </summary>
	private Dictionary<int, int> LoadMissionAndCount(JsonData questInfo)
	{
		Dictionary<int, int> missionAndCount = new Dictionary<int, int>();
		if (questInfo.Keys.Contains("missionAndCount"))
		{
			for (int i = 0; i < questInfo["missionAndCount"].Count; i++)
			{
				missionAndCount.Add(i + 1, int.Parse(questInfo["missionAndCount"][i].ToString()));
			}
		}
		else
		{
			foreach (KeyValuePair<string, JsonData> item in questInfo.Cast<KeyValuePair<string, JsonData>>())
			{
				if (int.TryParse(item.Key, out var result))
				{
					int value = int.Parse(item.Value.ToString());
					missionAndCount.Add(result, value);
				}
			}
		}
		return missionAndCount;
	}

	/// <summary>
	/// Prefers "finish" and falls back to "finished", the key CreateQuestArgs writes.
	/// </summary>
	private static int LoadFinished(JsonData questInfo)
	{
		string text = "finish";
		if (!questInfo.Keys.Contains("finish"))
		{
			text = "finished";
		}
		string s = questInfo[text].ToString();
		int result = int.Parse(s);
		return result;
	}

	private void CheckTerritoryQuestsComplete()
	{
		if (SceneManager.GetActiveScene().name == "398")
		{
			CheckAction("user", "visit", "1");
		}
		// Outside friend worlds, reports the current world as a user/state action, which credits
		// state missions for that world.
		if (!WorldManager.instance.IsFriendWorld)
		{
			CheckAction("user", "state", WorldManager.instance.currentWorldName);
		}
	}

	private void ReadQuestsControllers()
	{
		questsData = GameData.instance.jsonData["questsIndex"];
	}

	/// <summary>
	/// Queues the start window only for a chapter higher than openedChapter. For example, with
	/// openedChapter 3, a chapter 3 quest shows nothing, while chapter 4 shows the window and sets
	/// openedChapter to 4.
	/// </summary>
	private void CheckChapterStart(string questId)
	{
		if (WorldManager.instance.worldState != WorldState.TUTORIAL)
		{
			int chapter = int.Parse(GameData.instance.jsonData["quests"][questId]["chapter"].ToString());
			if (chapter > openedChapter)
			{
				openedChapter = chapter;
				Hashtable arg = new Hashtable
				{
					{
						"status",
						"start"
					},
					{
						"chapterId",
						openedChapter.ToString()
					},
					{
						"questId",
						questId
					}
				};
				WindowManager.instance.AddWindowToQueue<QuestWindowChapter>(WindowPriority.Normal, arg);
			}
		}
	}

	private void CheckChapterEnd(string questId)
	{
		if (WorldManager.instance.worldState != WorldState.TUTORIAL)
		{
			int type = 0;
			if (GameData.instance.jsonData["quests"][questId].Keys.Contains("type"))
			{
				type = int.Parse(GameData.instance.jsonData["quests"][questId]["type"].ToString());
			}
			bool isChapterEnd = false;
			if (type == 4)
			{
				isChapterEnd = true;
			}
			if (isChapterEnd)
			{
				int chapterId = int.Parse(GameData.instance.jsonData["quests"][questId]["chapter"].ToString());
				// The reward is the chapter's own bonus map of material id to amount, not the
				// quest's bonus. It is added in full.
				Dictionary<int, int> receivedReward = GameData.instance.jsonData["chapters"][chapterId.ToString()]["bonus"].Keys.ToDictionary(int.Parse, (string rewardMaterial) => int.Parse(GameData.instance.jsonData["chapters"][chapterId.ToString()]["bonus"][rewardMaterial].ToString()));
				Stock.instance.AddAll(receivedReward);
				Hashtable arg = new Hashtable
				{
					{
						"status",
						"finish"
					},
					{
						"chapterId",
						chapterId.ToString()
					},
					{
						"questId",
						questId
					}
				};
				WindowManager.instance.AddWindowToQueue<QuestWindowChapter>(WindowPriority.Normal, arg);
			}
		}
	}

	/// <summary>
	/// Unlike CompleteQuest, amounts are not split by sign; the whole bonus map goes to AddAll.
	/// </summary>
	private static void CheckChapterStory(string questId)
	{
		if (WorldManager.instance.worldState != WorldState.TUTORIAL)
		{
			int chapter = int.Parse(GameData.instance.jsonData["quests"][questId]["chapter"].ToString());
			Dictionary<int, int> reward = new Dictionary<int, int>();
			if (GameData.instance.jsonData["quests"][questId].Keys.Contains("bonus") && GameData.instance.jsonData["quests"][questId]["bonus"] != null)
			{
				foreach (string key in GameData.instance.jsonData["quests"][questId]["bonus"]["materials"].Keys)
				{
					reward.Add(int.Parse(key), int.Parse(GameData.instance.jsonData["quests"][questId]["bonus"]["materials"][key].ToString()));
				}
			}
			Stock.instance.AddAll(reward);
			Hashtable arg = new Hashtable
			{
				{
					"status",
					"story"
				},
				{
					"chapterId",
					chapter.ToString()
				},
				{
					"questId",
					questId
				}
			};
			WindowManager.instance.AddWindowToQueue<QuestWindowChapter>(WindowPriority.Normal, arg);
		}
	}

	public int GetChapterDataToSave()
	{
		return openedChapter;
	}

	/// <summary>
	/// Only works in the tutorial. It stores the finished quest with a single mission counted as 1
	/// and raises the completion events. The next quest, unless it is -1, goes into
	/// questDataDictionary with its mission at 0 but is not added to openQuests. Remove then Add
	/// replaces any existing entry.
	/// </summary>
	public void TutorialQuestComplete(int completedQuestId, int nextQuestId)
	{
		if (WorldManager.instance.worldState != WorldState.TUTORIAL)
		{
			return;
		}
		string completedId = completedQuestId.ToString();
		int nowTime = UnixTime.instance.GetNowTime();
		Dictionary<int, int> missions = new Dictionary<int, int>();
		missions.Add(1, 1);
		QuestItemData completedData = new QuestItemData(nowTime, missions, User.instance.userLevel);
		if (questDataDictionary.ContainsKey(completedId))
		{
			questDataDictionary.Remove(completedId);
		}
		questDataDictionary.Add(completedId, completedData);
		OnQuestCompleteEvent(CreateQuestArgs(completedId, completedData));
		if (nextQuestId != -1)
		{
			string nextId = nextQuestId.ToString();
			int finish = 0;
			missions = new Dictionary<int, int>();
			missions.Add(1, 0);
			QuestItemData nextData = new QuestItemData(finish, missions, User.instance.userLevel);
			if (questDataDictionary.ContainsKey(nextId))
			{
				questDataDictionary.Remove(nextId);
			}
			questDataDictionary.Add(nextId, nextData);
		}
		SocialNetworking.instance.SendTutorialQuestsWebRequest();
	}

	public void NewUpdateQuestComing(string newQuest)
	{
		// Replaces the whole list with the single new id.
		newUpdateQuestsID.Clear();
		newUpdateQuestsID.Add(int.Parse(newQuest));
	}

	public List<int> GetNewQuests()
	{
		// Returns the live list, so callers see and share later changes.
		return newUpdateQuestsID;
	}

	public bool CheckIfNew(string newId)
	{
		return newUpdateQuestsID.Contains(int.Parse(newId));
	}

	/// <summary>
	/// Appends the saved ids without clearing the list first.
	/// </summary>
	public void CheckUpdatesInSave()
	{
		if (SceneGameData.instance.UserJson.Keys.Contains("newUpdateQuests"))
		{
			JsonData newUpdateQuests = SceneGameData.instance.UserJson["newUpdateQuests"];
			for (int i = 0; i < newUpdateQuests.Count; i++)
			{
				newUpdateQuestsID.Add(int.Parse(newUpdateQuests[i].ToString()));
			}
		}
	}

	/// <summary>
	/// After a mission-less quest closes, queues a dialog window for each open child whose missions
	/// list is empty.
	/// </summary>
	private void ShowQuestWindowAfterNonMission(object sender, QuestEventArgs e)
	{
		foreach (string key in openQuests.Keys)
		{
			if (data.Keys.Contains(key) && data[key]["parent"].ToString() == e.QuestID && data[key]["missions"].Count == 0)
			{
				WindowManager.instance.AddWindowToQueue<QuestWindow>(WindowPriority.Low, new Hashtable
				{
					{
						"questId",
						key
					},
					{
						"dialog",
						true
					}
				});
			}
		}
	}

	private static void ShowQuestDialogWindow(object sender, QuestEventArgs e)
	{
		Hashtable arg = new Hashtable
		{
			{
				"questId",
				e.QuestID
			},
			{
				"dialog",
				true
			}
		};
		WindowManager.instance.AddWindowToQueue<QuestWindow>(WindowPriority.Low, arg);
	}
}
