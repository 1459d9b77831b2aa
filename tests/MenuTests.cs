/*
 * Drives the main menu scene with text commands through Play and checks the printed lines, which
 * name state-machine states, GUI elements and console events. Boot gives each test a fresh save
 * folder and can first write an edited save and survival save, then restarts the scene so the menu
 * starts up against them. Printed also captures Console.Out, which is where console events such as
 * the intro movie, OpenURL and Quit appear. Several tests then check what was saved by calling
 * Player.Load and reading SaveGame or the achievement array.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Putting this class in the "Engine" collection with SpawnerTests means xUnit never runs the two
/// classes side by side, because they share the static scene host and Player state.
/// </summary>
[Collection("Engine")]
public class MenuTests
{
    // Starts the menu on a fresh save, or on the save that edit makes (written, then booted again).
    static void Boot(Action<SAVEGAME> edit = null)
    {
        // Play.Start resets the run statics, points persistentDataPath at a new temp folder and
        // loads, so no save from an earlier test is seen.
        Play.Start("Main Menu");
        if (edit != null)
        {
            // The edit changes only the loaded objects in memory. Save and SaveSurvival write them
            // to disk, and Host.Start then restarts the scene in the same folder, so the menu's
            // start-up runs against the edited files.
            edit(Player.SaveGame);
            Player.Save();
            Player.SaveSurvival();
            Host.Start("Main Menu");
        }
        // Ten frames let the menu finish starting before the test sends its own commands.
        Play.Run("frames 10");
    }

    // What the commands print, with the console (debug logs, movies, URLs, quit) around them.
    static string Printed(params string[] commands)
    {
        // Run is evaluated before the writer is read, so all console text written during the
        // commands follows the host output. The finally block restores the real console even if a
        // command throws.
        TextWriter old = Console.Out;
        StringWriter w = new StringWriter();
        Console.SetOut(w);
        try { return Play.Run(commands) + w; }
        finally { Console.SetOut(old); }
    }

    [Fact]
    public void BootPlaysTheIntroOncePerRunStartsMusicAndShowsTheMenu()
    {
        // PlayedIntro is static and survives scene restarts, so clearing it is what makes this
        // start play the intro.
        MainMenu_SC.PlayedIntro = false;
        Play.Start("Main Menu");
        string s = Printed("frames 10", "state", "screen");
        Assert.Contains("PlayFullScreenMovie Intro.mp4", s);
        Assert.Contains("MainMenu MainMenu_SM MAIN_MENU", s);
        Assert.Contains("GUI_Menu Play", s);
        Assert.False(Player.GCEnable);
        Assert.Contains(GameObject.Find("Music").GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "MenuMusic");
        // Host.Start leaves PlayedIntro set, so a second start within the same run must not play
        // the movie again.
        Host.Start("Main Menu");
        Assert.DoesNotContain("PlayFullScreenMovie", Printed("frames 10"));
    }

    [Fact]
    public void MainMenuButtonsAndTheQuitDialog()
    {
        Boot();
        Assert.Contains("MainMenu_SM PLAY", Play.Run("tap Play", "state"));
        Assert.Contains("GUI_Menu Play", Play.Run("tap Back", "screen"));
        Assert.Contains("[Application] OpenURL", Printed("tap More"));
        // Escape on the main menu opens the confirm dialog in QUIT_GAME, and No returns to
        // MAIN_MENU.
        string s = Play.Run("key Escape", "state", "screen");
        Assert.Contains("MainMenu_SM QUIT_GAME", s);
        Assert.Contains("GUI_Confirm ConfirmText \"Quit?\"", s);
        Assert.Contains("MainMenu_SM MAIN_MENU", Play.Run("tap No", "state"));
        // With only keys, LeftArrow moves to the other choice and Return confirms it, which the
        // test expects to end in Application.Quit.
        Assert.Contains("[Application] Quit", Printed("key Escape", "key LeftArrow", "key Return"));
    }

    [Fact]
    public void AnUnlockedLevelIsSavedAndLoaded()
    {
        Boot();
        string s = Play.Run("tap Play", "tap Story", "screen");
        // On a fresh save (MaxLevel 0) only level 1 is open (state 0) and level 2 shows state 2.
        Assert.Contains("GUI_Levels 1 \"1\" frame=0 state=0", s);
        Assert.Contains("GUI_Levels 2 \"2\" frame=0 state=2", s);
        // CurrentLevel is set to 5 just before the tap. Reading 0 back from disk shows that
        // tapping level 1 stored its zero-based index and saved it.
        Player.SaveGame.CurrentLevel = 5;
        Assert.Contains("scene Level 1", Play.Run("tap 1", "frames 5", "state"));
        Player.Load();
        Assert.Equal(0, Player.SaveGame.CurrentLevel);
    }

    [Fact]
    public void SurvivalUnlocksAfterTheWorldsLastLevelAndFightsOnNormal()
    {
        // MaxLevel 10 opens the first world's survival. NewSurvival puts the New marker on Play,
        // and the wave and points values should appear on the first survival page.
        Boot(g => { g.MaxLevel = 10; g.NewSurvival = true; g.Difficulty = DIFFICULTY.HARD; Player.SurvivalSave.wave[0] = 7; Player.SurvivalSave.points = 1234; });
        Assert.Contains("GUI_Play New", Play.Run("tap Play", "screen"));
        string s = Play.Run("tap Survival", "screen");
        Assert.Contains("GUI_Survival Fight", s);
        Assert.Contains("GUI_Survival Wave \"7\"", s);
        Assert.Contains("GUI_Survival Score \"1234\"", s);
        Assert.DoesNotContain("GUI_Survival Locked", s);
        // The second world's survival needs level 20, so with MaxLevel 10 it shows Locked and no
        // Fight button.
        s = Play.Run("tap next", "screen");
        Assert.Contains("GUI_Survival Locked \"Beat level 20 to unlock\"", s);
        Assert.DoesNotContain("GUI_Survival Fight", s);
        // Visiting the survival screen clears the New marker, so the Play screen no longer shows
        // it after Escape.
        s = Play.Run("key Escape", "state", "screen");
        Assert.Contains("MainMenu_SM PLAY", s);
        Assert.DoesNotContain("GUI_Play New", s);
        // prev returns to the first world. Fight there loads Surv_Transylvania, and the save read
        // back has NORMAL in place of the HARD set above, with NewSurvival cleared.
        Assert.Contains("scene Surv_Transylvania", Play.Run("tap Survival", "tap prev", "tap Fight", "frames 5", "state"));
        Player.Load();
        Assert.Equal(DIFFICULTY.NORMAL, Player.SaveGame.Difficulty);
        Assert.False(Player.SaveGame.NewSurvival);
    }

    [Fact]
    public void AchievementsViewShowsTheUnlockedOnesAndClosesBack()
    {
        // The achievement is set inside the edit, so Save writes it along with the game. Of the
        // two entries checked, one shows state 0 and the other state 2.
        Boot(g => Achievements.achievements[(int)ACHIEVEMENTS.boss_1] = true);
        string s = Play.Run("tap Achievements", "state", "screen");
        Assert.Contains("MainMenu_SM SHOW_ACHIEVEMENTS", s);
        Assert.Contains("GUI_Achievements Achi39 \"\" frame=0 state=0", s);
        Assert.Contains("GUI_Achievements Achi40 \"\" frame=0 state=2", s);
        s = Play.Run("tap Close", "state", "screen");
        Assert.Contains("MainMenu_SM MAIN_MENU", s);
        Assert.Contains("GUI_Menu Achievements", s);
        Assert.DoesNotContain("GUI_Achievements", s);
    }

    [Fact]
    public void CreditsAndBack()
    {
        Boot();
        Assert.Contains("GUI_Credits Back", Play.Run("tap Credits", "screen"));
        // After "pad" with no button, B on the pad leaves the credits for MAIN_MENU.
        Assert.Contains("MainMenu_SM MAIN_MENU", Play.Run("pad", "pad B", "state"));
    }

    [Fact]
    public void ALevelRunsProgressAndAchievementsAreReadByTheNextRun()
    {
        Boot();
        // Ten Notify_Box calls earn the box achievement, as PlayerTests shows. Walking to Exit and
        // tapping Continue on the results then saves the level's progress.
        Play.Run("tap Play", "tap Story", "tap 1", "frames 20");
        for (int i = 0; i < 10; i++) Player.Notify_Box();
        Play.Run("walk Exit", "frames 60", "tap Continue", "frames 20", "key Escape", "tap Resume");
        // The in-memory save and achievements are replaced with empty ones before the restart, so
        // anything the menu shows afterwards must have been read from disk.
        Player.SaveGame = new SAVEGAME();
        Achievements.achievements = new bool[(int)ACHIEVEMENTS.ACHIEVEMENT_NUM];
        Host.Start("Main Menu");
        Assert.Contains("GUI_Achievements Achi12 \"\" frame=0 state=0", Play.Run("frames 10", "tap Achievements", "screen"));
        string s = Play.Run("tap Close", "tap Play", "tap Story", "screen");
        Assert.Contains("GUI_Levels 2 \"2\" frame=0 state=0", s);
        Assert.Contains("GUI_Levels Medal1 \"\" frame=2", s);
    }

    [Fact]
    public void PlayGamesSignInAndTheAchievementSync()
    {
        // The services side is signed in and already holds the dragon achievement before the menu
        // starts, while the local save does not.
        PlayGameServices.authenticate();
        PlayGameServices.unlockAchievement(Achievements.GiD[(int)ACHIEVEMENTS.dragon]);
        Boot();
        Assert.False(Player.GCEnable);
        GPGManager.authenticationSucceededEvent("player");
        Assert.True(Player.GCEnable);
        GPGManager.userSignedOutEvent();
        Assert.False(Player.GCEnable);
        // Reloading cloud data turns GCEnable back on and merges the remote dragon unlock into the
        // local array.
        GPGManager.reloadDataForKeySucceededEvent("key");
        Assert.True(Player.GCEnable);
        Assert.True(Achievements.achievements[(int)ACHIEVEMENTS.dragon]);
        // Clearing the flag in memory and then loading shows that the sync also wrote it to the
        // save file.
        Achievements.achievements[(int)ACHIEVEMENTS.dragon] = false;
        Player.Load();
        Assert.True(Achievements.achievements[(int)ACHIEVEMENTS.dragon]);
        // No assertion follows this event; the test only requires that handling it does not throw.
        GPGManager.licenseCheckFailedEvent();
    }

    [Fact]
    public void WorldsStopAtTheEndsOnTapsAndPadAndDifficultyWraps()
    {
        Boot();
        // In pad mode L1 at the first world does nothing, so prev is hidden there and only R1 is
        // offered.
        string s = Play.Run("pad", "pad A", "pad A", "pad L1", "screen");
        Assert.Contains("World \"Transylvania\"", s);
        Assert.DoesNotContain("GUI_Levels prev", s);
        Assert.Contains("GUI_Levels R1", s);
        // R1 goes to world 2, next goes to world 3 (Fantasy), and the second R1 stays put because
        // Fantasy is the last world. Buttons show 10*(world-1)+n, so Fantasy's first button is 21.
        s = Play.Run("pad R1", "tap next", "pad R1", "screen");
        Assert.Contains("World \"Fantasy\"", s);
        Assert.Contains("GUI_Back_Fantasy Background", s);
        Assert.DoesNotContain("GUI_Back_Trans", s);
        Assert.DoesNotContain("GUI_Levels next", s);
        Assert.Contains("GUI_Levels 1 \"21\"", s);
        Assert.Contains("World \"Far East\"", Play.Run("tap prev", "screen"));
        // Difficulty cycles Normal, Hard, Easy and back to Normal, both on taps and on pad Y.
        Assert.Contains("\"Hard\"", Play.Run("tap Difficulty", "screen"));
        Assert.Contains("\"Easy\"", Play.Run("pad Y", "screen"));
        Assert.Contains("\"Normal\"", Play.Run("tap Difficulty", "screen"));
        Assert.Contains("MainMenu_SM PLAY", Play.Run("pad B", "state"));
    }

    [Fact]
    public void LevelButtonsMedalsAndMarkersFollowTheSave()
    {
        // Prizes 0, 1 and 2 give medal frames 0, 1 and 2, and the fresh-game prize 10 gives no
        // medal. A difficulty of 2 on level 2 shows the CoP2 marker.
        Boot(g => { g.MaxLevel = 10; g.LevelsPrizes[0] = 0; g.LevelsPrizes[1] = 1; g.LevelsPrizes[2] = 2; g.LevelsDifficulty[1] = 2; });
        string s = Play.Run("tap Play", "tap Story", "screen");
        // Levels up to MaxLevel+1 are open. With MaxLevel 10 that is levels 1 to 11, so level 12
        // (the second button of world 2) shows state 2.
        Assert.Contains("GUI_Levels 10 \"\" frame=0 state=0", s);
        Assert.Contains("Medal1 \"\" frame=0", s);
        Assert.Contains("Medal2 \"\" frame=1", s);
        Assert.Contains("Medal3 \"\" frame=2", s);
        Assert.DoesNotContain("Medal4", s);
        Assert.Contains("CoP2", s);
        Assert.DoesNotContain("CoP1", s);
        s = Play.Run("tap next", "screen");
        Assert.Contains("GUI_Levels 1 \"11\" frame=0 state=0", s);
        Assert.Contains("GUI_Levels 2 \"12\" frame=0 state=2", s);
        Assert.DoesNotContain("Medal", s);
        // Tapping the closed level 12 stays in LEVELS, while world 2's first button loads Level
        // 11.
        Assert.Contains("MainMenu_SM LEVELS", Play.Run("tap 2", "state"));
        Assert.Contains("scene Level 11", Play.Run("tap 1", "frames 5", "state"));
    }

    [Fact]
    public void BackFromTheBossOpensTheLevelSelect()
    {
        // Play.Start does not reset this static. Setting it before boot makes the menu open
        // straight on level select, and the menu sets it back to 0 so a later start shows the main
        // menu.
        MainMenu_SC.menu = (int)MainMenu_SC.MENU_STATE.LEVEL_SELECT;
        Boot();
        string s = Play.Run("state", "screen");
        Assert.Contains("MainMenu_SM LEVELS", s);
        Assert.DoesNotContain("GUI_Menu", s);
        Assert.Equal(0, MainMenu_SC.menu);
    }

    [Fact]
    public void AnEmptySaveFileStartsANewGame()
    {
        Play.Start("Main Menu");
        // The empty file goes into the folder that Play.Start just made. MaxLevel 9 in memory is
        // replaced by a new game's 0 once the menu loads it, and the menu still reaches MAIN_MENU.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "savegame.json"), "");
        Player.SaveGame.MaxLevel = 9;
        Play.Run("frames 10");
        Assert.Equal(0, Player.SaveGame.MaxLevel);
        Assert.Contains("MainMenu_SM MAIN_MENU", Play.Run("state"));
    }

    [Fact]
    public void NotifyUnlocksEnemyAndWorldAchievements()
    {
        Boot();
        Player.Notify_EnemyType(PUPPET_TYPE.NINJA);
        Assert.True(Achievements.achievements[(int)ACHIEVEMENTS.ninja]);
        // Indices 10 to 19 are levels 11 to 20, the Far East world. Setting them all to prize 0
        // earns that world's gold, while Transylvania has only index 0 set and earns nothing.
        for (int i = 10; i < 20; i++) Player.SaveGame.LevelsPrizes[i] = 0;
        Player.SaveGame.LevelsPrizes[0] = 0;
        Player.Notify_GoldMedals();
        Assert.True(Achievements.achievements[(int)ACHIEVEMENTS.fareast_gold]);
        Assert.False(Achievements.achievements[(int)ACHIEVEMENTS.transylvania_gold]);
        // A max combo of 12 passes the combo_2 threshold but not the combo_3 one.
        Player.SaveGame.MaxCombo = 12;
        Player.Notify_MaxCombo();
        Assert.True(Achievements.achievements[(int)ACHIEVEMENTS.combo_2]);
        Assert.False(Achievements.achievements[(int)ACHIEVEMENTS.combo_3]);
    }
}
