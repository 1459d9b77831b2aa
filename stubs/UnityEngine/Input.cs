// Stand-in for Unity's Input: the host sets keys, buttons, axes, touches and the mouse
// (Input.SetKey/SetButton/SetAxis/SetTouches/SetMouse/SetJoystickNames); Down/Up edges compare
// the current state with the previous frame's, so they last one frame.
using System;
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
            tapCount = 1;
        }
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        static readonly HashSet<string> buttons = new HashSet<string>(), lastButtons = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] touchList = new Touch[0];
        static string[] joysticks = new string[0];
        static Vector3 mouse;

        internal static void Reset()
        {
            keys.Clear();
            lastKeys.Clear();
            buttons.Clear();
            lastButtons.Clear();
            axes.Clear();
            touchList = new Touch[0];
            joysticks = new string[0];
            mouse = Vector3.zero;
        }
        internal static void EndFrame()
        {
            lastKeys.Clear();
            lastKeys.UnionWith(keys);
            lastButtons.Clear();
            lastButtons.UnionWith(buttons);
        }

        // ---- host setters ----
        public static void SetKey(KeyCode k, bool down) { if (down) keys.Add(k); else keys.Remove(k); }
        public static void SetButton(string name, bool down) { if (down) buttons.Add(name); else buttons.Remove(name); }
        public static void SetAxis(string name, float v) => axes[name] = v;
        public static void SetTouches(params Touch[] t) => touchList = t ?? new Touch[0];
        public static void SetMouse(Vector3 position, bool button0) { mouse = position; SetKey(KeyCode.Mouse0, button0); }
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static void SetJoystickNames(params string[] names) => joysticks = names ?? new string[0];

        // ---- game side ----
        public static bool GetKey(KeyCode k) => keys.Contains(k);
        public static bool GetKeyDown(KeyCode k) => keys.Contains(k) && !lastKeys.Contains(k);
        public static bool GetKeyUp(KeyCode k) => !keys.Contains(k) && lastKeys.Contains(k);
        public static bool GetKey(string name) => GetKey(Key(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Key(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Key(name));

        // "space", "a", "left shift", "joystick button 0", "up" ... as Unity names them.
        static KeyCode Key(string name)
        {
            var n = name.Replace(" ", "");
            if (n.Length == 1 && char.IsDigit(n[0])) n = "Alpha" + n;
            if (n == "up" || n == "down" || n == "left" || n == "right") n += "arrow";
            KeyCode k;
            if (!Enum.TryParse(n, true, out k)) throw new ArgumentException("Input Key named: " + name + " is unknown");
            return k;
        }

        // The Input Manager's default button "Jump" is the space bar.
        public static bool GetButton(string name) => buttons.Contains(name) || (name == "Jump" && GetKey(KeyCode.Space));
        public static bool GetButtonDown(string name) => buttons.Contains(name) && !lastButtons.Contains(name);
        public static bool GetButtonUp(string name) => !buttons.Contains(name) && lastButtons.Contains(name);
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
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32, Alpha0 = 48,
        Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55,
        Alpha8 = 56, Alpha9 = 57, A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104,
        I = 105, J = 106, K = 107, L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115,
        T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122, Delete = 127, KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Mouse0 = 323, Mouse1,
        Mouse2, Mouse3, Mouse4, Mouse5, Mouse6, JoystickButton0 = 330, JoystickButton1, JoystickButton2,
        JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8,
        JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13,
        JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18,
        JoystickButton19
    }
}
