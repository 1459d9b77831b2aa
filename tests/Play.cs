using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Drakkar;

/// <summary>
/// Starts a scene the way play/ does, as a fresh run on a fresh save in a folder of its own, and
/// runs commands.
/// </summary>
static class Play
{
    public static void Start(string scene)
    {
        // The statics a run keeps go back to what a fresh run of the game starts with: earlier
        // tests' scenes were dropped without OnDestroy, and may have left play off or a pad on.
        Game_SC.GameplayOn = true;
        Player.GameMode = GAMEMODE.NORMAL;
        Player.CombatNotifications = 0;
        Player.FreezeCommand = () => { };
        Player.CountTargetables = Player.AirStrikeCommand = null;
        DrakkarJoypad.JoyPad = DrakkarJoypad.Controls_Shown = DrakkarJoypad.Pro_Controller = false;
        DrakkarJoypad.CurrentController = DrakkarJoypad.CONTROLLERS.NONE;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GameTests_" + Guid.NewGuid().ToString("N"));
        Player.Load();
        Host.Start(scene);
    }

    /// <summary>Runs each command line and gives back what they print.</summary>
    public static string Run(params string[] commands)
    {
        string output = "";
        foreach (string c in commands) output += Host.Run(c);
        return output;
    }

    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>A field of a game object, private ones too (as the inspector shows it).</summary>
    public static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, All).GetValue(o);

    public static float Energy(PuppetProperties p) => Field<float>(p, "CurrentEnergy");

    public static void SetField(object o, string name, object value) => o.GetType().GetField(name, All).SetValue(o, value);

    public static void SetEnergy(PuppetProperties p, float e) => SetField(p, "CurrentEnergy", e);
}
