/*
 * Checks the Drakkar state machine with a three-state machine whose controller logs each boot,
 * enter, exit, update, timer and message handler it runs. The machine is driven through engine
 * frames and controller messages, and each log is compared with the expected order. Every fact
 * builds a fresh scene through Make, which resets the engine, unpauses time and sets a time scale
 * of 1 before it adds the controller and then the machine to one object. The handlers read Target
 * and Seconds from the controller when they run, so a test sets those fields before it sends the
 * message.
 */
using System.Collections.Generic;
using Drakkar;
using UnityEngine;
using Xunit;

// A small machine with three states (A, B, C) that logs every event it gets.
public class LogSC : State_Controller
{
    /// <summary>
    /// Every handler writes here. Tests clear it after the boot frame so that only the events under
    /// test remain, and the late-controller fact swaps in one list shared by two machines.
    /// </summary>
    public List<string> Log = new List<string>();
    /// <summary>
    /// The state index that the first-boot handler changes to, where a negative value keeps the
    /// initial state. With 2 the log reads boot, enterC and has no enterA.
    /// </summary>
    public int BootGoesTo = -1;
    /// <summary>
    /// ChainFromA makes A's enter handler move to B at once. LogUpdates turns on logging of the
    /// per-frame events, which are off by default so that stepping frames doesn't flood the log.
    /// </summary>
    public bool ChainFromA, LogUpdates;
    /// <summary>
    /// The state the go and force messages move to.
    /// </summary>
    public byte Target;
    /// <summary>
    /// Timer length for the three timer messages, counted in scaled seconds as the time-scale test
    /// shows.
    /// </summary>
    public float Seconds;
}

public class LogSM : StateMachine<LogSC>
{
    static readonly string[] names = { "A", "B", "C" };

    void Awake()
    {
        // Three states with state 0 (A) as the initial one, as the boot fact confirms.
        Init_StateMachine(3, 0);
    }

    void Add(string s)
    {
        sc.Log.Add(s);
    }

    protected override void Setup_States()
    {
        Set_Event(SM_MACHINE_EVENT.FIRST_BOOT, () =>
        {
            Add("boot");
            // A change made here replaces the initial state instead of following it, so A is never
            // entered.
            if (sc.BootGoesTo >= 0) Change_State((byte)sc.BootGoesTo);
        });
        Set_Event(SM_MACHINE_EVENT.EXTERNAL_UPDATE, () => { if (sc.LogUpdates) Add("ext"); });
        // Machine-wide messages answer in any state unless that state registers its own message of
        // the same name, as ping does in B.
        Register_Msg("go", () => Change_State(sc.Target));
        Register_Msg("force", () => Force_Change_State(sc.Target));
        Register_Msg("ping", () => Add("ping"));
        Register_Msg("timer", () => Set_Timer(sc.Seconds));
        Register_Msg("timerCall", () => Set_Timer(sc.Seconds, () => Add("call")));
        Register_Msg("timerTo", () => Set_Timer_ChangeState(sc.Seconds, 2));
        // Gives every state the same logging handlers. n is declared inside the loop, so each
        // lambda keeps its own letter.
        for (byte i = 0; i < 3; i++)
        {
            string n = names[i];
            Edit_State(i);
            Set_State_Event(SM_STATE_EVENT.ENTER, () => Add("enter" + n));
            Set_State_Event(SM_STATE_EVENT.EXIT, () => Add("exit" + n));
            Set_State_Event(SM_STATE_EVENT.UPDATE, () => { if (sc.LogUpdates) Add("upd" + n); });
            Set_State_Event(SM_STATE_EVENT.TIMER, () => Add("timer" + n));
        }
        // Set again for A after the loop, so this handler takes the place of A's generic enter
        // handler, which is why it logs enterA itself.
        Edit_State(0);
        Set_State_Event(SM_STATE_EVENT.ENTER, () =>
        {
            Add("enterA");
            if (!sc.ChainFromA) return;
            // The change runs in full inside A's enter, giving exitA and enterB before the rest of
            // this handler logs after.
            Change_State(1);
            Add("after");
        });
        Edit_State(1);
        // While B is current, this state message takes the place of the machine-wide ping.
        Register_State_Msg("ping", () => Add("pingB"));
    }
}

/// <summary>
/// The late fact shows that this controller's machine updates after ordinary controllers within
/// each frame, even when it is created first.
/// </summary>
public class LateSC : State_Controller_L
{
    /// <summary>
    /// Left unset here, because the test hands it the same list as the other machine so both write
    /// into one log.
    /// </summary>
    public List<string> Log;
}

public class LateSM : StateMachine<LateSC>
{
    void Awake()
    {
        Init_StateMachine(1, 0);
    }

    protected override void Setup_States()
    {
        Edit_State(0);
        Set_State_Event(SM_STATE_EVENT.UPDATE, () => sc.Log.Add("late"));
    }
}

