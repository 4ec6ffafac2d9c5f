/*
 * Keeps a count of suspected clock changes in pPoints, comparing the server's time with the device
 * clock. The singleton survives scene loads; on Start it restores pPoints and the list of past
 * check times from prefs. Each check, run either as a coroutine callers can yield on or as a
 * request with an optional continuation, stores a server-to-local offset on first use. It adds a
 * point when the server time falls more than 300 seconds outside the local time plus that offset.
 * It then asks for a backup while the count is low and records the check time. Punish and the
 * unban request switch the loaded save between a backup and the user's own save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System;
using UnityEngine.SocialPlatforms;
using SaveManagerNamespace;

public class TimeTraveler : MonoBehaviour 
{
    /// <summary>
    /// Local times of past checks, appended after every check and saved after pPoints.
    /// </summary>
    List<int> data;

    int pPoints;

    public string key;

    string serverTime;
    /// <summary>
    /// Seconds to add to local epoch time to match the server, read back from prefs on each check.
    /// </summary>
    int serverTimeDifference = 0;

    bool isChecked;

    public bool IsChecked
    {
        get
        {
            return isChecked;
        }
    }

    const int CREATE_BACKUP = 2;

    const int PUNISH = 5;

    public int PPoints
    {
        get
        {
            return pPoints;
        }
    }

    public Dictionary<string, string> requestUnban;

    static TimeTraveler _instance;
    /// <summary>
    /// Looked up lazily with FindObjectOfType the first time it is requested.
    /// </summary>
    public static TimeTraveler instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TimeTraveler>();
            }
            return _instance;
        }
    }

    private void Start()
    {
        isChecked = false;

        data = new List<int>();

        DontDestroyOnLoad(gameObject);

        string tData = PrefsManager.GetObj(PrefsTypes.TimeTraveler).ToString();
        if (tData != string.Empty)
        {
            ReadTimeData(tData);
        }
    }

    /// <summary>
    /// Runs a time check when the app resumes (pauseStatus false), with no continuation.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            CheckServerTimeWebRequest(null);
        }
    }

    /// <summary>
    /// Saved format is "pPoints,time1,time2,...": the first field is the count and the rest are
    /// check times in order.
    /// </summary>
    void ReadTimeData(string tData)
    {
        string[] t = tData.Split(',');  

        pPoints = int.Parse(t[0]);

        for (int i = 1; i < t.Length; i++)
        {
            data.Add(int.Parse(t[i]));
        }
    }

    void SaveTimeData()
    {
        string t = pPoints.ToString();

        foreach (int d in data)
        {
            t = t + "," + d.ToString();
        }
        PrefsManager.SetObj(PrefsTypes.TimeTraveler, t);
    }

    /// <summary>
    /// Clears the points and loads the save stored under the user id with a "backup" suffix.
    /// </summary>
    public void Punish()
    {
        pPoints = 0;
        SyncManager.instance.LoadAnotherSave(User.instance.userID + "backup");
    }

    public void RepairSave()
    {
        UnbanUserWebRequest();
    }

    /// <summary>
    /// Shows the no-internet window instead of sending when the quick connectivity check fails.
    /// </summary>
    public void UnbanUserWebRequest()
    {
        if (!NetworkManager.checkInternetQuick())
        {
            WindowManager.instance.AddWindowToQueue<NoInternetWindow>(WindowPriority.Normal);
            return;
        }

        requestUnban = new Dictionary<string, string>();
        {
            requestUnban["ctr"] = "user";
            requestUnban["act"] = "unban";
            requestUnban["uID"] = User.instance.userID;
        }
        WebRequestResult wrr = WebRequestPost.StartSocketWebRequest(requestUnban);
        StartCoroutine(WaitToUnbanWebRequestCoro(wrr));
    }

    IEnumerator WaitToUnbanWebRequestCoro(WebRequestResult res)
    {
        while (!res.finish)
        {
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        }
        WebRequestPost_RequestComplete(null, res);
    }

    void WebRequestPost_RequestComplete(object sender, WebRequestResult e)
    {
        // Any reply other than the literal "ERROR" counts as success: the ban flag is cleared and
        // the user's own save is loaded.
        if (e.resultString != "ERROR")
        {
            UnixTime.instance.SetNoBan();
            SyncManager.instance.LoadAnotherSave(User.instance.userID);
        }
    }

    /// <summary>
    /// Coroutine form of the check, for callers that yield on it; the logic matches
    /// CheckServerTimePost_RequestComplete.
    /// </summary>
    public IEnumerator CheckServerTime()
    {
        if(User.instance == null)
        {
            yield break;
        }
        Dictionary<string, string> request = new Dictionary<string, string>();
        {
            request.Add("ctr", "user");
            request.Add("act", "time");
            request.Add("uID", User.instance.userID);
        }

        WebRequestResult wrr = WebRequestPost.StartSocketWebRequest(request);
        while (!wrr.finish)
        {
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        }

        if (wrr.resultString != "ERROR")
        {
            JsonData j = JsonMapper.ToObject(wrr.resultString);
            serverTime = j["data"]["__time"].ToString();

            int nullTime = (int)PrefsManager.GetObj(PrefsTypes.ServerTimeDifference);

            // A stored offset of zero is treated as unset, so the first successful check saves
            // server minus local seconds.
            if (nullTime == 0)
            {
                int needDate = (int.Parse(serverTime) - (int)GetUnixEpoch(DateTime.UtcNow));
                PrefsManager.SetObj(PrefsTypes.ServerTimeDifference, needDate);
            }

            serverTimeDifference = (int)PrefsManager.GetObj(PrefsTypes.ServerTimeDifference);

            // Example: local 1000 and offset 50 accept server times from 750 to 1350; anything
            // outside adds a point and stores the new offset, so the next check is measured
            // against it.
            if (int.Parse(serverTime) > (int)GetUnixEpoch(DateTime.UtcNow) + 300 + serverTimeDifference || int.Parse(serverTime) < (int)GetUnixEpoch(DateTime.UtcNow) - 300 + serverTimeDifference)
            {
                pPoints++;
                int needDate = (int.Parse(serverTime) - (int)GetUnixEpoch(DateTime.UtcNow));
                PrefsManager.SetObj(PrefsTypes.ServerTimeDifference, needDate);

                // True only when the new count is 1, 2 or 3, so a backup is requested for each of
                // the first three points.
                if (pPoints == CREATE_BACKUP || (pPoints - 1) == CREATE_BACKUP || (pPoints + 1) == CREATE_BACKUP)
                {
                    CreateBackup();
                }
            }
        }
        else
        {
            Debug.LogError("CheckTimeError");
            // With no server answer, a local time earlier than the last recorded check means the
            // clock went backwards, which also adds a point.
            if (data.Count != 0 && UnixTime.instance.GetNowTime() < data[data.Count - 1])
            {
                pPoints++;
            }
        }
        // Runs on both branches, so every check leaves a timestamp and is saved.
        data.Add(UnixTime.instance.GetNowTime());
        SaveTimeData();
        isChecked = true;
    }

    /// <summary>
    /// Starts the request and hands the reply to CheckServerTimeWebRequestCoro, which polls every
    /// WebRequestPost.WAIT seconds.
    /// </summary>
    public void CheckServerTimeWebRequest(SocialNetworking.NextRequest n)
    {
        if(User.instance == null)
        {
            return;
        }
        Dictionary<string, string> request = new Dictionary<string, string>();
        {
            request.Add("ctr", "user");
            request.Add("act", "time");
            request.Add("uID", User.instance.userID);
        }
        WebRequestResult wrr = WebRequestPost.StartSocketWebRequest(request);
        StartCoroutine(CheckServerTimeWebRequestCoro(wrr, n));
    }

    IEnumerator CheckServerTimeWebRequestCoro(WebRequestResult res, SocialNetworking.NextRequest n)
    {
        while (!res.finish)
        {
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        }
        CheckServerTimePost_RequestComplete(null, res, n);
    }

    void CheckServerTimePost_RequestComplete(object sender, WebRequestResult e, SocialNetworking.NextRequest next)
    {
        string res = e.resultString;

        if (res != "ERROR")
        {
            JsonData j = JsonMapper.ToObject(res);
            serverTime = j["data"]["__time"].ToString();

            int nullTime = (int)PrefsManager.GetObj(PrefsTypes.ServerTimeDifference);

            if (nullTime == 0)
            {
                int needDate = (int.Parse(serverTime) - (int)GetUnixEpoch(DateTime.UtcNow));
                PrefsManager.SetObj(PrefsTypes.ServerTimeDifference, needDate);
            }

            serverTimeDifference = (int)PrefsManager.GetObj(PrefsTypes.ServerTimeDifference);

            if (int.Parse(serverTime) > (int)GetUnixEpoch(DateTime.UtcNow) + 300 + serverTimeDifference || int.Parse(serverTime) < (int)GetUnixEpoch(DateTime.UtcNow) - 300 + serverTimeDifference)
            {
                pPoints++;
                int needDate = (int.Parse(serverTime) - (int)GetUnixEpoch(DateTime.UtcNow));
                PrefsManager.SetObj(PrefsTypes.ServerTimeDifference, needDate);

                if (pPoints == CREATE_BACKUP || (pPoints - 1) == CREATE_BACKUP || (pPoints + 1) == CREATE_BACKUP)
                {
                    CreateBackup();
                }
            }
        }
        else
        {
            Debug.LogError("CheckTimeError");
            if (data.Count != 0 && UnixTime.instance.GetNowTime() < data[data.Count - 1])
            {
                pPoints++;
            }
        }
        data.Add(UnixTime.instance.GetNowTime());
        SaveTimeData();
        isChecked = true;

        // The continuation runs only after the result has been saved and isChecked is set.
        if (next != null)
        {
            next(null);
        }
    }

    /// <summary>
    /// Seconds since 1970-01-01 UTC; callers cast the result to int and drop the fraction.
    /// </summary>
    private static double GetUnixEpoch(DateTime dateTime)
    {
        var unixTime = dateTime.ToUniversalTime() -
                       new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return unixTime.TotalSeconds;
    }

    void CreateBackup()
    {
        Hashtable ht = new Hashtable();
        ht["needBackUp"] = true;
        SocialNetworking.instance.SyncUserDataWebRequest(ht);
    }
}
