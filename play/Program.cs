using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using Drakkar;

/// <summary>
/// The start: loads a scene (default "Main Menu") and runs the commands read on standard input,
/// one a line, until the input ends.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host.Start(args.Length > 0 ? args[0] : Scenes.Menu);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A failing command (a bad argument, or the game throwing in a frame) is shown, and the run goes on.
            try { Console.Write(Host.Run(line)); }
            catch (Exception e) { Console.WriteLine(e); }
        }
    }
}

/// <summary>
/// The engine host's part: builds scenes, runs frames and feeds input. Run takes one command and
/// gives back what it prints (debug logs go to the console as they happen). Each command that acts
/// runs After frames, the first with the input's edge (press, release), so its effect shows.
/// </summary>
public static class Host
{
    public const int After = 3;

    // The pad's buttons in the order of their default key codes (JoystickButton0 + index).
    static readonly string[] padButtons = { "A", "B", "X", "Y", "L1", "R1", "Select", "Start", "L3", "R3", "Up", "Down", "Left", "Right", "L2", "R2" };

    static Touch? touch;
    static bool pad;

    /// <summary>Clears the engine, hands it the scene builder and build order, and loads scene.</summary>
    public static void Start(string scene)
    {
        Engine.Reset();
        touch = null;
        pad = false;
        Moga_ControllerManager.Connect(false);
        Engine.SceneLoader = Scenes.Build;
        Engine.Levels = Scenes.Order();
        Engine.LoadScene(scene);
    }

