/*
 * Covers the HUD, pickups, drawers, combo counter, pause flow and controller screens of story
 * levels, all driven through Play.Run scripts. Level loads a scene and runs 10 frames before a
 * test acts. The static properties give short access to the hero, its energy, a sprite of the main
 * GUI, the music source, the trap drawer control and save-game trap data. Results are read from
 * the "state" and "screen" dumps, the save game, DrakkarTime.Pause and Music.volume.
 */
using Drakkar;
using UnityEngine;
using Xunit;

/// <summary>In a story level: HUD, pickups, drawers, combo, pause, application pause, controllers.</summary>
[Collection("Engine")]
public class LevelTests
{
    static Charlie_SC Hero { get { return Charlie_SC.instance; } }
    /// <summary>
    /// Energy reads and writes the hero's Properties through the Play helpers.
    /// </summary>
    static float Energy { set { Play.SetEnergy(Hero.Properties, value); } get { return Play.Energy(Hero.Properties); } }
    static Drakkar.Sprite Hud(string name) { return D_DrakkarGUI.MainGUI.GetSprite(name); }
    static AudioSource Music { get { return GameObject.Find("Music").GetComponent<AudioSource>(); } }
    static GUIDrawerControl Traps { get { return Play.Field<GUIDrawerControl>(Hero, "TrapGUIControl"); } }
    static WeaponInfo Trap(TRAPS t) { return Player.SaveGame.TrapsInfo[(int)t]; }
    /// <summary>
    /// Both index by the TRAPS value: Trap gives the save-game ammo state, DefaultAmmo the hero's
    /// trap definition.
    /// </summary>
    static int DefaultAmmo(TRAPS t) { return Hero.Weapons.Traps[(int)t].DefaultAmmo; }

    // The trap drawer's centre (GUI -1.55,-0.88 on 1280x720) and an upward drag from it.
    static readonly string[] OpenTrapDrawer = { "touch 82 43", "drag 82 90", "frames 20", "release" };

    static void Level(string scene = "Level 1")
    {
        Play.Start(scene);
        Play.Run("frames 10");
    }

    [Fact]
    public void HudShowsTitleCoinsEnergyKeyAndCombatMusic()
    {
        Level("Level 14");
        // The title differs by level: Level 14 shows Far East 4/10, Level 1 Transylvania 1/10.
        Assert.Contains("Title \"Far East 4/10\"", Play.Run("screen"));
        Level();
        Assert.Contains("Title \"Transylvania 1/10\"", Play.Run("screen"));
        string s = Play.Run("walk COIN", "walk KEY", "screen");
        Assert.Contains("CoinsTarget \"1/5\"", s);
        Assert.Contains("GUI_Main Key ", s);
        Assert.Equal("TransylvaniaCombat", Music.clip.name); // the sentry noticed the hero

        // Both puppets die to 1000 blunt damage; combat music is still on 60 frames later and off
        // after 30 more.
        foreach (string p in new[] { "WEREWOLF", "FRANKIE" })
        {
            Puppet_SC puppet = GameObject.Find(p).GetComponent<Puppet_SC>();
            puppet.Params.F1 = 1000;
            puppet.Params.P1 = (int)DAMAGE_TYPE.BLUNT;
            puppet.Get_Msg("hit");
        }
        Play.Run("frames 60");
        Assert.Equal("TransylvaniaCombat", Music.clip.name);
        Energy = 40;
        Play.Run("frames 2");
        // At energy 40 the bar turns red within 2 frames; 60 frames after combat ends its scale is
        // 0.4, that is 40 of 100, and the red has faded below 0.55.
        Assert.True(Hud("EnergyBar").color.r > 0.9f && Hud("EnergyBar").color.g < 0.1f);
        Play.Run("frames 28");
        Assert.Equal("TransylvaniaMusic", Music.clip.name);
        Assert.False(Player.InCombat);
        Play.Run("frames 60");
        Assert.InRange(Hud("EnergyBar").Scale.x, 0.39f, 0.41f);
        Assert.True(Hud("EnergyBar").color.r < 0.55f);
        Assert.DoesNotContain("Title", Play.Run("frames 60", "screen"));
    }

