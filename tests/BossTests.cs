/*
 * Plays the boss fight and the end of a level: each test loads a scene with Play.Start, drives it
 * with Play.Run text commands and reads the boss, the hero and Player.SaveGame through their
 * static instances. The long theory reaches a world's tenth level from the menu with saved
 * progress, then takes the boss from its descent through beam attack, freeze, air strike and leg
 * and body hits to its death, and follows Continue to the next scene and the save. The other tests
 * set boss fields or save values right after loading, then check the minion wave, the results
 * screen, medal and difficulty records, the survival badge and the command responses counted in
 * the level after a boss left mid-fight.
 */
using System.Linq;
using Drakkar;
using UnityEngine;
using Xunit;

/// <summary>
/// Sharing the xUnit collection "Engine" keeps these tests from running in parallel with the other
/// classes in it, which matters because they all share the static engine, Player.SaveGame and the
/// singleton instances.
/// </summary>
[Collection("Engine")]
public class BossTests
{
    /// <summary>
    /// Reads the state of whichever boss the loaded scene set as Ufo_SC.instance, so it is only
    /// meaningful after a level with a boss has loaded.
    /// </summary>
    static Ufo_SM.STATES State()
    {
        return (Ufo_SM.STATES)Ufo_SC.instance.current_state;
    }

    /// <summary>Saves the progress the menu reads, then opens the world's tenth level from the level select.</summary>
    static string FromLevelSelect(int world)
    {
        Play.Start("Main Menu");
        Player.SaveGame.WorldSelected = world;
        // World 0 saves 9 and the test then expects Level 10; world 2 saves 29 and expects Level
        // 30.
        Player.SaveGame.MaxLevel = world * 10 + 9;
        Player.Save();
        return Play.Run("frames 30", "tap Play", "tap Story", "tap 10", "frames 30", "state");
    }

    // The hero steps in on the floor beside the target (x from it) and swings at it twice.
    static void Swing(Transform target, float from)
    {
        // With a negative `from` he stands on the boss's -x side, so the brief push of the stick
        // to +x turns him toward the target before the two X presses.
        Charlie_SC.instance.transform.position = new Vector3(target.position.x + from, 0, target.position.z);
        Play.Run("pad stick 1 0", "pad stick 0 0", "pad X", "pad X", "frames 20");
    }

