// Stand-in for UnityEngine.PlayerPrefs: key/value store persisted as JSON in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's PlayerPrefs, this has no float values, HasKey or DeleteKey, and it keeps its
    /// data as a JSON file under Application.persistentDataPath.
    /// </summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Store store;
        static string loadedFrom;
        static bool dirty;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Store S
        {
            get
            {
                var file = FilePath;
                if (store == null || loadedFrom != file)
                {
                    store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                    loadedFrom = file;
                }
                return store;
            }
        }

        static void Remove(string key) { S.ints.Remove(key); S.strings.Remove(key); }
        public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; dirty = true; }
        public static void SetString(string key, string value) { Remove(key); S.strings[key] = value; dirty = true; }
        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static void DeleteAll() { S.ints.Clear(); S.strings.Clear(); dirty = true; }
        public static void Save() { dirty = true; Flush(); }

        internal static void Flush()
        {
            if (!dirty || store == null) return;
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(store));
            dirty = false;
        }
    }
}
