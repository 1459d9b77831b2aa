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
            case "look": return Look(rest);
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
        // A drag moves the finger there over the command's frames, a step each frame, then it rests.
        for (int f = 1; phase == TouchPhase.Moved && f <= After; f++)
        {
            Vector2 from = Vector2.Lerp(last, p, (f - 1) / (float)After), to = Vector2.Lerp(last, p, f / (float)After);
            Input.SetMouse(to, false);
            Input.SetTouches(new Touch(0, to, phase, to - from));
            Engine.Frame();
            touch = new Touch(0, p, TouchPhase.Stationary);
            if (f == After) { Input.SetTouches(touch.Value); return; }
        }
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

    // "pad" plugs a pad in or pulls it out; "pad <name>" does so with a pad the engine lists by that
    // name (e.g. "pad shield"); "pad <button>" presses one for a frame; "pad stick|look <x> <y>"
    // holds a stick there; "pad L2|R2 <v>" holds a trigger.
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
        if (a.Length == 2 && !a[1].Contains('+') && !padButtons.Any(b => b.Equals(a[1], StringComparison.OrdinalIgnoreCase)))
        {
            bool on = !Input.GetJoystickNames().Contains(a[1]);
            Input.SetJoystickNames(on ? new[] { a[1] } : new string[0]);
            Engine.Frames(After);
            return "pad " + a[1] + (on ? " connected" : " lost") + "\n";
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
        // "pad A+B" presses the buttons together.
        string[] names = a[1].Split('+');
        KeyCode[] keys = new KeyCode[names.Length];
        for (int n = 0; n < names.Length; n++)
        {
            int i = Array.FindIndex(padButtons, b => b.Equals(names[n], StringComparison.OrdinalIgnoreCase));
            if (i < 0) return "unknown pad button " + names[n] + "\n";
            keys[n] = KeyCode.JoystickButton0 + i;
            if (m) keys[n] = (KeyCode)typeof(Moga_ControllerManager).GetField("p1Button" + (i >= 10 && i < 14 ? "DPad" : "") + padButtons[i]).GetValue(m);
        }
        foreach (KeyCode k in keys) Input.SetKey(k, true);
        Engine.Frame();
        foreach (KeyCode k in keys) Input.SetKey(k, false);
        Engine.Frames(After - 1);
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

    // "look <object>": where it is and how it shows; "look" alone: the shader globals, ambient and clear colour.
    static string Look(string name)
    {
        CultureInfo ci = CultureInfo.InvariantCulture;
        if (name == "")
        {
            Camera cam = Camera.main;
            return string.Format(ci, "_fog={0} _fstart={1} _fmult={2} _SH9={3} _dirL={4} _colL={5} ambient={6} background={7}\n",
                Shader.GetGlobalColor("_fog"), Shader.GetGlobalFloat("_fstart"), Shader.GetGlobalFloat("_fmult"), Shader.GetGlobalFloat("_SH9"),
                Shader.GetGlobalVector("_dirL"), Shader.GetGlobalVector("_colL"), RenderSettings.ambientLight, cam ? (object)cam.backgroundColor : "-");
        }
        GameObject go = GameObject.Find(name);
        if (!go) go = UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
        if (!go) return "no object " + name + "\n";
        StringBuilder b = new StringBuilder();
        Func<Vector3, string> v = p => string.Format(ci, "({0:F2}, {1:F2}, {2:F2})", p.x, p.y, p.z);
        b.AppendFormat(ci, "{0} active={1} pos={2} rot={3}", go.name, go.activeInHierarchy, v(go.transform.position), v(go.transform.eulerAngles));
        if (go.rigidbody) b.AppendFormat(ci, " spin={0}", v(go.rigidbody.angularVelocity));
        Renderer r = go.renderer;
        if (r) b.AppendFormat(ci, " renderer={0} visible={1} material={2} color={3}", r.enabled ? "on" : "off", r.isVisible, r.sharedMaterial ? r.sharedMaterial.name : "-", r.sharedMaterial ? (object)r.sharedMaterial.color : "-");
        return b.Append('\n').ToString();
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
