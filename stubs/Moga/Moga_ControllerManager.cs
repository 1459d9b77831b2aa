// Stand-in for the Moga controller SDK (vendor SDK): the manager component and its controller.
// There is no device: no pad is connected until the host or a test calls Connect(true); a
// connected pad's buttons and sticks read through UnityEngine.Input (see Moga_Input).
using UnityEngine;

public class Moga_ControllerManager : MonoBehaviour
{
    public static Moga_ControllerManager instance;

    internal static bool connected;

    public string p1AxisHorizontal = "Horizontal";
    public string p1AxisVertical = "Vertical";
    public string p1AxisLookHorizontal = "LookHorizontal";
    public string p1AxisLookVertical = "LookVertical";
    public string p1AxisL2 = "L2";
    public string p1AxisR2 = "R2";

    public KeyCode p1ButtonA = KeyCode.JoystickButton0;
    public KeyCode p1ButtonB = KeyCode.JoystickButton1;
    public KeyCode p1ButtonX = KeyCode.JoystickButton2;
    public KeyCode p1ButtonY = KeyCode.JoystickButton3;
    public KeyCode p1ButtonL1 = KeyCode.JoystickButton4;
    public KeyCode p1ButtonR1 = KeyCode.JoystickButton5;
    public KeyCode p1ButtonSelect = KeyCode.JoystickButton6;
    public KeyCode p1ButtonStart = KeyCode.JoystickButton7;
    public KeyCode p1ButtonL3 = KeyCode.JoystickButton8;
    public KeyCode p1ButtonR3 = KeyCode.JoystickButton9;
    public KeyCode p1ButtonDPadUp = KeyCode.JoystickButton10;
    public KeyCode p1ButtonDPadDown = KeyCode.JoystickButton11;
    public KeyCode p1ButtonDPadLeft = KeyCode.JoystickButton12;
    public KeyCode p1ButtonDPadRight = KeyCode.JoystickButton13;
    public KeyCode p1ButtonL2 = KeyCode.JoystickButton14;
    public KeyCode p1ButtonR2 = KeyCode.JoystickButton15;

    /// <summary>
    /// The link to the controller service; a scene that clears it gets a fresh one on the next
    /// Moga_Input.RegisterMogaController.
    /// </summary>
    public Moga_Controller mogaControllerManager;

    /// <summary>
    /// Plugs a pad in (true) or pulls it out (false). Only the host or a test calls this.
    /// </summary>
    public static void Connect(bool on)
    {
        connected = on;
    }

    void Awake()
    {
        instance = this;
        mogaControllerManager = new Moga_Controller();
    }

    public bool isControllerConnected()
    {
        return connected;
    }
}

public class Moga_Controller
{
    /// <summary>
    /// On a device this restarts the controller service after a pause; there is no service here.
    /// </summary>
    public void onResume()
    {
    }
}