    /// <summary>
    /// Row 0 ends in the main menu's level select with World=1 saved; row 2 ends in the Ending
    /// scene with World=2 saved, so `shown` repeats the scene there.
    /// </summary>
    [Theory]
    [InlineData(0, "scene Main Menu", "MainMenu_SM LEVELS", "World=1")]
    [InlineData(2, "scene Ending", "scene Ending", "World=2")]
    public void BossRisesBeamsIsFrozenStruckAndCutDownAndEndsTheWorld(int world, string scene, string shown, string worldSaved)
    {
        // world * 10 + 10 gives Level 10 for world 0 and Level 30 for world 2.
        Assert.Contains("scene Level " + (world * 10 + 10), FromLevelSelect(world));
        Ufo_SC ufo = Ufo_SC.instance;
        Charlie_SC hero = Charlie_SC.instance;
        DrakkarJoypad.Controls_Shown = true;
        Play.Run("pad", "walk KATANA", "frames 20");
        Assert.Contains("Ufo Ufo_SM INIT", Play.Run("state"));
        // Before "on" the boss waits at height 20; after 100 frames it must be at 2.5 to two
        // decimal places, the third argument being xUnit's precision.
        Assert.Equal(20f, ufo.transform.position.y);

        Play.Run("msg Ufo on", "frames 100");
        Assert.Equal(2.5f, ufo.transform.position.y, 2);
        Assert.Equal(Ufo_SM.STATES.APROACHING, State());

        // Within its reach its beam finds the hero; out of it, it chases him.
        hero.transform.position = ufo.transform.position + new Vector3(-6, -2.5f, 0);
        // Polls every 5 frames, up to 300, and stops as soon as the hero's energy leaves 100,
        // which is the sign that the beam hit.
        for (int i = 0; i < 60 && Play.Energy(hero.Properties) == 100f; i++) Play.Run("frames 5");
        Assert.Equal(Ufo_SM.STATES.ATTACK, State());
        // 18 units off in all; this loop waits up to 300 frames for APROACHING and stops early
        // once it is seen.
        hero.transform.position += new Vector3(-12, 0, 0);
        for (int i = 0; i < 60 && State() != Ufo_SM.STATES.APROACHING; i++) Play.Run("frames 5");

        // The arena's freeze stops it where it is; its air strike hits the legs.
        Play.Run("walk FREEZE", "msg Charlie SetTrap");
        // Checked with no frame run after SetTrap, so the freeze takes hold within the message
        // itself.
        Assert.Equal(Ufo_SM.STATES.FROZEN, State());
        Vector3 at = ufo.transform.position;
        Play.Run("walk AIRSTRIKE", "msg Charlie SetTrap", "frames 60");
        // After 60 frames of the air strike it may have moved less than 0.1 units from where the
        // freeze caught it.
        Assert.True(Vector3.Distance(at, ufo.transform.position) < 0.1f);
        // Passes if at least one leg is gone or under 60 energy.
        Assert.Contains(ufo.LegsController, l => !l.gameObject.activeSelf || Play.Energy(l.Properties) < 60f);
        // The blade reaches the legs, standing on the floor, then the body.
        foreach (GameObject leg in ufo.Legs)
            for (int i = 0; i < 6 && leg.activeSelf; i++) Swing(leg.transform, -1f);
        Assert.All(ufo.Legs, l => Assert.False(l.activeSelf));
        Assert.Equal(10, ufo.gameObject.layer);

        // The body takes hits one second after the third leg.
        Play.Run("frames 40");
        // Up to 12 swings from 3.5 units to its -x side, stopping once it is DEAD.
        for (int i = 0; i < 12 && State() != Ufo_SM.STATES.DEAD; i++) Swing(ufo.transform, -3.5f);
        Assert.Equal(Ufo_SM.STATES.DEAD, State());
        Assert.Contains("Ufo Ufo_SM OUTRO", Play.Run("frames 40", "state"));
        Assert.Contains("GUI_Results Continue", Play.Run("frames 120", "screen"));
        // The world is saved while the results screen is still up, before Continue is tapped.
        Assert.Contains(worldSaved, Play.Run("save"));

        // Continue raises MaxLevel from world * 10 + 9 to world * 10 + 10 and sets the survival
        // badge.
        string s = Play.Run("tap Continue", "frames 30", "state", "save");
        Assert.Contains(scene, s);
        Assert.Contains(shown, s);
        Assert.Contains("MaxLevel=" + (world * 10 + 10), s);
        Assert.Contains("NewSurvival=True", s);
    }

    [Theory]
    [InlineData(2)]
    [InlineData(3)]
    public void MinionWaveEndsAndTheShieldDrops(int perWave)
    {
        Play.Start("Level 10");
        Ufo_SC ufo = GameObject.Find("Ufo").GetComponent<Ufo_SC>();
        // No attack cycles, so the boss goes straight on to the minion wave.
        ufo.AttackCycles = 0;
        ufo.SpawnPerWave = perWave;
        Play.Run("frames 10", "msg Ufo on");
        bool ended = false;
        // Polls every 10 frames, up to 400, until SPAWN_END; during every SPAWN sample the shield
        // must be up.
        for (int i = 0; i < 40 && !ended; i++)
        {
            Play.Run("frames 10");
            ended = State() == Ufo_SM.STATES.SPAWN_END;
            // The next idle stays an idle.
            if (ended) ufo.AttackCycles = 2;
            if (State() == Ufo_SM.STATES.SPAWN) Assert.True(ufo.Shield.activeSelf);
        }
        Assert.True(ended);
        // Exactly perWave puppets named with "(Clone)" must exist after the wave, 2 or 3 by the
        // data rows.
        Assert.Equal(perWave, Object.FindObjectsOfType(typeof(Puppet_SC)).Count(p => ((Component)p).gameObject.name.EndsWith("(Clone)")));
        // 40 frames after the wave the shield is down and the boss has left all three spawn
        // states.
        Play.Run("frames 40");
        Assert.False(ufo.Shield.activeSelf);
        Assert.DoesNotContain(State(), new[] { Ufo_SM.STATES.PRE_SPAWN, Ufo_SM.STATES.SPAWN, Ufo_SM.STATES.SPAWN_END });
    }

