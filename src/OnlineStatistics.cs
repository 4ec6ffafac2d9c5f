/*
 * Reports periodically that the device is online. After StartSaveStatistics, a coroutine counts
 * _timeLeft down once per second and then sends a user/online request with the device id and
 * platform. When the request finishes, the next countdown starts: 300 seconds after success, 60
 * after an ERROR result. Time spent paused is subtracted from the countdown once the server clock
 * resyncs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnlineStatistics : MonoBehaviour
{
    private const int DefaultTime = 300;

    private bool _isStarted;
    private int _lastPauseTime;
    private Dictionary<string, string> _requestOnline;
    private int _timeLeft = DefaultTime;

    /// <summary>
    /// Start statistics collection
    /// </summary>
    public void StartSaveStatistics()
    {
        // Guards against starting a second countdown chain.
        if (_isStarted)
        {
            return;
        }
        StartCheckOnline();
    }

    private void StartCheckOnline()
    {
        _isStarted = true;
        _requestOnline = new Dictionary<string, string>
                         {
                             {"ctr", "user"},
                             {"act", "online"},
                             {"uID", SystemInfo.deviceUniqueIdentifier},
                             {"platform", StatisticsCollector.GetPlatform()}
                         };
        StartCoroutine(SendOnlineWebRequestCoro());
    }
    /// <summary>
    /// Each countdown sends one request; the chain continues from WebRequestPost_RequestComplete,
    /// which overwrites the reset done here.
    /// </summary>
    private IEnumerator SendOnlineWebRequestCoro()
    {
        while (_timeLeft > 0)
        {
            yield return new WaitForSeconds(1);
            _timeLeft--;
        }
        OnlineUserWebRequest();

        _timeLeft = DefaultTime;
    }

    private void OnlineUserWebRequest()
    {
        var res = WebRequestPost.StartSocketWebRequest(_requestOnline, WebRequestPost.RouteType.NULL, null);
        StartCoroutine(WaitWebRequestCoro(res));
    }

    /// <summary>
    /// Polls the request's finish flag every WebRequestPost.WAIT seconds.
    /// </summary>
    private IEnumerator WaitWebRequestCoro(WebRequestResult res)
    {
        while (!res.finish)
        {
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        }
        WebRequestPost_RequestComplete(null, res);
    }

    private void WebRequestPost_RequestComplete(object sender, WebRequestResult e)
    {
        //При ошибке отправим запрос через минуту

        _timeLeft = e.resultString == "ERROR" ? 60 : DefaultTime;

        StartCoroutine(SendOnlineWebRequestCoro());
    }

    /// <summary>
    /// On pause it records the time. On resume it subscribes LoadDifference so the gap is applied
    /// after the next server sync, and a new pause before that sync removes it again.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            _lastPauseTime = UnixTime.instance.GetNowTime();
            UnixTime.OnServerTimeSync -= LoadDifference;
        }
        else
        {
            UnixTime.OnServerTimeSync += LoadDifference;
        }
    }

    /// <summary>
    /// E.g. paused at 1000, synced at 1120 with 200 seconds left gives 80; a gap larger than the
    /// remainder clamps to 1, so the request goes out on the next tick. A non-positive gap only
    /// refreshes the pause stamp. The handler then unsubscribes itself.
    /// </summary>
    private void LoadDifference()
    {
        var now = UnixTime.instance.GetNowTime();
        var diff = now - _lastPauseTime;
        if (diff > 0)
        {
            _timeLeft = Mathf.Max(1, _timeLeft - diff);
        }
        else
        {
            _lastPauseTime = UnixTime.instance.GetNowTime();
        }
        UnixTime.OnServerTimeSync -= LoadDifference;
    }
}
