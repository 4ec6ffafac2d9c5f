/*
 * Moves the player to another territory scene. LoadTerritory records the target sid and stops
 * every worker's jobs, then a coroutine requests a save-only sync, waits briefly, tells
 * OnTerritoryLoad listeners, waits again, saves user data, clears the asset bundle list and loads
 * the scene named by the sid. LoadNewTerritory listeners and push-notification data saving run
 * last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TravelManager : MonoBehaviour
{

    private static TravelManager _instance;

    /// <summary>
    /// Lazily found with FindObjectOfType and cached; stays null while no TravelManager exists in
    /// the scene.
    /// </summary>
    public static TravelManager instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<TravelManager>();
            return _instance;
        }
    }

    public string ChangeWorldSid { get; private set; }
    public static event Action LoadNewTerritory;
    public static Action<string> OnTerritoryLoad;

    public void LoadTerritory(string sid)
    {
        ChangeWorldSid = sid;
        WorkersController.Instance.mworkers.StopAllWorks();
        StartCoroutine(LoadTerritoryCorr(sid));
    }

    private IEnumerator LoadTerritoryCorr(string sid)
    {        
        var table = new Hashtable { { "saveOnly", true } };

        SocialNetworking.instance.SyncUserDataWebRequest(table);
        yield return new WaitForSeconds(0.1f);

        OnTerritoryLoad?.Invoke(sid);
        yield return new WaitForSeconds(0.65f);

        bool isSaved = SaveManager.instance.SaveUserData(true);
        yield return isSaved;
        
        AssetBundleLoader.instance.ClearLoadedBundlesList();
        
        // LoadScene finishes on the next frame, so LoadNewTerritory listeners run before the new
        // scene's objects start.
        SceneManager.LoadScene(sid);
        OnLoadNewTerritory();
    }

    private static void OnLoadNewTerritory()
    {
        LoadNewTerritory?.Invoke();
        PushNotifications.PushManager.SaveDataFromPrefs();
    }

}
