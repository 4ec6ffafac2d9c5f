/*
 * Finds the newest entry in the game JSON's Android update list. It sends that update's quest to
 * the quest manager once per quest id, and decides whether to queue the update news window.
 * Showings are limited by stored preferences: an open counter, a next-allowed time, and the last
 * update time already announced. The window is queued five seconds later through Unity's Invoke,
 * and it is skipped if the tutorial is running by then.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using SaveManagerNamespace;

public class UpdateNewsManager : MonoBehaviour
{
    #region Singleton
    
    private static UpdateNewsManager _instance;

    public static UpdateNewsManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<UpdateNewsManager>();
            }

            return _instance;
        }
    }

    #endregion

    #region Fields

    public string updateQuestId;

    #endregion

    #region Properties

    /// <summary>
    /// The largest update time seen so far. It only grows and is kept between calls on this
    /// instance.
    /// </summary>
    public int maxTime { get; private set; }

    public string UpdateId { get; private set; }

    #endregion

    #region Methods

    public void CheckUpdatesInQuests()
    {
        CheckMaxUpdate();
    }

    private void CheckMaxUpdate()
    {
        JsonData updateData = GameData.instance.jsonData["updatelist"]["Android"];

        // The Where is lazy, and its predicate reads maxTime while the loop rewrites it, so each
        // key is compared with the running maximum. Example: values 5, 3, 9 starting from maxTime
        // 0 take 5, skip 3, then take 9, leaving maxTime at 9.
        IEnumerable<string> firstPassInfo = updateData.Keys.Where(key => int.Parse(updateData[key].ToString()) > maxTime);

        foreach (var updateInfo in firstPassInfo)
        {
            maxTime = int.Parse(updateData[updateInfo].ToString());
        }

        // When several keys share the maximum, the last one in key order becomes UpdateId.
        List<string> secondPassInfo = updateData.Keys.Where(key => int.Parse(updateData[key].ToString()) == maxTime).ToList();
        foreach (var secondPass in secondPassInfo)
        {
            UpdateId = secondPass;
        }

        JsonData firstLevel = GameData.instance.jsonData["updates"][UpdateId];
        updateQuestId = firstLevel["quests"].ToString();
        SendUpdateQuestToQuestManager();

        int openCount = (int)PrefsManager.GetObj(PrefsTypes.OpenCount);
        int nextDate = (int)PrefsManager.GetObj(PrefsTypes.OnceAtDay);
        // While fewer than three showings are counted, the window is shown at most once per day.
        // The early return also skips the new-update check below.
        if (openCount >= 0 && openCount < 3)
        {
            if (nextDate > UnixTime.instance.GetNowTime())
            {
                return;
            }
            openCount++;
            PrefsManager.SetObj(PrefsTypes.OpenCount, openCount);
            int tommorowTime = UnixTime.instance.GetTommorowTime();
            PrefsManager.SetObj(PrefsTypes.OnceAtDay, tommorowTime);
            //Отправка окна
            OpenWindow();
        }

        int newUpdateNewsLvl = (int)PrefsManager.GetObj(PrefsTypes.LastUpdateTime);

        // A newer update than the last one announced is shown only from user level 7, in the main
        // world, with all three world flags set. Showing it resets the counter to 1 and the
        // next-allowed time to tomorrow.
        if (newUpdateNewsLvl < maxTime)
        {
            if (User.instance.userLevel < 7)
            {
                return;
            }

            if (WorldManager.instance.worldState != WorldState.MAIN_WORLD ||
                !WorldManager.instance.IsAbandonedTown ||
                !WorldManager.instance.IsWinterfell ||
                !WorldManager.instance.IsWeather)
            {
                return;
            }

            PrefsManager.SetObj(PrefsTypes.LastUpdateTime, maxTime);
            PrefsManager.SetObj(PrefsTypes.OpenCount, 1);
            int tommorowTime = UnixTime.instance.GetTommorowTime();
            PrefsManager.SetObj(PrefsTypes.OnceAtDay, tommorowTime);
            //Отправка окна  
            OpenWindow();
        }
    }

    private void SendUpdateQuestToQuestManager()
    {
        if (updateQuestId == string.Empty)
        {
            Debug.LogWarning("No parent quest in gameJson/updates/updateId/quests");
            return;
        }

        string savedUpdateQuest = PrefsManager.GetObj(PrefsTypes.NewUpdateQ).ToString();
        // Comparing with the stored id keeps the same quest from being sent again on every check.
        if (savedUpdateQuest != updateQuestId)
        {
            PrefsManager.SetObj(PrefsTypes.NewUpdateQ, updateQuestId);
            QuestManager.instance.NewUpdateQuestComing(updateQuestId);
        }
    }

    private void OpenWindow()
    {
        // Invoke finds the method by its name, so renaming InvokedOpenWindow breaks the delayed
        // call without a compile error.
        Invoke("InvokedOpenWindow", 5f);
    }

    private void InvokedOpenWindow()
    {
        // The tutorial check runs when the delay ends, not when the window was requested.
        if (WorldManager.instance.IsTutorial)
        {
            return;

        }
        var initDict = GameData.instance.jsonData["updates"][UpdateId];

        Hashtable table = new Hashtable()
        {
            {"initData",  initDict}
        };
        WindowManager.instance.AddWindowToQueue<UpdateNewsWindow>(WindowPriority.Normal, table);
    }

    #endregion
}