    [Fact]
    public void PickupsCountHealFillSlotsAndHoldTheKey()
    {
        Level();
        Energy = 70;
        string s = Play.Run("walk COIN", "walk COIN", "walk HEALTH", "walk BASEBALL_BAT", "screen");
        Assert.Equal(2, Player.SaveGame.Coins);
        // 70 energy plus one heart ends at the full 100.
        Assert.Equal(100, Energy);
        Assert.Contains("WeaponNotify \"Baseball Bat\"", s);
        Assert.Equal(Game_SC.WEAPONS.BASEBALLBAT, Player.SaveGame.WeaponSlots[TYPES.CUT]);

        Play.Run("msg Game Add_Pistol");
        Assert.Contains("SelectedWeapon \"30\" frame=8", Play.Run("screen"));
        Player.SaveGame.GunsInfo[Game_SC.GUNS.PISTOL].Ammo = 3;
        Play.Run("msg Game Gun++");
        // Gun++ sets the pistol back to 30 rather than adding: 3 becomes 30, not 33.
        Assert.Equal(30, (int)Player.SaveGame.GunsInfo[Game_SC.GUNS.PISTOL].Ammo);

        Play.Run("msg Game Leghold++", "msg Game Leghold++", "msg Game AirStrike++", "msg Game AirStrike++");
        // Two leghold pickups give twice the default ammo, while two air strikes leave just its
        // default.
        Assert.Equal(2 * DefaultAmmo(TRAPS.Leghold), (int)Trap(TRAPS.Leghold).Ammo);
        Assert.Equal(DefaultAmmo(TRAPS.AirStrike), (int)Trap(TRAPS.AirStrike).Ammo);
        Assert.Contains("WeaponNotify \"Air Strike\"", Play.Run("screen"));

        Play.Run("walk KEY");
        Assert.Equal("KEY", Play.Field<string>(Hero, "CurrentKey"));
    }

    [Fact]
    public void RefillWithNoGunIsIgnoredAndTrapsShareTheirSlots()
    {
        Level();
        Play.Run("msg Game Gun++", "msg Game Energy++");
        // Gun++ with no gun owned gives no ammo to any gun.
        Assert.All(Player.SaveGame.GunsInfo, g => Assert.Equal(0, (int)g.Ammo));

        // Slot 0: leghold, mine, vampire bomb; slot 1: saw, laser; slot 2: freeze, air strike.
        Play.Run("msg Game Leghold++", "msg Game Mine++", "msg Game Laser++", "msg Game Freeze++");
        // Each slot keeps the last trap picked for it: Mine takes slot 0 from Leghold.
        Assert.Equal(new[] { (int)TRAPS.Mine, (int)TRAPS.Laser, (int)TRAPS.Freeze }, Player.SaveGame.TrapSlots);
        // The drawer holds the save's own WeaponInfo objects, and the leghold keeps its ammo after
        // losing the slot.
        Assert.Same(Trap(TRAPS.Mine), Play.Field<WeaponInfo[]>(Traps, "ammos")[0]);
        Assert.Equal(DefaultAmmo(TRAPS.Leghold), (int)Trap(TRAPS.Leghold).Ammo);
        Play.Run("msg Game Vamp++", "msg Game Saw++", "msg Game AirStrike++");
        Assert.Equal(new[] { (int)TRAPS.VampireBomb, (int)TRAPS.Saw, (int)TRAPS.AirStrike }, Player.SaveGame.TrapSlots);
        Assert.Equal(Hero.Weapons.Traps[(int)TRAPS.AirStrike].SpriteFrame, Play.Field<int[]>(Hero, "trapsFrame")[2]);
        Assert.Equal(3, Play.Field<int>(Traps, "ItemsNumber"));
        Assert.Equal(2, Play.Field<int[]>(Traps, "selectionOrder")[0]); // the last pickup is in front
    }

    [Fact]
    public void TrapDrawerOpensPausedPicksToTheFrontAndDropsOnClick()
    {
        Level();
        Play.Run("msg Game Leghold++", "msg Game Saw++");
        // Opening the trap drawer pauses time but leaves the game state machine in RUN.
        Play.Run(OpenTrapDrawer);
        Assert.True(Play.Field<bool>(Traps, "Open"));
        Assert.True(DrakkarTime.Pause);
        Assert.Contains("Game Game_SM RUN", Play.Run("state"));

        // Picking the first entry closes the drawer, resumes time and moves slot 0, the leghold,
        // to the front.
        Play.Run("tap SelectedTrap1", "frames 10");
        Assert.False(Play.Field<bool>(Traps, "Open"));
        Assert.False(DrakkarTime.Pause);
        Assert.Equal(0, Play.Field<int[]>(Traps, "selectionOrder")[0]);
        Assert.Contains("SelectedTrap \"3\" frame=32", Play.Run("screen"));

        Play.Run("tap TrapDrawer", "frames 10");
        // Tapping the closed drawer places one leghold, using one of its ammo.
        Assert.Equal(DefaultAmmo(TRAPS.Leghold) - 1, (int)Trap(TRAPS.Leghold).Ammo);
    }

