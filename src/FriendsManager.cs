/*
 * Keeps per-friend guest-action state (free gifts, refresh time, floors-action flag and action
 * counts) in a dictionary keyed by friend id, loaded from prefs as JSON and saved back the same
 * way. When FacebookManager raises FriendsReadComplete, the friends' uids are posted to the server
 * and a coroutine polls until the reply finishes. Each friend the server returned a level for is
 * registered in SocialNetworking's in-game list and in this dictionary, and then
 * ReadFriendsFromServerFinished is raised. ReadFriendData loads the saved state and records the
 * visited friend. SaveFriendData copies that friend's remaining free actions back from Stock
 * before serializing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Newtonsoft.Json;
using SaveManagerNamespace;
using UnityEngine;


public class FriendsManager : MonoBehaviour
{
	private static FriendsManager _instance;

	public const string BralebexID = "1";
	private const int freeGuestActionsADay = 5;


	/// <summary>
	/// Lazily looks up the scene instance on first access and caches it; it stays null if no
	/// FriendsManager exists in the scene.
	/// </summary>
	public static FriendsManager instance
	{
		get
		{
			if (_instance == null)
				_instance = FindObjectOfType<FriendsManager>();
			return _instance;
		}
	}

    /// <summary>
    /// Indexes by FriendData's current friend id, so it throws KeyNotFoundException when that
    /// friend was neither loaded from prefs nor added through AddFriend.
    /// </summary>
    public bool IsFreeFloorsActionUsed
    {
        get
        {
            return fIdAndGiftData[FriendData.instance.friendId].isFloorsActionUsed;
        }
        set
        {
            fIdAndGiftData[FriendData.instance.friendId].isFloorsActionUsed = value;
        } 
    }

    /// <summary>
    /// Both events start with an empty delegate, so raising them needs no null check even with no
    /// subscribers.
    /// </summary>
    public event Action ReadFriendsFromServerFinished = () => {};
    public event Action ReadFriendServerData = () => {};


	private readonly Dictionary<string, FriendGiftData> fIdAndGiftData = new Dictionary<string, FriendGiftData>();
	private string currentFriendId;
	private JsonData data;

	private void Awake()
	{
        // The handler is removed again in OnDestroy, so it lives exactly as long as this
        // component.
        FacebookManager.FriendsReadComplete += ReadAppFriends;
	}

    public void ReadFriendData()
    {
        ReadFriendGuestActionData();
        // Stores the visited friend's id in currentFriendId, which SaveFriendData later uses to
        // know whose free-gift count to write back.
        ReadCurrentVisutedFriend();
    }

    

    private void ReadAppFriends()
	{
		// The array is sized to the friend count and filled in the dictionary's enumeration order.
		var friendIdList = new string[FacebookManager.instance.facebookFriends.Count];

		var i = 0;

		foreach (KeyValuePair<string, FacebookFriendData> pair in FacebookManager.instance.facebookFriends)
		{
			friendIdList[i] = pair.Value.uid;
			i++;
		}

		// The uid array is sent JSON-encoded as a single string field of the request.
		var uD = new Dictionary<string, string> {{"uID", User.instance.userID}, {"ctr", "user"}, {"act", "getfriends"}, {"fIDs", JsonConvert.SerializeObject(friendIdList)}};
		var x = WebRequestPost.StartSocketWebRequest(uD);

		StartCoroutine(LoadFriendsLevelsWebRequestCoro(x));

	}
    

    private IEnumerator LoadFriendsLevelsWebRequestCoro(WebRequestResult res)
    {
        // Polls every WebRequestPost.WAIT seconds with no timeout, so this waits until the result
        // reports finish or the component is destroyed.
        while (!res.finish)
            yield return new WaitForSeconds(WebRequestPost.WAIT);

        LoadFriendsLevelsPost_RequestComplete(null, res);

    }

    private void LoadFriendsLevelsPost_RequestComplete(object sender, WebRequestResult e)
    {
        // Maps friend uid to level, taken from the reply's data.result object.
        var friendLevelInfo = new Dictionary<string, int>();

        try
        {
            JsonData reply = JsonMapper.ToObject(e.resultString)["data"]["result"];

            foreach (string id in reply.Keys)
            {
                // The inner try skips only an entry whose level is missing or not an integer. A
                // malformed whole reply falls to the outer catch, leaves the map empty and so
                // registers no friends, although the event below is still raised.
                try
                {
                    if (reply[id] == null)
                        continue;

                    friendLevelInfo.Add(id, int.Parse(reply[id]["level"].ToString()));
                }
                catch{}

            }
        }
        catch
        {
            Debug.LogError("FriendsLeve is empty");

        }
        
        foreach (KeyValuePair<string, FacebookFriendData> pair in FacebookManager.instance.facebookFriends)
        {
            // Only friends the server returned a level for are registered; everyone else is
            // ignored.
            if (!friendLevelInfo.ContainsKey(pair.Value.uid))
                continue;

            Debug.Log("FRIEND " + pair.Key + " name" + pair.Value.aka + " uid " + pair.Value.uid + " level " + pair.Value.level);

            // A friend already in inGameFacebookFriends is neither re-added nor given an updated
            // level.
            if (!SocialNetworking.instance.inGameFacebookFriends.ContainsKey(pair.Value.uid))
            {
                SocialNetworking.instance.inGameFacebookFriends.Add(pair.Value.uid, new InGameFriendData(pair.Value.aka, pair.Value.uid, (friendLevelInfo.ContainsKey(pair.Value.uid) ? friendLevelInfo[pair.Value.uid] : 0), pair.Value.photoLink));

                // Also creates the friend's guest-action entry; AddFriend leaves existing entries
                // untouched.
                AddFriend(pair.Value.uid, pair.Value.aka);
            }

        }

        SocialNetworking.instance.UpdateFriendsData();

        ReadFriendsFromServerFinished();
    }
    

    private void ReadFriendGuestActionData()
    {

        var friendInfo = PrefsManager.GetObj(PrefsTypes.friends).ToString();

        // The prefs string is a JSON object keyed by friend id, the format SaveFriendData writes.
        data = JsonMapper.ToObject(friendInfo);
        ICollection<string> keys = data.Keys;

        foreach (string key in keys)
        {
            var friendName = data[key]["friendName"].ToString();
            // isFloorsActionUsed is optional and defaults to false; every other field is required,
            // and a missing one throws out of the loop.
            var isFloorsActionUsed = data[key].Keys.Contains("isFloorsActionUsed") && bool.Parse(data[key]["isFloorsActionUsed"].ToString());
            var freeGift = int.Parse(data[key]["freeGifts"].ToString());
            var refreshTime = int.Parse(data[key]["refreshTime"].ToString());
            var dicData = data[key]["actionDic"];
            // Action names become enum keys through FriendGiftData.getEnumAction, and their counts
            // are parsed as ints.
            var actionDict = dicData.Keys
                .ToDictionary(FriendGiftData.getEnumAction, act => int.Parse(dicData[act].ToString()));


            // Add throws if the same id is already present in the dictionary.
            fIdAndGiftData.Add(key, new FriendGiftData(key, friendName, freeGift, refreshTime, isFloorsActionUsed, actionDict));
        }

        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
            CheckFreeGifts();

		
    }

    private void ReadCurrentVisutedFriend()
    {
        currentFriendId = FriendData.instance.friendId;

    }

    /// <summary>
    /// Daily reset: if the stored refresh time is earlier than now, the count is set to 5 and the
    /// next refresh moves to tomorrow; otherwise the stored count is kept. Example: refreshTime 100
    /// with now 200 gives 5 actions. The result is pushed to Stock and the top panel.
    /// </summary>
    private void CheckFreeGifts()
    {

        int currentFreeActionCount;

		var currentRefreshTime = fIdAndGiftData[FriendData.instance.friendId].refreshTime;

		if (currentRefreshTime < UnixTime.instance.GetNowTime())
		{
			currentFreeActionCount = freeGuestActionsADay;
			fIdAndGiftData[FriendData.instance.friendId].freeGifts = currentFreeActionCount;
			fIdAndGiftData[FriendData.instance.friendId].refreshTime = UnixTime.instance.GetTommorowTime();
		}
		else
		{
			currentFreeActionCount = fIdAndGiftData[FriendData.instance.friendId].freeGifts;
		}

		Stock.instance.freeGuestAction = currentFreeActionCount;

        TopPanelBridge.UIPanel.Refresh();
    }

    public void AddFriend(string fId, string fName)
    {
        // New entries start with 5 free actions and a refresh time from GetYestardayTime, which
        // CheckFreeGifts later compares against the current time.
        if (!fIdAndGiftData.ContainsKey(fId))
            fIdAndGiftData.Add(fId,
                new FriendGiftData(fId, fName, freeGuestActionsADay, UnixTime.instance.GetYestardayTime(), false, new Dictionary<FriendGiftData.friendActions, int>()));
    }
    

    public void SaveFriendData()
    {
		if (fIdAndGiftData == null)
			return;

		// Only while visiting a recorded friend is Stock's remaining free guest action count
		// written into that friend's entry.
		if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD && !string.IsNullOrEmpty(currentFriendId))
            fIdAndGiftData[currentFriendId].freeGifts = Stock.instance.freeGuestAction;

        // The whole dictionary is serialized with Newtonsoft and later read back with LitJson in
        // ReadFriendGuestActionData.
        var dataStr = JsonConvert.SerializeObject(fIdAndGiftData);

		PrefsManager.SetObj(PrefsTypes.friends, dataStr);

    }

    public static void OnReadFriendData()
    {
        // Static entry point that raises ReadFriendServerData on the singleton instance.
        instance.ReadFriendServerData();
    }


    void OnDestroy()
	{
        FacebookManager.FriendsReadComplete -= ReadAppFriends;
	}


}
