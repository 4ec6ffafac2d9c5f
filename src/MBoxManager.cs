/*
 * Runs a timed chest-bonus event tracked by a ChestData record of chest index, unlock Unix time
 * and two stage flags. DelayedStart restores that record from the user's "mBox" JSON or creates
 * the first stage, and shows the chest button once the configured quest is completed. During a
 * countdown, Tick updates the label on each Timer.OnTick event. When time runs out the icon shines
 * and a ChestBonusWindow is queued, and SetBonusToNextChest advances through the stages until the
 * event is done. Every property reads and writes _chestData, so that record must exist before any
 * of them is used.
 */
using System.Collections;
using System.Linq;
using LitJson;
using UnityEngine;

public class MBoxManager : MonoBehaviour
{
    private static MBoxManager _instance;

    [SerializeField] 
    private GameObject chestButton;
    [SerializeField] 
    private GameObject iconShine;
    [SerializeField] 
    private UILabel timerLabel;

    private ChestData _chestData;
    private JsonData _bonusData;

    public static MBoxManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<MBoxManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Seconds until the current chest unlocks, negative once that time has passed; setting it
    /// stores an absolute time, e.g. setting 300 when now is 1000 gives NextBonusTime 1300.
    /// </summary>
    public int TimeLeft
    {
        get { return NextBonusTime - UnixTime.instance.GetNowTime(); }
        private set { NextBonusTime = value + UnixTime.instance.GetNowTime(); }
    }

    public int CurrentChest
    {
        get { return _chestData.currentChestId; }
        private set { _chestData.currentChestId = value; }
    }

    public int NextBonusTime
    {
        get { return _chestData.nextBonusTime; }
        private set { _chestData.nextBonusTime = value; }
    }

    public bool IsLastBonus
    {
        get { return _chestData.isLastBonus; }
        private set { _chestData.isLastBonus = value; }
    }

    public bool IsDone
    {
        get { return _chestData.isDone; }
        private set { _chestData.isDone = value; }
    }

    public JsonData BonusData
    {
        // The event config is read once from jsonData["bonus"]["5"] and then cached.
        get { return _bonusData ?? (_bonusData = (GameData.instance.jsonData["bonus"])[5.ToString()]); }
        private set { _bonusData = value; }
    }

    public void DelayedStart()
    {
        StartCoroutine(TryStartEvent());
    }

    private IEnumerator TryStartEvent()
    {
        yield return new WaitForEndOfFrame();
        // A missing "mBox" key passes null, which makes ParseSaveData generate the first stage.
        _chestData = ParseSaveData(SceneGameData.instance.UserJson.Keys.Contains("mBox") ? SceneGameData.instance.UserJson["mBox"] : null);
        if (_chestData.isDone)
        {
            yield break;
        }
        string openQuest = BonusData["quest"].ToString();
        // The button appears only when the quest is known but no longer among the open quests.
        // Friend, treasure-island and tutorial worlds return before the quest listener is added.
        if (QuestManager.instance.questDataDictionary.ContainsKey(openQuest) && !QuestManager.instance.openQuests.ContainsKey(openQuest))
        {
            if (WorldManager.instance.IsFriendOrTreasureIslandWorld() || WorldManager.instance.worldState == WorldState.TUTORIAL)
            {
                yield break;
            }

            NGUITools.SetActive(chestButton, true);
            EnableTimer(TimeLeft > 0);
        }
        QuestManager.instance.QuestCompleteEvent += CheckForActivate;
    }

    public void SetBonusToNextChest()
    {
        ChestBonusWindow window = WindowManager.instance.GetWindow<ChestBonusWindow>() as ChestBonusWindow;
        if (window == null)
        {
            return;
        }
        _chestData = GenerateNewChestData();
        if (!IsDone)
        {
            window.UpdateNextChest(CurrentChest);
            EnableTimer(true);
            return;
        }
        window.FinishEvent();
        NGUITools.SetActive(chestButton, false);
    }

