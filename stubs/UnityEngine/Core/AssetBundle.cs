// Stand-in for UnityEngine.AssetBundle and Caching. A bundle is the JSON the asset-host stand-in serves:
// {"assets":[<GameObject entry>, {"type":"TextAsset","name":N,"text":T},
//            {"type":"ScriptableObject","class":"TypeName","name":N,"json":{fields} or "<fields as JSON text>"}]}
// GameObject entry: {"type":"GameObject","name":N,"layer":"Unit" or 10,"tag":T (optional),"components":["TypeName",..],
//   "fields":{"TypeName":{"field":value,..},..},"children":[<GameObject entries>]}
// A field's value may itself be a GameObject entry: the field then holds that prefab (built outside every scene, as a prefab asset).
// "fields" are the serialized values of that object's component of that type, read as JsonUtility reads them (strings, numbers,
// bools, enums by name or number; an art-typed field (Sprite, Texture, Material, AudioClip..) takes a name and gets Resources' blank
// placeholder); on engine components they set the property of that name (e.g. {"SpriteRenderer":{"sprite":"300"}}).
// GameObjects become prefabs (outside every scene), their unwired serialized fields filled as for the host's prefabs; a reference
// field given null stays None (unset in the prefab, read by the game as null).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();

        public Object[] LoadAllAssets() => assets.ToArray();
        public T[] LoadAllAssets<T>() where T : Object => assets.OfType<T>().ToArray();

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var a in assets) if (a) PlayerLoop.DestroyNow(a);
            destroyed = true;
        }

        internal static AssetBundle Read(string json, string url)
        {
            var bundle = new AssetBundle { name = url };
            try
            {
                using (var doc = JsonDocument.Parse(json))
                    foreach (var a in doc.RootElement.GetProperty("assets").EnumerateArray())
                    {
                        var name = a.TryGetProperty("name", out var n) ? n.GetString() : "";
                        switch (a.GetProperty("type").GetString())
                        {
                            case "GameObject":
                                PlayerLoop.BuildPrefabs(() => bundle.assets.Add(Build(a)));
                                break;
                            case "TextAsset":
                                bundle.assets.Add(new TextAsset(a.GetProperty("text").GetString()) { name = name });
                                break;
                            case "ScriptableObject":
                                var j = a.GetProperty("json");
                                using (var fields = JsonDocument.Parse(j.ValueKind == JsonValueKind.String ? j.GetString() : j.GetRawText()))
                                {
                                    var so = Resources.MakeAsset(fields.RootElement, Messages.FindType(a.GetProperty("class").GetString()) ?? typeof(ScriptableObject), false);
                                    if (so != null) { so.name = name; bundle.assets.Add(so); }
                                }
                                break;
                        }
                    }
            }
            catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException)
            {
                Debug.LogError("AssetBundle " + url + " could not be read: " + e.Message);
                return null;
            }
            return bundle;
        }

        static GameObject Build(JsonElement a)
        {
            var go = new GameObject(a.GetProperty("name").GetString());
            if (a.TryGetProperty("layer", out var l)) go.layer = l.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(l.GetString()) : l.GetInt32();
            if (a.TryGetProperty("tag", out var tg)) go.tag = tg.GetString();
            if (a.TryGetProperty("components", out var cs))
                foreach (var c in cs.EnumerateArray())
                {
                    var t = Messages.FindType(c.GetString());
                    if (t != null && typeof(Component).IsAssignableFrom(t)) go.AddComponent(t);
                    else Debug.LogWarning("AssetBundle: unknown component type " + c.GetString());
                }
            if (a.TryGetProperty("fields", out var fs))
                foreach (var f in fs.EnumerateObject())
                {
                    var c = go.GetComponent(f.Name);
                    if (c == null) { Debug.LogWarning("AssetBundle: no component " + f.Name + " on " + go.name); continue; }
                    JsonUtility.Populate(c, f.Value);
                    // a field given null stays None; one given a GameObject entry refers to that prefab (outside every scene) or to its component of the field's type
                    foreach (var p in f.Value.EnumerateObject())
                        if (p.Value.ValueKind == JsonValueKind.Null) None(c, p.Name);
                        else if (p.Value.ValueKind == JsonValueKind.Object && p.Value.TryGetProperty("type", out var pt) && pt.GetString() == "GameObject" && FieldOf(c, p.Name) is System.Reflection.FieldInfo field)
                        {
                            var prefab = Build(p.Value);
                            field.SetValue(c, field.FieldType == typeof(GameObject) ? prefab : (object)prefab.GetComponent(field.FieldType));
                        }
                }
            if (a.TryGetProperty("children", out var ch))
                foreach (var c in ch.EnumerateArray()) Build(c).transform.SetParent(go.transform, false);
            return go;
        }

        // A None reference: a destroyed placeholder of the field's type, which the game reads as null and the filling leaves alone.
        static void None(Component c, string name)
        {
            var f = FieldOf(c, name);
            if (f == null || !typeof(Object).IsAssignableFrom(f.FieldType)) return;
            var placeholder = PlayerLoop.Prefab("None", typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(Transform) ? new[] { f.FieldType } : new Type[0]);
            f.SetValue(c, f.FieldType == typeof(GameObject) ? placeholder : (object)placeholder.GetComponent(f.FieldType));
            Object.DestroyImmediate(placeholder);
        }

        static System.Reflection.FieldInfo FieldOf(Component c, string name)
        {
            System.Reflection.FieldInfo f = null;
            for (var t = c.GetType(); f == null && t != null; t = t.BaseType) f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            return f;
        }
    }

    public static class Caching
    {
        public static bool ready => true;
        public static bool ClearCache() => true;
    }
}
