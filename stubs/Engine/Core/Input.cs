// Stand-in for UnityEngine.Input: no device is attached. Keys, buttons, axes and touches read as released/zero
// unless the host program sets them through the stand-in's own Input.Simulate* members.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> s_Down = new Dictionary<KeyCode, int>(), s_Up = new Dictionary<KeyCode, int>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static readonly List<Touch> s_Touches = new List<Touch>();

        /// <summary>Stand-in only: press or release a key or mouse button (Mouse0..6); GetKeyDown/Up see it during the next frame.</summary>
        public static void SimulateKey(KeyCode key, bool down)
        {
            if (down) { if (s_Held.Add(key)) s_Down[key] = Time.frameCount + 1; }
            else if (s_Held.Remove(key)) s_Up[key] = Time.frameCount + 1;
        }
        /// <summary>Stand-in only: sets a virtual axis value (e.g. "Horizontal").</summary>
        public static void SimulateAxis(string axis, float value) => s_Axes[axis] = value;
        /// <summary>Stand-in only: the touches reported by touchCount/GetTouch.</summary>
        public static void SimulateTouches(params Touch[] touches) { s_Touches.Clear(); s_Touches.AddRange(touches); }
        internal static void Reset() { s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Axes.Clear(); s_Touches.Clear(); mousePosition = Vector3.zero; }

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static bool anyKey => s_Held.Count > 0;
        public static bool anyKeyDown { get { foreach (var kv in s_Down) if (kv.Value == Time.frameCount) return true; return false; } }
        public static int touchCount => s_Touches.Count;
        public static Touch[] touches => s_Touches.ToArray();
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 acceleration => Vector3.zero;
        public static Touch GetTouch(int index) => s_Touches[index];
        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.TryGetValue(key, out var f) && f == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => s_Up.TryGetValue(key, out var f) && f == Time.frameCount;
        static KeyCode Parse(string name)
        {
            switch ((name ?? "").ToLowerInvariant())
            {
                case "": return KeyCode.None; case "enter": return KeyCode.Return;
                case "up": return KeyCode.UpArrow; case "down": return KeyCode.DownArrow; case "left": return KeyCode.LeftArrow; case "right": return KeyCode.RightArrow;
            }
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            // Unknown names give KeyCode.None here, so the key reads as not pressed; Unity throws
            // an ArgumentException for an unknown key name.
            return Enum.TryParse<KeyCode>(name.Replace(" ", ""), true, out var k) ? k : KeyCode.None;
        }
        public static bool GetKey(string name) => GetKey(Parse(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out var v) ? v : 0f;
        /// <summary>
        /// Any non-zero value snaps to 1 or -1. Unity's raw value is only unsmoothed, so an analog
        /// axis can give fractions.
        /// </summary>
        public static float GetAxisRaw(string axisName) { float v = GetAxis(axisName); return v > 0 ? 1f : v < 0 ? -1f : 0f; }
        public static bool GetButton(string buttonName) => GetAxis(buttonName) != 0f;
        /// <summary>
        /// Always false in this stub, even while the axis is set; Unity reports the frame in which
        /// the button went down or up.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;
        public static void ResetInputAxes() { s_Axes.Clear(); }
    }
}
