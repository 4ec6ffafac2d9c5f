/*
 * Holds the data of the friend island being visited in a lazily created singleton, and defines
 * per-friend gift data with action cooldowns. SetFriendData stores the ids, the photo link, the
 * parsed JSON and the neighbor map. ClearFriendData resets the ids and the JSON, and
 * isFriendIsland reports a visit by whether friendId is set. FriendGiftData stores, per action,
 * the Unix time at which that action becomes available again, and compares it with the current
 * time.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class FriendData
{
    private static FriendData _instance;
    public string friendId;
    public string userId;
    public string photoLink;
    JsonData friendData;
    Dictionary<string, InGameFriendData> playerFrendsInfo;

    /// <summary>
    /// Private, so the instance property is the only way to get an object.
    /// </summary>
    FriendData()
    {
    }

    /// <summary>
    /// Created on first access and reused afterwards.
    /// </summary>
    public static FriendData instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new FriendData();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Parses friendData as JSON text with LitJson. Malformed text throws after the id and link
    /// fields are already set but before the neighbor map is replaced.
    /// </summary>
    public void SetFriendData(string friendId, string userId, string photoLink, string friendData, Dictionary<string, InGameFriendData> neighbors)
    {
        this.friendId = friendId;
        this.userId = userId;
        this.photoLink = photoLink;
        this.friendData = JsonMapper.ToObject(friendData);
        playerFrendsInfo = neighbors;
    }

    public Dictionary<string, InGameFriendData> GetPlayerFriends()
    {
        return playerFrendsInfo;
    }

    public JsonData GetFriendData()
    {
        return friendData;
    }

    /// <summary>
    /// Leaves photoLink and the neighbor map in place. Clearing friendId is enough to make
    /// isFriendIsland return false.
    /// </summary>
    public void ClearFriendData()
    {
        this.friendId = null;
        this.userId = null;
        this.friendData = null;
    }

    public bool isFriendIsland()
    {
        return friendId != null;
    }
}




public class FriendGiftData
{
    public enum friendActions
    {
        CASTLE, FAIR, NULL
    }

    public string friendId;
    public string friendName;
    public bool isFloorsActionUsed;
    public int freeGifts;
    public int refreshTime;

    public Dictionary<friendActions, int> actionDic;

    /// <summary>
    /// Keeps the passed dictionary itself, so later AddAction calls also change the caller's
    /// dictionary.
    /// </summary>
    public FriendGiftData(string friendId, string friendName, int freeGifts, int refreshTime, bool isFloorsActionUsed, Dictionary<friendActions, int> _actionDic)
    {
        this.friendId = friendId;
        this.friendName = friendName;
        this.isFloorsActionUsed = isFloorsActionUsed;
        this.freeGifts = freeGifts;
        this.refreshTime = refreshTime;
        this.actionDic = _actionDic;
    }

    /// <summary>
    /// Enum.Parse here is case-sensitive: "CASTLE" gives CASTLE, while "castle" or an unknown name
    /// throws.
    /// </summary>
    public static friendActions getEnumAction(string id)
    {
        return (friendActions)Enum.Parse(typeof(friendActions), id);
    }
    /// <summary>
    /// Records a cooldown ending at UnixTime's tomorrow time, or resets an existing one to that
    /// time. actionDic must not be null.
    /// </summary>
    public void AddAction(friendActions action)
    {
        if (!actionDic.ContainsKey(action))
        {
            actionDic.Add(action, UnixTime.instance.GetTommorowTime());
        }

        else
        {
            RefreshAction(action);
        }
    }
	/// <summary>
	/// An action is available if it was never recorded or its stored time is already past. The
	/// comparison is strict: a stored time of 1000 gives true at now 1001 and false at now 1000.
	/// </summary>
	public bool CheckAction(friendActions action){
		if ( actionDic.ContainsKey (action) ) {
			if ( actionDic [action] < UnixTime.instance.GetNowTime ())  {
				return true;
			}
		} else {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Does nothing for unrecorded actions; AddAction only calls it when the key exists.
	/// </summary>
	private void RefreshAction(friendActions action){
		if ( actionDic.ContainsKey (action) ) {
			actionDic [action] = UnixTime.instance.GetTommorowTime ();
		}
	}
}
