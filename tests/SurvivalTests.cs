/*
 * Plays survival mode end to end through the Play runner, which starts scenes, steps frames, taps
 * buttons and returns a text dump of state, screen and save data that the facts search. KillAll
 * and HeroDies end fights with a 1000-point blunt hit sent through Damage.SendHit. The facts
 * follow the path from the menu through waves, death, retry and quit, and check that spawning goes
 * on past a short wave list. They also check the end-of-run score and stored records, and the
 * ending scene's input timing.
 */
using System.Linq;
using Drakkar;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SurvivalTests
{
    /// <summary>Kills every live puppet, then the hero picks up what they dropped.</summary>
    static void KillAll()
    {
        Damage d = new Damage { Type = DAMAGE_TYPE.BLUNT, BaseDamage = 1000 };
        // Dead puppets are skipped so each live one is hit once, with the hero given as the hit's
        // source.
        foreach (Puppet_SC p in Object.FindObjectsOfType(typeof(Puppet_SC)).Cast<Puppet_SC>())
            if (!p.Properties.IsDead()) d.SendHit(p, Charlie_SC.instance, null);
        foreach (Bonus b in Object.FindObjectsOfType(typeof(Bonus)).Cast<Bonus>())
        {
            // Moves the hero onto each bonus and runs one frame so the pickup can happen.
            Charlie_SC.instance.transform.position = b.transform.position;
            Play.Run("frames 1");
        }
    }

    static void HeroDies()
    {
        new Damage { Type = DAMAGE_TYPE.BLUNT, BaseDamage = 1000 }.SendHit(Charlie_SC.instance, null, null);
    }

    /// <summary>The menu's way in: Play, Survival, Fight, with the first world's survival unlocked.</summary>
    static string Fight()
    {
        Play.Start("Main Menu");
        // Saved before the menu is used, so the unlock is part of the stored save.
        Player.SaveGame.MaxLevel = 10;
        Player.Save();
        // The arena's intro camera shows its first puppet for 2.5 s.
        return Play.Run("frames 30", "tap Play", "tap Survival", "tap Fight", "frames 90", "state", "screen");
    }

    [Fact]
    public void WavesThenDeathShowResultsRetryStartsOverQuitLeaves()
    {
        string s = Fight();
        Assert.Contains("scene Surv_Transylvania", s);
        Assert.Contains("GUI_Main Title \"Wave 1\"", s);
        // At most 8 rounds of killing all puppets and waiting 15 frames, stopping once Player.Wave
        // leaves 0, so a stuck wave fails the next assertion instead of looping.
        for (int i = 0; i < 8 && Player.Wave < 1; i++) { KillAll(); Play.Run("frames 15"); }
        Assert.Contains("GUI_Main Title \"Wave 2\"", Play.Run("screen"));

        HeroDies();
        s = Play.Run("frames 10", "state", "screen", "save");
        Assert.Contains("Game Game_SM SURVIVAL_RESUME", s);
        Assert.Contains("Survival_GUI Xs \"X1\n", s);
        Assert.Contains("Survival_GUI Values \"100\n", s);
        Assert.Contains("survival: points=", s);
        Assert.Contains("waves=1 wave=1,0,0", s);

        s = Play.Run("tap Retry", "frames 10", "state", "screen");
        Assert.Contains("Charlie Charlie_SM RUN", s);
        Assert.Contains("GUI_Main Title \"Wave 1\"", s);
        // Retry brings wave, frags, cuts and max combo back to zero for the new run.
        Assert.Equal(0, Player.Wave + Player.Frags + Player.Cuts + Player.MaxCombo);
        // The new run's waves come.
        Assert.Contains("(Clone) Puppet_SM", Play.Run("frames 60", "state"));

        HeroDies();
        s = Play.Run("frames 10", "tap Quit", "frames 10", "state", "save");
        Assert.Contains("MainMenu MainMenu_SM MAIN_MENU", s);
        // Quitting stores no waves, while the best wave from the first run stays recorded.
        Assert.Contains("waves=0 wave=1,0,0", s);
    }

    [Fact]
    public void SurvivalRepeatsItsLastWavesWithoutEnd()
    {
        Fight();
        WaveSpawner_SC arena = GameObject.Find("WaveSpawner").GetComponent<WaveSpawner_SC>();
        // One wave, fewer than the three it may repeat from.
        arena.WaveList = arena.WaveList.Take(1).ToArray();
        // A fixed seed makes the repeated waves the same on every run.
        Random.seed = 1;
        for (int i = 0; i < 40 && Player.Wave < 4; i++) { KillAll(); Play.Run("frames 15"); }
        Assert.Equal(4, Player.Wave);
        Assert.Contains("WaveSpawner WaveSpawner_SM ON", Play.Run("frames 45", "state"));
        Assert.Contains(Object.FindObjectsOfType(typeof(Puppet_SC)).Cast<Puppet_SC>(), p => !p.Properties.IsDead());
    }

    [Theory]
    // world, stored best score, stored best wave of the world, Play Games on -> total, best score, best wave
    [InlineData(0, 0, 2, true, 2090, 2090, 4)]
    [InlineData(1, 99999, 7, false, 10450, 99999, 7)]
    public void ScoreIsWavesFragsCutsComboTimesTheWorldAndRecordsOnlyRise(int world, int points, int wave, bool gc, int total, int best, int bestWave)
    {
        // For wave 4, 3 frags, 2 cuts and a combo of 5, world 0 totals 2090 and world 1 totals
        // 10450, five times as much. Records only rise: 2090 beats 0 and wave 4 beats 2, while the
        // stored 99999 and wave 7 stay.
        Play.Start(Scenes.Survival[world]);
        Play.Run("frames 5");
        Player.SaveGame.WorldSelected = world;
        Player.SurvivalSave.points = points;
        Player.SurvivalSave.wave[world] = wave;
        Player.Wave = 4;
        Player.Frags = 3;
        Player.Cuts = 2;
        Player.MaxCombo = 5;
        Player.GCEnable = gc;
        int sent = 0;
        // Success and failure both count as one submission, so the fact needs no answer from the
        // service, only that a score is sent when Play Games is on.
        System.Action<string, string> failed = (id, e) => sent++;
        System.Action<string, System.Collections.Generic.Dictionary<string, object>> ok = (id, r) => sent++;
        GPGManager.submitScoreFailedEvent += failed;
        GPGManager.submitScoreSucceededEvent += ok;
        string s = Play.Run("msg Game survDead", "screen");
        GPGManager.submitScoreFailedEvent -= failed;
        GPGManager.submitScoreSucceededEvent -= ok;

        Assert.Contains("Survival_GUI Total \"" + total + "\"", s);
        Assert.Equal(gc ? 1 : 0, sent);
        // Reloaded so the asserts read the stored records rather than the values in memory.
        Player.Load();
        Assert.Equal(best, Player.SurvivalSave.points);
        Assert.Equal(bestWave, Player.SurvivalSave.wave[world]);
        Assert.Equal(4, Player.SurvivalSave.waves);
    }

    [Fact]
    public void EndingPulsesAndGoesOnOnceAfterThreeSeconds()
    {
        Play.Start(Scenes.Ending);
        Play.Run("frames 30");
        WinEnding ending = GameObject.Find("WinEnding").GetComponent<WinEnding>();
        float pulse = Shader.GetGlobalFloat("_pulse");
        // Input in the first 30 frames leaves the scene in place but moves the shader pulse. After
        // 60 more frames, three seconds in all, pad A goes to the main menu and the component is
        // disabled.
        Assert.Contains("scene Ending", Play.Run("touch 100 100", "release", "pad A", "state"));
        Assert.NotEqual(pulse, Shader.GetGlobalFloat("_pulse"));
        Assert.Contains("scene Main Menu", Play.Run("frames 60", "pad A", "state"));
        Assert.False(ending.enabled);
    }
}
