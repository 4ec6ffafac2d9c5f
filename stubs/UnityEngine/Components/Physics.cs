// Stand-in for UnityEngine's Physics and Physics2D: rays and points hit the bounds of enabled colliders on active objects.
// Triggers: once a frame after FixedUpdate, two enabled colliders of different active objects, one of them a trigger, whose boxes
// overlap (2D: in x and y) send OnTriggerEnter, then OnTriggerStay each frame, then OnTriggerExit (…2D for 2D colliders) to both
// objects. No rigidbodies, no collisions. Mouse: after the triggers, the collider the left button goes down on (a ray from
// Camera.main) gets OnMouseDown; on release that object gets OnMouseUp, and OnMouseUpAsButton if the ray still hits it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.IntersectRay(ray, out var d) && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
            // Hits come back nearest first here, while Unity's RaycastAll gives them in no
            // guaranteed order.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        static HashSet<(Component, Component)> touching = new HashSet<(Component, Component)>(), touching2D = new HashSet<(Component, Component)>();

        internal static void Step()
        {
            touching = Triggers(Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList(), c => ((Collider)c).isTrigger,
                (a, b) => Overlap(((Collider)a).bounds, ((Collider)b).bounds, 3), touching, "");
            touching2D = Triggers(Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList(), c => ((Collider2D)c).isTrigger,
                (a, b) => Overlap(((Collider2D)a).bounds, ((Collider2D)b).bounds, 2), touching2D, "2D");
            bool down = Input.GetMouseButtonDown(0), up = Input.GetMouseButtonUp(0) && pressed;
            if (!down && !up) return;
            var under = Camera.main != null && Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hit) ? hit.collider.gameObject : null;
            if (down) pressed = under;
            if (down && under) under.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            if (!Input.GetMouseButtonUp(0) || !pressed) return;
            pressed.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
            if (pressed && under == pressed) pressed.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
            pressed = null;
        }

        static GameObject pressed;

        static bool Overlap(Bounds a, Bounds b, int axes)
        {
            for (int i = 0; i < axes; i++) if (a.min[i] > b.max[i] || b.min[i] > a.max[i]) return false;
            return true;
        }

        static HashSet<(Component, Component)> Triggers<T>(List<T> all, System.Func<Component, bool> trigger, System.Func<Component, Component, bool> overlap,
            HashSet<(Component, Component)> before, string suffix) where T : Component
        {
            var now = new HashSet<(Component, Component)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((trigger(all[i]) || trigger(all[j])) && all[i].gameObject != all[j].gameObject && overlap(all[i], all[j]))
                        now.Add((all[i], all[j]));
            foreach (var (a, b) in now) Send(a, b, before.Contains((a, b)) ? "OnTriggerStay" + suffix : "OnTriggerEnter" + suffix);
            foreach (var (a, b) in before) if (!now.Contains((a, b)) && a && b) Send(a, b, "OnTriggerExit" + suffix);
            return now;
        }

        static void Send(Component a, Component b, string message)
        {
            if (a && b) a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            if (a && b) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
        }
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = Physics.DefaultRaycastLayers)
        {
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector3 lo = c.bounds.min, hi = c.bounds.max;
                if (point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y) return c;
            }
            return null;
        }
    }
}
