/*
 * Runs a chain of daily quest stages read from the "daylics" game data. Each stage draws a set
 * number of random missions suited to the player level and tracks progress per mission id.
 * CheckAction advances that progress and grants mission bonuses; once every mission is done,
 * StageComplete grants the stage reward, advances Stage and draws new missions. LoadQuests must
 * run first, since it loads the data that the Stage setter and every lookup read; progress and
 * stage go to prefs when the app pauses.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using MiniJSON;
using SaveManagerNamespace;

public class DailyQuestManager : MonoBehaviour {

    private static DailyQuestManager _instance;
    private DailySender _dailySender;

    private JsonData dailyQuestsData;
    /// <summary>
    /// Mission id to current progress, held at that mission's need once reached.
    /// </summary>
    private Dictionary<string, int> dailyQuests;

    /// <summary>
    /// Missions node of the current stage, refreshed by the Stage setter only for stages 1 to 3.
    /// </summary>
    private JsonData stageMission;
    private int _stage;
    public const string DAILY_SENDER = "DailySender";

    public static DailyQuestManager instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<DailyQuestManager>();
            }

            return _instance;
        }
    }

    public event System.Action OnDailyComplete;

    /// <summary>
    /// Only stages 1 to 3 take progress. For each mission whose controller and event match, count
    /// is added once per target entry equal to fId. Example: need 5, progress 3 and count 4 give 7,
    /// which is clamped to 5, and the mission's bonus is added.
    /// </summary>
    public void CheckAction(string controller, string _event, string fId, int count = 1) {

        //"Основная фаза не началась или уже закончена."
        if (Stage <= 0 || Stage >= 4)
            return;

        var flag = false;
        var bonus = new Dictionary<int,int>();
        // Iterates over a copy because progress values in dailyQuests are written inside the loop.
        var tempdailyQuests = new Dictionary<string, int>(dailyQuests);
    
        foreach(var key in tempdailyQuests.Keys.Where(key =>
                stageMission[key]["controller"].ToString().Equals(controller)    	
                && stageMission[key]["event"].ToString().Equals(_event))){
            
        	for (int i = 0; i < stageMission[key]["target"].Count; i++) {
        		if(stageMission[key]["target"][i].ToString() != fId) continue;
					int need = int.Parse(stageMission[key]["need"].ToString()); //Требуется для завершения задачи
				if(dailyQuests[key] >= need) continue;
				dailyQuests[key] += count;
						
		        if(dailyQuests[key] < need) continue;
						
		        dailyQuests[key] = need;
		        foreach (var bonusKey in stageMission[key]["bonus"].Keys) {
		        	var bonusId = int.Parse(bonusKey);
		        	// Bonuses of all missions finished in one call are summed per material id and
		        	// granted together at the end.
		        	bonus[bonusId] = (bonus.ContainsKey(bonusId) ? bonus[bonusId] : 0) + int.Parse(
						stageMission[key]["bonus"][bonusKey].ToString());
		        }
							
					        flag = true;
					        if (_dailySender)
					            _dailySender.PlayCompleteAnimation();
					    	
			}
        }

        // GenerateQuests fills dailyQuests with exactly MissionCount entries, so equality means
        // every mission is done.
        int completedMissions = dailyQuests.Keys.Where(key =>
            dailyQuests[key] >= int.Parse(stageMission[key]["need"].ToString())).Count();
        
	    if (completedMissions == MissionCount) {
	        StageComplete();
	    }

		// Runs after StageComplete, so the stage reward reaches the stock before the mission
		// bonuses of the same call.
		if (flag) {
		        Stock.instance.AddAll(bonus);
		    }
    }
    /// <summary>
    /// Метод окончания заданий дневных квестов.
    /// </summary>
    private void StageComplete() {
        
        // Read before Stage is incremented, so this is the reward of the finished stage.
        var bonus = 
        	dailyQuestsData[Stage.ToString()]["bonus"]
        		.Keys.ToDictionary(int.Parse, bonusKey => int.Parse(
        			dailyQuestsData[Stage.ToString()]["bonus"][bonusKey].ToString()));

        PrefsManager.SetObj(PrefsTypes.DailyQuests, string.Empty);

        var questData = new Hashtable {{"id", "dailyQuest"}, {"bonuses", bonus}};
        WindowManager.instance.AddWindowToQueue<QuestRewardWindow>(WindowPriority.Normal, questData);
        
        Stage++;
        
        // Stage may end one past the last stage; OnDailyComplete fires then and no missions are
        // generated.
        if (Stage <= dailyQuestsData.Count)
            GenerateQuests();
        else
            OnDailyComplete?.Invoke(); 
        
        // If the quest window is open, it is closed and queued again so it shows the new stage.
        var dailyQuests = WindowManager.instance.GetWindow<DailyQuestWindow>();
        if (dailyQuests) {
            dailyQuests.CloseWindow(false);
            WindowManager.instance.AddWindowToQueue<DailyQuestWindow>(WindowPriority.Normal, null);
        }
        
        Stock.instance.AddAll(bonus);
    }
    /// <summary>
    /// Метод, вызываемый при заходе в игру (для получения данных).
    /// </summary>
    public void LoadQuests() {
        dailyQuests = new Dictionary<string, int>();
        dailyQuestsData = GameData.instance.jsonData["daylics"];
        
        // Sets Stage through the setter, which needs dailyQuestsData, loaded on the line above.
        Stage =  (int)PrefsManager.GetObj(PrefsTypes.DailyQuestStage);

        var needQuestReset =  UnixTime.instance.GetNowTime() > 
	                              (int)PrefsManager.GetObj(PrefsTypes.DailyTimeCheckpoint);

        if (Stage == 0 || needQuestReset) {
            StartFromBegining();
            return;
        } 
        
        if (Stage <= dailyQuestsData.Count) {
            var quests = PrefsManager.GetObj(PrefsTypes.DailyQuests).ToString();

            // Saved progress that is empty or unreadable restarts the chain from stage 1.
            var result = TryGetSaveData(quests);
            if (result == null) {
                StartFromBegining();
                return;
            }
            
            foreach(var pair in result) {
                dailyQuests.Add(pair.Key, int.Parse(pair.Value.ToString()));
            }
        } else {
            // Past the last stage no progress is restored; only the checkpoint moves to tomorrow's
            // time.
            PrefsManager.SetObj(PrefsTypes.DailyTimeCheckpoint, UnixTime.instance.GetTommorowTime());
        }
    }

    private void StartFromBegining() {
        var timeCheckpoint = UnixTime.instance.GetTommorowTime();
        PrefsManager.SetObj(PrefsTypes.DailyTimeCheckpoint, timeCheckpoint);
        
        Stage = 1; //Если нет, то начинаем всё заново.
        GenerateQuests();
    }

    /// <summary>
    /// Returns null for an empty string, unparseable text, or JSON that is not an object.
    /// </summary>
    private static Dictionary<string, object> TryGetSaveData(string quests) {
        if (string.IsNullOrEmpty(quests)) return null;
        
        var tempJson = Json.Deserialize(quests);

        if (tempJson == null) return null;

        try {
            var result = tempJson as Dictionary<string, object>;
            return result;
        } catch {
            CustomLogger.DebugLogger.Log(tempJson, "Объект не может быть приведен в тип Dictionary<string, object>.");
        }

        return null;
    }

    public void GenerateQuests() {
        var capacity = MissionCount;
        
        JsonData missions = dailyQuestsData[Stage.ToString()]["missions"];
        // Keeps mission ids whose levelStart to levelFinish range, inclusive, contains the player
        // level.
        var suitableForLevelQuests =
            missions.Keys.Select(key => new {key, qId = missions[key]})
                .Where(a => int.Parse(a.qId["levelStart"].ToString()) <= User.instance.userLevel 
                            && int.Parse(a.qId["levelFinish"].ToString()) >= User.instance.userLevel)
                .Select(a => a.key).ToList();

        dailyQuests.Clear();
        
        // At least three candidates are needed; otherwise Stage becomes 0, which blocks
        // CheckAction and the sender.
        if (suitableForLevelQuests.Count >= 3) {
            for (int i = 0; i < capacity; i++) {
                // The int Range excludes its upper bound; removing each picked id keeps the draws
                // distinct.
                var targetQuest = Random.Range(0, suitableForLevelQuests.Count);
                dailyQuests.Add(suitableForLevelQuests[targetQuest], 0);
                suitableForLevelQuests.Remove(suitableForLevelQuests[targetQuest]);
            }
        } else {
            Stage = 0;
        }
    }
    
    /// <summary>
    /// Spawns a daily sender with a 1 by 1 footprint on the parent's island, near the parent.
    /// </summary>
    public void CreateSender(GameObject parent) {
        if (!CheckSenderCondition())
            return;
        
        var newIsland = Instantiate(PrefabsManager.instance.GetUnit(DAILY_SENDER) , Vector2.zero, Quaternion.identity);
        if (!newIsland)
            return;
        
        _dailySender = newIsland.GetComponentInChildren<DailySender>();
        var parentReplace = parent.GetComponent<Replace>();
        var unitComponent = newIsland.GetComponentInChildren<Unit>();
        unitComponent.lengthXwidth = Vector2.one;
        var replaceComponent = newIsland.GetComponentInChildren<Replace>();
        replaceComponent.fromShop = false;
        replaceComponent.unitIsland = parentReplace.unitIsland;
        
        var newPosition = new Vector2();
        var parentUnit = parentReplace.GetComponent<Unit>();
        if (!parentUnit)
            return;

        var found = false;
        // Scans offsets -5 to 5 around the cell just past the parent's footprint, x outer, taking
        // the first in-bounds non-wall cell. Example: a parent at (10, 4) sized (2, 2) is tried
        // first at (7, 1). If no cell qualifies, the last one tried is kept.
        for (int xOffset = -5; xOffset <= 5; xOffset++) {
            for (int yOffset = -5; yOffset <= 5; yOffset++) {
                
                newPosition = new Vector2(parentReplace.positionInGrid.x + parentUnit.lengthXwidth.x + xOffset,
                    parentReplace.positionInGrid.y + parentUnit.lengthXwidth.y + yOffset);
                
                var grid = replaceComponent.unitIsland.grid;
                if (newPosition.x >= 0 && newPosition.y >= 0 && newPosition.x < grid.GetLength(0) && newPosition.y < grid.GetLength(1)
                    && !grid[(int) newPosition.x, (int) newPosition.y].isWall) {
                    found = true;
                    break;
                }
            }
            if (found)
                break;
        }
        
        replaceComponent.positionInGrid = newPosition;
        newIsland.transform.parent = parentReplace.unitIsland.transform;
        newIsland.transform.localPosition =
            Island.ConvertToUnityDimention(newIsland.GetComponentInChildren<Replace>().positionInGrid);
        
        var srs = newIsland.GetComponentsInChildren<SpriteRenderer>(true);
        // Each renderer keeps its offset from the first one and adds the computed depth, so orders
        // 10 and 12 with depth 300 become 300 and 302.
        var baseOrder = srs[0].sortingOrder;
        foreach (var sr in srs) {
            var order = sr.sortingOrder - baseOrder;
            var depth = Replace.CalculateUnitDepth(newIsland.GetComponentInChildren<Replace>().positionInGrid,
                newIsland.GetComponentInChildren<Unit>());
            sr.sortingOrder = depth + order;
        }
    }

    private bool CheckSenderCondition() {
        if (WorldManager.instance.worldState == WorldState.TUTORIAL)
            return false;
        return NeedInstantiateSender();
    }

    public void OpenDailyWindow() {
        // Opens the window at Stage 4 or at any stage up to the number of stages, 0 included.
        if (Stage == 4 || Stage <= dailyQuestsData.Count)
            WindowManager.instance.AddWindowToQueue<DailyQuestWindow>(WindowPriority.Normal, null);
    }
    
    private void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus)
            SaveToPrefs();
        
    }

    public void SaveToPrefs() {
        // Progress is stored as JSON next to the stage; LoadQuests reads both back.
        string jsonString = Json.Serialize(dailyQuests);
        
        PrefsManager.SetObj(PrefsTypes.DailyQuests, jsonString);
        PrefsManager.SetObj(PrefsTypes.DailyQuestStage, Stage);
    }

    public JsonData StageBonus =>
        dailyQuestsData[Stage.ToString()]["bonus"];

    /// <summary>
    /// Returns the id at the given position in the dictionary's enumeration order, or an empty
    /// string when the position is out of range.
    /// </summary>
    public string GetQuestIdByNumber(int itemNum) {
        var step = 0;
        var returnStr = string.Empty;
        foreach(var str in dailyQuests.Keys) {
            if(itemNum == step) {
                returnStr = str;
                break;
            }
            step++;
        }
        return returnStr;
    }

    public JsonData GetQuestItem(string qId) =>
        dailyQuestsData[Stage.ToString()]["missions"][qId];

    public int GetQuestProgress(string qId) =>
        dailyQuests[qId];
    
    public int MissionCount =>
        int.Parse(dailyQuestsData[Stage.ToString()]["count"].ToString());

    public int Stage {
        get { return _stage; }
        private set {
            _stage = value;
            // Other values leave stageMission as it was.
            if (_stage > 0 && _stage < 4) {
                stageMission = dailyQuestsData[_stage.ToString()]["missions"];
            }
        }
    }

    public bool NeedInstantiateSender() =>
        WorldManager.instance.worldState == WorldState.MAIN_WORLD && Stage > 0;
}
