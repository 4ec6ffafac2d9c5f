// Stand-in for Unity's prefab instantiation and scene-file wiring: clones hierarchies with references remapped, fills unwired serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unity has no such class: it copies prefabs as Instantiate does and wires fields as scene
    /// loading does, and Fill also assigns reference fields left unset, which Unity leaves empty.
    /// </summary>
    static class Prefabs
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> copyFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> wireFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> singletons = new Dictionary<Type, bool>();

        static bool IsCore(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == null;

        static bool Serialized(FieldInfo f) =>
            (f.IsPublic && !f.IsNotSerialized && !f.IsInitOnly) || f.IsDefined(typeof(SerializeField), true);

        static bool UnitySerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && !t.IsGenericType)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && UnitySerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return UnitySerializable(t.GetGenericArguments()[0]);
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        static FieldInfo[] CopyFields(Type type)
        {
            if (copyFields.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; !IsCore(t); t = t.BaseType)
                list.AddRange(t.GetFields(Fields).Where(f => t.Assembly == engine || (Serialized(f) && UnitySerializable(f.FieldType))));
            return copyFields[type] = list.ToArray();
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Delegate d:
                    return Delegate.Combine(d.GetInvocationList().Select(x => x.Target is Object t && map.TryGetValue(t, out var nt)
                        ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x).ToArray());
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth), i);
                    return na;
            }
            var type = v.GetType();
            // Objects nested deeper than eight levels are shared with the original, not copied;
            // Unity's own serialization depth limit is ten.
            if (type.IsValueType || depth > 8) return v;
            if (JsonUtility.CollectionBase(type) is Type cb)
            {
                var nc = Activator.CreateInstance(type, true);
                if (nc is IDictionary nd) foreach (DictionaryEntry x in (IDictionary)v) nd[Copy(x.Key, map, depth)] = Copy(x.Value, map, depth);
                else foreach (var x in (IEnumerable)v) cb.GetMethod("Add").Invoke(nc, new[] { Copy(x, map, depth) });
                return nc;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != engine || (type.Namespace ?? "").StartsWith("System")) return v;
            var n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields)) f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
            return n;
        }

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion rotation)
        {
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var so = original.ShallowCopy();
                so.name = original.name + "(Clone)";
                return so;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = null;
            PlayerLoop.Batch(() =>
            {
                var pairs = new List<(Component src, Component dst)>();
                root = CloneTree(srcGo, map, pairs);
                foreach (var (src, dst) in pairs)
                {
                    foreach (var f in CopyFields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, 0));
                    if (src is Behaviour sb) ((Behaviour)dst).enabledFlag = sb.enabledFlag;
                }
                root.name = srcGo.name + "(Clone)";
                var rt = root.transform;
                if (position.HasValue)
                {
                    if (parent != null) rt.SetParent(parent, false);
                    rt.position = position.Value;
                    rt.rotation = rotation;
                }
                else if (parent != null) rt.SetParent(parent, worldStays);
                else if (srcGo.transform.parent != null) { rt.position = srcGo.transform.position; rt.rotation = srcGo.transform.rotation; }
                foreach (var (_, dst) in pairs) PlayerLoop.ComponentAdded(dst);
            });
            return original is Component ? map[original] : root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelfFlag = src.activeSelfFlag;
            map[src] = go;
            var st = src.transform;
            var t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)(c.GetType().GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null ? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(c.GetType()) : Activator.CreateInstance(c.GetType(), true));
                n.go = go;
                go.components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var child in st.children.ToArray())
                CloneTree(child.gameObject, map, pairs).transform.SetParent(t, false);
            return go;
        }

        static FieldInfo[] WireFields(Type type)
        {
            if (wireFields.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; !IsCore(t) && t.Assembly != engine; t = t.BaseType)
                list.AddRange(t.GetFields(Fields).Where(f => Serialized(f) && !f.IsDefined(typeof(HideInInspector), true)
                    && (f.FieldType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && !f.FieldType.ContainsGenericParameters))));
            return wireFields[type] = list.ToArray();
        }

        static bool IsSingleton(Type type)
        {
            if (singletons.TryGetValue(type, out var s)) return s;
            s = false;
            for (var t = type; !IsCore(t) && !s; t = t.BaseType)
                s = t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(f => f.FieldType.IsAssignableFrom(type) && f.FieldType != typeof(object))
                    || t.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(p => p.PropertyType.IsAssignableFrom(type) && p.PropertyType != typeof(object));
            return singletons[type] = s;
        }

        static Component InChildren(Transform t, Type type, HashSet<GameObject> made)
        {
            foreach (var ch in t.children)
                if (!made.Contains(ch.gameObject) && (ch.gameObject.GetComponent(type) ?? InChildren(ch, type, made)) is Component x) return x;
            return null;
        }

        internal static void Fill(List<GameObject> gos, int depth, HashSet<GameObject> made = null)
        {
            // Fields of the children made here are filled in turn, down to three levels.
            if (depth >= 3) return;
            made = made ?? new HashSet<GameObject>();
            foreach (var go in gos.ToArray())
                foreach (var c in go.components.ToArray())
                {
                    if (c is Transform || c.destroyed) continue;
                    // as in a scene file, unset serialized strings, arrays and lists are empty, not null
                    foreach (var f in CopyFields(c.GetType()).Where(f => f.DeclaringType.Assembly != engine && f.GetValue(c) == null))
                        if (f.FieldType == typeof(string)) f.SetValue(c, "");
                        else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                        else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
                        else if (!typeof(Object).IsAssignableFrom(f.FieldType) && f.FieldType.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(f.FieldType));
                    var taken = new HashSet<GameObject>(made);
                    // A reference field that is still empty gets another matching component on the
                    // same object, or one in a child not already taken (never for a GameObject or
                    // Transform field). Failing that, a singleton type on a scene object gets a
                    // scene instance, and anything else gets a new child GameObject named after
                    // the field; Unity leaves such fields unassigned.
                    foreach (var f in WireFields(c.GetType()))
                    {
                        if (!ReferenceEquals(f.GetValue(c), null)) continue;
                        var ft = f.FieldType;
                        var near = ft == typeof(GameObject) || ft == typeof(Transform) ? null : go.GetComponents(ft).FirstOrDefault(x => x != c)
                            ?? InChildren(go.transform, ft, taken);
                        if (near != null) { f.SetValue(c, near); taken.Add(near.gameObject); continue; }
                        if (go.sceneId != 0 && typeof(MonoBehaviour).IsAssignableFrom(ft) && IsSingleton(ft))
                        {
                            var found = PlayerLoop.FindAll(ft, true).FirstOrDefault(o => ((Component)o).gameObject.sceneId != 0);
                            if (found != null) f.SetValue(c, found);
                            continue;
                        }
                        var child = new GameObject(f.Name) { layer = go.layer };
                        made.Add(child); taken.Add(child);
                        child.transform.SetParent(go.transform, false);
                        Object value = child;
                        if (ft == typeof(Transform)) value = child.transform;
                        else if (ft != typeof(GameObject)) value = child.AddComponent(ft);
                        f.SetValue(c, value);
                        Fill(new List<GameObject> { child }, depth + 1, made);
                    }
                }
        }
    }
}
