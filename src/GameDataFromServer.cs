/*
 * Keeps a cached copy of game data in PlayerPrefs and brings it up to date by asking the server
 * only for changes since the last known update time. TryLoadGameData loads the cache and sends the
 * request. The response callback merges the returned diff into the cache with WriteGameData, saves
 * it, records the server time and sets IsReady. GetActualGameData then copies the cached values
 * over a caller's game data. The cache object is shared static state, so TryLoadGameData or Test
 * must run before the merge and copy steps see anything.
 */
using System;
using System.Collections.Generic;

using System.Security.Cryptography;
using System.Text;

using LitJson;
using MiniJSON;

using UnityEngine;

public static class GameDataFromServer
    {
        /// <summary>
        /// PlayerPrefs keys for the app version the cache belongs to, the cached JSON, and the last
        /// server time it reflects.
        /// </summary>
        private const string UPDATE_VERSION = "GameDataUpdateVersion";
        private const string GAME_DATA = "GameDataFromPrefs";
        private const string GAME_DATA_UPDATE_TIME = "GameDataUpdateTime";
        private const string GAME_DATA_FILE_NAME = "GameDataFromServer";

        /// <summary>
        /// Request field names the server reads; GetGameDataFromServer fills them in.
        /// </summary>
        private const string REQUEST_CONTROLER = "ctr";
        private const string REQUEST_ACTION = "act";
        private const string REQUEST_UID = "uID";
        private const string REQUEST_UPDATE_ID = "upd";
        private const string REQUEST_LAST_CHANGE = "lastChange";

        private const string RESPONSE_DATA = "data";
        private const string SERVER_TIME = "__time";
        private const string RESULT = "result";

        /// <summary>
        /// Merged game data parsed from PlayerPrefs; WriteGameData updates it and GetActualGameData
        /// reads from it.
        /// </summary>
        private static JsonData gameDataJsonFromPrefs;

        /// <summary>
        /// Set once the server reply has been handled, whether or not it succeeded, and never
        /// cleared in this class, so later TryLoadGameData calls do nothing.
        /// </summary>
        private static bool isReady;

        public static bool IsReady
        {
            get { return isReady; }
        }

        public static void TryLoadGameData(int lastUpdateTime, string updateID)
        {
            if (isReady)
                return;

            gameDataJsonFromPrefs = new JsonData();

            string updateVersion = PlayerPrefs.GetString(UPDATE_VERSION, "0");
            // A cache saved by a different app version is discarded: the data is emptied, the
            // version is recorded and the saved time is reset to 0, so the passed lastUpdateTime
            // decides the request time.
            if (updateVersion != Application.version)
            {
                PlayerPrefs.SetString(GAME_DATA, string.Empty);
                PlayerPrefs.SetString(UPDATE_VERSION, Application.version);
                PlayerPrefs.SetInt(GAME_DATA_UPDATE_TIME, 0);
            }
            // Uses the later of the saved and passed times, so the server is asked only for
            // changes after what the cache already holds; e.g. saved 500 and passed 300 gives 500.
            int updateTime = PlayerPrefs.GetInt(GAME_DATA_UPDATE_TIME) > lastUpdateTime ? PlayerPrefs.GetInt(GAME_DATA_UPDATE_TIME) : lastUpdateTime;
            gameDataJsonFromPrefs = JsonMapper.ToObject(PlayerPrefs.GetString(GAME_DATA));
            GetGameDataFromServer(updateTime, updateID);
        }

        private static void GetGameDataFromServer(int lastUpdateTime, string updateID)
        {
            Dictionary<string, string> aDic = new Dictionary<string, string>()
            {
                {REQUEST_CONTROLER, "gamedata"},
                {REQUEST_ACTION, "getdiff"},
                {REQUEST_UID, SystemInfo.deviceUniqueIdentifier},
                {REQUEST_UPDATE_ID, updateID},
                {REQUEST_LAST_CHANGE, lastUpdateTime.ToString()}
            };
            WebRequestPost.StartSocketWebRequest(aDic, WebRequestPost.RouteType.NULL, WebRequestPost_RequestGameData);
        }

        private static void WebRequestPost_RequestGameData(object sender)
        {
            WebRequestPost.WebRequestCallBackResult aResult = (WebRequestPost.WebRequestCallBackResult) sender;
            Debug.LogWarning(aResult.ResultString);
            try
            {
                JsonData aJsonData = JsonMapper.ToObject(aResult.ResultString);
                // Reads data.__time as the server time and data.result as the diff, which is
                // turned back into text and parsed again.
                int aTime = int.Parse(aJsonData[RESPONSE_DATA][SERVER_TIME].ToString());
                aJsonData = JsonMapper.ToObject(aJsonData[RESPONSE_DATA][RESULT].ToString());
                WriteGameData(aJsonData);
                // The time is stored only after the merge succeeds, so a failed parse keeps the
                // previous time and the same changes are requested next time.
                PlayerPrefs.SetInt(GAME_DATA_UPDATE_TIME, aTime);
                App.WriteFile(GAME_DATA_FILE_NAME, aResult.ResultString);
                isReady = true;
            }
            catch (Exception e)
            {
                // IsReady is still set, so code waiting on it can continue with whatever the cache
                // held before.
                Debug.LogError(e);
                isReady = true;
            }
        }

        /// <summary>
        /// Merges two levels deep: for a top-level key already cached, each second-level entry of
        /// the diff replaces or adds the matching entry and other entries stay; a new top-level key
        /// is copied whole. E.g. cached {items:{a:1,b:2}} plus diff {items:{b:5}} gives
        /// {items:{a:1,b:5}}. The merged result is then saved to PlayerPrefs.
        /// </summary>
        private static void WriteGameData(JsonData json)
        {
            foreach (string aKey in json.Keys)
            {
                if (gameDataJsonFromPrefs.Keys.Contains(aKey))
                {
                    foreach (string bKey in json[aKey].Keys)
                    {
                        gameDataJsonFromPrefs[aKey][bKey] = json[aKey][bKey];
                    }
                }
                else
                    gameDataJsonFromPrefs[aKey] = json[aKey];
            }

            App.WriteFile("TestGameDataAfterMerge", JsonMapper.ToJson(json));
            PlayerPrefs.SetString(GAME_DATA, JsonMapper.ToJson(gameDataJsonFromPrefs));
            PlayerPrefs.SetString(UPDATE_VERSION, Application.version);
        }

        /// <summary>
        /// Overlays cached data onto gameDataJson, but only for top-level keys the target already
        /// has. Arrays replace the target's value whole, and objects are overwritten entry by
        /// entry. Each value is serialized and parsed again, so the target gets its own JsonData
        /// rather than a node shared with the cache.
        /// </summary>
        public static void GetActualGameData(JsonData gameDataJson)
        {
            if (gameDataJsonFromPrefs == null)
                return;
            if (!gameDataJsonFromPrefs.IsObject)
                return;

            foreach (string key in gameDataJsonFromPrefs.Keys)
            {
                if (gameDataJson.Keys.Contains(key))
                {
                    Debug.Log(key);
                    if (gameDataJsonFromPrefs[key].IsArray)
                    {
                        object aList = Json.Deserialize(gameDataJsonFromPrefs[key].ToJson());
                        gameDataJson[key] = JsonMapper.ToObject(JsonMapper.ToJson(aList));
                    }
                    else
                    {
                        foreach (string id in gameDataJsonFromPrefs[key].Keys)
                        {
                            object aValue = Json.Deserialize(gameDataJsonFromPrefs[key][id].ToJson());
                            gameDataJson[key][id] = JsonMapper.ToObject(JsonMapper.ToJson(aValue));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the merge from an empty cache with JSON read through App.ReadFile, which also
        /// overwrites the PlayerPrefs cache.
        /// </summary>
        public static void Test()
        {
            string aGameDataGame = App.ReadFile("dataJSON/testGame");

            JsonData aJson = JsonMapper.ToObject(aGameDataGame);
            gameDataJsonFromPrefs=new JsonData();
                WriteGameData(aJson);
        }
    }
