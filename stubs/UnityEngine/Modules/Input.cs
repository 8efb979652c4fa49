// Stand-in for Unity's Input, Touch and KeyCode: keys, mouse and touches as the host sets them; Input.EndFrame() advances the edges.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keys and mouse buttons share one Edges set, and each down or up edge lasts until EndFrame. A
    /// release in the same frame as its press is held back a frame so both edges are seen. EndFrame
    /// drops ended touches and turns the rest Stationary or Ended.
    /// </summary>
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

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
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6,
        JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13,
        JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
    }

    public static class Input
    {
        internal class Edges<T>
        {
            internal readonly HashSet<T> held = new HashSet<T>(), down = new HashSet<T>(), up = new HashSet<T>(), pendingUp = new HashSet<T>();

            internal void Press(T k) { pendingUp.Remove(k); if (held.Add(k)) down.Add(k); }
            // A release of a press not yet seen by a frame waits for the next frame.
            internal void Release(T k) { if (down.Contains(k)) pendingUp.Add(k); else if (held.Remove(k)) up.Add(k); }

            internal void EndFrame()
            {
                down.Clear();
                up.Clear();
                foreach (var k in pendingUp) { held.Remove(k); up.Add(k); }
                pendingUp.Clear();
            }

            internal void Clear() { held.Clear(); down.Clear(); up.Clear(); pendingUp.Clear(); }
        }

        internal class Finger { internal Touch touch; internal bool endNext; }

        internal static readonly Edges<KeyCode> keys = new Edges<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly List<Finger> fingers = new List<Finger>();
        internal static string[] joysticks = new string[0];
        internal static Vector2 mouseDownPosition;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) { return keys.held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keys.up.Contains(key); }
        public static bool GetKeyDown(string name) { return GetKeyDown(ToKeyCode(name)); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
        /// <summary>
        /// Unity smooths GetAxis and not GetAxisRaw, and throws for an axis it does not define;
        /// here both return the host's value, or 0 for a name not set.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }

        public static int touchCount { get { return fingers.Count; } }
        public static Touch GetTouch(int index) { return fingers[index].touch; }

        public static Touch[] touches
        {
            get
            {
                var a = new Touch[fingers.Count];
                for (int i = 0; i < a.Length; i++) a[i] = fingers[i].touch;
                return a;
            }
        }

        // Unity's key names: "a", "1", "space", "left shift", "up", "enter", "escape", "f1", "joystick button 0"...
        static KeyCode ToKeyCode(string name)
        {
            string n = name.Replace(" ", "").ToLowerInvariant();
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n == "up" || n == "down" || n == "left" || n == "right") n += "arrow";
            else if (n == "enter") n = "return";
            KeyCode k;
            if (Enum.TryParse(n, true, out k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        static Finger Find(int fingerId) { return fingers.Find(f => f.touch.fingerId == fingerId); }

        internal static void TouchDown(int fingerId, Vector2 p)
        {
            var f = Find(fingerId);
            if (f == null) fingers.Add(f = new Finger());
            // tapCount is always 1 and deltaTime stays 0 here; Unity counts quick repeated taps
            // and reports the time since the last update.
            f.touch = new Touch { fingerId = fingerId, position = p, tapCount = 1, phase = TouchPhase.Began };
            f.endNext = false;
        }

        internal static void TouchMove(int fingerId, Vector2 p)
        {
            var f = Find(fingerId);
            if (f == null) return;
            Touch t = f.touch;
            t.deltaPosition += p - t.position;
            t.position = p;
            if (t.phase != TouchPhase.Began) t.phase = TouchPhase.Moved;
            f.touch = t;
        }

        internal static void TouchUp(int fingerId, Vector2 p)
        {
            var f = Find(fingerId);
            if (f == null) return;
            TouchMove(fingerId, p);
            if (f.touch.phase == TouchPhase.Began) f.endNext = true;
            else { Touch t = f.touch; t.phase = TouchPhase.Ended; f.touch = t; }
        }

        internal static void EndFrame()
        {
            keys.EndFrame();
            fingers.RemoveAll(f => f.touch.phase == TouchPhase.Ended || f.touch.phase == TouchPhase.Canceled);
            foreach (var f in fingers)
            {
                Touch t = f.touch;
                t.phase = f.endNext ? TouchPhase.Ended : TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                f.touch = t;
                f.endNext = false;
            }
        }

        internal static void Reset()
        {
            keys.Clear();
            axes.Clear();
            fingers.Clear();
            joysticks = new string[0];
            mousePosition = Vector3.zero;
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Size and dpi keep these values until the host sets them; Unity reports the real display.
        /// </summary>
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
        public static float dpi { get; internal set; } = 96f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
