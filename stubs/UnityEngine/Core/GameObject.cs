// Stand-in for UnityEngine.GameObject: hierarchy node holding components, active state, tag and layer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal int sceneId;
        Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneId = PlayerLoop.CreationScene;
            tr = new Transform { go = this };
            this.components.Add(tr);
            PlayerLoop.Register(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (was != activeInHierarchy) PlayerLoop.ActiveChanged(this, !was);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string first = name.TrimStart('/').Split('/')[0], rest = name.TrimStart('/').Substring(first.Length).TrimStart('/');
                foreach (var root in PlayerLoop.SceneObjects().Where(g => g.transform.parent == null && g.name == first && g.activeInHierarchy))
                {
                    var t = rest.Length == 0 ? root.transform : root.transform.Find(rest);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return PlayerLoop.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return tr;
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.first, r.second })
                    if (t != null && !t.IsAbstract && !typeof(Transform).IsAssignableFrom(t) && GetComponent(t) == null) AddComponent(t);
            var c = (Component)(componentType.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null ? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(componentType) : Activator.CreateInstance(componentType, true));
            c.go = this;
            components.Add(c);
            PlayerLoop.ComponentAdded(c);
            return c;
        }

        IEnumerable<Component> Own(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed);
        IEnumerable<GameObject> Down(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in tr.children.ToArray())
                foreach (var g in child.gameObject.Down(includeInactive)) yield return g;
        }
        IEnumerable<GameObject> Up(bool includeInactive)
        {
            for (var t = tr; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
        }

        public Component GetComponent(Type type) => Own(type).FirstOrDefault();
        public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && TypeNamed(c.GetType(), type));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component[] GetComponents(Type type) => Own(type).ToArray();
        public T[] GetComponents<T>() => Own(typeof(T)).Cast<T>().ToArray();

        public Component GetComponentInChildren(Type type, bool includeInactive = false) => Down(includeInactive).SelectMany(g => g.Own(type)).FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Down(includeInactive).SelectMany(g => g.Own(type)).ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Down(includeInactive).SelectMany(g => g.Own(typeof(T))).Cast<T>().ToArray();

        public Component GetComponentInParent(Type type, bool includeInactive = false) => Up(includeInactive).SelectMany(g => g.Own(type)).FirstOrDefault();
        public T GetComponentInParent<T>(bool includeInactive = false) => (T)(object)GetComponentInParent(typeof(T), includeInactive);

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) any |= Messages.Send(c, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            foreach (var g in Down(false).ToArray()) g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        internal static bool TypeNamed(Type t, string name)
        {
            for (; t != null; t = t.BaseType) if (t.Name == name || t.FullName == name) return true;
            return false;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
