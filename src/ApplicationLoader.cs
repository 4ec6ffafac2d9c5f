/*
 * Boots the game from the loader scene and hands off to the player's last saved scene. Awake reads
 * the static JSON, passes the highest-valued Android entry of its update list to
 * GameDataFromServer, shows the no-internet window when NetworkManager raises its event, and picks
 * the language. Start sets up Google Play Games when Play Services are present and records in
 * prefs whether to authenticate. LoadAsync waits for server time and asset bundles, then LoadScene
 * loads the saved scene with activation held back. ConnectToServices releases the scene, either
 * inside the authentication callback or at once, and may initialize Facebook.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using Facebook.Unity;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;
using CustomLogger;

using UnityEngine.Purchasing;

public class ApplicationLoader : MonoBehaviour
{
    private AsyncOperation ao;
    public bool startLoad;

    [SerializeField] private GameObject noInternetWindow;

    [SerializeField] private LoaderWait loaderWindow;

    private void Awake()
    {
        GameData.ReadStaticJsonData();

        LoadGameDataFromServer();

        NetworkManager.OnNoInternetFound += OpenNoInternetInPregame;

        Lang.PickLanguage();
    }

    /// <summary>
    /// Picks the key under updatelist/Android whose integer value is largest, e.g. {"a":3,"b":7}
    /// gives maxVersion 7 and golink "b". If no value is above 0, TryLoadGameData still runs, with
    /// 0 and an empty link; it is skipped only when static data is missing or has no updatelist
    /// key.
    /// </summary>
    private void LoadGameDataFromServer()
    {
        if (GameData.staticJsonData == null || !GameData.staticJsonData.Keys.Contains("updatelist"))
        {
            return;
        }

        var gameDatas = GameData.staticJsonData["updatelist"]["Android"];
        int maxVersion = 0;
        var golink = string.Empty;
        foreach (var gameVersion in gameDatas.Keys)
        {
            // The comparison is strict, so on a tie the key seen first is kept; int.Parse throws
            // if a value is not an integer string.
            if (int.Parse(gameDatas[gameVersion].ToString()) > maxVersion)
            {
                maxVersion = int.Parse(gameDatas[gameVersion].ToString());
                golink = gameVersion;
            }
        }
        GameDataFromServer.TryLoadGameData(maxVersion, golink);
    }

    private void Start()
    {
        if (IsPlayServicesAvailable())
        {
            // In this file the pref holds 0 (don't authenticate, set when Play Services are
            // missing), 1 or 2; when services are present, a stored 0 is raised to 2 so that
            // ConnectToServices tries to sign in and records the result.
            int needConnectGameServices = (int)PrefsManager.GetObj(PrefsTypes.NeedConnectGameServices);
            if (needConnectGameServices == 0)
            {
                PrefsManager.SetObj(PrefsTypes.NeedConnectGameServices, 2);
            }
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
            .Build();
            // Activating the platform makes Play Games the Social.Active implementation, which
            // ConnectToServices authenticates through.
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            GooglePlayGames.PlayGamesPlatform.Activate();
        }
        else
        {
            PrefsManager.SetObj(PrefsTypes.NeedConnectGameServices, 0);
        }



        startLoad = false;
        string lastSceneName = PrefsManager.GetObj(PrefsTypes.LastSceneName).ToString();
        // First run has no saved scene, so "1" is stored; LoadScene reads the pref again, so it
        // picks up this default even though the local variable stays empty.
        if (lastSceneName == string.Empty)
        {
            PrefsManager.SetObj(PrefsTypes.LastSceneName, "1");
        }
        // Stops the device from dimming or sleeping while the loader waits on time, bundles and
        // sign-in.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        StartCoroutine(LoadAsync());
    }

    /// <summary>
    /// The bind delegate gives an IPv6 local endpoint only for IPv6 remotes and throws for any
    /// other family, so the request can succeed only over IPv6; the bare request is passed as state
    /// and GetResponseCallback logs the outcome.
    /// </summary>
    private void TestApiv6()
    {
        var request = (HttpWebRequest)WebRequest.Create("http://google.com");

        request.ServicePoint.BindIPEndPointDelegate = (servicePount, remoteEndPoint, retryCount) => {

            if (remoteEndPoint.AddressFamily == AddressFamily.InterNetworkV6)
            {
                return new IPEndPoint(IPAddress.IPv6Any, 0);
            }
            else
                throw new InvalidOperationException("no IPv6 address");
        };

        request.BeginGetResponse(new AsyncCallback(GetResponseCallback), request);
    }

    /// <summary>
    /// Writes PostData as UTF-8 into the request body, then starts reading the response with the
    /// same WebRequestObject as state; if writing fails, the exception is only logged and the
    /// response is still requested.
    /// </summary>
    private static void GetRequestStreamCallback(IAsyncResult asynchronousResult)
    {
        WebRequestObject webRequestObject = (WebRequestObject)asynchronousResult.AsyncState;
        HttpWebRequest webReq = webRequestObject.workSocket;
        try
        {
            using (Stream requestStream = webReq.EndGetRequestStream(asynchronousResult))
            {
                Byte[] byteArray = Encoding.UTF8.GetBytes(webRequestObject.PostData.ToString());
                requestStream.Write(byteArray, 0, byteArray.Length);
                DebugLogger.Log(null, "EndEndGetRequestStream", LogColor.green);
            }
        }
        catch (Exception ex)
        {
            DebugLogger.Log(null, "Exception:" + ex.Message, LogColor.cyan);
        }
        webReq.BeginGetResponse(new AsyncCallback(GetResponseCallback), webRequestObject);


    }

    private static void GetResponseCallback(IAsyncResult result)
    {
        // The async state is either a bare HttpWebRequest (from TestApiv6) or a WebRequestObject
        // (from GetRequestStreamCallback); the ?? takes the wrapped request from the latter.
        HttpWebRequest webReq = result.AsyncState as HttpWebRequest ?? ((WebRequestObject)result.AsyncState).workSocket;

        try
        {
            using (HttpWebResponse response = (HttpWebResponse)webReq.EndGetResponse(result))
            {
                using (Stream inputStream = response.GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(inputStream))
                    {
                        DebugLogger.Log(null, "StartStreamRead", LogColor.cyan);
                        var answer = streamReader.ReadToEnd();
                        DebugLogger.Log(null, answer, LogColor.cyan);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            DebugLogger.Log(null, "Exception: " + ex, LogColor.cyan);
        }

    }


    /// <summary>
    /// Polls once per frame, so bundle progress is shown only after server time is known, and the
    /// scene load starts only after every bundle is reported loaded.
    /// </summary>
    private IEnumerator LoadAsync()
    {
        while (!UnixTime.instance.IsTimeGet)
        {
            yield return null;
        }

        loaderWindow.StartShowBundlesLoad();

        while (!AssetBundleLoader.instance.IsBundlesLoaded)
        {
            yield return null;
        }
        StartCoroutine(LoadScene());
    }

    private IEnumerator LoadScene()
    { 
        // чтение состояния юзера
        string lastSceneName = PrefsManager.GetObj(PrefsTypes.LastSceneName).ToString();
        ao = SceneManager.LoadSceneAsync(lastSceneName);
        // Holding activation lets the scene load in the background; only ConnectToServices sets it
        // back to true, so the scene switch waits on it.
        ao.allowSceneActivation = false;

        // Has to run after ao is assigned, because its callbacks and default branch write
        // ao.allowSceneActivation.
        ConnectToServices();

        loaderWindow.StartShowProgress(ao);

        yield return null;
    }

    private void ConnectToServices()
    {
        // Case 1 signs in and lets the scene activate whatever the result. Case 2 signs in, stores
        // 1 on success or 2 on failure, then lets it activate. Any other value activates at once
        // with no sign-in.
        switch ((int)PrefsManager.GetObj(PrefsTypes.NeedConnectGameServices))
        {
            case 1:
                Social.Active.localUser.Authenticate(success =>
                {
                    ao.allowSceneActivation = true;
                });
                break;
            case 2:
                Social.Active.localUser.Authenticate(success =>
                {
                    PrefsManager.SetObj(PrefsTypes.NeedConnectGameServices, success ? 1 : 2);
                    DebugLogger.Log(this, "success: " + success, LogColor.space);
                    ao.allowSceneActivation = true;
                });
                break;
            default:
                ao.allowSceneActivation = true;
                break;
        }

        // Facebook is initialized only when its pref is exactly 1, with no init or hide callbacks.
        int needConnectFB = (int)PrefsManager.GetObj(PrefsTypes.NeedConnectFb);
        if (needConnectFB == 1)
        {
            FB.Init(null, null, null);
        }
    }

    /// <summary>
    /// Returns "1" when no user JSON is saved; otherwise it returns the lastLevel field as a
    /// string.
    /// </summary>
    private string ReadLevel()
    {
        string jsonUser = PrefsManager.GetObj(PrefsTypes.User).ToString();
        if (jsonUser == string.Empty)
        {
            return "1";
        }

        JsonData jd = JsonMapper.ToObject(jsonUser);
        string lastLevel = jd["lastLevel"].ToString();
        return lastLevel;
    }

    /// <summary>
    /// Asks Android's GoogleApiAvailability through JNI about the current Unity activity; a result
    /// code of 0 means success, and any other code counts as unavailable.
    /// </summary>
    public bool IsPlayServicesAvailable()
    {
        AndroidJavaClass googleApiClass = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability");
        AndroidJavaObject googleApiInstance = googleApiClass.CallStatic<AndroidJavaObject>("getInstance");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        int result = googleApiInstance.Call<int>("isGooglePlayServicesAvailable", activity);
        return (result == 0);
    }

    private void OpenNoInternetInPregame()
    {
        NGUITools.SetActive(noInternetWindow, true);
    }

    /// <summary>
    /// Assigning an empty lambda removes every handler on the event, including any added by other
    /// objects, not just this one.
    /// </summary>
    private void OnDestroy()
    {
        NetworkManager.OnNoInternetFound = () => { };
    }
}
