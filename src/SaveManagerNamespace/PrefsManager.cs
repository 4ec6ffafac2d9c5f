/*
 * Every read and write first turns the PrefsTypes value into a PlayerPrefs key with GetKey.
 * Whether the type appears in StringDefaults then picks string or int storage. SetObjLoadFromSave
 * writes under a named scene instead of the active one, so save data can fill keys of other
 * worlds. SetObjWithCheckDataType takes text and parses it as an int unless the pref is a string
 * pref.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SaveManagerNamespace
{
    /// <summary>
    /// Typed access to PlayerPrefs by PrefsTypes. String prefs are listed with their default; every
    /// other pref is an int defaulting to 0. World saves are kept per scene, under the pref name
    /// followed by the scene name.
    /// </summary>
    public static class PrefsManager
    {
        /// <summary>
        /// Membership in this table, not the value, makes a pref a string pref. PushData is the one
        /// entry whose default is null rather than empty.
        /// </summary>
        private static readonly Dictionary<PrefsTypes, string> StringDefaults = new Dictionary<PrefsTypes, string>
        {
            { PrefsTypes.User, string.Empty },
            { PrefsTypes.SceneName, string.Empty },
            { PrefsTypes.CurrentSceneChanges, string.Empty },
            { PrefsTypes.TempedWorkers, string.Empty },
            { PrefsTypes.LastSceneName, string.Empty },
            { PrefsTypes.CurrentLanguage, string.Empty },
            { PrefsTypes.friends, string.Empty },
            { PrefsTypes.TimeTraveler, string.Empty },
            { PrefsTypes.BundleVersionData, string.Empty },
            { PrefsTypes.SidToBundleNameDependency, string.Empty },
            { PrefsTypes.StatisticsLog, string.Empty },
            { PrefsTypes.CurStatLog, string.Empty },
            { PrefsTypes.DailyQuests, string.Empty },
            { PrefsTypes.NewUpdateQ, string.Empty },
            { PrefsTypes.PushData, null },
        };

        /// <summary>
        /// For prefs in this set, the scene name is appended to the key: TempedWorkers in a scene
        /// named Farm becomes TempedWorkersFarm. All other prefs use the bare enum name.
        /// </summary>
        private static readonly HashSet<PrefsTypes> PerScene = new HashSet<PrefsTypes>
        {
            PrefsTypes.SceneName,
            PrefsTypes.CurrentSceneChanges,
            PrefsTypes.TempedWorkers,
        };

        public static object GetObj(PrefsTypes type)
        {
            var key = GetKey(type);
            string defaultValue;
            if (StringDefaults.TryGetValue(type, out defaultValue))
                return PlayerPrefs.GetString(key, defaultValue);
            // An int pref that was never written reads as 0, the PlayerPrefs default.
            return PlayerPrefs.GetInt(key);
        }

        public static void SetObj(PrefsTypes type, object value)
        {
            Set(GetKey(type), type, value);
        }

        public static void SetObjLoadFromSave(PrefsTypes type, string sceneName, string value)
        {
            Set(GetKey(type, sceneName), type, value);
        }

        public static void SetObjWithCheckDataType(PrefsTypes type, string value)
        {
            // Text for an int pref such as "15" becomes 15; text that is not an integer makes
            // int.Parse throw.
            SetObj(type, StringDefaults.ContainsKey(type) ? (object)value : int.Parse(value));
        }

        private static void Set(string key, PrefsTypes type, object value)
        {
            if (StringDefaults.ContainsKey(type))
                PlayerPrefs.SetString(key, value.ToString());
            else
                PlayerPrefs.SetInt(key, Convert.ToInt32(value));
        }

        private static string GetKey(PrefsTypes type, string sceneName = null)
        {
            if (!PerScene.Contains(type))
                return type.ToString();
            return type + (sceneName ?? SceneManager.GetActiveScene().name);
        }
    }
}
