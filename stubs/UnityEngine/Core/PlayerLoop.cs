// Stand-in for the Unity player loop: object registry, lifecycle messages, frames, clock and scene loading; the host drives it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal const int DontDestroyScene = -1;
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<(string name, AsyncOperation op)> pendingLoads = new List<(string, AsyncOperation)>();
        static readonly List<Component> deferred = new List<Component>();
        static int deferDepth, nextScene = 1, activeScene = 1;
        static int? buildTarget;
        internal static int phase;
        internal static string activeSceneName = "";

        public static void RegisterScene(string name, Action build) => sceneBuilders[name] = build;

        public static void BuildPrefabs(Action build)
        {
            var saved = buildTarget;
            buildTarget = 0;
            int from = objects.Count;
            try { build(); }
            finally { buildTarget = saved; }
            Prefabs.Fill(objects.Skip(from).ToList(), 0);
        }

        public static GameObject Prefab(string name, params Type[] components)
        {
            GameObject go = null;
            BuildPrefabs(() => go = new GameObject(name, components));
            return go;
        }

        public static void LoadScene(string name)
        {
            if (!sceneBuilders.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var go in objects.ToArray())
                if (go.sceneId == activeScene && go && go.transform.parent == null) DestroyNow(go);
            activeScene = ++nextScene;
            activeSceneName = name;
            Time.levelLoadTime = Time.time;
            var saved = buildTarget;
            buildTarget = activeScene;
            int from = objects.Count;
            Batch(() =>
            {
                try { build(); }
                finally { buildTarget = saved; }
                Prefabs.Fill(objects.Skip(from).ToList(), 0);
            });
        }

        public static void Step(float deltaTime = 1f / 30f)
        {
            Time.Advance(deltaTime);
            foreach (var (name, op) in pendingLoads.ToArray())
            {
                op.progress = 0.9f;
                if (!op.allowSceneActivation) continue;
                pendingLoads.Remove((name, op));
                LoadScene(name);
                op.Finish();
            }
            RunStarts();
            phase = Coroutines.Fixed;
            // FixedUpdate and the physics step run exactly once per Step whatever deltaTime is,
            // whereas Unity runs them zero or more times per frame to keep a fixed timestep.
            Broadcast("FixedUpdate");
            Coroutines.Run(Coroutines.Fixed);
            Physics.Step();
            phase = Coroutines.Update;
            Broadcast("Update");
            Invokes.Run();
            Coroutines.Run(Coroutines.Update);
            Broadcast("LateUpdate");
            phase = Coroutines.EndOfFrame;
            Coroutines.Run(Coroutines.EndOfFrame);
            for (bool any = true; any;)
            {
                any = false;
                foreach (var d in destroyQueue.ToArray())
                    if (d.time <= Time.time) { destroyQueue.Remove(d); any = true; if (d.obj) DestroyNow(d.obj); }
            }
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            PlayerPrefs.Flush();
            Input.EndFrame();
            phase = 0;
        }

        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            float end = Time.time + seconds;
            do Step(deltaTime); while (Time.time < end - 1e-5f);
        }

        public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused, true);

        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null, true);
            PlayerPrefs.Flush();
        }

        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go && go.transform.parent == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); destroyQueue.Clear(); pendingLoads.Clear(); deferred.Clear();
            Coroutines.running.Clear(); Invokes.Clear(); sceneBuilders.Clear();
            nextScene = activeScene = 1; activeSceneName = ""; buildTarget = null; deferDepth = 0;
            Time.Reset();
        }

        internal static int CreationScene => buildTarget ?? activeScene;
        internal static void Register(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => g.sceneId != 0 && !g.destroyed);
        internal static IEnumerable<GameObject> AllObjects() => objects.Where(g => !g.destroyed);

        internal static IEnumerable<Object> FindAll(Type type, bool all)
        {
            var gos = (all ? AllObjects().OrderBy(g => g.sceneId == 0) : SceneObjects().Where(g => g.activeInHierarchy)).ToList();
            if (typeof(GameObject).IsAssignableFrom(type)) return gos;
            return gos.SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToList();
        }

        internal static AsyncOperation LoadAsync(string name)
        {
            var op = new AsyncOperation();
            pendingLoads.Add((name, op));
            return op;
        }

        internal static void Batch(Action action)
        {
            deferDepth++;
            try { action(); }
            finally { deferDepth--; }
            if (deferDepth > 0) return;
            var set = new HashSet<Component>(deferred);
            var list = deferred.Select(c => c.go.transform.root.gameObject).Distinct().ToList()
                .SelectMany(r => Tree(r, false)).SelectMany(g => g.components).Where(set.Contains).ToList();
            deferred.Clear();
            var awoken = new List<Component>();
            foreach (var c in list)
                if (!c.awakened && !c.destroyed && c.go.sceneId != 0 && c.go.activeInHierarchy) { Awaken(c); awoken.Add(c); }
            foreach (var c in awoken) if (!c.destroyed) Messages.Send(c, "OnApplicationPause", false);
        }

        internal static void ComponentAdded(Component c)
        {
            if (deferDepth > 0) { deferred.Add(c); return; }
            if (c.go.sceneId == 0 || !c.go.activeInHierarchy) return;
            Awaken(c);
            if (!c.destroyed) Messages.Send(c, "OnApplicationPause", false);
        }

        static void Awaken(Component c)
        {
            c.awakened = true;
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            Messages.Send(mb, "Awake", null);
            if (mb.enabledFlag && !mb.destroyed && mb.go.activeInHierarchy) Messages.Send(mb, "OnEnable", null);
        }

        static IEnumerable<GameObject> Tree(GameObject go, bool activeOnly, bool isRoot = true)
        {
            if (activeOnly && !isRoot && !go.activeSelfFlag) yield break;
            yield return go;
            foreach (var t in go.transform.children.ToArray())
                foreach (var g in Tree(t.gameObject, activeOnly, false)) yield return g;
        }

        internal static void ActiveChanged(GameObject root, bool nowActive)
        {
            if (root.sceneId == 0) return;
            if (nowActive)
            {
                var awoken = new List<Component>();
                foreach (var g in Tree(root, true).ToList())
                    foreach (var c in g.components.ToArray())
                    {
                        if (c.destroyed || !g.activeInHierarchy) continue;
                        if (!c.awakened) { if (deferDepth > 0) deferred.Add(c); else { Awaken(c); awoken.Add(c); } }
                        else if (c is MonoBehaviour mb && mb.enabledFlag) Messages.Send(mb, "OnEnable", null);
                    }
            }
            else
                foreach (var g in Tree(root, true).ToList())
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awakened && !mb.destroyed)
                        {
                            if (mb.enabledFlag) Messages.Send(mb, "OnDisable", null);
                            Coroutines.Stop(mb, _ => true);
                        }
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (b is MonoBehaviour) Messages.Send(b, value ? "OnEnable" : "OnDisable", null);
        }

        internal static void ParentChanged(GameObject go, bool wasActive)
        {
            var p = go.transform.parent;
            bool fromPrefab = go.sceneId == 0;
            if (p != null && p.gameObject.sceneId != go.sceneId)
                foreach (var g in Tree(go, false)) g.sceneId = p.gameObject.sceneId;
            bool now = go.activeInHierarchy;
            if (go.sceneId != 0 && (wasActive != now || (fromPrefab && now))) ActiveChanged(go, now);
        }

        internal static void MoveToScene(GameObject root, int scene)
        {
            foreach (var g in Tree(root, false)) g.sceneId = scene;
        }

        internal static void QueueDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActiveChanged(go, false);
                var tree = Tree(go, false).ToList();
                foreach (var g in tree)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awakened) Messages.Send(mb, "OnDestroy", null);
                foreach (var g in tree)
                {
                    foreach (var c in g.components) Forget(c);
                    g.destroyed = true;
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.go); return; }
                if (c is MonoBehaviour mb && mb.awakened)
                {
                    if (mb.enabledFlag && mb.go.activeInHierarchy) Messages.Send(mb, "OnDisable", null);
                    Messages.Send(mb, "OnDestroy", null);
                }
                Forget(c);
                c.go.components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject) { Messages.Send(obj, "OnDisable", null); Messages.Send(obj, "OnDestroy", null); }
                obj.destroyed = true;
            }
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) { Coroutines.Stop(mb, _ => true); Invokes.Cancel(mb, null); }
        }

        static void RunStarts()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (var mb in behaviours.ToArray())
                {
                    if (mb.started || mb.destroyed || !mb.enabledFlag || !mb.go.activeInHierarchy) continue;
                    mb.started = any = true;
                    if (Messages.Call(mb, "Start", null) is System.Collections.IEnumerator e) Coroutines.Start(mb, e, null);
                }
            }
        }

        static void Broadcast(string message, object value = null, bool all = false)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.go.activeInHierarchy && (all || (mb.started && mb.enabledFlag)) && Messages.Has(mb, message))
                    Messages.Call(mb, message, value);
        }
    }
}
