/*
 * Tracks progress toward achievements and reports finished ones. Start reads the saved completed
 * count and the "ach" and "achIndex" tables. It then builds an index from controller to event to
 * target id to achievement IDs, and runs a completion check. That check relies on LoadAchivements
 * having already filled achivements with a saved stage and count per achievement. CheckAction adds
 * progress for an event and reruns the check. The check counts met stages for the on-screen label
 * and, for each one, asks the game service whether the achievement is unlocked; if it is not, it
 * reports it and raises OnUnblockAchivement.
 */
using CustomLogger;
using SaveManagerNamespace;
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using LitJson;
using UnityEngine;

public class AchivementManager : MonoBehaviour
{
    private static AchivementManager _instance;
    /// <summary>
    /// Finds the scene instance on first access and caches it for later calls.
    /// </summary>
    public static AchivementManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AchivementManager>();
            }
            return _instance;
        }
    }

    public const string AchIdName = "google";
    /// <summary>
    /// Starts with an empty handler so that invoking it never needs a null check.
    /// </summary>
    public static event Action<string> OnUnblockAchivement = (string a) =>
    {
    };

    private int _complAchCount;
    [HideInInspector]
    public int ComplAchCount { get { return _complAchCount; } set { _complAchCount = value; } }
    public Dictionary<int, AchivementItemData> achivements;
    /// <summary>
    /// Maps controller to event to target id to the IDs of achievements whose first mission listens
    /// there; target id 0 holds achievements that have no target list.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, Dictionary<int, List<int>>>> controllers = new Dictionary<string, Dictionary<string, Dictionary<int, List<int>>>>();
    private JsonData achs;
    private JsonData achsIndex;
    private List<int> achieves;

    private void Start()
    {
        ComplAchCount = (int)PrefsManager.GetObj(PrefsTypes.GetAchivementsCount);
        achs = GameData.instance.jsonData["ach"];
        achsIndex = GameData.instance.jsonData["achIndex"];
        CreateAchievementsModel();
        // Must run after CreateAchievementsModel, because it indexes controllers by controller and
        // event names that only the model adds.
        HierarchicallyLoadAchievements();
        CheckAchivementComplete();
    }

    /// <summary>
    /// Create achievement data model with all possible events and materials.
    /// </summary>
    private void CreateAchievementsModel()
    {
        foreach (string controller in achsIndex.Keys)
        {
            JsonData eventsJson = achsIndex[controller];
            controllers.Add(controller, new Dictionary<string, Dictionary<int, List<int>>>());
            foreach (string _event in eventsJson.Keys)
            {
                controllers[controller].Add(_event, new Dictionary<int, List<int>>());
            }
        }
    }

    /// <summary>
    /// Load data from source and add them into data model.
    /// </summary>
    private void HierarchicallyLoadAchievements()
    {
        foreach (string achSid in achs.Keys)
        {
            // Disabled achievements stay out of the index, so events never reach them.
            if (achs[achSid]["enable"].ToString() == "0")
                continue;

            JsonData achJD = achs[achSid];
            // Only mission "1" decides which controller, event and targets feed this achievement.
            JsonData missionJD = achJD["missions"]["1"];
            JsonData targetJD = missionJD["target"];
            string controller = missionJD["controller"].ToString();
            string _event = missionJD["event"].ToString();

            // The stored value is the achievement's "ID" field, which CheckAction later uses as
            // the key into achivements.
            int aId = int.Parse(achJD["ID"].ToString());

            var sids = controllers[controller][_event];

            if (targetJD == null)
            {
                if (!sids.ContainsKey(0))
                    sids.Add(0, new List<int>());
                sids[0].Add(aId);
            }
            else
            {
                for (int i = 0; i < targetJD.Count; i++)
                {
                    int sid = int.Parse(targetJD[i].ToString());
                    // A target shared by several achievements gets one list holding all their IDs;
                    // for example, targets [5, 7] for ID 3 add 3 under both 5 and 7.
                    if (!sids.ContainsKey(sid))
                    {
                        var aIdList = new List<int>() { aId };
                        sids.Add(sid, aIdList);
                    }
                    else
                    {
                        sids[sid].Add(aId);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Check action with achievement conditions.
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="_event"></param>
    /// <param name="sid"></param>
    /// <param name="count"></param>
    public void CheckAction(string controller, string _event, int sid, int count)
    {
        // Events that arrive before LoadAchivements has run are dropped.
        if (achivements == null)
            return;
        // The controller and event must exist in achIndex, otherwise the lookup throws; an unknown
        // sid is simply ignored.
        if (controllers[controller][_event].ContainsKey(sid))
        {
            achieves = controllers[controller][_event][sid];
        }
        else
        {
            //not valid sid ignore this event
            return;
        }
        foreach (var aid in achieves)
        {
            // Every achievement tied to this sid gets the same increment, and the full check
            // reruns after each one.
            achivements[aid].count += count;
            CheckAchivementComplete();
        }
    }

    public void CheckAchivementComplete()
    {
        // The count is rebuilt from zero on every check rather than kept incrementally.
        ComplAchCount = 0;
        bool check = false;

        foreach (KeyValuePair<int, AchivementItemData> ach in achivements)
        {
            if (!GameData.instance.jsonData["ach"].Keys.Contains(ach.Key.ToString()))
                continue;

            int current_stage = ach.Value.stage;
            int max_stage = achs[ach.Key.ToString()]["missions"].Count;
            // Walks the missions from the saved stage, reading each by position; every stage whose
            // need is met counts once and triggers a report. For example, stage 0 with needs 10,
            // 50 and 100 and a count of 60 adds two to ComplAchCount and reports twice.
            for (int i = current_stage; i < max_stage; i++)
            {
                int stage_achCount = int.Parse(achs[ach.Key.ToString()]["missions"][i]["need"].ToString());
                int val = ach.Value.count;
                if (val < stage_achCount)
                    continue;

                ComplAchCount++;
                check = true;

                CheckAchivementComplete(ach.Key);
            }
        }
        // The label is refreshed only when at least one stage was met.
        if (check)
        {
            TopPanelBridge.UIPanel.CheckAchLabel(ComplAchCount);
        }
    }

    private void GenerateEvent(string achId)
    {
        OnUnblockAchivement(achId);
    }

    
    private void CheckAchivementComplete(int aId)
    {
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
            return;

        // Starts true so that a missing or empty service ID, or a failing lookup, ends without a
        // report.
        bool achComplete = true;

        if (GameData.instance.jsonData["ach"][aId.ToString()] == null)
            DebugLogger.Log(this, "Achievemnt is null: " + aId);

        string achId = string.Empty;

        JsonData ach = GameData.instance.jsonData["ach"][aId.ToString()];

        if (ach.Keys.Contains(AchIdName) && ach[AchIdName] != null)
        {
            achId = ach[AchIdName].ToString();
            if (achId != string.Empty)
            {
                try
                {
                    achComplete = PlayGamesPlatform.Instance.GetAchievement(achId).IsUnlocked;
                }
                catch
                {
                    DebugLogger.Error(null, "Is authenticated: " + PlayGamesPlatform.Instance.IsAuthenticated());
                    DebugLogger.Error(null, "Achievement ID: " + achId);
                }
            }
        }

        if (achComplete)
            return;

        if (!SocialNetworking.instance.CheckConectionToGooglePlay())
        {
            SocialNetworking.instance.ConnectToGooglePlay();
        }
        // Reports full progress under the service ID and ignores the result callback, then raises
        // the unlock event with that ID.
        PlayGamesPlatform.Instance.ReportProgress(achId, 100d, (bool callback) => { });
        GenerateEvent(achId);
    }


    public void LoadAchivements()
    {
        JsonData achJson;
        // Scene data takes priority over the user's saved achievement block.
        if (SceneGameData.instance.JsonFile.Keys.Contains("ach"))
            achJson = SceneGameData.instance.JsonFile["ach"];
        else
            achJson = SceneGameData.instance.UserJson["achivements"];

        achivements = new Dictionary<int, AchivementItemData>();

        // With no saved data, every enabled achievement starts at stage 0 and count 0.
        if (achJson.Count <= 0)
        {
            achs = GameData.instance.jsonData["ach"];
            List<string> availableAchId = achs.Keys.Where(achId => achs[achId]["enable"].ToString() != "0").ToList();
            foreach (var ach in availableAchId)
            {
                achivements.Add(int.Parse(ach), new AchivementItemData(0, 0));
            }
        }
        else
        {
            var keys = achJson.Keys;
            foreach (string key in keys)
            {
                // Saved keys are achievement IDs, and each entry must hold "stage" and "count".
                int achId = int.Parse(key);
                int stage = int.Parse(achJson[key]["stage"].ToString());
                int count = int.Parse(achJson[key]["count"].ToString());
                achivements.Add(achId, new AchivementItemData(stage, count));
            }
        }
    }

    /// <summary>
    /// Show all results of hierarchically load data model. Only for test.
    /// </summary>
    [Obsolete("DONT USE! Only for test")]
    private void ShowResults()
    {
        foreach (var controller in controllers)
        {
            Debug.Log("<color=red>Controller</color> " + controller.Key);
            foreach (var _event in controller.Value)
            {
                Debug.Log("<color=green>Event</color> " + _event.Key);
                foreach (var id in _event.Value)
                {
                    Debug.Log("<color=blue>Material</color> " + id.Key);
                    foreach (var ach in id.Value)
                    {
                        Debug.Log("<color=pinck>Achieve</color>" + ach);
                    }
                }
            }
        }
        Debug.Log("<color=yellow>Checked!!!!!</color>");
    }

    /// <summary>
    /// Load achievements which have Level Up type events. Only for test.
    /// </summary>
    [Obsolete("DONT USE! Only for test")]
    private void LoadAchievementInformationWithLevelUpEvent()
    {
        foreach (var ach in achs.Keys.Where(achSid => achs[achSid]["missions"]["1"]["event"].ToString() == "levelup"))
        {
            // Sets progress directly to the user's level for achievements whose first mission uses
            // the "levelup" event.
            achivements[int.Parse(ach)].count = User.instance.userLevel;
        }
    }
}
