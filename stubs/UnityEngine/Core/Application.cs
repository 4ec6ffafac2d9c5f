// Stand-in for UnityEngine.Application: version, URLs, data path, quitting and the log callback.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string version { get; set; } = "1.0";
        public static bool isEditor => false;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name;
        public static string lastOpenedURL { get; private set; }
        public static bool quitRequested { get; private set; }

        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                // Unity builds this path from the company and product names; here it is
                // UNITY_PERSISTENT_DATA_PATH or a fixed unity3d/Game folder.
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity3d", "Game");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Debug.Log("OpenURL " + url);
        }

        /// <summary>
        /// Only sets quitRequested, while Unity's Quit closes the player.
        /// </summary>
        public static void Quit() => quitRequested = true;

        public static AsyncOperation LoadLevelAsync(string name) => SceneManagement.SceneManager.LoadSceneAsync(name);

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Log(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);
    }


}
