// Stand-in for NGUI's UICamera (event delivery), NGUITools and RealTime. A click on a GameObject is UICamera.Notify(go, "OnClick", null).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ControlScheme { Mouse, Touch, Controller }

    public class MouseOrTouch
    {
        public Vector2 delta;
        public Vector2 totalDelta;
        public GameObject current;
        public GameObject pressed;
        public GameObject dragged;
        public GameObject last;
    }

    static readonly List<UICamera> list = new List<UICamera>();

    public static MouseOrTouch currentTouch;
    public static int currentTouchID = -1;
    public static ControlScheme currentScheme = ControlScheme.Touch;
    public static Camera currentCamera;
    public static Vector3 lastWorldPosition;

    public static Camera mainCamera
    {
        get { return list.Count > 0 ? list[0].GetComponent<Camera>() : null; }
    }

    void OnEnable()
    {
        list.Add(this);
        if (currentCamera == null) currentCamera = GetComponent<Camera>();
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    // Sends the event to the object's scripts; while it runs, currentTouch is a touch on that object unless one is already set.
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        bool ownTouch = currentTouch == null;
        // A touch on go is created when none is current; NGUI's Notify sets no touch and only
        // sends the message.
        if (ownTouch) currentTouch = new MouseOrTouch { current = go, pressed = go, last = go };
        lastWorldPosition = go.transform.position;
        try
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
        finally
        {
            if (ownTouch) currentTouch = null;
        }
    }
}

public static class RealTime
{
    public static float time { get { return Time.realtimeSinceStartup; } }
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool value)
    {
        if (go) go.SetActive(value);
    }

    public static bool GetActive(GameObject go)
    {
        return go && go.activeInHierarchy;
    }

    public static void SetActiveChildren(GameObject go, bool state)
    {
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++) t.GetChild(i).gameObject.SetActive(state);
    }

    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        go.transform.SetParent(parent.transform, false);
        go.layer = parent.layer;
        return go;
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        go.name = prefab.name;
        if (parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static int CalculateNextDepth(GameObject go)
    {
        int depth = -1;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>()) depth = Mathf.Max(depth, w.depth);
        return depth + 1;
    }

    public static void UpdateWidgetCollider(GameObject go)
    {
        BoxCollider box = go.GetComponent<BoxCollider>();
        UIWidget w = go.GetComponent<UIWidget>();
        if (box == null || w == null) return;
        // Only the size comes from the widget and the collider's center is left alone; NGUI's
        // version also sets the center from the widget bounds.
        box.size = new Vector3(w.width, w.height, 0f);
    }

    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (; trans != null; trans = trans.parent)
        {
            T comp = trans.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    // Detaches a GameObject first so its parent's layout no longer counts it before the end-of-frame destroy.
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.SetParent(null, false);
        Object.Destroy(obj);
    }

    public static void DestroyChildren(Transform t)
    {
        for (int i = t.childCount - 1; i >= 0; i--) Destroy(t.GetChild(i).gameObject);
    }
}
