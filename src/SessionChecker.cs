/*
 * Saves a session start time in prefs whenever server time syncs, and an end time when statistics
 * are taken. It then reports the difference as a session statistic keyed by the current user level
 * and "sum". Subscriptions made in Awake are removed in OnDestroy.
 */
using SaveManagerNamespace;
using UnityEngine;

public class SessionChecker : MonoBehaviour
{
    private int lastSessionTime;

    private void Awake()
    {
        UnixTime.OnServerTimeSync += StartSession;
        StatisticsCollector.OnTakeStatistic += OnTakeStatistic;
    }

    private void OnDestroy()
    {
        UnixTime.OnServerTimeSync -= StartSession;
        StatisticsCollector.OnTakeStatistic -= OnTakeStatistic;
    }

    private void OnTakeStatistic()
    {
        // The end time must be saved first, because AddSessionToStat reads both times back from
        // prefs.
        EndSession();
        AddSessionToStat();
    }

    private void AddSessionToStat()
    {
        int lastSessionEnd = (int) PrefsManager.GetObj(PrefsTypes.SessionEnd);
        int lastSessionStart = (int) PrefsManager.GetObj(PrefsTypes.SessionStart);
        // Example: a start of 1000 and an end of 1600 give 600. A zero start or a non-positive
        // length sends nothing.
        lastSessionTime = lastSessionEnd - lastSessionStart;

        if (lastSessionStart == 0)
        {
            return;
        }

        if (lastSessionTime <= 0)
        {
            return;
        }

        SendStat();
    }

    private void SendStat()
    {
        if (!User.instance)
        {
            return;
        }

        int userLevelNow = User.instance.userLevel;
        var additionalKeys = new System.Collections.Generic.List<string>
        {
            userLevelNow.ToString(),
            "sum"
        };
        StatisticsCollector.instance.AddToStat(StatisticType.session, lastSessionTime, additionalKeys, 1);
    }

    private static void EndSession()
    {
        int time = UnixTime.instance.GetNowTime();
        PrefsManager.SetObj(PrefsTypes.SessionEnd, time);
    }

    private static void StartSession()
    {
        int time = UnixTime.instance.GetNowTime();
        PrefsManager.SetObj(PrefsTypes.SessionStart, time);
    }
}