    private void EnableTimer(bool isEnabled)
    {
        if (isEnabled)
        {
            Timer.OnTick += Tick;
        }
        else
        {
            // Turning the timer off means the chest is ready: the shine icon replaces the
            // countdown and the reward window is queued.
            StartCoroutine(DelayedWindowOpen());
            Timer.OnTick -= Tick;
        }

        NGUITools.SetActive(timerLabel.gameObject, isEnabled);
        NGUITools.SetActive(iconShine, !isEnabled);
    }

    private static IEnumerator DelayedWindowOpen()
    {
        float timer = 0;

        // Polls each frame for about 10 seconds of deltaTime and quits early if a ChestBonusWindow
        // is already queued. After that it queues one unless a ProductFieldWindow is waiting.
        while (timer < 10)
        {
            yield return new WaitForEndOfFrame();
            timer += Time.deltaTime;
            if (WindowManager.instance.IsWindowInQueue<ChestBonusWindow>())
            {
                yield break;
            }
        }

        if (!WindowManager.instance.IsWindowInQueue<ProductFieldWindow>())
            WindowManager.instance.AddWindowToQueue<ChestBonusWindow>(WindowPriority.Low, null);
    }

    private ChestData GenerateNewChestData()
    {
        JsonData requests = BonusData["devel"]["req"];
        // Stages come from devel.req keyed by chest number. E.g. moving from chest 2, if req has
        // "3", its "t" seconds start the next countdown. Otherwise the final stage's "t" is used
        // once, and the call after that marks the event done.
        CurrentChest++;

        if (requests.Keys.Contains(CurrentChest.ToString()))
        {
            TimeLeft = int.Parse(requests[CurrentChest.ToString()]["t"].ToString());
        }
        else
        {
            if (!IsLastBonus)
            {
                TimeLeft = int.Parse(BonusData["final"]["t"].ToString());
                IsLastBonus = true;
            }
            else
            {
                IsDone = true;
            }
        }
        return new ChestData(NextBonusTime, CurrentChest, IsLastBonus, IsDone);
    }

    private ChestData ParseSaveData(JsonData saveData)
    {
        // Gives the properties a record to write to; a new save starts at chest 0, so
        // GenerateNewChestData moves it to chest 1.
        _chestData = _chestData ?? new ChestData();
        if (saveData == null)
        {
            return GenerateNewChestData();
        }
        NextBonusTime = int.Parse(saveData["nextBonusTime"].ToString());
        CurrentChest = int.Parse(saveData["currentChestId"].ToString());
        IsLastBonus = bool.Parse(saveData["isLastBonus"].ToString());
        IsDone = bool.Parse(saveData["isDone"].ToString());

        return new ChestData(NextBonusTime, CurrentChest, IsLastBonus, IsDone);
    }

    void Tick()
    {
        timerLabel.text = TimeConverter.timeToString(TimeLeft);

        // The ready state triggers only once the count goes below zero, so a value of exactly 0
        // keeps ticking.
        if (TimeLeft >= 0) return;
        
        EnableTimer(false);
    }

    public ChestData GetChestData()
    {
        return _chestData;
    }

    void OnDestroy()
    {
        Timer.OnTick -= Tick;
        if (QuestManager.instance != null)
        {
            QuestManager.instance.QuestCompleteEvent -= CheckForActivate;
        }
    }

    private void CheckForActivate(object sender, QuestEventArgs questData)
    {
        if (questData.QuestID != BonusData["quest"].ToString())
        {
            return;
        }
        QuestManager.instance.QuestCompleteEvent -= CheckForActivate;
        NGUITools.SetActive(chestButton, true);
        EnableTimer(TimeLeft > 0);
    }
}

public class ChestData
{
    public int nextBonusTime;
    public int currentChestId;
    public bool isLastBonus;
    public bool isDone;

    public ChestData() { }

    public ChestData(int nextBonusTime, int currentChestId, bool isLastBonus, bool isDone)
    {
        this.nextBonusTime = nextBonusTime;
        this.currentChestId = currentChestId;
        this.isLastBonus = isLastBonus;
        this.isDone = isDone;
    }
}
