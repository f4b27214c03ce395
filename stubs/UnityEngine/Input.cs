// Stand-in for the Unity engine: Input, read from what the host sets through HostInput.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        // Keys, mouse buttons ("mouse 0") and buttons held: as the host set them, in this frame, in the last one.
        internal static readonly HashSet<string> next = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static HashSet<string> now = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static HashSet<string> before = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        internal static string[] joystickNames = new string[0];
        internal static Touch[] touches = new Touch[0];

        internal static void NextFrame()
        {
            before = now;
            now = new HashSet<string>(next, StringComparer.OrdinalIgnoreCase);
        }

        internal static void Clear()
        {
            next.Clear();
            now.Clear();
            before.Clear();
            axes.Clear();
            joystickNames = new string[0];
            touches = new Touch[0];
        }

        /// <summary>
        /// Any name counts here, matched without regard to case, and null gives false; Unity throws
        /// an ArgumentException for a key name it does not know.
        /// </summary>
        public static bool GetKey(string name) => name != null && now.Contains(name);
        public static bool GetKeyDown(string name) => GetKey(name) && !before.Contains(name);
        public static bool GetKeyUp(string name) => name != null && before.Contains(name) && !now.Contains(name);
        public static bool anyKeyDown { get { foreach (var k in now) if (!before.Contains(k)) return true; return false; } }
        public static bool GetMouseButton(int button) => GetKey("mouse " + button);

        /// <summary>
        /// An axis never set gives 0 here, where Unity throws for an axis not defined in its input
        /// settings.
        /// </summary>
        public static float GetAxis(string axisName) => axisName != null && axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool GetButton(string buttonName) => GetKey(buttonName);
        public static bool GetButtonDown(string buttonName) => GetKeyDown(buttonName);
        public static bool GetButtonUp(string buttonName) => GetKeyUp(buttonName);
        public static string[] GetJoystickNames() => (string[])joystickNames.Clone();

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public static class HostInput
    {
        public static void Press(string key) => Input.next.Add(key);
        public static void Release(string key) => Input.next.Remove(key);
        public static void SetMouseButton(int button, bool down) => Set("mouse " + button, down);
        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        public static void SetJoystickNames(params string[] names) => Input.joystickNames = names ?? new string[0];
        public static void SetButton(string name, bool down) => Set(name, down);
        public static void SetTouches(params Touch[] touches) => Input.touches = touches ?? new Touch[0];
        public static void Clear() => Input.Clear();

        static void Set(string name, bool down) { if (down) Press(name); else Release(name); }
    }
}
