/*
 * Sends signed form POSTs with HttpWebRequest on asynchronous callbacks and hands each reply back
 * through MainThread. StartSocketWebRequest builds the body and signature, registers a
 * WebRequestResult in the shared wrResultList and begins the request. GetRequestStreamCallback
 * writes the body and begins the response, and GetResponseCallback reads the reply text. Each path
 * marks the matching WebRequestResult finished and calls HandlerCallback, which passes a
 * WebRequestCallBackResult to MainThread.Call; on failure the stored result is ERROR while the
 * callback receives Error. The static constructor creates the MainThread GameObject when the class
 * is first used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Record returned to the caller for polling; the async callbacks fill it in.
/// </summary>
public class WebRequestResult
{
  public int id;//The ID of the result, to mach in a list
  public string resultString;//Result
  public bool finish;//If the request has finished
}

/// <summary>
/// State carried through the async callbacks as AsyncState.
/// </summary>
public class WebRequestObject
{
    public MainThread.Function Callback;//The object thats need to recieve results

    public HttpWebRequest workSocket;//The request object
    public int id;//ID of the request

    private System.Text.StringBuilder postData;//Packed post data

    /// <summary>
    /// Creates the builder on first access, so PostData is never null.
    /// </summary>
    public System.Text.StringBuilder PostData
    {
        get
        {
            if(postData == null)
            {
                postData = new System.Text.StringBuilder();
                return postData;
            }
            else
            return postData;
        }
    }
}

public class WebRequestPost
{

    public static Action<string> WebRequestCompleteAction;

    /// <summary>
    /// What the callback receives: the request id and the reply text, or Error.
    /// </summary>
    public class WebRequestCallBackResult
    {
        public int Id;
        public string ResultString;

        public override string ToString()
        {
            return ResultString;
        }
    }

    public enum RouteType
    {
        STATISTICS,
        CHECKPAYMENT,
        NULL
    }

    public static float WAIT = WaitDelay;

    public const float WaitDelay = 0.1f;

    private static readonly List<WebRequestResult> wrResultList = new List<WebRequestResult>();//Webrequest final results

    private const string MainThreadGameObjectName = "MainThread";//The monobehaviour to eliminate errors from web request

    /// <summary>
    /// Both counters start at 0 and rise together, so the index sent with a request is its id plus
    /// one; e.g. the first request has id 0 and index 1.
    /// </summary>
    private static int curMaxID = 0;//Current ID of web request
    private static int curID = 0;//A global ID, count all request

    static WebRequestPost()
    {
        var mainThreadGameObject = new GameObject(MainThreadGameObjectName);
        var mainThread = mainThreadGameObject.AddComponent<MainThread>();
        mainThread.Init();
    }

    /// <summary>
    /// STATISTICS uses urlStat; every other route uses url.
    /// </summary>
    static string routeURL(RouteType type)
    {
        string returnURL = NetworkManager.instance.url;
        if (type == RouteType.STATISTICS)
        {
            returnURL = NetworkManager.instance.urlStat;
        }

        return returnURL;
    }

    /// <summary>
    /// Send a dictionary of POST parameters to the route's URL, returns a web request result
    /// </summary>
    /// <param name="dataDic">A dictionary of params in JSON format</param>
    /// <returns>Web request result with unique ID</returns>
    public static WebRequestResult StartSocketWebRequest(Dictionary<string, string> dataDic, RouteType type = RouteType.NULL, MainThread.Function callback = null)
    {
        string wwwurl = routeURL(type);
        HttpWebRequest webRequest = WebRequest.Create(wwwurl) as HttpWebRequest;//Create a new http web request

        WebRequestObject wrObject = new WebRequestObject { workSocket = webRequest, id = curMaxID, Callback = callback };//Create the request object
        curMaxID++;
        curID++;

        // Body layout is data=<JSON of dataDic>&crc=<signature>&pid=<timestamp>&index=<request
        // count>.
        string key = "data=";

        var data = DataPacker(dataDic);

        var value = data;

        string strToEncr = ResultPacker(dataDic);
        // Seconds since the Unix epoch by the local clock; this value is both signed and sent as
        // pid.
        int unixTimeStamp = (int) (DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;
        string crcKey = NetworkManager.instance.crcStringProp;
        // The signature is the MD5 of the crc key, then the parameter values joined in dictionary
        // order, then the timestamp, in the same order as NetworkManager.POST.
        string sig = crcKey + strToEncr + unixTimeStamp;
        sig = Md5Sum(sig); //Master string key construction

        wrObject.PostData.Append(key + value);
        wrObject.PostData.Append("&crc=" + sig);
        wrObject.PostData.Append("&pid=" + unixTimeStamp);
        wrObject.PostData.Append("&index=" + curID);

        webRequest.Method = "POST";
        webRequest.ContentType = "application/x-www-form-urlencoded";

        WebRequestResult wr = new WebRequestResult { id = wrObject.id };

        // The list is shared with the async callbacks, which run on thread-pool threads, so every
        // access is locked. The entry is added before the request begins, so it exists before any
        // callback looks it up.
        lock (wrResultList)
        {
            wrResultList.Add(wr);
        }

        // Returns at once; the work continues in GetRequestStreamCallback.
        var result = webRequest.BeginGetRequestStream(GetRequestStreamCallback, wrObject);

        // The caller can poll wr.finish and wr.resultString or wait for the callback.
        return wr;
    }

    public static string DecodeBaseString (string baseString)
    {
        byte[] bytes = System.Convert.FromBase64String (baseString);
        var decodedString = Encoding.UTF8.GetString (bytes);
        return decodedString;
    }

    public static string EncodeBaseString (string baseString)
    {
        byte[] bytes = Encoding.UTF8.GetBytes (baseString);
        var codeString = Convert.ToBase64String (bytes);
        return codeString;
    }

    static string DataPacker(Dictionary<string, string> dataDic)
    {
        string dataString = JsonConvert.SerializeObject(dataDic);//Make JSON
        return dataString;
    }

    /// <summary>
    /// Concatenates only the values, in key enumeration order with no separators; e.g.
    /// {ctr:gamedata, act:getdiff} gives gamedatagetdiff.
    /// </summary>
    static string ResultPacker(Dictionary<string, string> dataDic)
    {
        StringBuilder result = new StringBuilder();
        foreach(string key in dataDic.Keys)
        {
            result.Append(dataDic[key]);
        }
        return result.ToString();
    }

    /// <summary>
    /// With a null callback, the result is only stored in wrResultList.
    /// </summary>
    static void HandlerCallback(WebRequestObject wObj, string result)
    {
        var callback = wObj.Callback;

        var rcrResult = new WebRequestCallBackResult {Id = wObj.id, ResultString = result};

        if (callback != null)
        {
            MainThread.Call(callback, rcrResult);
        }
    }

    /// <summary>
    /// Any failure while opening or writing the request stream ends the request here, and no
    /// response is requested.
    /// </summary>
    private static void GetRequestStreamCallback(IAsyncResult asynchronousResult)
    {
        WebRequestObject wro = (WebRequestObject)asynchronousResult.AsyncState;
        var webRequest = wro.workSocket;//Take connection pointer

        try
        {
            using (var postStream = webRequest.EndGetRequestStream(asynchronousResult))
            {
                byte[] byteArray = Encoding.UTF8.GetBytes(wro.PostData.ToString());
                postStream.Write(byteArray, 0, byteArray.Length);
            }
        }
        catch (Exception)
        {
            var id = wro.id;
            WebRequestResult wr;
            lock (wrResultList)
            {
                // Indexes by id, relying on ids matching list positions: ids start at 0 and each
                // request appends one entry.
                wr = wrResultList[id];
            }
            wr.finish = true;
            wr.resultString = "ERROR";
            HandlerCallback(wro, "Error");
            return;
        }

        // Reached only after the body is fully written and the stream is closed by the using
        // block.
        webRequest.BeginGetResponse(GetResponseCallback, wro);//Continue
    }

    private static void GetResponseCallback(IAsyncResult result)
    {
        WebRequestObject wro = (WebRequestObject)result.AsyncState;//Get object with all data
        HttpWebRequest webRequest = wro.workSocket;//Get HttpSocket connection

        var id = wro.id;

        try
        {
            // EndGetResponse throws for failed connections and, under HttpWebRequest rules, for
            // non-success HTTP status codes, which lands in the catch below.
            using (var httpWebResponse = (HttpWebResponse) webRequest.EndGetResponse(result))//Wait for answer
            {
                //Read result from bytes to String
                using (var stream = httpWebResponse.GetResponseStream())
                {
                    using (var streamReader = new StreamReader(stream))
                    {
                        var wresult = streamReader.ReadToEnd();

                        WebRequestResult wr;
                        lock (wrResultList)
                        {
                            wr = wrResultList[id];
                        }
                        wr.finish = true;//Flagup completion, its the data storage
                        wr.resultString = wresult;//Put result to data storage

                        HandlerCallback(wro, wresult);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log($"exception:{e}");
            Debug.Log("WebRequestError");

            WebRequestResult wr;
            lock (wrResultList)
            {
                wr = wrResultList[id];
            }
            wr.finish = true;
            wr.resultString = "ERROR";
            HandlerCallback(wro, "Error");
        }
    }

    /// <summary>
    /// Create a md5 string.
    /// </summary>
    /// <param name="strToEncrypt">String to encrypt.</param>
    public static string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);
        
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);
        
        // Formats each byte as two lowercase hex digits, the same way as NetworkManager's copy,
        // giving 32 characters.
        string hashString  = hashBytes.Aggregate(string.Empty, (current, t) => current + Convert.ToString(t, 16).PadLeft(2, '0'));
        
        return hashString.PadLeft(32, '0');
    }
}
