using System.Collections;
using UnityEngine;

namespace Drakkar
{
    /// <summary>
    /// The game pad. A checker polls for one (a Moga through its SDK, any other through the
    /// engine's joystick list) and tells its controller "Joy_YES" when one connects and "Joy_NO"
    /// when it is lost; JoyPad says whether the game is in pad mode.
    /// Reads: A confirms and jumps, B goes back, Start pauses, X hits (melee), Y drops a trap,
    /// LB changes trap, RB held picks the alt (energy) weapon, the left stick moves, the right one
    /// aims. Engine pads: buttons are KeyCode.JoystickButton0 + PadButton, sticks the axes
    /// "Horizontal"/"Vertical" and "LookHorizontal"/"LookVertical" (raw, up is -1). A Moga reads
    /// through Moga_Input with the key codes and axis names of its manager.
    /// </summary>
    public static class DrakkarJoypad
    {
        public enum CONTROLLERS { NONE, MOGA, NVIDIA_SHIELD, GENERIC }

        internal enum PadButton { A = 0, B = 1, X = 2, Y = 3, LB = 4, RB = 5, START = 7 }

        public static bool JoyPad;
        public static CONTROLLERS CurrentController;
        public static bool Pro_Controller;
        /// <summary>The pad's help screen has been shown in this run of the game.</summary>
        public static bool Controls_Shown;

        private static MonoBehaviour checker;

        /// <summary>
        /// Polls every frame as a coroutine on host, until the next call hands in another host.
        /// The messages go to host if it is a State_Controller, else to the one beside it.
        /// </summary>
        public static void StartCheckingForController(MonoBehaviour host)
        {
            checker = host;
            host.StartCoroutine(Check(host));
        }

        private static IEnumerator Check(MonoBehaviour host)
        {
            State_Controller controller = host as State_Controller ?? host.GetComponent<State_Controller>();
            while (true)
            {
                yield return null;
                if (checker != host) yield break;
                CONTROLLERS found = Detect();
                if (found != CONTROLLERS.NONE && !JoyPad)
                {
                    JoyPad = true;
                    CurrentController = found;
                    Pro_Controller = found == CONTROLLERS.NVIDIA_SHIELD;
                    controller.Get_Msg("Joy_YES");
                }
                else if (found == CONTROLLERS.NONE && JoyPad)
                {
                    JoyPad = false;
                    controller.Get_Msg("Joy_NO");
                }
            }
        }

        private static CONTROLLERS Detect()
        {
            Moga_ControllerManager moga = Moga_ControllerManager.instance;
            if (moga != null && moga.isControllerConnected()) return CONTROLLERS.MOGA;
            foreach (string name in Input.GetJoystickNames())
            {
                if (string.IsNullOrEmpty(name)) continue;
                string upper = name.ToUpperInvariant();
                return upper.Contains("SHIELD") || upper.Contains("NVIDIA") ? CONTROLLERS.NVIDIA_SHIELD : CONTROLLERS.GENERIC;
            }
            return CONTROLLERS.NONE;
        }

        public static bool GetConfirm() { return Down(PadButton.A); }
        public static bool GetBack() { return Down(PadButton.B); }
        public static bool GetPause() { return Down(PadButton.START); }
        public static bool GetJump() { return Down(PadButton.A); }
        public static bool Melee() { return Down(PadButton.X); }
        public static bool GetTrapDrop() { return Down(PadButton.Y); }
        public static bool ChangeTrap() { return Down(PadButton.LB); }

        /// <summary>True while the alt button is held.</summary>
        public static bool AltWeapon()
        {
            return Moga() ? Moga_Input.GetKey(MogaKey(PadButton.RB)) : Input.GetKey(KeyCode.JoystickButton0 + (int)PadButton.RB);
        }

        public static void GetMotion(ref Vector2 stick) { stick = Stick(false); }
        public static void GetAttack(ref Vector2 stick) { stick = Stick(true); }

        /// <summary>True on the frame the button goes down.</summary>
        internal static bool Down(PadButton button)
        {
            return Moga() ? Moga_Input.GetKeyDown(MogaKey(button)) : Input.GetKeyDown(KeyCode.JoystickButton0 + (int)button);
        }

        internal static Vector2 Stick(bool right)
        {
            if (Moga())
            {
                Moga_ControllerManager m = Moga_ControllerManager.instance;
                return right ? new Vector2(Moga_Input.GetAxis(m.p1AxisLookHorizontal), Moga_Input.GetAxis(m.p1AxisLookVertical))
                             : new Vector2(Moga_Input.GetAxis(m.p1AxisHorizontal), Moga_Input.GetAxis(m.p1AxisVertical));
            }
            return right ? new Vector2(Input.GetAxis("LookHorizontal"), Input.GetAxis("LookVertical"))
                         : new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
        }

        private static bool Moga()
        {
            return CurrentController == CONTROLLERS.MOGA && Moga_ControllerManager.instance != null;
        }

        private static KeyCode MogaKey(PadButton button)
        {
            Moga_ControllerManager m = Moga_ControllerManager.instance;
            switch (button)
            {
                case PadButton.A: return m.p1ButtonA;
                case PadButton.B: return m.p1ButtonB;
                case PadButton.X: return m.p1ButtonX;
                case PadButton.Y: return m.p1ButtonY;
                case PadButton.LB: return m.p1ButtonL1;
                case PadButton.RB: return m.p1ButtonR1;
                default: return m.p1ButtonStart;
            }
        }
    }
}
