/*
 * Loads promotional action data. A merged JSON of chapters is cached in PlayerPrefs, and only the
 * changes since the last update time are requested from the server. Returned chapters are merged
 * into the cache, and GetActualActions later overlays the cache onto a given action JSON. isReady
 * becomes true once the server response has been handled, whether it succeeded or failed, and
 * after that TryLoadActions does nothing.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;


public static class ActionsFromServer
{
    private static JsonData actionsJsonFromPrefs;
    private  static bool isReady = false;
    public static bool IsReady
    {
        get { return isReady; }
    }

    /// <summary>
    /// Does nothing once a response has been handled.
    /// </summary>
    public static void TryLoadActions(int lastUpdateTime, string updateID)
    {
        if (isReady) return;
        actionsJsonFromPrefs = new JsonData();
        string recentVersion = PlayerPrefs.GetString("ActionsUpdateVersion", "0");
        // When the app version differs from the stored one, the cached actions and update time are
        // reset, so the next request asks for changes since time 0.
        if (recentVersion != Application.version)
        {
            PlayerPrefs.SetString("ActionsFromPrefs", string.Empty);
            PlayerPrefs.SetString("ActionsUpdateVersion", Application.version);
            PlayerPrefs.SetInt("ActionsUpdateTime", 0);
        }
        // Uses the later of the stored and the given update times. For example, stored 500 and
        // given 300 gives 500.
        int clientLastUpdateTime = (PlayerPrefs.GetInt("ActionsUpdateTime", 0) > lastUpdateTime) ? PlayerPrefs.GetInt("ActionsUpdateTime", 0) : lastUpdateTime;
        actionsJsonFromPrefs = JsonMapper.ToObject(PlayerPrefs.GetString("ActionsFromPrefs", string.Empty));
        GetActionsFromServer(clientLastUpdateTime, updateID);
    }

    private static void GetActionsFromServer(int lastUpdateTime, string updateID)
    {
        Dictionary<string, string> data = new Dictionary<string, string>()
        {
            {"ctr", "user"}, {"act", "actions"}, {"uID", SystemInfo.deviceUniqueIdentifier}, {"list", "1"}, {"upd", updateID}, {"lastChange", lastUpdateTime.ToString()}
        };
        // The response is handled later, in WebRequestPost_RequestActions.
        WebRequestResult result = WebRequestPost.StartSocketWebRequest(data, WebRequestPost.RouteType.NULL, WebRequestPost_RequestActions);
    }

    private static void WebRequestPost_RequestActions(object sender)
    {
        try
        {
            WebRequestPost.WebRequestCallBackResult result = (WebRequestPost.WebRequestCallBackResult)sender;
            JsonData outputJson = JsonMapper.ToObject(result.ResultString);
            // Expects both data.__time and data.data in the response. A missing key or a failed
            // parse goes to the catch block.
            int updateTime = int.Parse(outputJson["data"]["__time"].ToString());
            WriteActions(outputJson["data"]["data"]);
            PlayerPrefs.SetInt("ActionsUpdateTime", updateTime);
            SaveManager.WriteFile("ActionsFromServer", result.ResultString);
            // Set only after the merge, the timestamp and the raw response file have all been
            // saved.
            isReady = true;
        }
        catch (System.Exception ex)
        {
            SendErrorToServer(ex);
            // Marked ready on failure too, so IsReady means the attempt has ended, not that new
            // data arrived.
            isReady = true;
        }
    }

    /// <summary>
    /// A chapter already in the cache is updated key by key, so keys the server did not send are
    /// kept. For example, cached {"a":{"x":1,"y":2}} merged with {"a":{"x":5}} gives
    /// {"a":{"x":5,"y":2}}. A new chapter is copied whole.
    /// </summary>
    private static void WriteActions(JsonData json)
    {
        foreach (string chapter in json.Keys)
        {
            if (actionsJsonFromPrefs.Keys.Contains(chapter))
            {
                foreach (string data in json[chapter].Keys)
                {
                        actionsJsonFromPrefs[chapter][data] = json[chapter][data];            
                }
            }
            else
            {
                actionsJsonFromPrefs[chapter] = json[chapter];
            }
        }
        PlayerPrefs.SetString("ActionsFromPrefs", JsonMapper.ToJson(actionsJsonFromPrefs));
        PlayerPrefs.SetString("ActionsUpdateVersion", Application.version);
    }
    /// <summary>
    /// Changes actionJson in place. Only chapters that already exist in it are touched, and their
    /// keys are overwritten or added from the cache.
    /// </summary>
    public static void GetActualActions(JsonData actionJson)
    {
        if (actionsJsonFromPrefs == null ) return;
        if (!actionsJsonFromPrefs.IsObject) return;
        foreach (string chapter in actionsJsonFromPrefs.Keys)
        {
            if (actionJson.Keys.Contains(chapter))
            {
                foreach (string data in actionsJsonFromPrefs[chapter].Keys)
                {
                    actionJson[chapter][data] = actionsJsonFromPrefs[chapter][data];                  
                }
            }
        }
    }

    /// <summary>
    /// Reports the exception type and its stack trace under class ActionsFromServer. No callback is
    /// given.
    /// </summary>
    public static void SendErrorToServer(System.Exception e)
    {
        Dictionary<string, string> data = new Dictionary<string, string>()
        {
            {"ctr", "errorlog"}, {"act", "send"}, {"uID", User.instance.userID}, {"cl", "ActionsFromServer"}, {"e", e.GetType().ToString()}, {"message", e.StackTrace}
        };
        WebRequestResult result = WebRequestPost.StartSocketWebRequest(data, WebRequestPost.RouteType.NULL, null);
        UnityEngine.Debug.LogError("Critical! Push error on Server!");
    }

    /// <summary>
    /// Here the "e" field is always the type name of a string. The text itself goes in "message".
    /// </summary>
    public static void SendErrorToServer(string errorString)
    {
        Dictionary<string, string> data = new Dictionary<string, string>()
        {
            {"ctr", "errorlog"}, {"act", "send"}, {"uID", SystemInfo.deviceUniqueIdentifier}, {"cl", "ActionsFromServer"}, {"e", errorString.GetType().ToString()}, {"message", errorString}
        };
        WebRequestResult result = WebRequestPost.StartSocketWebRequest(data, WebRequestPost.RouteType.NULL, null);
        UnityEngine.Debug.LogError("Critical! Push error on Server!");
    }
}
