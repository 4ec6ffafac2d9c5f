// Stand-in for UnityEngine.Input: mouse, keys and touches as the host sets them (Down/Up last one frame); Touch.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<int> buttons = new HashSet<int>(), buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButton(int button) => buttons.Contains(button);
        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => buttonsUp.Contains(button);
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && buttons.Add(button)) buttonsDown.Add(button);
            if (!pressed && buttons.Remove(button)) buttonsUp.Add(button);
        }
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && keys.Add(key)) keysDown.Add(key);
            if (!pressed) keys.Remove(key);
        }
        internal static void EndFrame() { buttonsDown.Clear(); buttonsUp.Clear(); keysDown.Clear(); }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }
}
