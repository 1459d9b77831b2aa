using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts a scene the way play/ does, on a fresh save in a folder of its own, and runs commands.
/// </summary>
static class Play
{
    public static void Start(string scene)
    {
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
}
