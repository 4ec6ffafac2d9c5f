// Stand-in for UnityEngine.Resources and TextAsset: files under <output>/Resources; ScriptableObjects from JSON; art as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public byte[] bytes => data;
        public string text => new StreamReader(new MemoryStream(data)).ReadToEnd();
        public override string ToString() => text;
    }

    public static class Resources
    {
        // A ScriptableObject asset is a JSON object of its fields; "class" names its type (needed by Load with a base type; LoadAll without it takes files whose keys are all fields of T).
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        static string FindFile(string path)
        {
            var full = Path.Combine(Root, path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, Path.GetFileName(full) + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        /// <summary>
        /// Unlike Unity, a GameObject or component is never loaded, so prefabs give null, and
        /// ScriptableObjects come from JSON files rather than asset files.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = (path, systemTypeInstance);
            if (cache.TryGetValue(key, out var hit) && hit) return hit;
            var t = systemTypeInstance;
            Object result = null;
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                var file = FindFile(path);
                if (file != null) result = ReadAsset(file, t, false);
            }
            else if (t.IsAssignableFrom(typeof(TextAsset)))
            {
                var file = FindFile(path);
                if (file != null) result = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            else if (!typeof(GameObject).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                result = Placeholder(t, Path.GetFileName(path.TrimEnd('/')));
            if (result != null) cache[key] = result;
            return result;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            if (!typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && typeof(T) != typeof(TextAsset))
                return Enumerable.Range(0, 64).Select(i => (T)Placeholder(typeof(T), Path.GetFileName(path.TrimEnd('/')) + "_" + i)).ToArray();
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")).OrderBy(f => f)
                .Select(f => typeof(T) == typeof(TextAsset) ? (Object)new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) } : ReadAsset(f, typeof(T), true))
                .OfType<T>().ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var k in cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList()) cache.Remove(k);
        }

        public static Object[] FindObjectsOfTypeAll(Type type) => PlayerLoop.FindAll(type, true).ToArray();

        internal static Object Placeholder(Type t, string name)
        {
            Object o;
            try { o = (Object)Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { o = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
            o.name = name;
            return o;
        }

        internal static ScriptableObject ReadAsset(string file, Type type, bool needClass)
        {
            try
            {
                using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    var root = doc.RootElement;
                    if (root.ValueKind != JsonValueKind.Object) return null;
                    var so = MakeAsset(root, type, needClass);
                    if (so != null) so.name = Path.GetFileNameWithoutExtension(file);
                    return so;
                }
            }
            catch (JsonException) { return null; }
        }

        internal static ScriptableObject MakeAsset(JsonElement root, Type type, bool needClass)
        {
            var t = root.TryGetProperty("class", out var c) ? Messages.FindType(c.GetString())
                : !needClass || root.EnumerateObject().All(p => type.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null) ? type : null;
            if (t == null || !type.IsAssignableFrom(t) || t.IsAbstract || t == typeof(ScriptableObject)) return null;
            var so = (ScriptableObject)Activator.CreateInstance(t, true);
            JsonUtility.Populate(so, root);
            Messages.Send(so, "Awake", null);
            Messages.Send(so, "OnEnable", null);
            return so;
        }
    }
}
