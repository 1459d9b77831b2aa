using System.Collections.Generic;
using UnityEngine;

namespace Drakkar
{
    /// <summary>
    /// Touch, mouse and GUI-driver input, read once a frame from the engine's Input. The mouse's
    /// left button counts as one more touch (id MOUSE_ID). Positions are screen pixels, origin
    /// bottom left. A touch is down from its Began frame until the frame it ends, where it is
    /// listed once more as released.
    /// Pad/keyboard navigation: arrows or the pad's left stick (up is -1, as DrakkarJoypad reads
    /// it) move the GUI driver; Return, keypad Enter or the pad's confirm confirm; PageDown/PageUp
    /// or the pad's RB/LB flip pages; the pad's Y is "selectable". Any of these makes a GUI driver
    /// needed; a touch or click makes it not.
    /// </summary>
    public static class DrakkarInput
    {
        private class Finger
        {
            public int id;
            public Vector2 pos, start;
            public bool began, ended, used;
        }

        public const int MOUSE_ID = 100;
        private const float STICK = 0.5f;

        private static readonly List<Finger> fingers = new List<Finger>();
        private static readonly Dictionary<int, Vector2> starts = new Dictionary<int, Vector2>();
        private static int frame = -1;
        // Marks the scene of the last read: Engine.Reset restarts frameCount, and destroys it.
        private static GameObject sentinel;
        private static GUIDriver driver;
        private static bool driverNeeded, confirm, up, down, left, right, next, prev, select;
        private static Vector2 stick;

        /// <summary>How far the touch that IsDragging last looked at has moved since it began.</summary>
        public static Vector2 drag;

        private static void Poll()
        {
            if (frame == Time.frameCount && sentinel) return;
            if (!sentinel) sentinel = new GameObject("DrakkarInput");
            frame = Time.frameCount;
            fingers.Clear();
            for (int i = 0; i < Input.touchCount; i++)
            {
                UnityEngine.Touch t = Input.GetTouch(i);
                Add(t.fingerId, t.position, t.phase == TouchPhase.Began, t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled, t.phase == TouchPhase.Canceled);
            }
            if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
                Add(MOUSE_ID, new Vector2(Input.mousePosition.x, Input.mousePosition.y), Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0), false);

            Vector2 last = stick;
            stick = Vector2.zero;
            if (DrakkarJoypad.JoyPad) DrakkarJoypad.GetMotion(ref stick);
            up = Input.GetKeyDown(KeyCode.UpArrow) || (stick.y < -STICK && last.y >= -STICK);
            down = Input.GetKeyDown(KeyCode.DownArrow) || (stick.y > STICK && last.y <= STICK);
            left = Input.GetKeyDown(KeyCode.LeftArrow) || (stick.x < -STICK && last.x >= -STICK);
            right = Input.GetKeyDown(KeyCode.RightArrow) || (stick.x > STICK && last.x <= STICK);
            confirm = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || DrakkarJoypad.GetConfirm();
            next = Input.GetKeyDown(KeyCode.PageDown) || DrakkarJoypad.Down(DrakkarJoypad.PadButton.RB);
            prev = Input.GetKeyDown(KeyCode.PageUp) || DrakkarJoypad.Down(DrakkarJoypad.PadButton.LB);
            select = DrakkarJoypad.Down(DrakkarJoypad.PadButton.Y);
            if (up || down || left || right || confirm || next || prev || select) driverNeeded = true;
            if (GetTouch()) driverNeeded = false;
        }

        private static void Add(int id, Vector2 pos, bool began, bool ended, bool canceled)
        {
            if (began) starts[id] = pos;
            Vector2 start;
            if (!starts.TryGetValue(id, out start))
            {
                if (ended) return; // already released (or never seen down)
                start = pos;
            }
            if (ended) starts.Remove(id);
            fingers.Add(new Finger { id = id, pos = pos, start = start, began = began, ended = ended, used = canceled });
        }

        /// <summary>
        /// True once when a touch that began inside an enabled button is released inside it (the
        /// release then answers no other button), or when the GUI driver's selection is this
        /// sprite and a confirm was pressed this frame (once).
        /// </summary>
        public static bool Button(Sprite s)
        {
            Poll();
            if (s == null || !s.Answers) return false;
            foreach (Finger f in fingers)
                if (f.ended && !f.used && s.Contains(f.start) && s.Contains(f.pos))
                {
                    f.used = true;
                    s.touchID = f.id;
                    return true;
                }
            if (confirm && driver != null && driver.Selected == s)
            {
                confirm = false;
                return true;
            }
            return false;
        }

        /// <summary>Button, for a sprite whose GUI is on the given layer.</summary>
        public static bool Button(Sprite s, int layer)
        {
            return s != null && s.gui.Layer == layer && Button(s);
        }

