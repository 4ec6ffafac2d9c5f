/*
 * Replaces the local save with one received as a JSON string. Load parses it, clears player prefs
 * except two keys, and stores the user data and each world's data in prefs. It then copies the
 * synced pref values, clears the stock and the loaded bundle list, flags the save for syncing and
 * reloads scene "1". Paths into the JSON are split on slashes and followed one segment at a time.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using SaveManagerNamespace;
using UnityEngine.SocialPlatforms;
using CustomLogger;

public class LoadUserSaveSingleton
{
    private static readonly LoadUserSaveSingleton instance = new LoadUserSaveSingleton();

    public static LoadUserSaveSingleton Instance => instance;

    private LoadUserSaveSingleton()
    { }

    private const string PlayerPrefsData = "data/json/user";
    private const string WorldsData = "data/json/worlds";

    /// <summary>
    /// Prefs are cleared before anything is written, so the writes below survive. The scene reload
    /// comes last, after every store is updated.
    /// </summary>
    public void Load(string JSONStr)
    {
        var loadedData = JObject.Parse(JSONStr);

        DeleteAllPrefs();
        LoadUserData(loadedData);
        LoadUniques(loadedData);

        var playerPrefsData = GetPlayerPrefsData(loadedData);
        SaveToPrefs(playerPrefsData);

        Stock.instance.ClearStock();
        AssetBundleLoader.instance.ClearLoadedBundlesList();
        PrefsManager.SetObj(PrefsTypes.NeedSyncSave, 1);

        SceneManager.LoadScene("1");
    }

    private static JToken GetPlayerPrefsData(JToken sourceData)
    {
        return GetTokenData(sourceData, PlayerPrefsData);
    }

    /// <summary>
    /// Indexes each token with the next path segment. Example: "data/json/user" reads
    /// parent["data"]["json"]["user"].
    /// </summary>
    private static JToken GetTokenData(JToken parent, string path)
    {
        var defalut = parent;

        var separatedString = GetSeparatedString(path);

        return separatedString.Aggregate(defalut, (current, str) => current[str]);
    }

    /// <summary>
    /// Splits on '/' and keeps empty pieces. Example: "a//b" gives "a", "" and "b", and a string
    /// with no slash comes back as its only item.
    /// </summary>
    private static IEnumerable<string> GetSeparatedString(string sourceData)
    {
        var startIndex = -1;
        var separatedString = new List<string>();

        do
        {
            var from = startIndex + 1;
            startIndex = sourceData.IndexOf("/", from, StringComparison.Ordinal);
            var length = (startIndex == -1? sourceData.Length : startIndex) - from;
            var value = sourceData.Substring(from, length);
            separatedString.Add(value);
        } while (startIndex != -1);

        return separatedString;
    }

    /// <summary>
    /// Copies one value for each pref type in the sync list; types missing from the data stay
    /// unset.
    /// </summary>
    private static void SaveToPrefs(JToken prefsData)
    {
        var syncList = PrefsData.GetSyncList();

        foreach (var type in syncList)
        {
            SaveOnePrefs(prefsData, type);
        }
    }

    private static void SaveOnePrefs(JToken prefsData, PrefsTypes type)
    {
        var enumName = type.ToString();
        var node = prefsData[enumName];

        if (node == null)
        {
            return;
        }

        var value = node.ToString();

        PrefsManager.SetObjWithCheckDataType(type, value);
    }

    /// <summary>
    /// Keeps two keys across DeleteAll by reading them first and writing them back. If they were
    /// absent, they come back as 0 and as an empty string.
    /// </summary>
    private static void DeleteAllPrefs()
    {
        var checkValue = PlayerPrefs.GetInt("SearchSaveFirstInit");
        var updateCheckValue = PlayerPrefs.GetString("CheckUpdateForOpenStartDialog");

        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("SearchSaveFirstInit",checkValue);
        PlayerPrefs.SetString("CheckUpdateForOpenStartDialog", updateCheckValue);
    }

    /// <summary>
    /// Builds one dictionary covering every UserSaveType, mapping its save name to the token at its
    /// server path. The serialized result is stored both as the user pref and in a file.
    /// </summary>
    private void LoadUserData(JToken parent)
    {
        var types = Enum.GetValues(typeof(UserSaveExtensions.UserSaveType));
        var dictionarySave = new Dictionary<string, JToken>();

        foreach (var type in types)
        {
            var saveType = (UserSaveExtensions.UserSaveType)type;
            var serverPath = UserSaveExtensions.UserSaveTypeExtension.GetServerPath(saveType);
            var saveName = UserSaveExtensions.UserSaveTypeExtension.GetSaveName(saveType);
            var data = GetTokenData(parent, serverPath);

            dictionarySave.Add(saveName, data);
        }

        var serializedData = Newtonsoft.Json.JsonConvert.SerializeObject(dictionarySave);
        PrefsManager.SetObj(PrefsTypes.User, serializedData);
        SaveManager.WriteFile("UserSAVEFromServer", serializedData);
    }

    /// <summary>
    /// Each world is stored on its own as a one-key object {key: value} under its key. Its
    /// Temped_Workers token, if present, is stored separately for that scene.
    /// </summary>
    private void LoadWorlds(JToken parent)
    {
        var worldsData = GetTokenData(parent, WorldsData);

        var worlds = (JObject) worldsData;

        foreach (var pair in worlds)
        {
            var key = pair.Key;
            var value = pair.Value;
            var dictionary = new Dictionary<string, JToken> { { key, value} };

            var serializedValue = Newtonsoft.Json.JsonConvert.SerializeObject(dictionary);
            DebugLogger.Log(this, serializedValue);
            PrefsManager.SetObjLoadFromSave(PrefsTypes.SceneName, key, serializedValue);
            LoadTempedWorkers(value, key);
        }
    }

    private void LoadTempedWorkers(JToken worldData, string sceneName)
    {
        const string path = "Temped_Workers";
        var token = worldData[path];

        if (token == null)
        {
            return;
        }

        var serializedValue = token.ToString();

        PrefsManager.SetObjLoadFromSave(PrefsTypes.TempedWorkers, sceneName, serializedValue);
    }

    private void LoadUniques(JToken parent)
    {
        LoadWorlds(parent);
    }

    /// <summary>
    /// Reads the file named SERVER_USER_SAVE, resolved from the working directory, and joins its
    /// lines without separators. On any exception it logs and returns null.
    /// </summary>
    private string readJSONFromFile()
    {
        var resultData = "SERVER_USER_SAVE";
        var stringBuilder = new StringBuilder();

        try
        {
            using (var sr = new StreamReader(resultData, Encoding.Default))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    stringBuilder.Append(line);
                }
            }
            return stringBuilder.ToString();
        }
        catch (Exception e)
        {
            Debug.Log("Exception:" + e.Message);
            return null;
        }
    }
}
