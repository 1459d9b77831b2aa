using System;
using System.Collections.Generic;
using UnityEngine;
using Drakkar;

/// <summary>
/// The scenes, built in code as Unity would load them (Engine.SceneLoader calls Build inside
/// BeginScene/EndScene), and the small builders the scene files share. Art is left
/// blank: placeholders stand for meshes, materials, sounds and clips.
/// </summary>
public static class Scenes
{
    public const string Menu = "Main Menu", Ending = "Ending", MogaPro = "ExampleScene_MogaPro", ModelSpin = "ExampleScene_ModelSpin";
    public static readonly string[] Survival = { "Surv_Transylvania", "Surv_FarEast", "Surv_Fantasy" };

    /// <summary>Build order: the menu, the 30 levels, survival, the ending, the SDK examples.</summary>
    public static string[] Order()
    {
        List<string> order = new List<string> { Menu };
        for (int i = 1; i <= 30; i++) order.Add("Level " + i);
        order.AddRange(Survival);
        order.AddRange(new[] { Ending, MogaPro, ModelSpin });
        return order.ToArray();
    }

    public static void Build(string name)
    {
        if (name == Menu) MenuScene.Build();
        else if (name == Ending) OtherScenes.Ending();
        else if (name == MogaPro) OtherScenes.MogaPro();
        else if (name == ModelSpin) OtherScenes.ModelSpin();
        else if (name.StartsWith("Level ") || name.StartsWith("Surv_")) LevelScene.Build(name);
        else throw new ArgumentException("No scene named " + name);
    }

    /// <summary>A GameObject with these components.</summary>
    public static GameObject Make(string name, params Type[] components)
    {
        return new GameObject(name, components);
    }

    /// <summary>A GameObject with these components, at a local position under parent (null: the root).</summary>
    public static GameObject Make(string name, Transform parent, Vector3 at, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.parent = parent;
        go.transform.localPosition = at;
        return go;
    }

    /// <summary>go's component T (added if missing) with its inspector fields set by fields.</summary>
    public static T With<T>(GameObject go, Action<T> fields = null) where T : Component
    {
        T c = go.GetComponent<T>();
        if (c == null) c = go.AddComponent<T>();
        if (fields != null) fields(c);
        return c;
    }

    /// <summary>A GUI: a GameObject named like its table with a DrakkarGUI, whose view ships in Resources/GUI.</summary>
    public static DrakkarGUI Gui(string table)
    {
        return new GameObject(table).AddComponent<DrakkarGUI>();
    }

    /// <summary>A prefab (an asset: no callbacks, not found, copied by Instantiate) with these components.</summary>
    public static GameObject Prefab(string name, params Type[] components)
    {
        GameObject go = Engine.Prefab(new GameObject(name));
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>Gives go an Animation holding these clips; the first is its default clip.</summary>
    public static Animation Clips(GameObject go, params AnimationClip[] clips)
    {
        Animation a = With<Animation>(go);
        foreach (AnimationClip c in clips) a.AddClip(c, c.name);
        if (a.clip == null && clips.Length > 0) a.clip = clips[0];
        return a;
    }

    /// <summary>A clip of this length (seconds) with its events.</summary>
    public static AnimationClip Clip(string name, float length, params AnimationEvent[] events)
    {
        AnimationClip c = new AnimationClip(name, length);
        foreach (AnimationEvent e in events) c.AddEvent(e);
        return c;
    }

    /// <summary>A clip event that hands message (and value in Params.P1) to the State_Controller.</summary>
    public static AnimationEvent Msg(float time, string message, int value = 0)
    {
        return new AnimationEvent { time = time, functionName = "Anim_Msg", stringParameter = message, intParameter = value };
    }

    /// <summary>A placeholder sound: a silent clip of the given length.</summary>
    public static SoundFX Sound(string name, float length = 1f, bool loop = false, SoundFX.TYPE type = SoundFX.TYPE.SOUND)
    {
        return new SoundFX { Clip = new AudioClip(name, length), Loop = loop, Type = type };
    }

    /// <summary>A placeholder material.</summary>
    public static Material Mat(string name)
    {
        return new Material(Shader.Find("Diffuse")) { name = name };
    }
}
