/*
 * Asks the game server for an event's begin and end times and publishes them. Initialization
 * stores the event id and controller, then for a nonzero id posts a gettime request. A coroutine
 * waits for that request to finish. The completion handler parses the LitJson reply, stores begin
 * and end in androidStartTime and androidEndTime, and raises TimeFromServerIsReady for listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class EventTimeManager : MonoBehaviour 
{
    public const string platformTime = "androidTime";

    private static EventTimeManager _instance;

    public static EventTimeManager instance
    {
        get
        {
            if (_instance == null)
                _instance = (EventTimeManager)FindObjectOfType(typeof(EventTimeManager));
            return _instance;
        }
    }

    public Dictionary<int, TimeFromServer> times;

    public int androidStartTime = 0;
    public int androidEndTime = 0;

    private int eventId;
    private string controller;

    public TimeFromServer timeFromServer;

    public Action TimeFromServerIsReady;

    /// <summary>
    /// An id of 0 sends no request, so both times stay 0 and TimeFromServerIsReady is never raised.
    /// </summary>
    public void Initialization(int id, string ctr)
	{
        eventId = id;
        controller = ctr;
        if (eventId == 0)
        {
            return;
        }
        GetTimeInfoFromServerWebRequest();
    }

    private void GetTimeInfoFromServerWebRequest()
    {
        Dictionary<string, string> keyValues = new Dictionary<string, string>
        {
            { "ctr",      controller },
            { "act",      "gettime" },
            { "uID",      User.instance.userID },
            { "eID",      eventId.ToString() },
            { "platform", "Android" }
        };
        WebRequestResult output = WebRequestPost.StartSocketWebRequest(keyValues);
        StartCoroutine(GetTimeInfoFromServerWebRequest(output));
    }

    /// <summary>
    /// Checks res.finish every 0.1 seconds rather than every frame, so completion is noticed up to
    /// 0.1 s late.
    /// </summary>
    private IEnumerator GetTimeInfoFromServerWebRequest(WebRequestResult res)
    {
        while (!res.finish) {
            yield return new WaitForSeconds(0.1f);
        }
        GetTimeInfoFromServerPost_RequestComplete(null, res);
    }

    void GetTimeInfoFromServerPost_RequestComplete(object sender, WebRequestResult e)
    {
        string resultData = e.resultString;
        Debug.Log(resultData);
        // Empty replies and friend worlds are ignored entirely: no times change and no event is
        // raised.
        if (resultData != string.Empty && !WorldManager.instance.IsFriendWorld)
        { 
			try {
                // Overwrites the shared SceneGameData.instance.jsonFile, first with the whole
                // reply and then with its data part.
                SceneGameData.instance.jsonFile = JsonMapper.ToObject(e.resultString);
			
                if (SceneGameData.instance.jsonFile.Keys.Contains("data")){
                    SceneGameData.instance.jsonFile = SceneGameData.instance.jsonFile["data"];

                    if (SceneGameData.instance.jsonFile.Keys.Contains("result")){
                        this.androidStartTime = int.Parse(SceneGameData.instance.jsonFile["result"]["begin"].ToString());
                        this.androidEndTime = int.Parse(SceneGameData.instance.jsonFile["result"]["end"].ToString());
                    }
                }

				// Raised even when data or result is missing, in which case both times keep their
				// previous values.
				if (TimeFromServerIsReady != null)
				{
					TimeFromServerIsReady.Invoke();
				}
			} catch {
				Debug.Log("Result data null");
			}
		}
    }
}
