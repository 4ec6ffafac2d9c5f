/*
 * Grants one-time rewards for social-network events: a server-data update counts as registration,
 * and a level-up while logged in counts as reaching that level. Each event caches its type and
 * count and calls TryGetReward. If the model is not loaded yet, a "checkfb" request builds
 * LinkGiftModel from the bonus list and the already-claimed ids, then retries. A matching
 * unclaimed gift is confirmed through "checkfbbonus". On success it is marked complete, its reward
 * goes to Stock, and CrossPromoWindow is queued two seconds later. Every request polls its result
 * through WaitAnswerFromServer before calling its handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using LitJson;
using UnityEngine;

public class LinkGiftController : MonoBehaviour
{

    private LinkGiftModel linkGiftModel;

    /// <summary>
    /// The cached event is overwritten by each new event, so only the latest one is retried once
    /// the model arrives.
    /// </summary>
    private LinkRewardType chachedActionType;
    private int chachedActionCount;

    

    /// <summary>
    /// Id of the gift being confirmed; OpenRewardWindow and InvokeOpenWindow both read it.
    /// </summary>
    private int _currentTypeId;



    // Use this for initialization
    void Start()
    {
        Subscribe();
    }

    private void Subscribe()
    {
        User.UserLvlUp += UserLevelUp;
        SocialNetworking.instance.OnServerDataUpdate += UserAuthorizedOnFB;
    }

    #region On Events

    private void UserLevelUp(string userLevel)
    {

        if (!SocialNetworking.instance.IsFBLogged)
            return;
 
        chachedActionType = LinkRewardType.LevelUp;
        // The current level is the count, so any level-up gift whose required count is at most
        // this level can match.
        chachedActionCount = User.instance.userLevel;
        TryGetReward();
    }

    private void UserAuthorizedOnFB()
    {
        chachedActionType = LinkRewardType.Registration;
        // Registration uses count 0, so only gifts requiring a count of 0 or less can match.
        chachedActionCount = 0;
        TryGetReward();
    }

    #endregion


    /// <summary>
    /// Loading is a side effect: when the model is absent a request is sent and OnGiftInfoGet
    /// retries TryGetReward. If the server reports an error the model stays null, and every later
    /// event sends a fresh request.
    /// </summary>
    private bool IsModelLoad()
    {
        if (linkGiftModel == null)
        {
            SendDataRequest();
            return false;
        }

        return true;
    }

    private void SendDataRequest()
    {

        var userData = new Dictionary<string, string>
        {
            {"ctr", "user"},
            {"act", "checkfb"},
            {"uID", User.instance.userID },
            {"fk",  SocialNetworking.instance.platformId }
        };

        SendWebRequest(userData, OnGiftInfoGet);
    }

    private void SendWebRequest(Dictionary<string, string> userData, Action<WebRequestResult> func)
    {

        var x = WebRequestPost.StartSocketWebRequest(userData);

        StartCoroutine(WaitAnswerFromServer(x, func));
    }

    private IEnumerator WaitAnswerFromServer(WebRequestResult result, Action<WebRequestResult> func)
    {
        while (!result.finish)
        {
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        }

        func(result);


    }


    private void OnGiftInfoGet(WebRequestResult result)
    {
        var giftData = ParseInfo(result.resultString);

        if (giftData == null)
            return;

        // Without bonusList the new model stays empty, so the following TryGetReward finds id 0
        // and only logs.
        if (giftData.Keys.Contains("bonusList"))
        {
            CreateGiftInfo(giftData["bonusList"]);
            LoadCompletedActions(giftData["userBonus"]);
        }

        TryGetReward();
    }

    /// <summary>
    /// A reply without an "error" key counts as valid. Code "0" is accepted only when data.result
    /// exists; "10" and every other code are logged and rejected.
    /// </summary>
    private bool RequestHaveErrors(JsonData result)
    {
        if (!result.Keys.Contains("error")) 
            return false;

        var error = result["error"].ToString();

        switch (error)
        {
            case "0":
                if(!result.Keys.Contains("data") || !result["data"].Keys.Contains("result"))
                {
                    DebugLogger.Error(this, "Дата не содержит result! ", LogColor.red);
                    return true;
                }
                break;
            
            
            case "10":
                DebugLogger.Error(this, "Данные не найдены на сервере!", LogColor.red);
                return true;


            default:
                DebugLogger.Error(this, "Ошибка в запросе! " + error, LogColor.red);
                    return true;

        }

        return false;
    }

    private JsonData ParseInfo(string jsonGiftString)
    {
        var jsonGiftData = JsonMapper.ToObject(jsonGiftString);
        var isError = RequestHaveErrors(jsonGiftData);

        if (isError)
            return null;

        // A fresh model is created only after the reply passes the checks, replacing any earlier
        // one.
        linkGiftModel = new LinkGiftModel();
        return jsonGiftData["data"]["result"];

    }

    private void CreateGiftInfo(JsonData jsonGiftData)
    {

        foreach (string giftId in jsonGiftData.Keys)
        {
            // Gift ids and counts must be integers; a non-numeric value throws out of the whole
            // loop.
            var _giftId = int.Parse(giftId);
            var _actionValue = int.Parse(jsonGiftData[giftId]["count"].ToString());
            LinkRewardType _actionEvent;

            try
            {
                // The event name is parsed as a LinkRewardType name; unknown names are logged and
                // that gift is skipped.
                _actionEvent = (LinkRewardType) Enum.Parse(typeof (LinkRewardType), jsonGiftData[giftId]["event"].ToString());
            }
            catch
            {
                DebugLogger.Log(this, "[" + jsonGiftData[giftId]["event"] + "] type is missing!", LogColor.brown);

                continue;
            }

            // Reward keys and values are both parsed as ints, so {"3":"50"} becomes {3: 50}; the
            // map is later handed to Stock.AddAll.
            var _actionReward = jsonGiftData[giftId]["rewardMobile"].Keys
                .ToDictionary(int.Parse, key => int.Parse(jsonGiftData[giftId]["rewardMobile"][key].ToString()));

            
            linkGiftModel.AddGift(_giftId, _actionEvent, _actionValue, _actionReward);
        }
        
    }

    private void LoadCompletedActions(JsonData jsonGiftData)
    {
        // userBonus is an array of gift ids already claimed.
        for(var i = 0; i < jsonGiftData.Count; i++)
        {
            var giftId = int.Parse(jsonGiftData[i].ToString());
            linkGiftModel.AddCompletedAction(giftId);
        }
    }

    private void TryGetReward()
    {
        if (!IsModelLoad())
            return;

        var actionId = linkGiftModel.GetActionId(chachedActionType, chachedActionCount);

        // GetActionId returns 0 when no gift matches, so 0 means there is nothing to claim.
        if (actionId == 0)
        {
            DebugLogger.Log(this, "Action id is equals 0! Type is: " + chachedActionType + ". Count is: " + chachedActionCount);
            return;
        }
        
        _currentTypeId = actionId;

        var isCompleteType = linkGiftModel.IsActionComplete(actionId);

        if (!isCompleteType)
        {
            SendConfirmRequest(actionId);
        }
    }

    private void SendConfirmRequest(int actionId)
    {
        var userData = new Dictionary<string, string>
        {
            {"ctr", "user"},
            {"act", "checkfbbonus"},
            {"uID", User.instance.userID},
            {"fk", SocialNetworking.instance.platformId},
            {"bID", actionId.ToString()},
            {"mLVL", User.instance.userLevel.ToString()}
        };

        SendWebRequest(userData, OpenRewardWindow);

    }

    private void OpenRewardWindow(WebRequestResult result)
    {
        var data = JsonMapper.ToObject(result.resultString);
        data = RequestHaveErrors(data) ? null : data["data"]["result"];

        if (data == null)
        {
            DebugLogger.Error(this, "Data from server is null!", LogColor.red);
            return;
        }

        // The reward is granted only when data.result.success parses as true; false returns
        // silently.
        var isOk = bool.Parse(data["success"].ToString());

        if (!isOk)
            return;

        // Marking the gift completed locally stops GetActionId from offering it again.
        linkGiftModel.AddCompletedAction(_currentTypeId);

        var reward = linkGiftModel.GetReward(_currentTypeId);

		Stock.instance.AddAll(reward);

        // InvokeOpenWindow is called by name after two seconds and reads _currentTypeId at that
        // moment.
        Invoke("InvokeOpenWindow", 2f);
        

    }

    private void InvokeOpenWindow()
    {
        if(_currentTypeId == 0)
        {
            DebugLogger.Error(this, "Current id equals 0! Window would't open.");
            return;
        }

        // The window receives the whole model together with the claimed gift id.
        var param = new Hashtable
            {
                {"linkGiftModel", linkGiftModel},
                {"actionID", _currentTypeId},

            };


        WindowManager.instance.AddWindowToQueue<CrossPromoWindow>(WindowPriority.Normal, param);
    }


    void OnDestroy()
    {
        Unscribe();
    }

    private void Unscribe()
    {
        User.UserLvlUp -= UserLevelUp;
        // Guarded because SocialNetworking.instance may be null at this point, while the static
        // User event needs no guard.
        if (SocialNetworking.instance != null)
            SocialNetworking.instance.OnServerDataUpdate -= UserAuthorizedOnFB;
    }
}