        /// <summary>While a touch that began inside an enabled button is held; sets its touchID.</summary>
        public static bool ButtonDown(Sprite s)
        {
            Poll();
            if (s == null || !s.Answers) return false;
            foreach (Finger f in fingers)
                if (!f.ended && s.Contains(f.start))
                {
                    s.touchID = f.id;
                    return true;
                }
            return false;
        }

        /// <summary>Whether a held touch is inside the sprite's rectangle, shown or not.</summary>
        public static bool IsInside(Sprite s)
        {
            Poll();
            if (s == null) return false;
            foreach (Finger f in fingers)
                if (!f.ended && s.Contains(f.pos)) return true;
            return false;
        }

        /// <summary>The device back key (Escape) was pressed this frame.</summary>
        public static bool GetBack()
        {
            return Input.GetKeyDown(KeyCode.Escape);
        }

        /// <summary>A touch or click began this frame.</summary>
        public static bool GetTouch()
        {
            Poll();
            foreach (Finger f in fingers)
                if (f.began) return true;
            return false;
        }

        /// <summary>Touches listed this frame, released ones included.</summary>
        public static int GetTouchNum()
        {
            Poll();
            return fingers.Count;
        }

        /// <summary>Touch n is down.</summary>
        public static bool GetTouch(int n)
        {
            Poll();
            return n >= 0 && n < fingers.Count && !fingers[n].ended;
        }

        /// <summary>Touch n began this frame.</summary>
        public static bool GetTouchDown(int n)
        {
            Poll();
            return n >= 0 && n < fingers.Count && fingers[n].began;
        }

        public static int GetTouchID(int n)
        {
            Poll();
            return n >= 0 && n < fingers.Count ? fingers[n].id : -1;
        }

        public static Vector2 GetPosition(int n)
        {
            Poll();
            return n >= 0 && n < fingers.Count ? fingers[n].pos : Vector2.zero;
        }

        /// <summary>The touch with this id is down.</summary>
        public static bool GetTouchByID(int id)
        {
            return GetTouch(TouchNByID(id));
        }

        public static Vector2 GetPositionByID(int id)
        {
            return GetPosition(TouchNByID(id));
        }

        /// <summary>The index of the touch with this id this frame, or -1.</summary>
        public static int TouchNByID(int id)
        {
            Poll();
            return fingers.FindIndex(f => f.id == id);
        }

        /// <summary>Touch n is down and has moved since it began; drag is set to how far.</summary>
        public static bool IsDragging(int n)
        {
            if (!GetTouch(n)) return false;
            drag = fingers[n].pos - fingers[n].start;
            return drag != Vector2.zero;
        }

        /// <summary>Pad or keyboard navigation is in use (until the next touch).</summary>
        public static bool NeedsGUIDriver()
        {
            Poll();
            return driverNeeded;
        }

        /// <summary>The driver whose selection a confirm fires; null for none.</summary>
        public static void SetGUIDriver(GUIDriver d)
        {
            driver = d;
        }

        /// <summary>The selected sprite of the current GUI driver, or null.</summary>
        public static Sprite Selected
        {
            get { return driver == null ? null : driver.Selected; }
        }

        /// <summary>Up selects the previous element, down the next.</summary>
        public static void GUIDriver_Up_Down(GUIDriver d)
        {
            Poll();
            if (up) d.Move(-1);
            if (down) d.Move(1);
        }

        private static void GUIDriver_Left_Right(GUIDriver d)
        {
            Poll();
            if (left) d.Move(-1);
            if (right) d.Move(1);
        }

        /// <summary>Takes the driver and moves it while a driver is needed, else releases it.</summary>
        public static void DriveGUI_Up_Down(GUIDriver d)
        {
            SetGUIDriver(NeedsGUIDriver() ? d : null);
            if (driver != null) GUIDriver_Up_Down(d);
        }

        public static void DriveGUI_Left_Right(GUIDriver d)
        {
            SetGUIDriver(NeedsGUIDriver() ? d : null);
            if (driver != null) GUIDriver_Left_Right(d);
        }

        /// <summary>R1 / PageDown this frame, while a GUI driver is set.</summary>
        public static bool GUI_Driver_NextPage()
        {
            Poll();
            return driver != null && next;
        }

        /// <summary>L1 / PageUp this frame, while a GUI driver is set.</summary>
        public static bool GUI_Driver_PrevPage()
        {
            Poll();
            return driver != null && prev;
        }

        /// <summary>The pad's Y this frame, while a GUI driver is set.</summary>
        public static bool GUI_Driver_Selectable()
        {
            Poll();
            return driver != null && select;
        }
    }
}
