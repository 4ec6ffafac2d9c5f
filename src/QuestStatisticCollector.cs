/*
 * Reports each completed quest to the server while collection is enabled. Initialize subscribes a
 * handler to QuestManager.QuestCompleteAction and turns collection on. Each completion becomes a
 * request holding the fixed "sync"/"quest" route, the user id, the quest id and the mission data
 * serialized as JSON, which is then posted through WebRequestPost. The reply is only inspected for
 * logging: an "error" value other than "0", or a reply that cannot be read, is logged.
 */
using System.Collections.Generic;

public class QuestStatisticCollector : IStatisticCollector
{
    private bool needCollect;
    private const string controller = "sync";
    private const string action = "quest";

    public void Initialize()
    {
        PrepareObserveQuests();
    }

    private void PrepareObserveQuests()
    {
        // The handler is an anonymous lambda and nothing here removes it, so StopCollect can only
        // mute it through needCollect.
        QuestManager.QuestCompleteAction +=
            (sender, args) => { OnQuestComplete(args); };

        StartCollect();
    }

    private void OnQuestComplete(QuestEventArgs questArgs)
    {
        if (!needCollect)
        {
            return;
        }
        
        Dictionary<string, string> requestData = GenerateRequest(questArgs);
        SendData(requestData);
    }

    private Dictionary<string, string> GenerateRequest(QuestEventArgs questArgs)
    {
        Dictionary<string, string> requestData = new Dictionary<string, string>
        {
            {"ctr", controller},
            {"act", action},

            {"uID", User.instance.userID},

            {"qID", questArgs.QuestID},
            {"qData", CreateJsonString(questArgs.missionData)}
        };

        return requestData;
    }

    private string CreateJsonString(object obj)
    {
        return LitJson.JsonMapper.ToJson(obj);
    }
    
    private void SendData(Dictionary<string, string> requestData)
    {
        // The server's reply is handled in the SendWaitAnswer callback, which casts its argument
        // to WebRequestCallBackResult.
        var result = WebRequestPost.StartSocketWebRequest(requestData, WebRequestPost.RouteType.NULL,
            SendWaitAnswer);
    }

    private void SendWaitAnswer(object obj)
    {
        WebRequestPost.WebRequestCallBackResult result = (WebRequestPost.WebRequestCallBackResult) obj;
        var answer = result.ResultString;

        ParseAnswerData(answer);
    }

    private void ParseAnswerData(string answer)
    {
        try
        {
            LitJson.JsonData jsonAnswer = LitJson.JsonMapper.ToObject(answer);
            // A reply that fails to parse, or has no readable "error" field, throws and is logged
            // by the catch instead.
            bool isError = jsonAnswer["error"].ToString() != "0";
            
            if (isError)
            {
                CustomLogger.DebugLogger.Error(this, $"Callback string\n{answer}");
            }
        }
        catch
        {
            CustomLogger.DebugLogger.Error(this, $"Error\n{answer}");
        }
    }

    public void StartCollect()
    {
        needCollect = true;
    }

    public void StopCollect()
    {
        needCollect = false;
    }
}
