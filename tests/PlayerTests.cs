/*
 * Checks Player's save and load and its achievement notifications directly, without starting a
 * scene. The constructor gives each test an empty save folder with Play Games off and loads a new
 * game, and Dispose deletes that folder. Tests change SaveGame and SurvivalSave in memory, write
 * them with Save and SaveSurvival, then load them back or count the unlock events sent to Play
 * Games.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class PlayerTests : IDisposable
{
    // Each test starts from an empty save folder, so Load gives a new game.
    public PlayerTests()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "PlayerTests_" + Guid.NewGuid().ToString("N"));
        // With GCEnable off, notifications are not sent to Play Games unless a test turns it on.
        Player.GCEnable = false;
        Player.Load();
    }

    public void Dispose()
    {
        // The delete is recursive, so it also removes any survival or achievement files that Save
        // wrote into the folder.
        if (Directory.Exists(Application.persistentDataPath)) Directory.Delete(Application.persistentDataPath, true);
    }

    [Fact]
    public void NewGameHasEveryWeaponNoMedalAndNoAchievement()
    {
        SAVEGAME save = Player.SaveGame;
        foreach (WeaponInfo[] infos in new[] { save.WeaponsInfo, save.GunsInfo, save.EnergyInfo, save.TrapsInfo })
        {
            Assert.All(infos, info => Assert.False(info.Possessed));
        }
        // 10 is the prize a level holds before any medal has been won.
        Assert.All(save.LevelsPrizes, prize => Assert.Equal(10, prize));
        Assert.Equal(0, save.MaxLevel);
        Assert.False(Player.HasWeapons());
        Assert.False(Player.HasTraps());
        Assert.DoesNotContain(true, Achievements.achievements);
        // LevelNames is zero-based, so index 29 names level 30.
        Assert.Equal("Level 30", Player.LevelNames[29]);
    }

    [Fact]
    public void SaveThenLoadGivesTheSameProgress()
    {
        Player.SaveGame.MaxLevel = 12;
        Player.SaveGame.Difficulty = DIFFICULTY.HARD;
        Player.SaveGame.LevelsPrizes[3] = 1;
        Player.SaveGame.GunsInfo[Game_SC.GUNS.SHOTGUN].Possessed = true;
        Player.SaveGame.GunsInfo[Game_SC.GUNS.SHOTGUN].Ammo = 30;
        Player.SurvivalSave.wave[1] = 7;
        // A boss kill's unlock, kept by Save alone (the path the results' Continue takes).
        Player.Notify_BossDefeated();
        Player.Save();
        Player.SaveSurvival();

        Player.Load();

        Assert.Equal(12, Player.SaveGame.MaxLevel);
        Assert.Equal(DIFFICULTY.HARD, Player.SaveGame.Difficulty);
        Assert.Equal(1, Player.SaveGame.LevelsPrizes[3]);
        // An index that was never touched keeps the new-game prize 10, so only the changed entry
        // was stored.
        Assert.Equal(10, Player.SaveGame.LevelsPrizes[4]);
        Assert.True(Player.SaveGame.GunsInfo[Game_SC.GUNS.SHOTGUN].Possessed);
        Assert.Equal(30f, Player.SaveGame.GunsInfo[Game_SC.GUNS.SHOTGUN].Ammo);
        Assert.Equal(7, Player.SurvivalSave.wave[1]);
        Assert.True(Achievements.achievements[(int)ACHIEVEMENTS.boss_1]);
    }

    [Fact]
    public void TenthBoxUnlocksBox1OnceAndSendsItOnce()
    {
        // The handler counts only success events for box_1's Play Games ID.
        string id = Achievements.GiD[(int)ACHIEVEMENTS.box_1];
        int sent = 0;
        Action<string, bool> count = (achievementId, newlyUnlocked) => { if (achievementId == id) sent++; };
        PlayGameServices.authenticate();
        Player.GCEnable = true;
        GPGManager.unlockAchievementSucceededEvent += count;
        try
        {
            // Nine boxes stay below the threshold and the tenth crosses it. The next twenty boxes
            // (30 in all) must not send box_1 again.
            for (int i = 0; i < 9; i++) Player.Notify_Box();
            Assert.False(Achievements.achievements[(int)ACHIEVEMENTS.box_1]);
            Player.Notify_Box();
            Assert.True(Achievements.achievements[(int)ACHIEVEMENTS.box_1]);
            Assert.False(Achievements.achievements[(int)ACHIEVEMENTS.box_2]);
            for (int i = 0; i < 20; i++) Player.Notify_Box();
            Assert.Equal(1, sent);
        }
        finally
        {
            // The event is static, so the handler is removed here or it would keep counting in
            // later tests.
            GPGManager.unlockAchievementSucceededEvent -= count;
            Player.GCEnable = false;
        }
    }
}