[Collection("Engine")]
public class StateMachineTests
{
    /// <summary>
    /// Nothing runs inside the scene itself. The log stays empty until the first frame, which runs
    /// the boot.
    /// </summary>
    static LogSC Make(int bootGoesTo = -1, bool chain = false)
    {
        Engine.Reset();
        DrakkarTime.SetPause(false);
        Time.timeScale = 1f;
        Engine.BeginScene();
        LogSC sc = new GameObject("m").AddComponent<LogSC>();
        sc.BootGoesTo = bootGoesTo;
        sc.ChainFromA = chain;
        sc.gameObject.AddComponent<LogSM>();
        Engine.EndScene();
        return sc;
    }

    static void Go(LogSC sc, string msg, byte target)
    {
        sc.Target = target;
        sc.Get_Msg(msg);
    }

    // ---- boot and per-frame events ----

    [Fact]
    public void FirstBootRunsOnceThenTheInitialStateIsEntered()
    {
        LogSC sc = Make();
        Assert.Empty(sc.Log);
        Engine.Frames(5);
        Assert.Equal(new[] { "boot", "enterA" }, sc.Log);
        Assert.Equal(0, sc.current_state);
    }

    [Fact]
    public void AStateEnteredByFirstBootReplacesTheInitialState()
    {
        LogSC sc = Make(2);
        Engine.Frames(3);
        Assert.Equal(new[] { "boot", "enterC" }, sc.Log);
        Assert.Equal(2, sc.current_state);
    }

    [Fact]
    public void AMessageBeforeTheFirstFrameBootsTheMachineFirst()
    {
        LogSC sc = Make();
        // Sent before any frame, yet the log puts boot and enterA ahead of ping, so the message
        // boots the machine first.
        sc.Get_Msg("ping");
        Engine.Frames(2);
        Assert.Equal(new[] { "boot", "enterA", "ping" }, sc.Log);
    }

    [Fact]
    public void ExternalUpdateRunsEveryFrameBeforeTheCurrentStatesUpdate()
    {
        LogSC sc = Make();
        // One frame gets past the boot before update logging is turned on.
        Engine.Frame();
        sc.LogUpdates = true;
        sc.Log.Clear();
        Engine.Frames(2);
        Go(sc, "go", 1);
        Engine.Frame();
        // Within a frame, ext comes before the state's update. The change made between frames logs
        // exitA and enterB before the next frame's ext.
        Assert.Equal(new[] { "ext", "updA", "ext", "updA", "exitA", "enterB", "ext", "updB" }, sc.Log);
    }

    [Fact]
    public void TheLateControllersMachineRunsAfterTheOthers()
    {
        Engine.Reset();
        List<string> log = new List<string>();
        Engine.BeginScene();
        LateSC late = new GameObject("cam").AddComponent<LateSC>();
        late.Log = log;
        late.gameObject.AddComponent<LateSM>();
        LogSC sc = new GameObject("m").AddComponent<LogSC>();
        sc.Log = log;
        sc.gameObject.AddComponent<LogSM>();
        Engine.EndScene();
        Engine.Frame();
        sc.LogUpdates = true;
        log.Clear();
        Engine.Frames(2);
        Assert.Equal(new[] { "ext", "updA", "late", "ext", "updA", "late" }, log);
    }

    // ---- changes ----

    [Fact]
    public void ChangeStateExitsSwitchesAndEntersAtOnce()
    {
        LogSC sc = Make();
        Engine.Frame();
        sc.Log.Clear();
        Go(sc, "go", 2);
        Assert.Equal(new[] { "exitA", "enterC" }, sc.Log);
        Assert.Equal(2, sc.current_state);
        Assert.Equal(0, sc.prev_state);
        // Calling Change_State directly on the controller works like the go message, and
        // prev_state follows the state just left (0, then 2).
        sc.Change_State(1);
        Assert.Equal(1, sc.current_state);
        Assert.Equal(2, sc.prev_state);
    }

    [Fact]
    public void AChangeToTheCurrentStateDoesNothingButAForcedOneReenters()
    {
        LogSC sc = Make();
        Engine.Frame();
        sc.Log.Clear();
        // A change to the current state logs no exit or enter, while force re-runs both.
        Go(sc, "go", 0);
        Assert.Empty(sc.Log);
        Go(sc, "force", 0);
        Assert.Equal(new[] { "exitA", "enterA" }, sc.Log);
    }

    [Fact]
    public void AChangeFromInsideEnterTakesEffectAndTheRestOfTheHandlerRuns()
    {
        LogSC sc = Make(-1, true);
        Engine.Frame();
        Assert.Equal(new[] { "boot", "enterA", "exitA", "enterB", "after" }, sc.Log);
        Assert.Equal(1, sc.current_state);
        Assert.Equal(0, sc.prev_state);
    }

    // ---- messages ----

    [Fact]
    public void AStateMessageWinsInItsStateAndTheMachineOneRunsElsewhere()
    {
        LogSC sc = Make();
        Engine.Frame();
        sc.Log.Clear();
        sc.Get_Msg("ping");
        Go(sc, "go", 1);
        sc.Get_Msg("ping");
        Go(sc, "go", 2);
        sc.Get_Msg("ping");
        // A message with no handler anywhere is ignored and adds nothing.
        sc.Get_Msg("nobody");
        Assert.Equal(new[] { "ping", "exitA", "enterB", "pingB", "exitB", "enterC", "ping" }, sc.Log);
    }

