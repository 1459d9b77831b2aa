// Stand-in for Unity's Input: the host sets keys, axes, touches and the mouse
// (Input.SetKey/SetAxis/SetTouches/SetMouse/SetJoystickNames); Down/Up edges compare
// the current state with the previous frame's, so they last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition = default(Vector2)) : this()
        {
            this.fingerId = fingerId;
            this.position = position;
            this.phase = phase;
            this.deltaPosition = deltaPosition;
        }
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] touchList = new Touch[0];
        static string[] joysticks = new string[0];
        static Vector3 mouse;

        internal static void Reset()
        {
            keys.Clear();
            lastKeys.Clear();
            axes.Clear();
            touchList = new Touch[0];
            joysticks = new string[0];
            mouse = Vector3.zero;
        }
        internal static void EndFrame()
        {
            lastKeys.Clear();
            lastKeys.UnionWith(keys);
        }

        // ---- host setters ----
        public static void SetKey(KeyCode k, bool down) { if (down) keys.Add(k); else keys.Remove(k); }
        public static void SetAxis(string name, float v) => axes[name] = v;
        public static void SetTouches(params Touch[] t) => touchList = t ?? new Touch[0];
        public static void SetMouse(Vector3 position, bool button0) { mouse = position; SetKey(KeyCode.Mouse0, button0); }
        public static void SetJoystickNames(params string[] names) => joysticks = names ?? new string[0];

        // ---- game side ----
        public static bool GetKey(KeyCode k) => keys.Contains(k);
        public static bool GetKeyDown(KeyCode k) => keys.Contains(k) && !lastKeys.Contains(k);
        public static bool GetKeyUp(KeyCode k) => !keys.Contains(k) && lastKeys.Contains(k);

        // The Input Manager's default button "Jump" is the space bar.
        public static bool GetButton(string name) => name == "Jump" && GetKey(KeyCode.Space);
        /// <summary>
        /// An axis never set reads 0 here, where Unity throws ArgumentException for an axis not set
        /// up in the Input Manager. The value comes back exactly as set, with none of Unity's
        /// gravity or sensitivity smoothing.
        /// </summary>
        public static float GetAxis(string name)
        {
            float v;
            return axes.TryGetValue(name, out v) ? v : 0;
        }

        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static Touch GetTouch(int i) => touchList[i];

        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
        public static string[] GetJoystickNames() => (string[])joysticks.Clone();
    }

    public enum KeyCode
    {
        Return = 13, Escape = 27, Space = 32, O = 111, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        PageUp = 280, PageDown, Mouse0 = 323, JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3,
        JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
        JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15
    }

}
