using UnityEngine;
using Drakkar;
using static Scenes;

/// <summary>
/// The ending scene and the scenes of the Moga SDK's two example scripts.
/// </summary>
public static class OtherScenes
{
    /// <summary>The win ending: its lights, the music, and the loader back to the main menu.</summary>
    public static void Ending()
    {
        With<Camera>(Make("Main Camera")).tag = "MainCamera";
        With<MusicManager>(Make("Music"), m => m.Music = Sound("EndingMusic", 60f, true, SoundFX.TYPE.MUSIC));
        With<NewLevel>(Make("NewLevel"), n => n.LevelToLoad = Menu);
        With<WinEnding>(Make("WinEnding"), w => w.LightHaloMaterial = Mat("LightHalo"));
    }

    /// <summary>The pad model: every named part directly under it, DPadY under DPadX, a power light.</summary>
    public static void MogaPro()
    {
        With<Camera>(Make("Main Camera", null, new Vector3(0, 0, -3))).tag = "MainCamera";
        Make("MogaControllerManager", typeof(Moga_ControllerManager));
        GameObject pad = Make("MogaPro", typeof(Rigidbody), typeof(ExampleScene_MogaPro));
        pad.rigidbody.useGravity = false;
        // The model turns slowly on its stand until A+B stops it.
        pad.rigidbody.angularVelocity = new Vector3(0, 0.5f, 0);
        With<ExampleScene_MogaPro>(pad, p =>
        {
            p.powerOn = Mat("PowerOn");
            p.powerOff = Mat("PowerOff");
        });
        string[] parts =
        {
            "A_Pro", "B_Pro", "X_Pro", "Y_Pro", "Nub_StartRot", "Left_Stick_Pro", "Right_Stick_Pro", "Start_Pro",
            "Select_Pro", "L1_Pro", "L2_Pro", "R1_Pro", "R2_Pro", "Arm_Pivot", "Arm_RotateFrom", "Arm_RotateTo"
        };
        foreach (string part in parts) Make(part, pad.transform, Vector3.zero);
        pad.transform.Find("Arm_RotateTo").localRotation = Quaternion.Euler(-30, 0, 0);
        Make("ControllerPowerLight", pad.transform, Vector3.zero, typeof(Renderer));
        Make("DPadY", Make("DPadX", pad.transform, Vector3.zero).transform, Vector3.zero);
    }

    /// <summary>The model to spin: a box in front of the camera, under the screen centre.</summary>
    public static void ModelSpin()
    {
        With<Camera>(Make("Main Camera", null, new Vector3(0, 0, -3))).tag = "MainCamera";
        Make("Model", typeof(BoxCollider), typeof(ExampleScene_ModelSpin));
    }
}
