/*
 * Keeps the player's profile, friends and save in step with a game server, signing in through the
 * Facebook SDK or Google Play Games first when asked to. Start waits a fixed delay, then checks
 * the connection and either logs in to Facebook or goes straight to SyncUserDataWebRequest. The
 * Facebook profile and friends callbacks feed ParseUserData and the friend dictionaries. A full
 * sync builds one JSON payload from user, friends, stock, achievements, world and quests, runs any
 * queued pre-send requests one at a time, pushes the payload, then pops the server copy back into
 * SceneGameData. Each server call builds a ctr/act dictionary, starts a socket request and polls
 * its finish flag in a coroutine before a completion method runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using System.Text;
using System;
using System.Globalization;
using Facebook.Unity;
using GooglePlayGames;
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UserSaveExtensions;
using Debug = UnityEngine.Debug;





public class SocialNetworking : MonoBehaviour
{
    #region Static Network Information

    public const string SOCIAL = "Android";
    public const string GOOGLE = "https://www.google.com";
    public const string MICROSOFT = "http://www.msftncsi.com/ncsi.txt";
    public const string PLAY_MARKET = "https://play.google.com/store/apps/details?id=com.drasarex.TotemFarm";
    public const string APP_STORE = "https://itunes.apple.com/us/app/totem-story-farm/id1173802043?l=ru&ls=1&mt=8";
    /// <summary>
    /// Seconds Start waits before the first StartSyncUserData call.
    /// </summary>
    public const float START_SYNC_USER_DATA_TIME = 2f;
    /// <summary>
    /// Matches the 85 by 85 size asked for in the picture queries below.
    /// </summary>
    public const string PICTURE_RESOLUTION = "85";

    private const string queryMe = "/me?fields=id,name,gender,email,first_name,last_name,birthday";
    private const string pictureFB = "/picture?width=85&height=85";
    private const string queryMePicture = "/me/picture?width=85&height=85";
    private const string queryAppFriends = "/me/friends";
    /// <summary>
    /// Read permissions passed to LogInWithReadPermissions in LoginToFacebook.
    /// </summary>
    private static readonly List<string> perm = new List<string> { "public_profile", "email", "user_friends", "user_birthday" };

    /// <summary>
    /// Both static events start with an empty handler, so they can be raised with no subscribers.
    /// FBLoginCompleteAction is a plain delegate and is null-checked before each call.
    /// </summary>
    public static event Action LoginFBAction = () => { };
    public static event Action FirstLoginFBAction = () => { };
    public static Action FBLoginCompleteAction;

    #endregion

    #region SingletonData

    private static SocialNetworking _instance;

    public static SocialNetworking instance
    {
        get
        {
            // Looked up lazily with FindObjectOfType and then cached. While no SocialNetworking
            // exists in the scene it stays null and is searched for again on the next access.
            if (_instance == null)
                _instance = FindObjectOfType<SocialNetworking>();
            return _instance;
        }
    }

    #endregion

    #region Class Fields

    public bool needFB;
    /// <summary>
    /// Shared request dictionary, overwritten by GetSyncInfoFromServerWebRequest and
    /// SendTutorialQuestsWebRequest. The other requests build locals.
    /// </summary>
    public Dictionary<string, string> request;
    /// <summary>
    /// Extra requests to run before the next full push, each keyed by the callback that receives
    /// its result string. A second request for the same callback replaces the first (see
    /// AddToPreSendRequest).
    /// </summary>
    private readonly Dictionary<Action<string>, Dictionary<string, string>> preDataSendRequests = new Dictionary<Action<string>, Dictionary<string, string>>();
    /// <summary>
    /// Item id to count pairs from the server's adminGift list, rebuilt on each CheckForAdminGift.
    /// </summary>
    private Dictionary<int, int> sidAndcountGift;
    /// <summary>
    /// Raw /me response text, kept for ParseUserData.
    /// </summary>
    private string userInfo = string.Empty;
    public class UserData
    {
        public JObject jObject;
        public string name;
        public string uId;
        public string platformId;
        public int year;
        public string sex;
        public string social;
        public string city;
        public string country;
        public string email;
        public string photoLink;
        public string aka;
    }
    public UserData userData;

    public delegate void NextRequest(Hashtable hash);
    /// <summary>
    /// Friends shown in the friends panel, keyed by id. Seeded with the offline friend "1" in
    /// Start, then filled from server friend and invite data.
    /// </summary>
    public Dictionary<string, InGameFriendData> inGameFacebookFriends = new Dictionary<string, InGameFriendData>();
    private static bool adminGiftChecked;

    #endregion

    #region Events

    public event Action ReadFriendsFromServerFinished = () => { };
    public event Action ReadFriendServerData = () => { };
    public event Action OnServerDataUpdate = () => { };

    #endregion

    #region Methods

    void Start()
    {
        // userData is created here, so members that read it must not run before Start. uId starts
        // as the device's unique identifier.
        userData = new UserData();
        userData.uId = SystemInfo.deviceUniqueIdentifier;
        AddOfflineFriend();
        // In the NeedConnectFb pref, 1 means Facebook should be connected automatically. The value
        // is parsed from its string form.
        var obj = SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.NeedConnectFb);
        int tmp = int.Parse(obj.ToString());
        needFB = (tmp == 1);
        Invoke("StartSyncUserData", START_SYNC_USER_DATA_TIME);
    }

    public void StartSyncUserData()
    {
        CheckInternetConnectionWebRequest();
    }

    void OnApplicationPause(bool pause)
    {
        // Going to the background (pause true) triggers a sync; resuming does not.
        if (pause)
            CheckInternetConnectionWebRequest();
    }

    private void CheckInternetConnectionWebRequest()
    {
        // Only one path runs: the Facebook login, or a direct push. In a friend's world nothing is
        // pushed when Facebook is off.
        if (NetworkManager.checkInternetQuick())
        {
            if (needFB)
                ConnectToFB();
            else
            if (!WorldManager.instance.IsFriendWorld )
                    SyncUserDataWebRequest(null);
        }
        else
            CustomLogger.DebugLogger.Log(this, "Not enough internet!");
    }

    public void SyncUserData()
    {
        // When TimeTraveler exists but has not checked server time yet, the push is handed to it
        // as the next request, so it runs after that check. Otherwise it runs now.
        if (TimeTraveler.instance != null && !TimeTraveler.instance.IsChecked)
        {
            NextRequest tmpRequest = SyncUserDataWebRequest;
            TimeTraveler.instance.CheckServerTimeWebRequest(tmpRequest);
        }
        else
            SyncUserDataWebRequest(null);
    }

    #region Facebook

    public void ConnectToFB()
    {
        FacebookInitialization();
    }

    public void FacebookInitialization()
    {
        // FB.Init runs once per session. Its second callback only logs whether the game is
        // visible.
        if (!FB.IsInitialized)
            FB.Init(OnInitComplete, isGameShown =>
            {
                CustomLogger.DebugLogger.Log(null, "Is game showing? " + isGameShown, CustomLogger.LogColor.COLOR_18);
            });
        else
            OnInitComplete();
    }

    private void OnInitComplete()
    {
        // FbAllInitComplete is registered to run when the Facebook state machine reaches
        // FBComplete. CallbackText and CallbackFriend set the FBMeComplete and FBFriendsComplete
        // states.
        StateMachine.FacebookStateMachine.Instance.SetState(StateMachine.FacebookState.Init);
        StateMachine.FacebookStateMachine.Instance.InitCallbackForState(StateMachine.FacebookState.FBComplete, FbAllInitComplete);
        if (!FB.IsLoggedIn)
            LoginToFacebook();
        else
        {
            // Already logged in: store 1 so the next launch reconnects, then ask for profile and
            // friends in parallel.
            SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.NeedConnectFb, 1);
            FB.API(queryMe, HttpMethod.GET, CallbackText);
            FB.API(queryAppFriends, HttpMethod.GET, CallbackFriend);
        }
    }

    void LoginToFacebook()
    {
        FB.LogInWithReadPermissions(perm, LoginCallback);
    }

    public void LoginCallback(ILoginResult result)
    {
        string error = result.Error;
        CustomLogger.DebugLogger.Log(this, error, CustomLogger.LogColor.COLOR_10);
        // A failed or cancelled login falls back to a push without Facebook data.
        if (!FB.IsLoggedIn)
        {
            SyncUserDataWebRequest(null);

        }
        else
        {
            var obj = SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.NeedConnectFb);
            var tmp = int.Parse(obj.ToString());
            // A stored NeedConnectFb of 0 means Facebook was not connected before, so this success
            // counts as the first login. The pref is set to 1 only on the already-logged-in path
            // in OnInitComplete.
            if (tmp == 0 && FirstLoginFBAction != null)
                FirstLoginFBAction();
            LoginNoticeWindow.LoginChecked();
            FB.API(queryMe, HttpMethod.GET, CallbackText);
            FB.API(queryAppFriends, HttpMethod.GET, CallbackFriend);
        }
    }

    private void FbAllInitComplete()  
    {
        // Raises LoginFBAction, then either pushes or only refreshes friends, depending on
        // NeedSyncSave.
        LoginFBAction();
        StartPushUserDataToServer();
    }

    void CallbackText(IGraphResult result)
    {
        // An empty response skips parsing and only advances the state.
        if (!string.IsNullOrEmpty(result.RawResult))
        {
            userInfo = result.RawResult;
            MainCameraController.instance.EnableDisableCamera(false);
            ParseUserData();
            // With NeedSyncSave 0 the server is asked about this Facebook id. That path returns
            // early, and its completion sets FBMeComplete instead.
            int needSync = (int)SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.NeedSyncSave);
            if (needSync == 0)
            {
                GetSyncInfoFromServerWebRequest(null);
                return;
            }
            SyncUserDataWebRequest(null);
        }
        StateMachine.FacebookStateMachine.Instance.SetState(StateMachine.FacebookState.FBMeComplete);
    }
    #endregion
    public void StartPushUserDataToServer()
    {
            // CheckForSync is false in a friend's world or when NeedSyncSave is 0; then only the
            // friends panel is refreshed.
            if (!CheckForSync())
                UpdateFriendsData();
            else
                SyncUserData();
    }

    private static bool CheckForSync()
    {
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD) return false;
        var obj = SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.NeedSyncSave);
        var tmp = (int)obj;
        return (tmp != 0);
    }

    public void GetSyncInfoFromServerWebRequest(Hashtable h)
    {
        // A waiting window stays up until the link answer arrives, and the completion closes it.
        WindowManager.instance.AddWindowToQueue<WaitToLoadWindow>(WindowPriority.OverOtherWindows);
        #region HashTable
        // The link request pairs User.instance.userID with the Facebook id in fk, so ParseUserData
        // must already have set platformId.
        request = new Dictionary<string, string>
        {
            {"ctr","user"},
            {"act","link"},
            {"uID",User.instance.userID},
            {"fk",userData.platformId}
        };
        #endregion

        WebRequestResult webRequest = WebRequestPost.StartSocketWebRequest(request, WebRequestPost.RouteType.NULL);
        StartCoroutine(GetSyncInfoFromServerRequestCoro(webRequest, h));
    }

    IEnumerator GetSyncInfoFromServerRequestCoro(WebRequestResult res, Hashtable h)
    {
        // Polls the request's finish flag every WebRequestPost.WAIT seconds. Every request
        // coroutine here uses the same wait loop.
        while (!res.finish)
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        GetSyncInfoFromServerPost_RequestComplete(null, res, h);
    }

    void GetSyncInfoFromServerPost_RequestComplete(object sender, WebRequestResult e, Hashtable h)
    {
        string result = e.resultString;
        // A non-empty answer opens the sync window, except in a friend's world. An empty one
        // continues with the normal push or friends refresh.
        if (result != string.Empty && WorldManager.instance.worldState != WorldState.FRIEND_WORLD)
            SyncManager.instance.OpenSyncWindow(result);
        else
            StartPushUserDataToServer();
        StateMachine.FacebookStateMachine.Instance.SetState(StateMachine.FacebookState.FBMeComplete);
        if (WindowManager.instance.GetWindow<WaitToLoadWindow>().gameObject.activeSelf)
            WaitToLoadWindow.instance.CloseWindow(false);
    }

    private static FacebookFriendData CreateFriend (JToken friendToken) {
        // name and id are read from each Graph friend entry without a presence check.
        var aka = friendToken["name"].ToString();
        var pId = friendToken["id"].ToString();
        string link = "https://graph.facebook.com/" + pId + "/picture?width=75&height=75";
        // The picture URL is stored Base64-encoded, the form DecodingPhotoLink reverses. Friends
        // from Facebook start at level 0.
        string linkP=EncodingPhotoLink(link);
        
        FacebookFriendData friend = new FacebookFriendData
        {
            aka = aka,
            uid = pId,
            level = 0,
            photoLink = linkP,
        };
        return friend;
    }

    void CallbackFriend(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log(result.RawResult);
            // The Graph response keeps the friends array under data.
            var jObject = JObject.Parse(result.RawResult);
            var sb = new StringBuilder();
            LitJson.JsonWriter write = new LitJson.JsonWriter(sb);
            write.WriteArrayStart();
            var rawFriend = jObject["data"];
            // The query is lazy, so ContainsKey is checked as the loop adds each friend. A uid
            // repeated within one response is added once, and Add never sees a duplicate.
            var friends = rawFriend.Select(CreateFriend).Select(fbData => new {
                fbData,
                facebookFriendContains = FacebookManager.instance.facebookFriends.ContainsKey(fbData.uid)
            }).Where(a=>!a.facebookFriendContains).Select(a=>a.fbData);
            foreach (var friend in friends)
            {
                FacebookManager.instance.facebookFriends.Add(friend.uid, friend);
            }
            write.WriteArrayEnd();
        }
        // The friends state and OnFriendInit run even when the response is empty.
        StateMachine.FacebookStateMachine.Instance.SetState(StateMachine.FacebookState.FBFriendsComplete);
        FacebookManager.OnFriendInit();
    }

    private void ParseUserData()
    {
        var mUserInfo = JsonMapper.ToObject(userInfo);
        CustomLogger.DebugLogger.Log(this, "FacebookData:" + mUserInfo.ToJson(), CustomLogger.LogColor.COLOR_21);
        // name is read without a presence check, unlike the fields below.
        userData.aka = mUserInfo["name"].ToString();
        userData.platformId = mUserInfo.Keys.Contains("id") ? mUserInfo["id"].ToString() : string.Empty;
        // FBLoginCompleteAction fires after aka and platformId are set but before email, name, sex
        // and year. Listeners therefore see only the first two.
        if (FBLoginCompleteAction != null)
            FBLoginCompleteAction();
        userData.email = mUserInfo.Keys.Contains("email") ? mUserInfo["email"].ToString() : string.Empty;
        userData.name = mUserInfo.Keys.Contains("first_name") && mUserInfo.Keys.Contains("last_name")
            ? mUserInfo["first_name"] + " " + mUserInfo["last_name"]
            : string.Empty;
        userData.sex = mUserInfo.Keys.Contains("gender") ? mUserInfo["gender"].ToString() : string.Empty;
        // year holds an age in years, not a birth year. It is 0 when birthday is missing.
        userData.year = mUserInfo.Keys.Contains("birthday") ? ParseUserAge(mUserInfo["birthday"].ToString()) : 0;
    }

    private static int ParseUserAge(string birtday)
    {
        var userAge = 0;
        // Splits on '/' and parses every part, so any non-numeric part throws. The last part above
        // 1000 is taken as the birth year, and the age is the current year minus it, with no
        // adjustment for a birthday not yet reached. A string with only month and day yields 0.
        var stringDateArray = birtday.Split("/"[0]);
        var intDateArray = from item in stringDateArray select int.Parse(item);
        foreach (var tmpDate in intDateArray.Where(tmpDate => tmpDate > 1000.0f))
            userAge = DateTime.Now.Year - tmpDate;
        return userAge;
    }

    public void SendTutorialQuestsWebRequest()
    {
        // Pops only the fk field of the stored save.
        request = new Dictionary<string, string>
        {
            {"ctr","sync"},
            {"act","pop"},
            {"uID",User.instance.userID},
            {"field","fk"}
        };

        WebRequestResult webRequest = WebRequestPost.StartSocketWebRequest(request, WebRequestPost.RouteType.NULL);
        StartCoroutine(SendTutorialQuestsWebRequestCoro(webRequest));
    }

    IEnumerator SendTutorialQuestsWebRequestCoro(WebRequestResult res)
    {
        while (!res.finish)
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        SendTutorialQuestsPost_RequestComplete(null, res);
    }

    void SendTutorialQuestsPost_RequestComplete(object sender, WebRequestResult e)
    {
        string result = e.resultString;
        if (result != string.Empty)
        {
            JsonData json = LitJson.JsonMapper.ToObject(result);
            // The server wraps the save as data.json, and both levels must exist here.
            JsonData data = json["data"]["json"];
            // A stored non-empty fk means the save already has a Facebook id, so quests are not
            // pushed.
            if (data.Keys.Contains("fk") && data["fk"] != null && data["fk"].ToString() != string.Empty)
                return;
        }
        else
        {
            CustomLogger.DebugLogger.Log(this, "Not enough internet!", CustomLogger.LogColor.COLOR_06);
            return;
        }
        // Reached only when the response is non-empty and has no fk value.
        SendQuestDataWebRequest();
    }

    public void SendQuestDataWebRequest()
    {
        // Pushes just the quests section under User.instance.userID. The completion does nothing
        // with the answer.
        var dataDictionary = new Dictionary<string, object>
        {
            { "quests", PushUserQuests()},
        };

        var data = JsonConvert.SerializeObject(dataDictionary);

        var request = new Dictionary<string, string>
        {
            {"ctr","sync"},
            {"act","push"},
            {"uID",User.instance.userID},
            {"data",data}
        };
        WebRequestResult webRequest = WebRequestPost.StartSocketWebRequest(request, WebRequestPost.RouteType.NULL);
        StartCoroutine(QuestsDataRequestCallback(webRequest));
    }

    static IEnumerator QuestsDataRequestCallback(WebRequestResult res)
    {
        while (!res.finish)
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        QuestsDataWebRequestComplete(null, res);
    }

    private static void QuestsDataWebRequestComplete(object sender, WebRequestResult e)
    {

    }

    public void SyncUserDataWebRequest(Hashtable hashtable)
    {
        // Any active ban shows the cheater window and stops the push entirely.
        if (CheckBan()) return;
        var needBackUp = false;
        // needBackUp true sends the save under uId with "backup" appended.
        if (hashtable != null && hashtable.ContainsKey("needBackUp"))
            needBackUp = (bool) hashtable["needBackUp"];

        // Unit data is merged into the world before PushUserWorld reads it, except while visiting
        // a friend.
        if (!WorldManager.instance.IsFriendWorld)
            WorldManager.instance.MergeUnitData();
        var dataDictionary = new Dictionary<string, object>
        {
            { "user", PushUserData()},
            { "friendsIDs", PushFriendsList()},
            { "friends", PushFriendsData()},
            { "stock", PushUserStock()},
            { "ach", PushUserAchivements()},
            { "worlds", PushUserWorld()},
            { "quests", PushUserQuests()},
        };

        var data = Newtonsoft.Json.JsonConvert.SerializeObject(dataDictionary);
        // A local copy of the exact payload is written before sending.
        SaveManager.WriteFile("PUSH FILE", data);

        Debug.Log("SEND DATA");

        var request = new Dictionary<string, string>
        {
            {"ctr","sync"},
            {"act","push"},
            {"data",data},
           {"uID",needBackUp? userData.uId + "backup" : userData.uId}
        };
        // By operator precedence this reads: hashtable null, OR (no saveOnly key AND
        // adminGiftChecked false). A null hashtable always sends; a saveOnly key only builds and
        // writes the payload.
        if (hashtable == null || !hashtable.ContainsKey("saveOnly") && !adminGiftChecked)
            StartCoroutine(GetPreSendDataFromServer(request));
    }

    private IEnumerator GetPreSendDataFromServer(Dictionary<string, string> savePushRequest)
    {
        // Snapshot and clear first, so requests queued while these run wait for the next push.
        var pendingRequests = preDataSendRequests.ToList();
        preDataSendRequests.Clear();
        foreach (var preDataSendRequest in pendingRequests)
        {
            WebRequestResult webRequest = WebRequestPost.StartSocketWebRequest(preDataSendRequest.Value, WebRequestPost.RouteType.NULL);
            // Each request is awaited before the next starts, and its callback gets the result
            // string before the save push begins.
            yield return StartCoroutine(GetDataFromServerRequest(webRequest, preDataSendRequest.Key));
        }
        var pushWebRequest = WebRequestPost.StartSocketWebRequest(savePushRequest, WebRequestPost.RouteType.NULL);
        StartCoroutine(SyncUserDataWebRequestCoro(pushWebRequest));
    }

    private static IEnumerator GetDataFromServerRequest(WebRequestResult requestResult, Action<string> callback)
    {
        while (!requestResult.finish)
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        Debug.Log("DATA GAINED ");
        callback(requestResult.resultString);
    }

    IEnumerator SyncUserDataWebRequestCoro(WebRequestResult res)
    {
        while (!res.finish)
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        WebRequestPost_RequestComplete1(null, res);
    }

    void WebRequestPost_RequestComplete1(object sender, WebRequestResult e)
    {
        // The push response is written locally and listeners are told; then the server save is
        // popped back.
        SaveManager.WriteFile("SERVER_SAVE", e.resultString);
        OnServerDataUpdate();
        LoadUserSaveFromServerWebRequest();
    }

    private static bool CheckBan()
    {
        // Each ban type queues a cheater window with its own message, button flag and banKey from
        // "1" to "4". Any of them returns true so callers stop.
        switch (UnixTime.instance.GetBanType())
        {
            case BanType.TIME_REWIND_BAN:
                Hashtable timeRewindBanTable = new Hashtable
                {
                    {"message", Lang.localeDictionary["flash:1482934467543"]},
                    {"needButton", true},
                    {"banKey", "1"}
                };
                WindowManager.instance.AddWindowToQueue<CheaterWindow>(WindowPriority.OverOtherWindows, timeRewindBanTable);
                return true;
            case BanType.PAYMENTS_CRACK_BAN:
                Hashtable moneyCheatBanTable = new Hashtable
                {
                    {"message", Lang.localeDictionary["flash:1482937199309"] + " " + Lang.localeDictionary["flash:1482937759687"] + " " + Lang.localeDictionary["flash:1482938268327"]},
                    {"needButton", false},
                    {"banKey", "2"}
                };
                WindowManager.instance.AddWindowToQueue<CheaterWindow>(WindowPriority.OverOtherWindows, moneyCheatBanTable);
                return true;
            case BanType.REPAIR_BAN:
                Hashtable repairTable = new Hashtable
                {
                    {"message", Lang.localeDictionary["flash:1482939073793"]},
                    {"needButton", false},
                    {"banKey", "3"}
                };
                WindowManager.instance.AddWindowToQueue<CheaterWindow>(WindowPriority.OverOtherWindows, repairTable);
                return true;
            case BanType.SAVE_REPAIR:
                Hashtable repairTable1 = new Hashtable
                {
                    {"message", Lang.localeDictionary["flash:1482939772151"]},
                    {"needButton", true},
                    {"banKey", "4"}
                };
                WindowManager.instance.AddWindowToQueue<CheaterWindow>(WindowPriority.OverOtherWindows, repairTable1);
                return true;
        }
        return false;
    }

    private Dictionary<string, object> PushUserData()
    {
        var tmpObjet = SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.createtime);
        // A createtime of 0 means nothing is stored. The current Unix time is sent instead but not
        // stored here.
        var createTime = (int)tmpObjet;
        if (createTime == 0)
        {
            createTime = UnixTime.instance.GetNowTime();
        }
        // pay carries the vip pref value.
        var userDataDictinary = new Dictionary<string, object>
        {
            { "uID", userData.uId},
            {"platform", StatisticsCollector.GetPlatform()},
            {"createtime", createTime},
            { "pay", (int)SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.vip)},
        };
        DeviceInfo di = new DeviceInfo();
        userDataDictinary.Add("deviceInfo", di.GetDeviceInfo());
        userDataDictinary.Add("friendsCount", PushFriendsCount());
        // Facebook data takes precedence over Google Play Games. Profile fields come from
        // ParseUserData, and the photo is a Base64-encoded Graph picture URL.
        if (IsFBLogged)
        {
            userDataDictinary.Add("fk", userData.platformId);
            userDataDictinary.Add("year", userData.year.ToString(CultureInfo.InvariantCulture));
            userDataDictinary.Add("aka", userData.aka);
            userDataDictinary.Add("sex", userData.sex);
            string link = "https://graph.facebook.com/" + userData.platformId + "/picture?width=75&height=75";
            string linkData = EncodingPhotoLink(link);
            userDataDictinary.Add("photo", linkData);
        }
        else
        if (CheckNeedConectionToGameServices())
        {
            // Google Play name and image are added only when ConnectToGameServices reports
            // success.
            if (ConnectToGameServices())
            {
                String photoLink = PlayGamesPlatform.Instance.GetUserImageUrl() ?? string.Empty;
                userDataDictinary.Add("aka", PlayGamesPlatform.Instance.localUser.userName);
                userDataDictinary.Add("photo", photoLink);

            }

        }
        // Keys from the save extensions and prefs are added with Add. A name that matches a key
        // already present throws ArgumentException.
        userDataDictinary = AddAdditionalUserSaveData(userDataDictinary);
        userDataDictinary = AddAllPrefsData(userDataDictinary);

        return userDataDictinary;
    }

    private static Dictionary<string, object> AddAdditionalUserSaveData(Dictionary<string, object> sourceData)
    {
        var userDataDictinary = sourceData;
        // Walks every UserSaveType value and keeps those whose NeedSyncWithServer is true.
        // Aggregate then adds each one to the same dictionary, which is mutated and returned.
        var values = Enum.GetValues(typeof(UserSaveExtensions.UserSaveType));
        var syncData = from UserSaveExtensions.UserSaveType syncDataEnum in values
                      select new
                      {
                          syncDataEnum,
                          needSync = syncDataEnum.NeedSyncWithServer()
                      } into a
                      where a.needSync
                      select a.syncDataEnum;
        return syncData.Aggregate(userDataDictinary, AddOneUserSaveData);
    }

    private static Dictionary<string, object> AddOneUserSaveData(Dictionary<string, object> sourceData, UserSaveExtensions.UserSaveType type)
    {
        var userDataDictinary = sourceData;
        // The server key comes from GetServerSaveName, not from the enum name.
        string key = type.GetServerSaveName();
        var value = SaveManager.instance.GetObjectForSave(type);
        userDataDictinary.Add(key, value);
        return userDataDictinary;
    }

    private static Dictionary<string, object> AddAllPrefsData(Dictionary<string, object> sourceData)
    {
        var userDataDictinary = sourceData;
        // Each synced pref is stored under its enum name, with its raw object value.
        var listTypes = SaveManagerNamespace.PrefsData.GetSyncList();
        return listTypes.Aggregate(userDataDictinary, (current, syncData) => 
            AddOnePrefsData(syncData, current));
    }

    private static Dictionary<string, object> AddOnePrefsData(SaveManagerNamespace.PrefsTypes type, Dictionary<string, object> sourceData)
    {
        var userDataDictinary = sourceData;
        var obj = SaveManagerNamespace.PrefsManager.GetObj(type);
        userDataDictinary.Add(type.ToString(), obj);
        return userDataDictinary;
    }

    public static string EncodingPhotoLink(string link)
    {
        // Empty stays empty. Otherwise the UTF-8 bytes are Base64-encoded, so a 4-character ASCII
        // link becomes 8 characters.
        if (link == string.Empty) return string.Empty;
        var plainTextBytes = Encoding.UTF8.GetBytes(link);
        return Convert.ToBase64String(plainTextBytes);
    }

    public static string DecodingPhotoLink(string link)
    {
        if (link == string.Empty) return string.Empty;
        // Reverses EncodingPhotoLink. Input that is not valid Base64 throws FormatException.
        var decodedBytes = Convert.FromBase64String(link);
        return Encoding.UTF8.GetString(decodedBytes);
    }

    public static bool IsBase64Encoded(string str)
	{
		try
		{
			Convert.FromBase64String(str);
			// True only if decoding succeeds and the length without spaces is a multiple of 4. Any
			// exception gives false.
			return (str.Replace(" ", string.Empty).Length % 4 == 0);
		}
		catch
		{
			return false;
		}
	}

    Dictionary<string, FacebookFriendData> PushFriendsData()
    {
        // Returns the live FacebookManager dictionary, not a copy.
        return FacebookManager.instance.facebookFriends;
    }

    int PushFriendsCount()
    {
        return FacebookManager.instance.facebookFriends.Count;
    }

    List<string> PushFriendsList()
    {
        List<string> friendsList = new List<string>(FacebookManager.instance.facebookFriends.Keys);
        return friendsList;
    }

    static Dictionary<int, int> PushUserStock()
    {
        // Stock is always taken from the main world, whichever world is current.
        return Stock.instance.GetStockByWorldState(WorldState.MAIN_WORLD);
    }

    static Dictionary<string, object> PushUserQuests()
    {
        var userQuests = QuestManager.instance.questDataDictionary;
        var questData = new Dictionary<string, object>();
        // Each quest becomes finished, level, and one entry per mission keyed "1" to "n".
        foreach (KeyValuePair<string, QuestItemData> q in userQuests)
        {
            var vals = new Dictionary<string, int>
            {
                {"finished", q.Value.finish},
                {"level", q.Value.level}
            };
            // missionAndCount is read with keys 1 to Count. A quest with Count 2 sends keys "1"
            // and "2" from missionAndCount[1] and [2]; a missing key throws.
            for (int j = q.Value.missionAndCount.Count, i= 0; i < j; i++)
            {
                vals.Add((i+1).ToString(), q.Value.missionAndCount[i + 1]);
            }

            questData.Add(q.Key, vals);

        }
        return questData;
    }

    private static Dictionary<int, AchivementItemData> PushUserAchivements()
    {
        return AchivementManager.instance.achivements;
    }

    static Dictionary<string, object> PushUserWorld()
    {
        // Only the current world is sent, keyed by its name.
        var worldIdAndData = new Dictionary<string, object>
        {
            {WorldManager.instance.currentWorldName, WorldManager.instance.GetCurrentWorldServer()}
        };
        return worldIdAndData;
    }

    private static Dictionary<string, object> PushUnitData(string unitId)
    {
        // Builds worlds, then the current world name, then units, then the one unit: a partial
        // world for SyncUnitWebRequest.
        var unitData = new Dictionary<string, UnitData>
        {
            {unitId, UnitsManager.instance.unitData[unitId]}
        };
        var worldData = new Dictionary<string, object>
        {
            {"units", unitData}
        };
        var worldId = new Dictionary<string, object>
        {
            {WorldManager.GetCurrentWorldName(), worldData}
        };

        return worldId;
    }

    public void LoadUserSaveFromServerWebRequest()
    {
        // Pops the whole save stored under userData.uId.
        var request = new Dictionary<string, string>
        {
            {"ctr","sync"},
            {"act","pop"},
            {"uID",userData.uId}
        };

        WebRequestResult webRequest = WebRequestPost.StartSocketWebRequest(request, WebRequestPost.RouteType.NULL);
        StartCoroutine(LoadUserSaveFromServerWebRequestCoro(webRequest));
    }
    private IEnumerator LoadUserSaveFromServerWebRequestCoro(WebRequestResult res)
    {
        while (!res.finish)
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        WebRequestPost_RequestComplete2(null, res);
    }

    void WebRequestPost_RequestComplete2(object sender, WebRequestResult e)
    {
        // Unwraps data and then json when present, storing each level in SceneGameData.JsonFile so
        // it ends on the innermost object.
        var tmp = JsonMapper.ToObject(e.resultString);
        SceneGameData.instance.JsonFile = tmp;
        JsonData data = tmp;
        if (data.Keys.Contains("data"))
        {
            tmp = data["data"];
            SceneGameData.instance.JsonFile = tmp;
            data = tmp;
            if (data.Keys.Contains("json"))
            {
                tmp = data["json"];
                SceneGameData.instance.JsonFile = tmp;
                data = tmp;
            }
        }
        // Runs after JsonFile is set, since it reads SceneGameData.UserJson.
        CheckForAdminGift();
        if (data.Keys.Contains("user")) {
            Debug.Log ("TAKE DATA");
            // The check is on SceneGameData.UserJson, while the value is read from data["user"].
            if (SceneGameData.instance.UserJson.Keys.Contains ("photo")) {
                userData.photoLink = data ["user"] ["photo"].ToString ();
            }
        }
        SaveManager.WriteFile("SERVER_USER_SAVE", e.resultString);
    }

    public void UpdateFriendsData()
    {
        // The panel presenter may be missing; then nothing is updated.
        var presenter = TopPanelBridge.UIPanel.GetFriendsPresenter();
        if (presenter)
            presenter.UpdateFriendPanel(inGameFacebookFriends);
    }

    void ReadAppFriends(JsonData jsonData)
    {
        // Server friends need aka, fk, level and photo, and they overwrite any existing entry with
        // the same id.
        foreach (var pid in jsonData["friends"].Keys)
        {
            InGameFriendData friendData = new InGameFriendData(jsonData["friends"][pid]["aka"].ToString(), jsonData["friends"][pid]["fk"].ToString(), int.Parse(jsonData["friends"][pid]["level"].ToString()), jsonData["friends"][pid]["photo"].ToString());
            if (!inGameFacebookFriends.ContainsKey(pid))
            {
                inGameFacebookFriends.Add(pid, friendData);
            }
            else
            {
                inGameFacebookFriends[pid] = friendData;
            }
            FriendsManager.instance.AddFriend(pid, jsonData["friends"][pid]["aka"].ToString());
        }
        var invitesData = jsonData["invites"];
        // Invites fall back to defaults for missing fields and never replace an existing friend
        // entry.
        foreach (var pid in invitesData.Keys)
        {
            var inviteData = invitesData[pid];
            string aka = inviteData.Keys.Contains("aka") ? inviteData["aka"].ToString() : "Name Surname";
            string userPid = inviteData.Keys.Contains("fk") ? inviteData["fk"].ToString() : string.Empty;
            int level = inviteData.Keys.Contains("level") ? int.Parse(inviteData["level"].ToString()) : 0;
            string photoLink = inviteData.Keys.Contains("photo") ? inviteData["photo"].ToString() : string.Empty;
            if (!inGameFacebookFriends.ContainsKey(pid))
            {
                inGameFacebookFriends.Add(pid, new InGameFriendData(aka, userPid, level, photoLink));
            }
            FriendsManager.instance.AddFriend(pid, aka);
        }

        UpdateFriendsData();

        ReadFriendsFromServerFinished();
    }

    void AddOfflineFriend()
    {
        string friendName = Lang.localeDictionary["flash:1382952379733"];
        // The offline friend always has id "1" and level 50. LoadFriendDataWebRequest treats id
        // "1" as local and loads a bundled world. Add throws if this runs a second time.
        inGameFacebookFriends.Add("1", new InGameFriendData(friendName, "1", 50, "http://cdn.example/resources/images/avatars/ZikimoAvatar.png"));
        FriendsManager.instance.AddFriend("1", friendName);
    }

    public bool CheckNeedConectionToGooglePlay()
    {
        var obj = SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.NeedConnectGameServices);
        var tmp = (int)obj;
        // Only value 1 means connect; 0 and 3 both read as false.
        return tmp == 1;
    }

    public void SyncUnit(string unitId)
    {
        if (NetworkManager.checkInternetQuick())
            SyncUnitWebRequest(new Hashtable { { "unitId", unitId } });
       
    }

    public void SyncUnitWebRequest(Hashtable h)
    {
        string unitId = string.Empty;
        // A missing unitId only logs a warning, and the code continues with an empty id.
        if (h.ContainsKey("unitId"))                                                                                                                                        
            unitId = h["unitId"].ToString();
        else
            CustomLogger.DebugLogger.Log(this, "Warning: missing hastable key(UnitId) before start request", CustomLogger.LogColor.COLOR_17);
        var dataDictionary = new Dictionary<string, object>
            {
                { "worlds", PushUnitData(unitId)},
            };

        var data = JsonConvert.SerializeObject(dataDictionary);

        // Same push action as a full sync, plus synctype 1, carrying only the one unit.
        var request = new Dictionary<string, string>
            {
            {"ctr","sync"},
                {"act","push"},
                {"synctype","1"},
                {"uID",userData.uId},
                {"data",data},
            };
        WebRequestResult webRequest = WebRequestPost.StartSocketWebRequest(request, WebRequestPost.RouteType.NULL);
        StartCoroutine(SyncUnitWebRequestCoro(webRequest, h));
    }

    private IEnumerator SyncUnitWebRequestCoro(WebRequestResult res, Hashtable h)
    {
        while (!res.finish)
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        SyncUnitPost_RequestComplete2(null, res, h);
    }

    void SyncUnitPost_RequestComplete2(object sender, WebRequestResult e, Hashtable h)
    {
        // Handled like a full push: write the answer, then pop the server save.
        SaveManager.WriteFile("SERVER_SAVE", e.resultString);
        LoadUserSaveFromServerWebRequest();
    }

    public void LoadFriendDataWebRequest(Hashtable h)
    {
        string friendId = string.Empty;
        if (h.ContainsKey("friendId"))
            friendId = h["friendId"].ToString();
        else
            CustomLogger.DebugLogger.Log(this, "Warning: missing hastable key(FriendId) before start request", CustomLogger.LogColor.COLOR_17);

        // Friend "1" is the offline friend. No request is sent, and the completion runs with null
        // arguments.
        if (friendId != "1")
        {
            // The friend's id is sent as both uID and fk.
            var request = new Dictionary<string, string>
            {
                {"ctr","sync"},
                {"act","pop"},
                {"uID",friendId},
                {"fk",friendId}
            };

            WebRequestResult webRequest = WebRequestPost.StartSocketWebRequest(request, WebRequestPost.RouteType.NULL);
            StartCoroutine(LoadFriendDataWebRequestCoro(webRequest, h));
        }
        else
            LoadFriendDataPost_RequestComplete(null, null, null);
    }

    IEnumerator LoadFriendDataWebRequestCoro(WebRequestResult res, Hashtable h)
    {
        while (!res.finish)
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        LoadFriendDataPost_RequestComplete(null, res, h);
    }

    void LoadFriendDataPost_RequestComplete(object sender, WebRequestResult e, Hashtable h)
    {
        string photoLink = string.Empty;
        string result;
        string worldId;
        string friendId;
        // e null is the offline path from LoadFriendDataWebRequest.
        if (e != null)
        {
            // Answers under 1000 characters are treated as having no world data. Friend listeners
            // are notified and no travel starts.
            if (e.resultString.Length < 1000)
            {
                FriendsManager.OnReadFriendData();
                ReadFriendServerData();
                return;
            }
        
            result = e.resultString;
            worldId = string.Empty;
            friendId = string.Empty;
            
            // photo, friendId and worldId come from the hashtable passed to
            // LoadFriendDataWebRequest. Missing ids stay empty.
            if (h.ContainsKey("photo"))
                photoLink = h["photo"].ToString();
            
            if (h.ContainsKey("friendId") && h.ContainsKey("worldId"))
            {
                friendId = h["friendId"].ToString();
                worldId = h["worldId"].ToString();
                
            }
            else
                CustomLogger.DebugLogger.Log(this, "Missing hashtable key (FriendId or WorldId) after complete request", CustomLogger.LogColor.COLOR_17);
        }
        else
        {
            // The offline friend's world is read from the bundled resource Worlds/398.
            result = ReadFile("398");
            worldId = "398";
            friendId = "1";
        }

        ReadFriendServerData();
        // Friend data is replaced only when a different friend is loaded, and it gets a copy of
        // the friend dictionary.
        if (friendId != FriendData.instance.friendId)
        {
            FriendData.instance.SetFriendData(friendId, userData.uId, photoLink, result, new Dictionary<string, InGameFriendData>(inGameFacebookFriends));
        }
        
        Hashtable goToFriendTable = new Hashtable
        {
            {"islandId", worldId},
            {"goToFriend", true}
        };

        // The travel window gets worldId as islandId, and LoadTerritory is then called with "398".
        WindowManager.instance.AddWindowToQueue<TravelLoadWindow>(WindowPriority.Normal, goToFriendTable);
        worldId = "398";


        TravelManager.instance.LoadTerritory(worldId);
    }

    public void UpdateStockWebRequest(NextRequest n, Hashtable hash)
    {
        // Pushes only the main-world stock.
        var dataDictionary = new Dictionary<string, object>
        {
            { "stock", PushUserStock()}
        };

        var data = JsonConvert.SerializeObject(dataDictionary);
        var request = new Dictionary<string, string>
        {
            {"ctr","sync"},
            {"act","push"},
            {"uID",User.instance.userID},
            {"data",data}
        };
        WebRequestResult webRequest = WebRequestPost.StartSocketWebRequest(request, WebRequestPost.RouteType.NULL);
        StartCoroutine(UpdateStockWebRequestCoro(webRequest, n, hash));
    }

    private static IEnumerator UpdateStockWebRequestCoro(WebRequestResult res, NextRequest nextRequest, Hashtable hash)
    {
        while (!res.finish)
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        UpdateStockDataPost_RequestComplete(null, res, nextRequest, hash);
    }

    private static void UpdateStockDataPost_RequestComplete(object sender, WebRequestResult e, NextRequest nextRequest, Hashtable hash)
    {
        // Runs the next request whatever the server answered, so nextRequest must not be null.
        nextRequest(hash);
    }

    #region Connect

    #region GameServices

    public bool CheckNeedConectionToGameServices()
    {
       // Game services map to Google Play here.
       return CheckNeedConectionToGooglePlay();
    }

    public bool ConnectToGameServices()
    {
        return ConnectToGooglePlay();
    }

    public void DisconnectFromGameServices()
    {
        DisconnectFromGooglePlay();
    }

    public bool CheckConectionToGameServices()
    {
        return CheckConectionToGooglePlay();
    }

    #endregion

    #region GooglePlay

    public bool ConnectToGooglePlay()
    {
        bool res = false;
        int tmp =
            (int)
            SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.NeedConnectGameServices);
        // Pref value 3 blocks both connecting and disconnecting. Otherwise connecting stores 1.
        if (tmp == 3)
            return false;
        SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.NeedConnectGameServices, 1);
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
        {
            // res is true when already authenticated. Otherwise it holds whatever the Authenticate
            // callback has set before this method returns.
            PlayGamesPlatform.Instance.Authenticate((bool success) =>
           {
               res = success;
           }, false);
        }
        else
        {
            res = true;
        }
        return res;
    }

    public void DisconnectFromGooglePlay()
    {
        int tmp =
            (int)
            SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.NeedConnectGameServices);
        if (tmp == 3)
            return;
        // Storing 0 makes CheckNeedConectionToGooglePlay false, so later PushUserData calls skip
        // Google Play.
        SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.NeedConnectGameServices, 0);
        if (PlayGamesPlatform.Instance.IsAuthenticated())
            PlayGamesPlatform.Instance.SignOut();
    }

    public bool CheckConectionToGooglePlay()
    {
        bool tmpbool = PlayGamesPlatform.Instance.IsAuthenticated();
        CustomLogger.DebugLogger.Log(this, "GPconnected: " + tmpbool, CustomLogger.LogColor.COLOR_10);
        return tmpbool;
    }

    #endregion

    public void DisconnectFB()
    {
        // Clears only the in-memory flag. The NeedConnectFb pref is left unchanged, and Start
        // reads it again next launch.
        needFB = false;
        FB.LogOut();
    }
    #endregion

    void CheckForAdminGift()
    {
        sidAndcountGift = new Dictionary<int, int>();
        // adminGift is a list of objects mapping item id strings to counts; for example
        // [{"7":"3"}] gives item 7 count 3. The same id appearing twice throws on Add.
        if (SceneGameData.instance.UserJson.Keys.Contains("adminGift") && SceneGameData.instance.UserJson["adminGift"] != null)
        {
            JsonData giftList = SceneGameData.instance.UserJson["adminGift"];
            for (int i = 0; i < giftList.Count; i++)
            {
                foreach (string s in giftList[i].Keys)
                {
                    sidAndcountGift.Add(int.Parse(s), int.Parse(giftList[i][s].ToString()));
                }

            }
        }
        // Gifts are granted only when at least one pair was read.
        if (sidAndcountGift.Count > 0)
            StartCoroutine(AddAdminGiftCoro());
    }

    /// <summary>
    /// Слой поверх Resource Loader
    /// </summary>
    private static string ReadFile(string fileName)
    {
        // Lines are joined without separators, so line breaks in the file are dropped.
        TextAsset tmp = (TextAsset)Resources.Load<TextAsset>("Worlds/" + fileName);
        MemoryStream ms = new MemoryStream(tmp.bytes);
        StreamReader sr = new StreamReader(ms);
        string txt = string.Empty;
        while (!sr.EndOfStream)
        {
            txt += sr.ReadLine();
        }
        sr.Close();
        return txt;
    }
    
    private IEnumerator AddAdminGiftCoro()
    {
        // Waits out the tutorial, checking once per second.
        while (WorldManager.instance.worldState == WorldState.TUTORIAL)
            yield return new WaitForSeconds(1);
        foreach (KeyValuePair<int, int> pair in sidAndcountGift)
        {
            // In a treasure world only currencies go straight to Stock. Other items gather in
            // tempSidAndCount, added to any count already there.
            if (WorldManager.instance.worldState != WorldState.TREASURE_WORLD ||
                Stock.IsCurrency(pair.Key))
                Stock.instance.Add(pair.Key, pair.Value);
            else
            if (Stock.instance.tempSidAndCount.ContainsKey(pair.Key))
                Stock.instance.tempSidAndCount[pair.Key] += pair.Value;
            else
                Stock.instance.tempSidAndCount.Add(pair.Key, pair.Value);
        }
        // Items are saved before waiting for the window queue.
        SaveManager.instance.SaveUserData(false);
        // The gift window waits until the queue is empty, polling every half second.
        while (!WindowManager.instance.IsQueueEmpty())
            yield return new WaitForSeconds(.5f);
        Hashtable table = new Hashtable { { "gift", sidAndcountGift } };
        WindowManager.instance.AddWindowToQueue<AdminGiftWindow>(WindowPriority.Normal, table);
    }

    public void AddToPreSendRequest (Dictionary<Action<string>, Dictionary<string, string>> newPreDataSendRequests)
    {
        // Entries are keyed by callback delegate. A request for an existing callback replaces the
        // old one, so each callback runs once per push.
        foreach (var requestKey in newPreDataSendRequests.Keys)
        {
            if(preDataSendRequests.ContainsKey(requestKey))
                preDataSendRequests[requestKey] = newPreDataSendRequests[requestKey];
            else
                preDataSendRequests.Add(requestKey, newPreDataSendRequests[requestKey]);
        }
    }

    #region Save

    /// <summary>
    /// These properties read and write userData, so they need Start to have run first.
    /// </summary>
    public string UserId
    {
        get
        {
            return userData.uId;
        }
        set
        {
            userData.uId = value;
        }
    }

    public string UserAka
    {
        get
        {
            return userData.aka;
        }
        private set
        {
            userData.aka = value;
        }
    }

    public string platformId
    {
        get
        {
            return userData.platformId;
        }
        set
        {
            userData.platformId = value;
        }
    }

    public bool IsFBLogged
    {
        get
        {
            // Read from the SDK on every access, not cached.
            var tmp = FB.IsLoggedIn;
            return tmp;
        }
    }

    #endregion
    #endregion

}
