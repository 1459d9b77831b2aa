using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The player across scenes: the save game, the survival record and the achievements (files under
/// Application.persistentDataPath), the counters of the current run, the commands that every
/// enemy answers, and the Play Games calls.
/// </summary>
public static class Player
{
    public enum CombatNotificationsType
    {
        /// <summary>
        /// Set as the count when the boss engages: large, so minions leaving combat never bring
        /// the count to zero while it fights.
        /// </summary>
        BOSS = 100
    }

    const string SaveFile = "savegame.json";
    const string SurvivalFile = "survival.json";
    const string AchievementsFile = "achievements.json";
    const string SurvivalLeaderboard = "leaderboard_survival";

    static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

    public static SAVEGAME SaveGame = NewGame();

    public static SURVIVALSAVE SurvivalSave = new SURVIVALSAVE();

    /// <summary>
    /// Scene of each story level by global index (world * 10 + level).
    /// </summary>
    public static readonly string[] LevelNames = Enumerable.Range(1, 30).Select(i => "Level " + i).ToArray();

    public static GAMEMODE GameMode;

    /// <summary>
    /// Survival run: waves passed (zero-based), frags, cuts and best combo of this run.
    /// </summary>
    public static int Wave, Frags, Cuts, MaxCombo;

    public static WaveSpawner_SC CurrentSpawner;

    public static int CombatNotifications;

    public static int CommandResponses;

    public static bool ActiveInstant;

    public static bool InCombat;

    public static int CurrentTrapsNum;

    /// <summary>
    /// Every enemy adds its handler; a trap invokes them. FreezeCommand is invoked without a null
    /// check, so it starts as a no-op.
    /// </summary>
    public static Action FreezeCommand = () => { };

    public static Action CountTargetables;

    public static Action AirStrikeCommand;

    /// <summary>
    /// True while Play Games calls should be made (set by GPGSEventListener).
    /// </summary>
    public static bool GCEnable;

    /// <summary>
    /// Play Games id to achievement index; built by GPGSEventListener on the first sync.
    /// </summary>
    public static Dictionary<string, int> GiDConv;

    static SAVEGAME NewGame()
    {
        SAVEGAME save = new SAVEGAME();
        foreach (WeaponInfo[] infos in new[] { save.WeaponsInfo, save.GunsInfo, save.EnergyInfo, save.TrapsInfo })
        {
            for (int i = 0; i < infos.Length; i++) infos[i] = new WeaponInfo();
        }
        // Negative slots hold nothing.
        Array.Fill(save.WeaponSlots, -1);
        Array.Fill(save.TrapSlots, -1);
        // 10 is "no medal yet" (0 gold, 1 silver, 2 bronze).
        Array.Fill(save.LevelsPrizes, (byte)10);
        save.EnemyTypes = new bool[Enum.GetValues<PUPPET_TYPE>().Length];
        return save;
    }

    /// <summary>
    /// Reads the save game, the survival record and the achievements; a missing file gives a new
    /// game's values.
    /// </summary>
    public static void Load()
    {
        SaveGame = Read(SaveFile, NewGame());
        SurvivalSave = Read(SurvivalFile, new SURVIVALSAVE());
        Achievements.achievements = Read(AchievementsFile, new bool[(int)ACHIEVEMENTS.ACHIEVEMENT_NUM]);
    }

    public static void Save()
    {
        Write(SaveFile, SaveGame);
        SaveAchievements();
    }

    public static void SaveSurvival()
    {
        Write(SurvivalFile, SurvivalSave);
    }

    public static void SaveAchievements()
    {
        Write(AchievementsFile, Achievements.achievements);
    }

    static T Read<T>(string file, T fresh)
    {
        string path = Path.Combine(Application.persistentDataPath, file);
        // An empty file (a write cut short) counts as none.
        string text = File.Exists(path) ? File.ReadAllText(path) : "";
        return text.Trim().Length > 0 ? JsonSerializer.Deserialize<T>(text, json) : fresh;
    }

    static void Write<T>(string file, T data)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(Path.Combine(Application.persistentDataPath, file), JsonSerializer.Serialize(data, json));
    }

    public static void GCSendScore(int score)
    {
        if (GCEnable) PlayGameServices.submitScore(SurvivalLeaderboard, score);
    }

    public static bool HasWeapons()
    {
        return SaveGame.WeaponSlots.Any(slot => slot >= 0);
    }

    public static bool HasTraps()
    {
        return SaveGame.TrapSlots.Any(slot => slot >= 0);
    }

    public static void ResetSurvivalValues()
    {
        Wave = 0;
        Frags = 0;
        Cuts = 0;
        MaxCombo = 0;
    }

    // Each counter unlocks its tiers at these totals (MaxCombo: the best combo ever).
    public static void Notify_Kill()
    {
        Tiers(++SaveGame.kills, ACHIEVEMENTS.kill_1, 10, 100, 500, 1000, 5000);
    }

    public static void Notify_Cut()
    {
        Cuts++;
        Tiers(++SaveGame.cuts, ACHIEVEMENTS.cuts_1, 10, 100, 500, 1000);
    }

    public static void Notify_Frag()
    {
        Frags++;
        Tiers(++SaveGame.fragged, ACHIEVEMENTS.frag_1, 10, 100, 500, 1000);
    }

    public static void Notify_Box()
    {
        Tiers(++SaveGame.boxBreak, ACHIEVEMENTS.box_1, 10, 50, 200);
    }

    public static void Notify_Heart()
    {
        Tiers(++SaveGame.heartsCollected, ACHIEVEMENTS.hearts_1, 10, 50, 200);
    }

    public static void Notify_Jump()
    {
        Tiers(++SaveGame.jumps, ACHIEVEMENTS.jump_1, 10, 50, 200);
    }

    public static void Notify_JumpAttack()
    {
        Tiers(++SaveGame.jumpAttack, ACHIEVEMENTS.jumpAttack_1, 10, 50, 200);
    }

    public static void Notify_Fall()
    {
        Tiers(++SaveGame.falls, ACHIEVEMENTS.fall_1, 10, 50, 200);
    }

    public static void Notify_Death()
    {
        Tiers(++SaveGame.deaths, ACHIEVEMENTS.death_1, 10, 50, 200);
    }

    public static void Notify_Gear()
    {
        // A story level holds one gear: the tiers fall within the 30 levels.
        Tiers(++SaveGame.gearsSlotted, ACHIEVEMENTS.gear_1, 5, 15, 30);
    }

    public static void Notify_Coin()
    {
        SaveGame.coinsCollected++;
    }

    public static void Notify_MaxCombo()
    {
        Tiers(SaveGame.MaxCombo, ACHIEVEMENTS.combo_1, 5, 10, 20, 30, 50);
    }

    public static void Notify_BossDefeated()
    {
        Tiers(++SaveGame.bossesDefeated, ACHIEVEMENTS.boss_1, 1, 2, 3);
    }

    /// <summary>
    /// The first kill of each enemy type unlocks its achievement.
    /// </summary>
    public static void Notify_EnemyType(PUPPET_TYPE type)
    {
        SaveGame.EnemyTypes[(int)type] = true;
        Unlock(ACHIEVEMENTS.werewolf + (int)type);
    }

    /// <summary>
    /// A world's *_diff achievement: all its ten levels completed on HARD.
    /// </summary>
    public static void Notify_Difficulty()
    {
        WorldsAll(SaveGame.LevelsDifficulty, (byte)DIFFICULTY.HARD, ACHIEVEMENTS.transylvania_diff);
    }

    /// <summary>
    /// A world's *_gold achievement: a gold medal (0) on all its ten levels.
    /// </summary>
    public static void Notify_GoldMedals()
    {
        WorldsAll(SaveGame.LevelsPrizes, 0, ACHIEVEMENTS.transylvania_gold);
    }

    static void Tiers(int count, ACHIEVEMENTS first, params int[] limits)
    {
        for (int i = 0; i < limits.Length && count >= limits[i]; i++) Unlock(first + i);
    }

    static void WorldsAll(byte[] levels, byte value, ACHIEVEMENTS first)
    {
        for (int world = 0; world < 3; world++)
        {
            if (levels.Skip(world * 10).Take(10).All(v => v == value)) Unlock(first + world);
        }
    }

    // An achievement is unlocked once; Play Games hears of it then, when its calls are on.
    static void Unlock(ACHIEVEMENTS achievement)
    {
        int i = (int)achievement;
        if (Achievements.achievements[i]) return;
        Achievements.achievements[i] = true;
        if (GCEnable) PlayGameServices.unlockAchievement(Achievements.GiD[i]);
    }
}
