// Stand-in for iTween (and its iTweenPath): each call adds an iTween component that moves/scales/rotates/punches/colours its object over the loop's time, then sends "oncomplete".
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeOutExpo, linear, easeInQuart, easeInOutSine, easeInOutBack, easeOutElastic, easeInOutElastic, easeInOutBounce }
    public enum LoopType { none, loop, pingPong }

    string type;
    Hashtable args;
    float time = 1f, delay, elapsed;
    EaseType ease;
    LoopType loop;
    bool running, reverse, isLocal;
    Vector3 v0, v1;
    Vector3[] points;
    Component[] colorTargets;
    Color[] colorFrom;
    Color c0, c1;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }
    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
    public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, "scalefrom", args); }
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, "rotateby", args); }
    public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, "punchposition", args); }
    public static void PunchPosition(GameObject target, Vector3 amount, float time) { PunchPosition(target, Hash("amount", amount, "time", time)); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, "punchscale", args); }
    public static void PunchScale(GameObject target, Vector3 amount, float time) { PunchScale(target, Hash("amount", amount, "time", time)); }
    public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, "punchrotation", args); }
    public static void ColorTo(GameObject target, Hashtable args) { Launch(target, "color", args); }
    public static void ColorTo(GameObject target, Color color, float time) { ColorTo(target, Hash("color", color, "time", time)); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, "value", args); }

    public static void Stop(GameObject target) { Stop(target, ""); }

    public static void Stop(GameObject target, string type)
    {
        string t = type.ToLowerInvariant();
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            if (!tween.type.StartsWith(t)) continue;
            tween.enabled = false;
            Destroy(tween);
        }
    }

    public static int Count(GameObject target)
    {
        int n = 0;
        foreach (iTween tween in target.GetComponents<iTween>()) if (tween.enabled) n++;
        return n;
    }

    /// <summary>
    /// A new tween never stops an earlier tween of the same kind on the object in this stub,
    /// whereas iTween's conflict check removes the older one.
    /// </summary>
    static void Launch(GameObject target, string type, Hashtable args)
    {
        iTween t = target.AddComponent<iTween>();
        t.type = type;
        t.args = args;
        t.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
        t.delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        t.ease = args["easetype"] is string es ? (EaseType)Enum.Parse(typeof(EaseType), es) : args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
        t.loop = args["looptype"] is string ls ? (LoopType)Enum.Parse(typeof(LoopType), ls) : args.Contains("looptype") ? (LoopType)args["looptype"] : LoopType.none;
        t.isLocal = args["islocal"] is bool b && b;
        if (type == "scalefrom")
        {
            t.v1 = target.transform.localScale;
            target.transform.localScale = t.Axes(t.v1, "scale");
        }
    }

    Vector3 Axes(Vector3 v, string key)
    {
        object whole = args[key];
        if (whole is Transform tr) return key == "position" ? tr.position : tr.localScale;
        if (whole is Vector3 w) return w;
        if (args.Contains("x")) v.x = Convert.ToSingle(args["x"]);
        if (args.Contains("y")) v.y = Convert.ToSingle(args["y"]);
        if (args.Contains("z")) v.z = Convert.ToSingle(args["z"]);
        return v;
    }

    Vector3 Position
    {
        get { return isLocal ? transform.localPosition : transform.position; }
        set { if (isLocal) transform.localPosition = value; else transform.position = value; }
    }

    void Begin()
    {
        switch (type)
        {
            case "move":
                v0 = Position;
                if (args["path"] is Vector3[] path)
                {
                    List<Vector3> p = new List<Vector3>(path);
                    if (!(args["movetopath"] is bool mtp) || mtp || p.Count < 2) p.Insert(0, v0);
                    points = p.ToArray();
                }
                else points = new[] { v0, Axes(v0, "position") };
                if (args.Contains("speed"))
                {
                    float length = 0f;
                    for (int i = 1; i < points.Length; i++) length += Vector3.Distance(points[i - 1], points[i]);
                    time = length / Convert.ToSingle(args["speed"]);
                }
                break;
            case "scale": v0 = transform.localScale; v1 = Axes(v0, "scale"); break;
            case "scalefrom": v0 = transform.localScale; break;
            case "rotateby": v0 = transform.localEulerAngles; v1 = v0 + Axes(Vector3.zero, "amount") * 360f; break;
            case "punchposition": v0 = transform.localPosition; v1 = Axes(Vector3.zero, "amount"); break;
            case "punchscale": v0 = transform.localScale; v1 = Axes(Vector3.zero, "amount"); break;
            case "punchrotation": v0 = transform.localEulerAngles; v1 = Axes(Vector3.zero, "amount"); break;
            case "color":
                List<Component> targets = new List<Component>();
                targets.AddRange(GetComponentsInChildren<SpriteRenderer>());
                targets.AddRange(GetComponentsInChildren<TextMesh>());
                targets.AddRange(GetComponentsInChildren<UIWidget>());
                colorTargets = targets.ToArray();
                colorFrom = new Color[colorTargets.Length];
                for (int i = 0; i < colorTargets.Length; i++) colorFrom[i] = GetColor(colorTargets[i]);
                c1 = (Color)args["color"];
                break;
            // This stub only handles Color from and to values, while iTween's ValueTo also takes
            // floats, vectors and rects.
            case "value": c0 = (Color)args["from"]; c1 = (Color)args["to"]; break;
        }
    }

    static Color GetColor(Component c)
    {
        if (c is SpriteRenderer sr) return sr.color;
        if (c is TextMesh tm) return tm.color;
        return ((UIWidget)c).color;
    }

    static void SetColor(Component c, Color color)
    {
        if (c is SpriteRenderer sr) sr.color = color;
        else if (c is TextMesh tm) tm.color = color;
        else ((UIWidget)c).color = color;
    }

    static Color LerpColor(Color a, Color b, float t)
    {
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    void Update()
    {
        if (!running)
        {
            if (delay > 0f)
            {
                delay -= Time.deltaTime;
                return;
            }
            Begin();
            running = true;
        }
        // The ignoretimescale argument is not read here, so every tween follows Time.deltaTime,
        // unlike iTween, which can run on unscaled time.
        elapsed += Time.deltaTime;
        float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        Apply(reverse ? 1f - t : t);
        if (t < 1f) return;
        if (loop == LoopType.none)
        {
            enabled = false;
            Destroy(this);
            // Only oncomplete is sent at the end here, and onupdate is sent only for value tweens,
            // while iTween also sends onstart and sends onupdate for every kind of tween.
            if (args["oncomplete"] is string method)
            {
                GameObject target = args["oncompletetarget"] as GameObject ?? gameObject;
                target.SendMessage(method, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
            }
            return;
        }
        elapsed = 0f;
        if (loop == LoopType.pingPong) reverse = !reverse;
    }

    void Apply(float t)
    {
        float e = Ease(t);
        // Punches follow a fixed sine of three cycles that fades linearly to zero in this stub,
        // not iTween's own decaying punch curve.
        float punch = (float)(Math.Sin(t * Math.PI * 6.0) * (1.0 - t));
        switch (type)
        {
            case "move":
                // Path points are joined by straight segments here, whereas iTween moves along a
                // curve through them.
                float s = e * (points.Length - 1);
                int i = Mathf.Clamp((int)Math.Floor(s), 0, points.Length - 2);
                Position = Vector3.Lerp(points[i], points[i + 1], s - i);
                break;
            case "scale": case "scalefrom": transform.localScale = Vector3.Lerp(v0, v1, e); break;
            case "rotateby": transform.localEulerAngles = Vector3.Lerp(v0, v1, e); break;
            case "punchposition": transform.localPosition = v0 + v1 * punch; break;
            case "punchscale": transform.localScale = v0 + v1 * punch; break;
            case "punchrotation": transform.localEulerAngles = v0 + v1 * punch; break;
            // Only SpriteRenderer, TextMesh and UIWidget colours in the object and its children
            // change here, and includechildren is not read, while iTween's ColorTo also tints
            // renderer materials and lights.
            case "color":
                for (int k = 0; k < colorTargets.Length; k++)
                    if (colorTargets[k] != null) SetColor(colorTargets[k], LerpColor(colorFrom[k], c1, e));
                break;
            case "value":
                if (args["onupdate"] is string update)
                {
                    GameObject target = args["onupdatetarget"] as GameObject ?? gameObject;
                    target.SendMessage(update, LerpColor(c0, c1, e), SendMessageOptions.DontRequireReceiver);
                }
                break;
        }
    }

    float Ease(float t)
    {
        const double c1 = 1.70158, c2 = c1 * 1.525;
        double x = t;
        switch (ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeInQuart: return t * t * t * t;
            case EaseType.easeInOutSine: return (float)(-(Math.Cos(Math.PI * x) - 1.0) / 2.0);
            case EaseType.easeInOutBack:
                return (float)(x < 0.5
                    ? Math.Pow(2 * x, 2) * ((c2 + 1) * 2 * x - c2) / 2
                    : (Math.Pow(2 * x - 2, 2) * ((c2 + 1) * (x * 2 - 2) + c2) + 2) / 2);
            case EaseType.easeOutElastic:
                return t <= 0f || t >= 1f ? t : (float)(Math.Pow(2, -10 * x) * Math.Sin((x * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
            case EaseType.easeInOutElastic:
                if (t <= 0f || t >= 1f) return t;
                double k = Math.Sin((20 * x - 11.125) * (2 * Math.PI / 4.5));
                return (float)(x < 0.5 ? -(Math.Pow(2, 20 * x - 10) * k) / 2 : Math.Pow(2, -20 * x + 10) * k / 2 + 1);
            case EaseType.easeInOutBounce:
                return (float)(x < 0.5 ? (1 - BounceOut(1 - 2 * x)) / 2 : (1 + BounceOut(2 * x - 1)) / 2);
            default: return t >= 1f ? 1f : (float)(1 - Math.Pow(2, -10 * x));
        }
    }

    static double BounceOut(double x)
    {
        const double n = 7.5625, d = 2.75;
        if (x < 1 / d) return n * x * x;
        if (x < 2 / d) return n * (x -= 1.5 / d) * x + 0.75;
        if (x < 2.5 / d) return n * (x -= 2.25 / d) * x + 0.9375;
        return n * (x -= 2.625 / d) * x + 0.984375;
    }
}

public class iTweenPath : MonoBehaviour
{
    static readonly Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();

    public string pathName = "";
    public List<Vector3> nodes = new List<Vector3>();

    void OnEnable() { paths[pathName.ToLowerInvariant()] = this; }
    void OnDisable() { paths.Remove(pathName.ToLowerInvariant()); }

    public static Vector3[] GetPath(string requestedName)
    {
        iTweenPath p;
        return paths.TryGetValue(requestedName.ToLowerInvariant(), out p) ? p.nodes.ToArray() : null;
    }

    public static Vector3[] GetPathReversed(string requestedName)
    {
        Vector3[] path = GetPath(requestedName);
        if (path != null) Array.Reverse(path);
        return path;
    }
}