    [Fact]
    public void ResultsRestartAsksAndReloadsContinueUnlocksTheNextLevel()
    {
        Play.Start("Main Menu");
        // Three coins picked up out of five, then the exit.
        Play.Run("frames 30", "tap Play", "tap Story", "tap 1", "frames 30", "walk COIN", "walk COIN", "walk COIN", "walk Exit", "frames 30");
        string s = Play.Run("screen");
        Assert.Contains("GUI_Results Monete \"3/5\"", s);
        Assert.Contains("GUI_Results Medaglia \"\" frame=1", s);

        // Restart first asks for confirmation; No returns to the results panel without reloading.
        Assert.Contains("GUI_Confirm ConfirmText \"Restart?\"", Play.Run("tap Restart", "screen"));
        Assert.Contains("GUI_Results Resume_SM SHOW", Play.Run("tap No", "state"));
        s = Play.Run("tap Restart", "tap Yes", "frames 10", "state", "screen");
        Assert.Contains("scene Level 1", s);
        // After Restart and Yes the level reloads with its coin count back at 0/5.
        Assert.Contains("GUI_Main CoinsTarget \"0/5\"", s);

        // No coins this time: bronze is shown, the silver stays.
        Assert.Contains("Medaglia \"\" frame=2", Play.Run("walk Exit", "frames 30", "screen"));
        // Continue loads Level 2 and saves the progress checked below.
        s = Play.Run("tap Continue", "frames 10", "state", "save");
        Assert.Contains("scene Level 2", s);
        Assert.Contains("MaxLevel=1 CurrentLevel=1", s);
        Assert.Contains("Prizes=1,10", s);
    }

    /// <summary>
    /// Traced from the rows: 0 coins gives prize 2, 3 coins prize 1 and 5 coins prize 0, a lower
    /// prize replacing a higher one; NORMAL records 1 and HARD 2 while EASY keeps the record held,
    /// so the record of 2 in row two stays after an EASY run.
    /// </summary>
    [Theory]
    // prize held, coins, difficulty played, record held -> prize, record
    [InlineData(10, 0, DIFFICULTY.NORMAL, 0, 2, 1)]
    [InlineData(1, 0, DIFFICULTY.EASY, 2, 1, 2)]
    [InlineData(2, 3, DIFFICULTY.HARD, 1, 1, 2)]
    [InlineData(1, 5, DIFFICULTY.EASY, 0, 0, 0)]
    public void MedalOnlyImprovesDifficultyRecordOnlyRises(byte prize, int coins, DIFFICULTY played, byte record, byte newPrize, byte newRecord)
    {
        Play.Start("Level 1");
        Play.Run("frames 10");
        // Index 0 is the entry of Level 1, the scene loaded; the values are set after the first 10
        // frames and before the exit is reached.
        Player.SaveGame.LevelsPrizes[0] = prize;
        Player.SaveGame.Coins = coins;
        Player.SaveGame.Difficulty = played;
        Player.SaveGame.LevelsDifficulty[0] = record;
        Play.Run("walk Exit", "frames 30");
        Assert.Equal(newPrize, Player.SaveGame.LevelsPrizes[0]);
        Assert.Equal(newRecord, Player.SaveGame.LevelsDifficulty[0]);
    }

    /// <summary>
    /// With CurrentLevel 9 on Level 10 and MaxLevel 9, Continue raises MaxLevel to 10 and sets the
    /// badge; with MaxLevel 12 it stays 12 and no badge is set.
    /// </summary>
    [Theory]
    [InlineData(9, true, 10)]
    [InlineData(12, false, 12)]
    public void SurvivalBadgeOnlyOnFirstReachingTheWorldsEnd(int maxLevel, bool badge, int newMax)
    {
        Play.Start("Level 10");
        Player.SaveGame.CurrentLevel = 9;
        Player.SaveGame.MaxLevel = maxLevel;
        Play.Run("frames 10", "walk Exit", "frames 30", "tap Continue", "frames 5");
        Assert.Equal(badge, Player.SaveGame.NewSurvival);
        Assert.Equal(newMax, Player.SaveGame.MaxLevel);
    }

    [Fact]
    public void ABossLeftUnfinishedAnswersNoCommandOfTheNextLevel()
    {
        Play.Start("Level 10");
        // The boss is switched on and fought for 200 frames, then left unbeaten when Level 11
        // loads.
        Play.Run("frames 10", "msg Ufo on", "frames 200");
        Application.LoadLevel("Level 11");
        Play.Run("frames 10");
        // Reset to zero just before the count, so only the responses from the new level's
        // CountTargetables call are counted; exactly 2 are expected.
        Player.CommandResponses = 0;
        Player.CountTargetables();
        Assert.Equal(2, Player.CommandResponses);
    }
}
