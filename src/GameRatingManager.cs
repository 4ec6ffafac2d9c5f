/*
 * Runs a timed ranking event: it loads the event config, decides from world, level, saved progress
 * and event data whether the player may take part, and drives an on-screen button whose label
 * counts down to the end time. After a Facebook login or once the event ends, it asks the server
 * for the player's room. If none exists, it joins one. It then fetches every player's points in
 * that room and reports each step through the public Action callbacks. Every server reply
 * overwrites the shared SceneGameData.instance.jsonFile before it is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using LitJson;
using UnityEngine;
using Object = System.Object;

public class GameRatingManager : MonoBehaviour
{
    private static GameRatingManager _instance;

    [SerializeField] private GameObject button;
    [SerializeField] private UILabel buttonLabel;

    /// <summary>
    /// True when the config lists exchange materials; Initialization uses it to show or hide the
    /// button.
    /// </summary>
    private bool isPointRating;

    /// <summary>
    /// Set by Timer_OnTick once EndTime has passed; after that CheckAccessToRating, CheckEndRating
    /// and the findroom handler behave differently.
    /// </summary>
    [HideInInspector] public bool isRatingEnd;
    [HideInInspector] public bool isLeaderboardWindowFailed;
    /// <summary>
    /// Filled from server replies and sent back as roomID in the roomdata request, so a room must
    /// be known before scores can be fetched.
    /// </summary>
    [HideInInspector] public string currentRoomId;
    [HideInInspector] public int currentRoomLevel;
    [HideInInspector] public int playersCount;
    [HideInInspector] public List<PlayersScoreData> playersScore;
    /// <summary>
    /// LoadSave keys this by the current rating Id; CheckAccessToRating and Initialization read its
    /// first value, and any value above zero hides the button.
    /// </summary>
    public Dictionary<int, int> gameRatingSave;

    [HideInInspector] public int currentGameRatingId;

    /// <summary>
    /// Raised after playersScore has been rebuilt from a roomdata reply.
    /// </summary>
    public Action OnGetPostResult;
    /// <summary>
    /// Raised after room id, tier and player count are stored from a begin or findroom reply.
    /// </summary>
    public Action OnGetRoom;
    /// <summary>
    /// Raised right after the kick request is started, before its reply exists.
    /// </summary>
    public Action OnStockPush;
    public Action OnFailedRequest;

    /// <summary>
    /// Finds the scene component on first access and caches it.
    /// </summary>
    public static GameRatingManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GameRatingManager>();
            }

            return _instance;
        }
    }

    public GameRatingDataModel GetGameRatingData { get; private set; }
    public List<int> GetAllRatingsOfRoom { get; private set; }

    private void Start()
    {
        Initialization();
    }

    /// <summary>
    /// LoadSave must run before CheckAccessToRating, because access depends on currentGameRatingId
    /// and gameRatingSave. When access is granted and the saved value is above zero, the method
    /// returns early and CheckEndRating is skipped.
    /// </summary>
    public void Initialization()
    {
        GetGameRatingData =
            Resources.Load<GameRatingDataModel>("ScriptableObjects/DataContainers/GameRatingDataModel");
        
        Debug.Log(GetGameRatingData.gameRatingData.Id);
        
        if (User.instance.userLevel < GetGameRatingData.gameRatingData.Level)
        {
            // Lets a later level-up rerun this whole setup once the level requirement is met.
            User.UserLvlUp += User_UserLvlUp;
        }

        LoadSave();

        Debug.Log("CHECKACESS: " + CheckAccessToRating());
        
        if (CheckAccessToRating())
        {
            isPointRating = (GetGameRatingData.gameRatingData.ExchangeMaterials.Count > 0) ? true : false;
            NGUITools.SetActive(button, isPointRating);
            Debug.Log("GAMERATINGICO ISPOINTRATING?: " + isPointRating);

            if (gameRatingSave.First().Value > 0)
            {
                Debug.Log("GAMERATINGICO SAVE > 0: " + gameRatingSave.First().Value);
                NGUITools.SetActive(button, false);
                return;
            }
            else
            {
                // Removing before adding keeps a repeated Initialization, such as one from a
                // level-up, from ticking twice per timer beat.
                Timer.OnTick -= Timer_OnTick;
                Timer.OnTick += Timer_OnTick;
            }
        }
        
        // Also reached when access is denied, so the button is hidden in that case.
        CheckEndRating();
    }

    /// <summary>
    /// Reruns Initialization only once access holds, then unsubscribes, so later level-ups do
    /// nothing.
    /// </summary>
    private void User_UserLvlUp(string obj)
    {
        Debug.Log("USERLVLUP LEVEL: " + User.instance.userLevel + " CHECKACESSUSERLVLUP: " + CheckAccessToRating());
        
        if (CheckAccessToRating())
        {
            Debug.Log("INITITALIZATION AFTER USERLELVLVUP");
            Initialization();
            User.UserLvlUp -= User_UserLvlUp;
        }
    }

    /// <summary>
    /// Every configured world value must equal the current world name as a string. An empty Worlds
    /// map passes this check. The other rules then need the level, a non-tutorial own world, a
    /// nonzero rating id, a saved value of zero, and exchange materials.
    /// </summary>
    private bool CheckAccessToRating()
    {
        foreach (KeyValuePair<int, int> world in GetGameRatingData.gameRatingData.Worlds)
        {
            if (world.Value.ToString() != WorldManager.instance.currentWorldName)
            {
                return false;
            }
        }

        if (User.instance.userLevel < GetGameRatingData.gameRatingData.Level)
            return false;

        if (WorldManager.instance.IsTutorial || WorldManager.instance.IsFriendWorld)
            return false;

        if (currentGameRatingId == 0)
            return false;

        if (gameRatingSave.First().Value > 0)
            return false;

        // After the end, a non-empty room id of one or two characters denies access: with
        // isRatingEnd true, "7" returns false while "1234" falls through.
        if (isRatingEnd && currentRoomId != string.Empty && currentRoomId.Length <= 2)
            return false;

        if (GetGameRatingData.gameRatingData.ExchangeMaterials == null ||
            GetGameRatingData.gameRatingData.ExchangeMaterials.Count == 0)
            return false;

        return true;
    }

    /// <summary>
    /// Reads the "GameRatingSave" node, whose keys are rating ids. If the node is missing or a
    /// value will not parse, the catch creates a fresh entry with value 0.
    /// </summary>
    private void LoadSave()
    {
        try
        {
            gameRatingSave = new Dictionary<int, int>();

            // An Id of 0 leaves currentGameRatingId unchanged, and CheckAccessToRating treats 0 as
            // no rating.
            if (GetGameRatingData.gameRatingData.Id != 0)
            {
                currentGameRatingId = GetGameRatingData.gameRatingData.Id;
            }

            JsonData save = SceneGameData.instance.jsonFile["GameRatingSave"];

            //if data was cleared
            if (save.Keys.Count == 0)
            {
                save.Clear();
                gameRatingSave.Add(GetGameRatingData.gameRatingData.Id, 0);
            }

            Debug.LogError(JsonMapper.ToJson(save));

            // With Id 12, save {"12": 3} gives gameRatingSave[12] = 3. Save {"11": 3} is cleared
            // and gives {12: 0}.
            foreach (string key in save.Keys)
            {
                if (int.Parse(key) != GetGameRatingData.gameRatingData.Id)
                {
                    save.Clear();
                    gameRatingSave.Add(GetGameRatingData.gameRatingData.Id, 0);
                    break;
                }

                gameRatingSave[GetGameRatingData.gameRatingData.Id] = int.Parse(save[key].ToString());
            }
        }
        catch
        {
            Debug.Log("MiniGame Data is null. New data created");
            gameRatingSave.Add(GetGameRatingData.gameRatingData.Id, 0);
        }
    }

    /// <summary>
    /// Runs every timer beat. Before StartTime it hides the button and keeps listening, so the
    /// button returns once the start is reached.
    /// </summary>
    private void Timer_OnTick()
    {
        if (UnixTime.instance.GetNowTime() < GetGameRatingData.gameRatingData.StartTime)
        {
            Debug.Log("RATING NOT STARTED");
            NGUITools.SetActive(button, false);
            return;
        }

        if (!button.activeSelf)
        {
            NGUITools.SetActive(button, CheckAccessToRating());
        }

        // Shows EndTime minus now as days through TimeConverter. This runs before the end check,
        // so the last tick formats a negative span just before the label is hidden.
        buttonLabel.text = TimeConverter.timeToDays(GetGameRatingData.gameRatingData.EndTime - UnixTime.instance.GetNowTime());

        // Once the end passes, it stops the countdown and marks the event ended. If logged in to
        // Facebook, it looks up the player's room. It then refreshes the button, since the
        // ended-room rule may now deny access.
        if (UnixTime.instance.GetNowTime() > GetGameRatingData.gameRatingData.EndTime)
        {
            Debug.Log("END TIME: " + TimeConverter.timeToDays(GetGameRatingData.gameRatingData.EndTime - UnixTime.instance.GetNowTime()));
            Timer.OnTick -= Timer_OnTick;
            isRatingEnd = true;

            if (FacebookManager.IsLoggedToFB)
            {
                GetRoomByFkFromServer();
            }

            NGUITools.SetActive(button, CheckAccessToRating());

            Debug.Log("RATING ENDED AND ICON STATUS IS: " + CheckAccessToRating());
            
            NGUITools.SetActive(buttonLabel.gameObject, false);
        }
    }

    /// <summary>
    /// Syncs the button with the access rules and hides the countdown label when the event is
    /// flagged ended or EndTime is already behind now.
    /// </summary>
    public void CheckEndRating()
    {
        Debug.Log("CHECK FOR PLAYED IN RATING AND BUTTON STATUS IS: " + CheckAccessToRating());
        
        NGUITools.SetActive(button, CheckAccessToRating());

        if (isRatingEnd || GetGameRatingData.gameRatingData.EndTime - UnixTime.instance.GetNowTime() < 0)
        {
            Debug.Log("TURN OFF BUTTON LABEL TIME TEXT");
            NGUITools.SetActive(buttonLabel.gameObject, false);
        }
    }

    /// <summary>
    /// The points window needs a Facebook login. Without one, the queue is emptied so the login
    /// notice appears first.
    /// </summary>
    public void OpenWindow()
    {
        if (FacebookManager.IsLoggedToFB)
        {
            WindowManager.instance.AddWindowToQueue<PointsWindow>(WindowPriority.Normal);
        }
        else
        {
            WindowManager.instance.ClearQueue();
            WindowManager.instance.AddWindowToQueue<LoginNoticeWindow>(WindowPriority.High);
        }
    }

    //первое в комнату, после отыгрыша рейтинга для случаев когда комната закрыта
    public void IdentifyCurrentUserToSomeRoom()
    {
        Debug.Log("BALANCE RATING SID: " + GetGameRatingData.gameRatingData.BalanceMaterialSid + " COUNT: " + Stock.instance.GetMaterialCount(GetGameRatingData.gameRatingData.BalanceMaterialSid));
        
        Dictionary<string, string> parameters = new Dictionary<string, string> {
            {"ctr", "rating"},
            {"act", "begin"},
            {"uID", User.instance.userID},
            {"fk", SocialNetworking.instance.userData.platformId},
            {"ratingID", GetGameRatingData.gameRatingData.Id.ToString()},
            {"materialCount", Stock.instance.GetMaterialCount(GetGameRatingData.gameRatingData.BalanceMaterialSid).ToString()},
            {"level", User.instance.userLevel.ToString()}
        };

        foreach (KeyValuePair<string,string> param in parameters)
        {
            Debug.Log("ITEM: " + param.Key + " VALUE: " + param.Value);
        }
        
        WebRequestResult ps = WebRequestPost.StartSocketWebRequest(parameters);

        StartCoroutine(IdentifyCurrentUserToSomeRoomFromServerWebRequest(ps));
    }

    /// <summary>
    /// Polls every 0.1 seconds until the request reports finish, then hands the result to the
    /// handler on the main thread. The other two request coroutines follow the same pattern.
    /// </summary>
    private IEnumerator IdentifyCurrentUserToSomeRoomFromServerWebRequest(WebRequestResult res)
    {
        while (!res.finish)
        {
            yield return new WaitForSeconds(0.1f);
        }
        
        IdentifyCurrentUserToSomeRoomFromServerWebRequest_RequestComplete(null, res);
    }

    /// <summary>
    /// Ignores empty replies and replies received in a friend world. It expects data.result with
    /// players, roomID and tier; playersCount is the number of keys under players. Any missing node
    /// or bad number is caught and only logged.
    /// </summary>
    private void IdentifyCurrentUserToSomeRoomFromServerWebRequest_RequestComplete(object sender, WebRequestResult e)
    {
        string result = e.resultString;
        Debug.Log(result);
        if (result != string.Empty && !WorldManager.instance.IsFriendWorld)
        {
            try
            {
                SceneGameData.instance.jsonFile = JsonMapper.ToObject(e.resultString);

                if (SceneGameData.instance.jsonFile.Keys.Contains("data"))
                {
                    SceneGameData.instance.jsonFile = SceneGameData.instance.jsonFile["data"];

                    if (SceneGameData.instance.jsonFile.Keys.Contains("result"))
                    {
                        playersCount = SceneGameData.instance.jsonFile["result"]["players"].Keys.Count;
                        currentRoomId = SceneGameData.instance.jsonFile["result"]["roomID"].ToString();
                        currentRoomLevel = int.Parse(SceneGameData.instance.jsonFile["result"]["tier"].ToString());

                        if (OnGetRoom != null)
                        {
                            Debug.Log("ONGET ROOOOM");
                            OnGetRoom();
                        }
                    }
                }
            }
            catch
            {
                Debug.LogError("request result of IdentifyCurrentUserToSomeRoom null");
            }
        }
    }

    /// <summary>
    /// The login notice is only queued; the request is still sent. It uses currentRoomId, so
    /// OnGetRoom should have fired first.
    /// </summary>
    public void GetAllRatingsOfCurrentRoom()
    {
        if (!FacebookManager.IsLoggedToFB)
        {
            WindowManager.instance.AddWindowToQueue<LoginNoticeWindow>(WindowPriority.OverOtherWindows);
        }

        Dictionary<string, string> parameters = new Dictionary<string, string> {
            {"ctr", "rating"},
            {"act", "roomdata"},
            {"uID", User.instance.userID},
            {"ratingID", GetGameRatingData.gameRatingData.Id.ToString()},
            {"roomID", currentRoomId}
        };

        foreach (KeyValuePair<string,string> param in parameters)
        {
            Debug.Log("ITEM: " + param.Key + " VALUE: " + param.Value);
        }

        WebRequestResult ps = WebRequestPost.StartSocketWebRequest(parameters);
        
        StartCoroutine(GetAllRatingsOfCurrentRoomFromServerWebRequest(ps));
    }

    private IEnumerator GetAllRatingsOfCurrentRoomFromServerWebRequest(WebRequestResult res)
    {
        while (!res.finish)
        {
            yield return new WaitForSeconds(0.1f);
        }
     
        GetAllRatingsOfCurrentRoomFromServerWebRequest_RequestComplete(null, res);
    }

    /// <summary>
    /// Rebuilds playersScore from data.players, one entry per key, with that key kept as FK and
    /// points parsed as the score. It closes WaitToLoadWindow if it is open, whether or not the
    /// reply was used.
    /// </summary>
    private void GetAllRatingsOfCurrentRoomFromServerWebRequest_RequestComplete(object sender, WebRequestResult e)
    {
        string result = e.resultString;
        Debug.Log(result);
        if (result != string.Empty && !WorldManager.instance.IsFriendWorld)
        {
            SceneGameData.instance.jsonFile = JsonMapper.ToObject(e.resultString);

            if (SceneGameData.instance.jsonFile.Keys.Contains("data"))
            {
                SceneGameData.instance.jsonFile = SceneGameData.instance.jsonFile["data"];
                playersScore = new List<PlayersScoreData>();

                foreach (string key in SceneGameData.instance.jsonFile["players"].Keys)
                {
                    PlayersScoreData tempPlayerScoreData = new PlayersScoreData();
                    tempPlayerScoreData.Name = SceneGameData.instance.jsonFile["players"][key]["name"].ToString();
                    tempPlayerScoreData.Photo = SceneGameData.instance.jsonFile["players"][key]["photo"].ToString();
                    tempPlayerScoreData.Score = int.Parse(SceneGameData.instance.jsonFile["players"][key]["points"].ToString());
                    tempPlayerScoreData.FK = key;
                    playersScore.Add(tempPlayerScoreData);
                }

                if (OnGetPostResult != null)
                {
                    Debug.Log("ONGETPOST COUNT");
                    OnGetPostResult();
                }
            }
        }

        if (WindowManager.instance.GetWindow<WaitToLoadWindow>().gameObject.activeSelf)
        {
            WaitToLoadWindow.instance.CloseWindow(false);
        }
    }

    /// <summary>
    /// Sends the "findroom" action. It is called when the event ends and, through OnEnable, when a
    /// Facebook login completes.
    /// </summary>
    public void GetRoomByFkFromServer()
    {
        Dictionary<string, string> parameters = new Dictionary<string, string> {
            {"ctr", "rating"},
            {"act", "findroom"},
            {"uID", User.instance.userID},
            {"fk", SocialNetworking.instance.userData.platformId},
            {"ratingID", GetGameRatingData.gameRatingData.Id.ToString()}
        };

        foreach (KeyValuePair<string,string> param in parameters)
        {
            Debug.Log("ITEM: " + param.Key + " VALUE: " + param.Value);
        }
        
        WebRequestResult ps = WebRequestPost.StartSocketWebRequest(parameters);
        
        StartCoroutine(GetRoomByFkFromServerWebRequest(ps));
    }

    private IEnumerator GetRoomByFkFromServerWebRequest(WebRequestResult res)
    {
        while (!res.finish)
        {
            yield return new WaitForSeconds(0.1f);
        }
     
        GetRoomByFkFromServerWebRequest_RequestComplete(null, res);
    }

    /// <summary>
    /// The reply has two shapes. data.data holds a full room, whose players, id and tier are
    /// stored. data.roomID alone means no one has played yet.
    /// </summary>
    private void GetRoomByFkFromServerWebRequest_RequestComplete(object sender, WebRequestResult e)
    {
        string result = e.resultString;

        Debug.Log(result);
        
        if (result != string.Empty && !WorldManager.instance.IsFriendWorld)
        {
            SceneGameData.instance.jsonFile = JsonMapper.ToObject(e.resultString);

            if (SceneGameData.instance.jsonFile.Keys.Contains("data"))
            {
                SceneGameData.instance.jsonFile = SceneGameData.instance.jsonFile["data"];

                if (SceneGameData.instance.jsonFile.Keys.Contains("data"))
                {
                    playersCount = SceneGameData.instance.jsonFile["data"]["players"].Keys.Count;
                    currentRoomId = SceneGameData.instance.jsonFile["data"]["roomID"].ToString();
                    currentRoomLevel = int.Parse(SceneGameData.instance.jsonFile["data"]["tier"].ToString());

                    if (OnGetRoom != null)
                    {
                        Debug.Log("ONGET ROOOOM");
                        OnGetRoom();
                    }
                }
                //никто еще не играл в рейтинг
                else if (SceneGameData.instance.jsonFile.Keys.Contains("roomID"))
                {
                    // After the end, only the room id is kept and the button rechecked. Before the
                    // end, the player is placed in a room through the begin request.
                    if (isRatingEnd)
                    {
                        currentRoomId = SceneGameData.instance.jsonFile["roomID"].ToString();
                        Debug.Log("CURR ROOM ID: " + currentRoomId + " IS RATING END: " + isRatingEnd);
                        CheckEndRating();
                        if (OnGetRoom != null)
                        {
                            Debug.Log("ONGET ROOOOM");
                            OnGetRoom();
                        }
                    }
                    else
                    {
                        Debug.Log("CREATE NEW ROOM");
                        IdentifyCurrentUserToSomeRoom();       
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends the "kick" action with the given count. The reply is never read, and OnStockPush fires
    /// immediately.
    /// </summary>
    public void RatingStockPushWebRequest(int count)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string> {
            {"ctr", "rating"},
            {"act", "kick"},
            {"uID", User.instance.userID},
            {"fk", SocialNetworking.instance.userData.platformId},
            {"ratingID", GetGameRatingData.gameRatingData.Id.ToString()},
            {"count", count.ToString()}
        };

        foreach (KeyValuePair<string,string> param in parameters)
        {
            Debug.Log("ITEM: " + param.Key + " VALUE: " + param.Value);
        }

        WebRequestResult ps = WebRequestPost.StartSocketWebRequest(parameters);
        
        if (OnStockPush != null)
        {
            OnStockPush();
        }
    }

    /// <summary>
    /// Subscribes only while logged out, so a room lookup runs as soon as login completes.
    /// OnDisable removes it unconditionally, which is harmless if it was never added.
    /// </summary>
    private void OnEnable()
    {
        if (!FacebookManager.IsLoggedToFB)
        {
            SocialNetworking.FBLoginCompleteAction += GetRoomByFkFromServer;         
        }
    }

    private void OnDisable()
    {
        SocialNetworking.FBLoginCompleteAction -= GetRoomByFkFromServer;
    }

    /// <summary>
    /// One row of a room leaderboard; FK is the player key from the roomdata reply.
    /// </summary>
    [Serializable]
    public class PlayersScoreData
    {
        public string Name;
        public string Photo;
        public int Score;
        public string FK;
    }
}
