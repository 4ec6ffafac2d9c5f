// Stand-in for UnityEngine's message dispatch (Awake, Update, SendMessage… found by name, private or public) and Invoke timers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        static MethodInfo[] Candidates(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found)) return found;
            found = Array.Empty<MethodInfo>();
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToArray();
                if (ms.Length > 0) { found = ms; break; }
            }
            return cache[(type, name)] = found;
        }

        internal static bool Has(object target, string name) => Candidates(target.GetType(), name).Length > 0;

        /// <summary>
        /// With no value, a method taking one parameter is still chosen when no parameterless one
        /// exists, and Call then passes null or the parameter type's default; Unity's Invoke
        /// instead only calls methods without parameters.
        /// </summary>
        static MethodInfo Pick(object target, string name, object value)
        {
            var ms = Candidates(target.GetType(), name);
            return (value == null ? ms.FirstOrDefault(m => m.GetParameters().Length == 0) : ms.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                ?? ms.FirstOrDefault(m => m.GetParameters().Length == 0) ?? ms.FirstOrDefault();
        }

        internal static object Call(object target, string name, object value, bool mustExist = false)
        {
            var m = Pick(target, name, value);
            if (m == null)
            {
                if (mustExist) Debug.LogError("Method " + name + " not found on " + target);
                return null;
            }
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static bool Send(object target, string name, object value)
        {
            if (!Has(target, name)) return false;
            Call(target, name, value);
            return true;
        }

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(x => x != null)
                ?? AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                    .FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
            return types[name] = t;
        }
    }

    static class Invokes
    {
        sealed class Entry { public MonoBehaviour owner; public string method; public float due, repeat; }
        static readonly List<Entry> list = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float time, float repeat) =>
            list.Add(new Entry { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        internal static void Cancel(MonoBehaviour owner, string method) =>
            list.RemoveAll(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
        internal static bool Has(MonoBehaviour owner, string method) =>
            list.Exists(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
        internal static void Clear() => list.Clear();

        internal static void Run()
        {
            foreach (var e in list.ToArray())
            {
                if (!list.Contains(e)) continue;
                if (!e.owner) { list.Remove(e); continue; }
                if (Time.time < e.due) continue;
                if (e.repeat < 0f) list.Remove(e); else e.due += Math.Max(e.repeat, 0.0001f);
                Messages.Call(e.owner, e.method, null, true);
            }
        }
    }
}