    [Fact]
    public void TheSenderOfTheLastMessageIsKept()
    {
        LogSC sc = Make();
        LogSC other = new GameObject("o").AddComponent<LogSC>();
        sc.Get_Msg("ping", other);
        Assert.Same(other, sc.sender);
        sc.Get_Msg("ping");
        // A send without a sender clears the stored sender instead of keeping the previous one.
        Assert.Null(sc.sender);
    }

    [Fact]
    public void AnAnimationEventReachesGetMsgWithItsIntInP1()
    {
        LogSC sc = Make();
        Animation anim = sc.gameObject.AddComponent<Animation>();
        AnimationClip clip = new AnimationClip("Attack", 1f);
        // The frame counts fit a 1/30 s frame. The event at 0.5 s is about frame 15, so it has not
        // fired after 10 frames and has fired after 20, putting its int parameter in Params.P1.
        clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = "Anim_Msg", stringParameter = "ping", intParameter = 2 });
        anim.clips = new[] { clip };
        anim.Play("Attack");
        Engine.Frames(10);
        Assert.DoesNotContain("ping", sc.Log);
        Engine.Frames(10);
        Assert.Single(sc.Log, "ping");
        Assert.Equal(2, sc.Params.P1);
    }

    // ---- timer ----

    static LogSC Timed(string msg, float seconds)
    {
        // Returns a booted machine with an empty log, with one of the timer messages already
        // started for the given length.
        LogSC sc = Make();
        Engine.Frame();
        sc.Log.Clear();
        sc.Seconds = seconds;
        sc.Get_Msg(msg);
        return sc;
    }

    [Fact]
    public void SetTimerFiresTheStatesTimerOnceAfterScaledSeconds()
    {
        LogSC sc = Timed("timer", 0.5f);
        // At 1/30 s per frame, 0.5 s is 15 frames, so nothing has fired by frame 14 and timerA has
        // fired by frame 16. The next 30 frames show it fires only once.
        Engine.Frames(14);
        Assert.Empty(sc.Log);
        Engine.Frames(2);
        Assert.Equal(new[] { "timerA" }, sc.Log);
        Engine.Frames(30);
        Assert.Single(sc.Log);

        sc.Log.Clear();
        // At half speed, 0.5 scaled seconds take 1 real second, about 30 frames, so nothing has
        // fired after 25 frames and it has fired by 35.
        Time.timeScale = 0.5f;
        sc.Get_Msg("timer");
        Engine.Frames(25);
        Assert.Empty(sc.Log);
        Engine.Frames(10);
        Assert.Equal(new[] { "timerA" }, sc.Log);
    }

    [Fact]
    public void TimerWithCallerCallsBackAndTimerChangeStateChanges()
    {
        // 0.2 s is about 6 frames. The callback runs instead of the state's timer event, so no
        // timerA appears.
        LogSC sc = Timed("timerCall", 0.2f);
        Engine.Frames(8);
        Assert.Equal(new[] { "call" }, sc.Log);
        sc.Log.Clear();
        // Set_Timer_ChangeState with target 2 moves the machine to C when the timer fires.
        sc.Get_Msg("timerTo");
        Engine.Frames(8);
        Assert.Equal(new[] { "exitA", "enterC" }, sc.Log);
    }

    [Fact]
    public void ANewTimerReplacesThePendingOne()
    {
        LogSC sc = Timed("timer", 0.2f);
        Engine.Frames(3);
        sc.Seconds = 0.5f;
        // Sent 3 frames into a 0.2 s timer. Had the first timer survived, timerA would show by
        // about frame 6, but only call appears, some 15 frames later.
        sc.Get_Msg("timerCall");
        Engine.Frames(10);
        Assert.Empty(sc.Log);
        Engine.Frames(10);
        Assert.Equal(new[] { "call" }, sc.Log);
    }

    [Fact]
    public void AStateChangeCancelsThePendingTimer()
    {
        LogSC sc = Timed("timerTo", 0.2f);
        // The forced re-entry of A drops the pending move to C, so 20 frames later the machine is
        // still in A.
        Go(sc, "force", 0);
        Engine.Frames(20);
        Assert.Equal(new[] { "exitA", "enterA" }, sc.Log);
        Assert.Equal(0, sc.current_state);
    }

    // ---- reuse ----

    [Fact]
    public void ResetStartsTheMachineOverWithoutBootingAgain()
    {
        LogSC sc = Make();
        Engine.Frame();
        Go(sc, "go", 1);
        sc.Seconds = 0.1f;
        sc.Get_Msg("timer");
        sc.Log.Clear();
        // Reset returns the machine to state 0 and runs its enter without a new boot. The 0.1 s
        // timer started in B never fires.
        sc.Reset();
        Engine.Frames(10);
        Assert.Equal(new[] { "enterA" }, sc.Log);
        Assert.Equal(0, sc.current_state);
    }
}