    [Fact]
    public void WeaponDrawerPickSendsSetWeaponWithTheSlot()
    {
        Level();
        Play.Run("msg Game Add_Bat", "msg Game Add_Pistol");
        GUIDrawerControl weapons = Play.Field<GUIDrawerControl>(Hero, "WeaponGUIControl");
        Assert.Equal(WeaponType.GUN, Play.Field<WeaponType>(Hero.Weapons, "CurrentWeaponType"));
        weapons.CanBeOpened = true; // the hero keeps this drawer shut; opened here to reach its pick
        // The weapon drawer mirrors the trap drawer: 1198 is 1280 minus 82; picking slot 0 makes
        // the cut weapon current.
        Play.Run("touch 1198 43", "drag 1198 90", "frames 20", "release", "tap SelectedWeapon1", "frames 10");
        Assert.Equal(0, Play.Field<int[]>(weapons, "selectionOrder")[0]);
        Assert.Equal(WeaponType.CUT, Play.Field<WeaponType>(Hero.Weapons, "CurrentWeaponType"));
    }

    [Fact]
    public void HitsCountAComboAndANewRecordIsSaved()
    {
        Level();
        // Five hits in one script show x5, store 5 as the record and unlock the first combo
        // achievement; 40 frames later the combo is off screen.
        string s = Play.Run("msg WEREWOLF hit", "msg WEREWOLF hit", "msg WEREWOLF hit", "msg WEREWOLF hit", "msg WEREWOLF hit", "screen");
        Assert.Contains("Combo \"x5\"", s);
        Assert.Equal(5, Player.SaveGame.MaxCombo);
        Assert.True(Achievements.achievements[(int)ACHIEVEMENTS.combo_1]);
        Assert.DoesNotContain("Combo", Play.Run("frames 40", "screen"));
    }

    [Fact]
    public void ComboCountsOnlyHitsWithinTwoSeconds()
    {
        Level();
        Play.Run("msg WEREWOLF hit", "frames 54", "msg WEREWOLF hit"); // 1.9 s apart
        Assert.Equal(2, Play.Field<int>(Game_SC.instance, "currentCombo"));
        Play.Run("frames 63", "msg WEREWOLF hit"); // 2.2 s apart: starts over, not shown
        Assert.Equal(1, Play.Field<int>(Game_SC.instance, "currentCombo"));
        // A combo of 1 is not shown; the next hit shows x2.
        Assert.False(Hud("Combo").enable);
        Play.Run("msg WEREWOLF hit");
        Assert.Equal("x2", Hud("Combo").Text);
        Assert.Equal(2, Player.SaveGame.MaxCombo); // no lower record over a higher one
        Player.SaveGame.MaxCombo = 9;
        Play.Run("msg WEREWOLF hit");
        Assert.Equal(9, Player.SaveGame.MaxCombo);
    }

    [Fact]
    public void PauseMenuResumesShowsAchievementsRestartsAndQuits()
    {
        Level();
        // The pause button opens the pause menu, pauses time and lowers the music to 0.3; Resume
        // puts both back.
        Assert.Contains("Pause_GUI Resume", Play.Run("tap Pause", "screen"));
        Assert.True(DrakkarTime.Pause);
        Assert.Equal(0.3f, Music.volume);
        Assert.Contains("Game Game_SM RUN", Play.Run("tap Resume", "state"));
        Assert.False(DrakkarTime.Pause);
        Assert.Equal(1f, Music.volume);

        // Escape also opens the pause menu; Achie leads to the achievements, Close back to pause,
        // and Restart answered No stays paused.
        Assert.Contains("Game Game_SM SHOW_ACHIEVEMENTS", Play.Run("key Escape", "tap Achie", "state"));
        Assert.Contains("Game Game_SM PAUSE", Play.Run("tap Close", "state"));
        Assert.Contains("Game Game_SM PAUSE", Play.Run("tap Restart", "tap No", "state"));
        Play.Run("walk COIN");
        // The coin taken before restarting shows the level was reloaded: coins back to 0/5, the
        // title shown again, time running.
        string s = Play.Run("tap Restart", "tap Yes", "frames 5", "state", "screen");
        Assert.Contains("Game Game_SM RUN", s);
        Assert.Contains("CoinsTarget \"0/5\"", s);
        Assert.Contains("Title ", s);
        Assert.False(DrakkarTime.Pause);
        Assert.Contains("scene Main Menu", Play.Run("key Escape", "tap Quit", "tap Yes", "frames 5", "state"));
    }

    [Fact]
    public void PauseIsNotOpenedOverADrawerADialogOrTheAchievements()
    {
        Level();
        Play.Run("msg Game Leghold++");
        Play.Run(OpenTrapDrawer);
        // With the drawer open neither Escape nor the pad's Start pauses.
        Assert.Contains("Game Game_SM RUN", Play.Run("key Escape", "pad Start", "state"));
        Play.Run("tap SelectedTrap", "frames 10");
        // Escape opens pause and Quit its dialog; a second Escape over the dialog is ignored, as
        // is Escape over the achievements.
        Assert.Contains("Game Game_SM CONFIRM_QUIT", Play.Run("key Escape", "tap Quit", "key Escape", "state"));
        Assert.Contains("Game Game_SM SHOW_ACHIEVEMENTS", Play.Run("tap No", "tap Achie", "key Escape", "state"));
    }

