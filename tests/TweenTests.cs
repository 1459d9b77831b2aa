/*
 * Checks DrakkarTime's pause and Tweener's lerps and delays, which run as coroutines on a bare
 * MonoBehaviour host while the test engine steps frames. NewHost resets the engine, unpauses time
 * and sets the time scale to 1 before each fact. steps gathers the values a lerp reports, and ends
 * counts the end callbacks that ran.
 */
using System.Collections.Generic;
using Drakkar;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TweenTests
{
    class Host : MonoBehaviour { }

    readonly List<float> steps = new List<float>();
    int ends;

    Host NewHost()
    {
        Engine.Reset();
        DrakkarTime.SetPause(false);
        Time.timeScale = 1f;
        return new GameObject("host").AddComponent<Host>();
    }

    [Fact]
    public void PauseStopsDeltaTimeAndGivesBackTheTimeScale()
    {
        NewHost();
        Time.timeScale = 0.2f;
        Engine.Frame();
        Assert.True(DrakkarTime.DeltaTime() > 0f);
        DrakkarTime.SetPause(true);
        Engine.Frame();
        Assert.Equal(0f, DrakkarTime.DeltaTime());
        DrakkarTime.SetPause(true);
        // Two pauses and one unpause still give back 0.2, so the second pause doesn't overwrite
        // the saved scale.
        DrakkarTime.SetPause(false);
        Assert.Equal(0.2f, Time.timeScale);
        Engine.Frame();
        Assert.True(DrakkarTime.DeltaTime() > 0f);
    }

    [Fact]
    public void LerpEndsAtOneThenCallsItsEndOnce()
    {
        Host host = NewHost();
        // A 0.5 s lerp takes about 15 frames, so it has not ended after 10 and has ended once by
        // 40. Its reported values start at 0, end at 1 and rise strictly.
        Tweener.LerpCall(host, steps.Add, t => ends++, 0.5f);
        Engine.Frames(10);
        Assert.Equal(0, ends);
        Engine.Frames(30);
        Assert.Equal(1, ends);
        Assert.Equal(0f, steps[0]);
        Assert.Equal(1f, steps[steps.Count - 1]);
        for (int i = 1; i < steps.Count; i++) Assert.True(steps[i] > steps[i - 1]);
    }

    [Fact]
    public void StopAllCoroutinesCancelsTweensAndDelays()
    {
        Host host = NewHost();
        Tweener.LerpCall(host, steps.Add, t => ends++, 1f);
        Tweener.DelayCall(host, t => ends++, 0.5f);
        Engine.Frames(3);
        host.StopAllCoroutines();
        int count = steps.Count;
        Engine.Frames(60);
        Assert.Equal(count, steps.Count);
        Assert.Equal(0, ends);
    }

    [Fact]
    public void GuiLerpRunsOnRealTimeWhilePaused()
    {
        Host host = NewHost();
        DrakkarTime.SetPause(true);
        int scaledEnds = 0;
        // While paused, the scaled lerp and delay get no time and never end, but the GUI lerp
        // finishes its 0.3 s within 30 frames of real time.
        Tweener.LerpCall(host, null, t => scaledEnds++, 0.3f);
        Tweener.DelayCall(host, t => scaledEnds++, 0.3f);
        Tweener.LerpCallGUI(host, steps.Add, t => ends++, 0.3f, null);
        Engine.Frames(30);
        Assert.Equal(1, ends);
        Assert.Equal(1f, steps[steps.Count - 1]);
        Assert.Equal(0, scaledEnds);
        // Unpaused again because the pause is global time state.
        DrakkarTime.SetPause(false);
    }
}
