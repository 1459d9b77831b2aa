// Stand-in for the Moga controller SDK (vendor SDK): the input calls. A connected pad reads
// through UnityEngine.Input (the host sets its keys and axes); with no pad every call reads
// nothing.
using UnityEngine;

public static class Moga_Input
{
    /// <summary>
    /// Makes sure the scene has a manager (a GameObject "MogaControllerManager") holding a
    /// controller.
    /// </summary>
    public static void RegisterMogaController()
    {
        Moga_ControllerManager manager = Moga_ControllerManager.instance;
        if (manager == null)
        {
            manager = new GameObject("MogaControllerManager").AddComponent<Moga_ControllerManager>();
            Moga_ControllerManager.instance = manager;
        }
        if (manager.mogaControllerManager == null) manager.mogaControllerManager = new Moga_Controller();
    }

    public static bool GetKey(KeyCode key)
    {
        return Moga_ControllerManager.connected && Input.GetKey(key);
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return Moga_ControllerManager.connected && Input.GetKeyDown(key);
    }

    public static bool GetKeyUp(KeyCode key)
    {
        return Moga_ControllerManager.connected && Input.GetKeyUp(key);
    }

    public static float GetAxis(string axis)
    {
        return Moga_ControllerManager.connected ? Input.GetAxis(axis) : 0f;
    }
}
