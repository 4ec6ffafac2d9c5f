/*
 * Decides, from a server reply listing users, whether to offer a save-sync window or keep the
 * local save. When another device's save is chosen, it posts a sync "pop" request, polls it until
 * finished, and writes the returned text to disk. A reply containing "json" is loaded as the user
 * save. Otherwise, if the current user data carries a positive "ban" value, work is stopped,
 * bundles and prefs are cleared, and scene "1" is reloaded.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SyncManager : MonoBehaviour
{
    private static SyncManager _instance;

    public static SyncManager instance
    {
        get
        {
            // Found lazily in the scene on first access; stays null if no SyncManager exists.
            if (_instance == null)
            {
                _instance = FindObjectOfType<SyncManager>();
            }

            return _instance;
        }
    }

    public void OpenSyncWindow(string serverInfo)
    {
        var info = JsonMapper.ToObject(serverInfo);
        var users = info["data"]["users"];
        // An empty users list skips the window and keeps the local save.
        if (users.Count <= 0)
        {
            ChooseCurrentVersion();
            return;
        }

        var reqHash = new Hashtable { { "data", users } };

        WindowManager.instance.AddWindowToQueue<GameSyncWindow>(WindowPriority.OverOtherWindows, reqHash);
    }

    public void ChooseCurrentVersion()
    {
        // Marks a sync as needed, then pushes the local user data to the server.
        PrefsManager.SetObj(PrefsTypes.NeedSyncSave, 1);
        SocialNetworking.instance.StartPushUserDataToServer();
    }

    public void LoadAnotherSave(string devId)
    {
        LoadAnotherSaveWebRequest(devId);
    }

    private void LoadAnotherSaveWebRequest(string devID)
    {
        var requestForm = new Dictionary<string, string>
        {
            { "ctr", "sync" },
            { "act", "pop" },
            { "uID", devID }
        };

        var res = WebRequestPost.StartSocketWebRequest(requestForm);
        StartCoroutine(LoadAnotherSaveWebRequestCoro(res));
    }

    /// <summary>
    /// Polls the request every WebRequestPost.WAIT seconds until it reports finish, then handles
    /// the result.
    /// </summary>
    private static IEnumerator LoadAnotherSaveWebRequestCoro(WebRequestResult res, Hashtable h = null)
    {
        while (!res.finish)
        {
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        }

        LoadAnotherSave_RequestComplete(null, res);
    }

    private static void LoadAnotherSave_RequestComplete(object sender, WebRequestResult e)
    {
        var wwwData = e.resultString;

        // An empty reply is only logged; nothing is written or loaded.
        if (wwwData != string.Empty)
        {
            // The raw reply is always stored under PLAYERS_SAVE, even when it is not loaded as a
            // save.
            SaveManager.WriteFile("PLAYERS_SAVE", wwwData);
            if (wwwData.Contains("json"))
            {
                SaveManager.WriteFile("SYNC_USER", wwwData);
                LoadUserSaveSingleton.Instance.Load(wwwData);
            }
            else if (SceneGameData.instance.UserJson.Keys.Contains("ban") && int.Parse(SceneGameData.instance.UserJson["ban"].ToString()) > 0)
            {
                // Ban branch: the check reads the current UserJson, not the reply, and resets the
                // game to scene "1" with all PlayerPrefs deleted.
                WorkersController.Instance.mworkers.StopAllWorks();
                AssetBundleLoader.instance.ClearLoadedBundlesList();
                PlayerPrefs.DeleteAll();
                SceneManager.LoadScene("1");
            }
        }
        else
        {
            Debug.LogError("Error LoadSave:" + wwwData);
        }
    }
}
