/*
 * Each test resets the shared engine, builds a GUI by adding DrakkarGUI to a GameObject named
 * after the layout, and feeds input one frame at a time: a touch phase or key state is set, then
 * Engine.Frame runs. DrakkarInput queries are made inside a Probe's Update callback, so they run
 * within the frame that sees the input, as game code would. The Engine collection keeps xUnit from
 * running these tests alongside others that use the same static engine and input state.
 */
using System;
using System.Linq;
using Drakkar;
using UnityEngine;
using Xunit;
using Sprite = Drakkar.Sprite;

[Collection("Engine")]
public class GuiTests
{
    /// <summary>
    /// Runs a callback from Update and counts OnEnable and OnDisable calls, so a test can check how
    /// often a GUI object was switched on and off.
    /// </summary>
    class Probe : MonoBehaviour
    {
        public Action tick;
        public int enables, disables;
        void Update() { if (tick != null) tick(); }
        void OnEnable() { enables++; }
        void OnDisable() { disables++; }
    }

    static DrakkarGUI Load(string name)
    {
        return new GameObject(name).AddComponent<DrakkarGUI>();
    }

    static Probe NewProbe(Action tick)
    {
        Probe p = new GameObject("probe").AddComponent<Probe>();
        p.tick = tick;
        return p;
    }

    /// <summary>
    /// Sets a single touch with finger id 0 at the given pixel position and steps one frame, so
    /// each call is one phase seen by one Update.
    /// </summary>
    static void Touch(Vector2 at, TouchPhase phase)
    {
        Input.SetTouches(new UnityEngine.Touch(0, at, phase));
        Engine.Frame();
    }

    /// <summary>
    /// Key down for one frame and up for the next, so a press and its release reach the driver in
    /// separate frames.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.Frame();
        Input.SetKey(key, false);
        Engine.Frame();
    }

    [Fact]
    public void ButtonFiresOnceOnReleaseInsideAnEnabledButton()
    {
        Engine.Reset();
        DrakkarGUI menu = Load("GUI_Menu");
        menu.Show();
        Sprite play = menu.SpriteTable["Play"];
        Vector2 inside = play.GetPixelPosition();
        int fired = 0, again = 0, other = 0;
        NewProbe(() =>
        {
            if (DrakkarInput.Button(play)) fired++;
            // again checks that a second query in the same frame gets false, the release having
            // been taken by the first call.
            if (DrakkarInput.Button(play)) again++;
            if (DrakkarInput.Button(menu.SpriteTable["Credits"])) other++;
        });

        Touch(inside, TouchPhase.Began);
        Touch(inside, TouchPhase.Stationary);
        Assert.Equal(0, fired);
        Touch(inside, TouchPhase.Ended);
        // Two Ended frames in a row still give one fire: the touch that began on the button is
        // released once.
        Touch(inside, TouchPhase.Ended);
        Assert.Equal(1, fired);
        Assert.Equal(0, again);

        // Released outside, or pressed elsewhere and released inside: no.
        Touch(inside, TouchPhase.Began);
        Touch(new Vector2(5, 5), TouchPhase.Ended);
        Touch(menu.SpriteTable["Credits"].GetPixelPosition(), TouchPhase.Began);
        Touch(inside, TouchPhase.Ended);
        Assert.Equal(1, fired);
        Assert.Equal(0, other);

        // Neither a disabled button nor a button on a hidden GUI fires, so the count stays at 1.
        play.SetEnableButton(false);
        Touch(inside, TouchPhase.Began);
        Touch(inside, TouchPhase.Ended);
        play.SetEnableButton(true);
        menu.Hide();
        Touch(inside, TouchPhase.Began);
        Touch(inside, TouchPhase.Ended);
        Assert.Equal(1, fired);
    }

    [Fact]
    public void GetSpriteArrayFollowsTheViewOrder()
    {
        Engine.Reset();
        DrakkarGUI levels = Load("GUI_Levels");
        string[] expected = new[] { "Back" }.Concat(Enumerable.Range(1, 10).Select(i => i.ToString())).ToArray();
        // The array starts at the named sprite and takes the given count in view order: 11 from
        // Back gives Back, then 1 to 10.
        Assert.Equal(expected, levels.GetSpriteArray("Back", 11).Select(s => s.Name));
        Assert.Equal(Enumerable.Range(1, 10).Select(i => "Medal" + i), levels.GetSpriteArray("Medal1", 10).Select(s => s.Name));
        Sprite[] pause = Load("Pause_GUI").GetSpriteArray("Achie", 4);
        Assert.Equal("Resume", pause[3].Name);
    }

    [Fact]
    public void SpriteReadsTheCurrentGUIAndHideDeactivatesIt()
    {
        Engine.Reset();
        DrakkarGUI levels = Load("GUI_Levels"), survival = Load("GUI_Survival");
        D_DrakkarGUI.currentGUI = levels;
        Assert.Same(levels.SpriteTable["Back"], D_DrakkarGUI.SPRITE("Back"));
        Assert.Null(D_DrakkarGUI.SPRITE("Fight"));
        D_DrakkarGUI.currentGUI = D_DrakkarGUI.Table["GUI_Survival"];
        Assert.Same(survival.SpriteTable["Back"], D_DrakkarGUI.SPRITE("Back"));

        Probe probe = survival.gameObject.AddComponent<Probe>();
        D_DrakkarGUI.Show("GUI_Survival");
        D_DrakkarGUI.Hide("GUI_Survival");
        Assert.Equal(1, probe.enables);
        Assert.Equal(1, probe.disables);
        Assert.False(survival.gameObject.activeSelf);
    }

    [Fact]
    public void GUIDriverMovesWrapsOrStopsAndConfirms()
    {
        Engine.Reset();
        DrakkarGUI pause = Load("Pause_GUI");
        pause.Show();
        GUIDriver driver = new GUIDriver();
        driver.AssumeSprites(pause.GetSpriteArray("Achie", 4));
        driver.WrapSelection = true;
        // Index 3 is the last of the four sprites from Achie, which is Resume.
        driver.CurrentElement = 3;
        int resume = 0, achie = 0;
        NewProbe(() =>
        {
            DrakkarInput.DriveGUI_Up_Down(driver);
            if (DrakkarInput.Button(pause.SpriteTable["Resume"])) resume++;
            if (DrakkarInput.Button(pause.SpriteTable["Achie"])) achie++;
        });

        // With wrapping on, Down from 3 goes to 0 and Up from 0 back to 3, so Down raises the
        // index.
        Press(KeyCode.DownArrow);
        Assert.Equal(0, driver.CurrentElement);
        Press(KeyCode.UpArrow);
        Assert.Equal(3, driver.CurrentElement);
        Press(KeyCode.Return);
        Assert.Equal(1, resume);
        Assert.Equal(0, achie);

        driver.WrapSelection = false;
        // Without wrapping the index stops at both ends: Down stays at 3, and Up from 0 stays at
        // 0, where Return confirms Achie.
        Press(KeyCode.DownArrow);
        Assert.Equal(3, driver.CurrentElement);
        driver.CurrentElement = 0;
        Press(KeyCode.UpArrow);
        Press(KeyCode.Return);
        Assert.Equal(0, driver.CurrentElement);
        Assert.Equal(1, achie);

        // A touch hands the menu back to touch input: the driver is released.
        Touch(new Vector2(5, 5), TouchPhase.Began);
        Assert.False(DrakkarInput.NeedsGUIDriver());
        Assert.Null(DrakkarInput.Selected);
    }
}
