/*
 * Offers a daily login reward on a five-day cycle, stored in PrefsManager as a day number and a
 * time checkpoint. After all units load, it checks once. In the tutorial it only moves the
 * checkpoint to GetTommorowTime. Otherwise, once the checkpoint has passed, it queues the bonus
 * window with the current day. SetNewPrefs then advances the day and moves the checkpoint forward.
 */
using UnityEngine;
using System.Collections;
using SaveManagerNamespace;

public class EverydayBonusManager : MonoBehaviour
{
    private static EverydayBonusManager _instance;
    private int dayNumber;
    private int timeCheckpoint;
    private const int DayInSeconds = 86400;

    public static EverydayBonusManager instance
    {
        get
        {
            if (_instance == null)
                _instance = (EverydayBonusManager)FindObjectOfType(typeof(EverydayBonusManager));
            return _instance;
        }
    }

    private void Awake()
    {
        SubscribeonLoad();
    }

    private void SubscribeonLoad()
    {
        UnitPool.OnAllUnitsLoad += InvokedStart;
    }

    private void InvokedStart()
    {
        // Unsubscribes first, so the check runs only once even if units load again.
        UnitPool.OnAllUnitsLoad -= InvokedStart;

        if (WorldManager.instance.worldState == WorldState.TUTORIAL)
        {
            int tommorow = UnixTime.instance.GetTommorowTime();
            PrefsManager.SetObj(PrefsTypes.TimeCheckpoint, tommorow);
        }

        CheckForBonus();
    }

    private void CheckForBonus()
    {
        if (WorldManager.instance.worldState == WorldState.TUTORIAL)
        {
            return;
        }
        timeCheckpoint = (int)PrefsManager.GetObj(PrefsTypes.TimeCheckpoint);

        if (UnixTime.instance.GetNowTime() < timeCheckpoint)
            return;
        dayNumber = (int)PrefsManager.GetObj(PrefsTypes.DayNumber);
        bool moreOneDay = UnixTime.instance.GetNowTime() - timeCheckpoint > DayInSeconds;

        // Restarts at day 1 when the stored day is outside 1..5 or more than a full day has passed
        // since the checkpoint. For example, after day 5 SetNewPrefs stores 6, which is reset here
        // to 1.
        if (dayNumber <= 0 || dayNumber > 5 || moreOneDay)
        {
            dayNumber = 1;
        }
 
        OpenDailyWindow();
    }

    private void OpenDailyWindow()
    {
        var hash = new Hashtable();
        var key = PrefsTypes.DayNumber.ToString();
        hash.Add(key, dayNumber);

        WindowManager.instance.AddWindowToQueue<EverydayBonusWindow>(WindowPriority.Normal, hash);
    }

    /// <summary>
    /// Advances from dayNumber as last computed by CheckForBonus, so that method must have run
    /// first.
    /// </summary>
    public void SetNewPrefs()
    {
        dayNumber++;
        PrefsManager.SetObj(PrefsTypes.DayNumber, dayNumber);
        PrefsManager.SetObj(PrefsTypes.TimeCheckpoint, UnixTime.instance.GetTommorowTime());
    }
}
