/*
 * Holds the parsed save data for the running scene and restores parts of the player's progress
 * from it. ParseSceneData must run first: it reads the user record and the current world layout
 * from preferences, falling back to a default world file in Resources when no world save is
 * stored. LoadShop and LoadShip then read the shop list, the ship hold counts and the hold level
 * through UserJson, which accepts both a record wrapped under a "user" key and a bare one. Errors
 * are sent to the server instead of being thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;

public class SceneGameData : MonoBehaviour
{
    private static SceneGameData _instance;

    /// <summary>
    /// Two slots for the user record: jsonFile holds one with a top-level user key, prefsJsonFile
    /// one without; the JsonFile property chooses between them.
    /// </summary>
    public JsonData prefsJsonFile;
    public JsonData jsonFile;
    /// <summary>
    /// Parsed current world layout, set by ParseSceneData and dropped by ClearSceneJsonData.
    /// </summary>
    public JsonData userCurrentWorldFile;

    private List<int> _shopItemsData;
    /// <summary>
    /// Ship hold counts by item sid. ParseSceneData recreates it empty and LoadShip fills it, so
    /// LoadShip needs ParseSceneData first.
    /// </summary>
    public ProtectedDictionary shipSidAndCount;
    public int backPackLevel = 0;

    public static SceneGameData instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SceneGameData>();
            }

            return _instance;
        }
    }

    public void AllUnitsLoad()
    {
        // In the Winterfell world the unit pool is told that all units are loaded one second
        // later, through a coroutine; in other worlds this happens at once.
        if (WorldManager.instance.IsWinterfell)
            StartCoroutine(WaitForSecondAfterUnitsLoad());
        else
            UnitPool.Instance.AllUnitsLoad();
    }

    private IEnumerator WaitForSecondAfterUnitsLoad()
    {
        yield return new WaitForSeconds(1.0f);
        UnitPool.Instance.AllUnitsLoad();
    }

    public List<int> ShopItemsData
    {
        get { return _shopItemsData; }
    }

    public JsonData JsonFile
    {
        get
        {
            // Prefers jsonFile when it is set and has a user key, otherwise falls back to
            // prefsJsonFile.
            return jsonFile != null && jsonFile.Keys.Contains("user")
                ? jsonFile
                : prefsJsonFile;
        }

        set
        {
            // Routes by shape: a value with a user key replaces jsonFile and anything else
            // replaces prefsJsonFile, so setting one slot never clears the other.
            if (value.Keys.Contains("user"))
            {
                jsonFile = value;
            }
            else
            {
                prefsJsonFile = value;
            }
        }
    }

    public JsonData UserJson
    {
        get
        {
            // For {"user":{"shop":[3]}} this returns the inner object, while a bare {"shop":[3]}
            // is returned whole.
            if (JsonFile.Keys.Contains("user"))
            {
                return JsonFile["user"];
            }
            else
            {
                return JsonFile;
            }
        }
    }

    public void ParseSceneData()
    {
        
        try
        {
            var _userSaveString = SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.User).ToString();
            // The hold is reset before the record is parsed, so a repeated parse starts from an
            // empty hold instead of adding duplicate sids.
            shipSidAndCount = new ProtectedDictionary();
            JsonFile = JsonMapper.ToObject(_userSaveString);
            SaveManager.WriteFile("USER_SAVE_DATA", _userSaveString);

            var _sceneSaveString =SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.SceneName).ToString();
            var sceneName = SceneManager.GetActiveScene().name;
            // An empty stored world means there is no world save yet. The active scene's default
            // world is loaded and stored, so later loads read it from preferences.
            if (_sceneSaveString == String.Empty)
            {
                _sceneSaveString = ReadDefaultSaveFile(sceneName);
                SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.SceneName, _sceneSaveString);
            }

            userCurrentWorldFile = JsonMapper.ToObject(_sceneSaveString);
            SaveManager.WriteFile("CUR_WORLD_DATA_mERGED", _sceneSaveString);
            
        }
        catch (Exception e)
        {
            ActionsFromServer.SendErrorToServer(e);
            LoadManager.LoadCompletedWithoutErrors = false;
        }
    }

    public void LoadShop()
    {
        try
        {
            var shopData = UserJson["shop"];

            _shopItemsData = new List<int>();

            // Each entry is parsed from its text into an int sid; a bad entry stops the loop and
            // leaves only the sids read so far in the list.
            for (int i = 0; i < shopData.Count; i++)
            {
                var sid = int.Parse(shopData[i].ToString());
                _shopItemsData.Add(sid);
            }
        }
        catch (Exception e)
        {
            ActionsFromServer.SendErrorToServer(e);
        }
    }

    public void LoadShip()
    {
        try
        {
            var shipData = UserJson["shipHold"];
            Stock.instance.backPackValue = 0;
            // Keys and values are paired by position, so the i-th key gets shipData[i], and every
            // count is added to the stock's backpack value. For {"12":3,"40":2} the hold gets 12→3
            // and 40→2 and backPackValue becomes 5.
            var keys = shipData.Keys;
            var i = 0;
            foreach (var key in keys)
            {
                var sid = int.Parse(key);
                var count = int.Parse(shipData[i].ToJson());
                shipSidAndCount.Add(sid, count);
                Stock.instance.backPackValue += count;
                i++;
            }

            // The hold level is read only when the whole hold parsed without an exception.
            LoadPackback();
        }
        catch (Exception e)
        {
            ActionsFromServer.SendErrorToServer(e);
        }
    }

    private void LoadPackback()
    {
        // A missing holdLevel key means level 0.
        backPackLevel = UserJson.Keys.Contains("holdLevel") ? int.Parse(UserJson["holdLevel"].ToString()) : 0;
    }

    private static string ReadDefaultSaveFile(string fileName)
    {
        // Loads Resources/Worlds/<scene name> as text. Lines are joined without their breaks,
        // which keeps JSON valid, because JSON strings cannot contain raw line breaks.
        TextAsset str = (TextAsset) Resources.Load("Worlds/" + fileName, typeof(TextAsset));

        MemoryStream stream = new MemoryStream(str.bytes);
        StreamReader file = new StreamReader(stream);
        string saveString = string.Empty;

        while (!file.EndOfStream)
        {
            saveString += file.ReadLine();
        }
        file.Close();

        

        return saveString;
    }

    public void AddNewShopItem(int itemSid)
    {
        _shopItemsData.Add(itemSid);
    }

    public void ClearSceneJsonData()
    {
        // Dropping the parsed world lets it be garbage-collected; ParseSceneData parses it again
        // when it is needed.
        if (userCurrentWorldFile != null)
        {
            userCurrentWorldFile = null;
        }
    }
}