    public static string Run(string command)
    {
        string[] a = command.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0].StartsWith("#")) return "";
        string rest = a.Length > 1 ? command.Trim().Substring(a[0].Length).Trim() : "";
        switch (a[0])
        {
            case "frames": Engine.Frames(int.Parse(a[1])); return "";
            case "tap": return Tap(rest);
            case "touch": Finger(TouchPhase.Began, At(a)); return "";
            case "drag": Finger(TouchPhase.Moved, At(a)); return "";
            case "release": Finger(TouchPhase.Ended, null); return "";
            case "key": Key(Parse(a[1]), true, true); return "";
            case "hold": Key(Parse(a[1]), true, false); return "";
            case "up": Key(Parse(a[1]), false, false); return "";
            case "pad": return Pad(a);
            case "msg":
                GameObject go = GameObject.Find(a[1]);
                State_Controller sc = go ? go.GetComponent<State_Controller>() : null;
                if (!sc) return "no state controller on " + a[1] + "\n";
                sc.Get_Msg(rest.Substring(a[1].Length).Trim());
                Engine.Frames(After);
                return "";
            case "walk": return Walk(rest);
            case "pause": Engine.ApplicationPause(true); Engine.Frames(After); return "";
            case "resume": Engine.ApplicationPause(false); Engine.Frames(After); return "";
            case "screen": return Show();
            case "state": return State();
            case "save": return Save();
        }
        return "unknown command: " + command + "\n";
    }

    static KeyCode Parse(string key)
    {
        return (KeyCode)Enum.Parse(typeof(KeyCode), key, true);
    }

    static void Key(KeyCode k, bool down, bool once)
    {
        Input.SetKey(k, down);
        Engine.Frame();
        if (once) Input.SetKey(k, false);
        Engine.Frames(After - 1);
    }

    // One finger: the edge frame, then it rests (Stationary) or is gone (Ended). The mouse
    // position follows it, as on a touch device.
    static void Finger(TouchPhase phase, Vector2? at)
    {
        if (phase != TouchPhase.Began && !touch.HasValue) return;
        Vector2 last = touch.HasValue ? touch.Value.position : Vector2.zero;
        Vector2 p = at ?? last;
        Input.SetMouse(p, false);
        Input.SetTouches(new Touch(0, p, phase, p - last));
        Engine.Frame();
        touch = phase == TouchPhase.Ended ? (Touch?)null : new Touch(0, p, TouchPhase.Stationary);
        if (touch.HasValue) Input.SetTouches(touch.Value);
        else Input.SetTouches();
        Engine.Frames(After - 1);
    }

    // The named sprite of a shown GUI, the topmost (then latest) first, pressed and released at its centre.
    static string Tap(string name)
    {
        Drakkar.Sprite s = Shown().Where(x => x.Name == name).OrderBy(x => x.gui.Layer).LastOrDefault();
        if (s == null) return "no visible sprite " + name + "\n";
        Finger(TouchPhase.Began, s.GetPixelPosition());
        Finger(TouchPhase.Ended, null);
        return "";
    }

    static Vector2 At(string[] a)
    {
        return new Vector2(float.Parse(a[1], CultureInfo.InvariantCulture), float.Parse(a[2], CultureInfo.InvariantCulture));
    }

    static IEnumerable<Drakkar.Sprite> Shown()
    {
        return D_DrakkarGUI.Table.Values.Where(g => g && g.Visible).SelectMany(g => g.Sprites).Where(s => s.enable);
    }

    // "pad" plugs a pad in or pulls it out; "pad <button>" presses one for a frame; "pad stick|look
    // <x> <y>" holds a stick there; "pad L2|R2 <v>" holds a trigger.
    static string Pad(string[] a)
    {
        Moga_ControllerManager m = Moga_ControllerManager.instance;
        if (a.Length == 1)
        {
            pad = !pad;
            Moga_ControllerManager.Connect(pad);
            Engine.Frames(After);
            return "pad " + (pad ? "connected" : "lost") + "\n";
        }
        if (a.Length > 2)
        {
            string name = a[1].ToLower();
            float x = float.Parse(a[2], CultureInfo.InvariantCulture), y = a.Length > 3 ? float.Parse(a[3], CultureInfo.InvariantCulture) : 0;
            if (name == "stick") { Input.SetAxis(m ? m.p1AxisHorizontal : "Horizontal", x); Input.SetAxis(m ? m.p1AxisVertical : "Vertical", y); }
            else if (name == "look") { Input.SetAxis(m ? m.p1AxisLookHorizontal : "LookHorizontal", x); Input.SetAxis(m ? m.p1AxisLookVertical : "LookVertical", y); }
            else if (name == "l2" || name == "r2") Input.SetAxis(m ? (name == "l2" ? m.p1AxisL2 : m.p1AxisR2) : name.ToUpper(), x);
            else return "unknown stick " + a[1] + "\n";
            Engine.Frames(After);
            return "";
        }
        int i = Array.FindIndex(padButtons, b => b.Equals(a[1], StringComparison.OrdinalIgnoreCase));
        if (i < 0) return "unknown pad button " + a[1] + "\n";
        KeyCode k = KeyCode.JoystickButton0 + i;
        if (m) k = (KeyCode)typeof(Moga_ControllerManager).GetField("p1Button" + (i >= 10 && i < 14 ? "DPad" : "") + padButtons[i]).GetValue(m);
        Key(k, true, true);
        return "";
    }

    // The hero steps into the middle of the object's trigger.
    static string Walk(string name)
    {
        GameObject go = GameObject.Find(name);
        Collider c = go ? go.GetComponentsInChildren<Collider>().FirstOrDefault(x => x.isTrigger) : null;
        if (!c) return "no trigger on " + name + "\n";
        if (!Charlie_SC.instance) return "no hero\n";
        Charlie_SC.instance.transform.position = c.bounds.center;
        Engine.Frames(After);
        return "";
    }

    static string Show()
    {
        StringBuilder b = new StringBuilder();
        foreach (Drakkar.Sprite s in Shown())
        {
            b.AppendFormat("{0} {1} \"{2}\" frame={3} state={4}{5}\n", s.gui.name, s.Name, s.Text, s.FrameSettings.CurrentFrame, s.State,
                DrakkarInput.Selected == s ? " selected" : "");
        }
        return b.Length > 0 ? b.ToString() : "(no GUI shown)\n";
    }

    // Each live machine's object and its current state, named by the machine's nested STATES enum.
    static string State()
    {
        StringBuilder b = new StringBuilder("scene " + Application.loadedLevelName + "\n");
        foreach (StateMachine m in UnityEngine.Object.FindObjectsOfType(typeof(StateMachine)).Cast<StateMachine>())
        {
            State_Controller sc = m.GetComponent<State_Controller>();
            Type states = null;
            for (Type t = m.GetType(); t != null && states == null; t = t.BaseType) states = t.GetNestedType("STATES");
            string state = states != null ? Enum.GetName(states, Convert.ChangeType(sc.current_state, Enum.GetUnderlyingType(states))) : null;
            b.AppendFormat("{0} {1} {2}\n", m.name, m.GetType().Name, state ?? sc.current_state.ToString());
        }
        return b.ToString();
    }

    static string Save()
    {
        SAVEGAME g = Player.SaveGame;
        SURVIVALSAVE s = Player.SurvivalSave;
        return string.Format("progress: MaxLevel={0} CurrentLevel={1} World={2} Difficulty={3} Coins={4} NewSurvival={5} Prizes={6} LevelDifficulty={7}\n" +
            "survival: points={8} waves={9} wave={10}\n",
            g.MaxLevel, g.CurrentLevel, g.WorldSelected, g.Difficulty, g.Coins, g.NewSurvival, string.Join(",", g.LevelsPrizes),
            string.Join(",", g.LevelsDifficulty), s.points, s.waves, string.Join(",", s.wave));
    }
}