    [Fact]
    public void LeavingPausesAndSilencesAndComingBackRestoresTheSound()
    {
        Level();
        // The "pause" command pauses the application: the game enters PAUSE and the music is
        // muted.
        Play.Run("frames 30", "pause");
        Assert.Contains("Game Game_SM PAUSE", Play.Run("state"));
        Assert.Equal(0f, Music.volume);
        Play.Run("resume");
        Assert.Equal(0.3f, Music.volume); // the pause menu's level
        Play.Run("tap Resume");
        Assert.Equal(1f, Music.volume);
        // The level's own channels (coin, heart, refill) sound again.
        Assert.All(GameObject.Find("Game").GetComponents<AudioSource>(), a => Assert.Equal(1f, a.volume));

        // Leaving outside play (here the pause menu) changes nothing.
        Play.Run("key Escape", "pause");
        Assert.Equal(0.3f, Music.volume);
        Play.Run("resume", "tap Resume");
        Assert.Equal(1f, Music.volume);
    }

    [Fact]
    public void ComingBackRestoresTheShield()
    {
        Level();
        Input.SetJoystickNames("NVIDIA Controller");
        // The pad is recognised by its joystick name before the application pause; the name list
        // is then emptied and 3 frames later no pad is seen.
        Play.Run("frames 3", "pad A", "frames 30", "pause");
        Input.SetJoystickNames();
        Play.Run("frames 3");
        Assert.False(DrakkarJoypad.JoyPad);
        // Coming back restores the pad, its pro-controller flag and the controller kind, although
        // the name list is still empty.
        Engine.ApplicationPause(false);
        Assert.True(DrakkarJoypad.JoyPad && DrakkarJoypad.Pro_Controller);
        Assert.Equal(DrakkarJoypad.CONTROLLERS.NVIDIA_SHIELD, DrakkarJoypad.CurrentController);
    }

    [Fact]
    public void MogaHelpShowsOnceAndLosingThePadHoldsPlay()
    {
        Level();
        // The first "pad" connects a pad and shows its help screen with gameplay held; pad A
        // returns to RUN.
        string s = Play.Run("pad", "state", "screen");
        Assert.Contains("Game Game_SM MOGA_SCREEN", s);
        Assert.Contains("GUI_MOGA Moga \"\" frame=0", s);
        Assert.False(Game_SC.GameplayOn);
        Assert.Contains("Game Game_SM RUN", Play.Run("pad A", "state"));
        Assert.True(Game_SC.GameplayOn);

        // Each further "pad" toggles the connection: losing it shows the Continue prompt and holds
        // gameplay, getting it back hides the prompt, and tapping Continue also clears it.
        Assert.Contains("Joy_NO_GUI Continue", Play.Run("pad", "screen"));
        Assert.False(Game_SC.GameplayOn);
        Assert.DoesNotContain("Joy_NO_GUI", Play.Run("pad", "screen"));
        Assert.True(Game_SC.GameplayOn);
        Assert.Contains("Game Game_SM RUN", Play.Run("state"));
        Assert.Contains("Joy_NO_GUI Continue", Play.Run("pad", "screen"));
        Assert.DoesNotContain("Joy_NO_GUI", Play.Run("tap Continue", "screen"));
        Assert.True(Game_SC.GameplayOn);
    }

    [Fact]
    public void ShieldHelpReturnsToTheStateBeforeAndALostPadOutsidePlayShowsNothing()
    {
        Level();
        // From the pause menu, connecting the named controller shows its help screen, and pad A
        // goes back to PAUSE, the state before.
        Play.Run("key Escape");
        Input.SetJoystickNames("NVIDIA Controller");
        string s = Play.Run("frames 3", "state", "screen");
        Assert.Contains("Game Game_SM SHIELD_SCREEN", s);
        Assert.Contains("GUI_SHIELD Shield", s);
        Assert.Contains("Game Game_SM PAUSE", Play.Run("pad A", "state"));
        Input.SetJoystickNames();
        // Losing it again on the pause menu shows no lost-pad prompt.
        Assert.DoesNotContain("Joy_NO_GUI", Play.Run("frames 3", "screen"));

        Level();
        // Likewise a pad lost after pausing from play shows no prompt.
        Play.Run("pad", "pad A", "key Escape", "pad");
        Assert.DoesNotContain("Joy_NO_GUI", Play.Run("screen"));
    }
}
