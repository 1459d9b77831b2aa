/*
 * Drives the hero with the touch pad, joypad, keys, taps and messages, then reads his state
 * machine state, position, energy and Player.SaveGame after the frames run. Small static helpers
 * read the hero through Charlie_SC.instance, read a private field through Play.Field by its name,
 * find puppets by object name and send damage to the hero straight from a test. Most tests start
 * with "frames 10" after Play.Start so the scene has run before any input; as the tests share one
 * collection and static state, each loads its own scene before touching anything.
 */
using System.Linq;
using Drakkar;
using UnityEngine;
using Xunit;

/// <summary>What the hero does, played through the level scenes of play/.</summary>
[Collection("Engine")]
public class CharlieTests
{
    static Charlie_SC Hero => Charlie_SC.instance;

    /// <summary>
    /// Reads the weapon holder's CurrentWeaponType field by name through Play.Field.
    /// </summary>
    static WeaponType Weapon() => Play.Field<WeaponType>(Hero.Weapons, "CurrentWeaponType");

    static Charlie_SM.STATES HeroState => (Charlie_SM.STATES)Hero.current_state;

    /// <summary>
    /// Needs an object of that name in the scene: GameObject.Find gives null otherwise and
    /// GetComponent then throws.
    /// </summary>
    static Puppet_SC Puppet(string name) => GameObject.Find(name).GetComponent<Puppet_SC>();

    static void Hit(float damage, float knockBack)
    {
        // Blunt damage with the WEREWOLF puppet's transform as the last argument, so it only works
        // in scenes that have that puppet.
        new Damage { Type = DAMAGE_TYPE.BLUNT, BaseDamage = damage, KnockBack = knockBack }.SendHit(Hero, null, Puppet("WEREWOLF").transform);
    }

    // Runs frames until the hero is back in control (after a pickup's fall or a hit).
    static void UntilRun()
    {
        // At most 100 single frames; if RUN never comes the loop just ends and the caller goes on.
        for (int i = 0; i < 100 && HeroState != Charlie_SM.STATES.RUN; i++) Play.Run("frames 1");
    }

    [Fact]
    public void TouchPadAndStickMoveTheHero()
    {
        Play.Start("Level 1");
        // A drag up and right runs away from the camera and right, as the stick does.
        Play.Run("frames 10", "touch 200 200", "drag 300 300", "frames 20");
        Assert.Contains("Pad", Play.Run("screen"));
        Assert.True(Hero.transform.position.x > 1f);
        Assert.True(Hero.transform.position.z > 1f);
        Play.Run("release");
        // Once released he must stop: after 10 more frames x may have moved less than 0.1.
        float x = Hero.transform.position.x;
        Play.Run("frames 10");
        Assert.InRange(Hero.transform.position.x, x - 0.1f, x + 0.1f);

        DrakkarJoypad.Controls_Shown = true;
        // A stick y of -1 is expected to carry him further along +z, past 1.5.
        Play.Run("pad", "pad stick 0 -1", "frames 20");
        Assert.True(Hero.transform.position.z > 1.5f);
        Play.Run("pad stick 0 0", "pad");
    }

    [Fact]
    public void SpaceJumpsThenFlipsAndLands()
    {
        Play.Start("Level 1");
        // A running jump carries the hero on.
        Play.Run("frames 10", "touch 200 200", "drag 300 200", "key Space");
        Assert.Equal(Charlie_SM.STATES.JUMP, HeroState);
        Assert.True(Hero.transform.position.y > 0.2f);
        float x = Hero.transform.position.x;
        Play.Run("frames 3");
        Assert.True(Hero.transform.position.x > x + 0.3f);
        Play.Run("key Space");
        Assert.Equal(Charlie_SM.STATES.FLIP, HeroState);
        // No third jump in the air.
        Play.Run("key Space");
        Assert.Equal(Charlie_SM.STATES.FLIP, HeroState);
        Play.Run("frames 60");
        Assert.Equal(Charlie_SM.STATES.RUN, HeroState);
        Assert.InRange(Hero.transform.position.y, -0.05f, 0.05f);
        // The count is 2: the first jump and the flip, as the third Space was ignored.
        Assert.Equal(2, Player.SaveGame.jumps);
    }

    [Fact]
    public void TheTenthJumpUnlocksJump1()
    {
        Play.Start("Level 1");
        // Starting at 8, the first jump makes 9 and leaves jump_1 locked; the flip 3 frames later
        // makes 10 and unlocks jump_1 but not jump_2.
        Player.SaveGame.jumps = 8;
        Play.Run("frames 10", "key Space");
        Assert.False(Achievements.achievements[(int)ACHIEVEMENTS.jump_1]);
        Play.Run("frames 3", "key Space");
        Assert.True(Achievements.achievements[(int)ACHIEVEMENTS.jump_1]);
        Assert.False(Achievements.achievements[(int)ACHIEVEMENTS.jump_2]);
    }

    [Fact]
    public void MeleeComboHurtsAPuppet()
    {
        Play.Start("Level 1");
        Play.Run("frames 10", "walk BASEBALL_BAT", "frames 10");
        Assert.Contains("GUI_Main Cut", Play.Run("screen"));
        Puppet_SC wolf = Puppet("WEREWOLF");
        bool chained = false;
        // Up to 6 rounds, stopping once the puppet's energy falls under 30.
        for (int i = 0; i < 6 && Play.Energy(wolf.Properties) >= 30f; i++)
        {
            UntilRun();
            // Face the puppet coming from +x, then swing twice: the second press chains the next swing.
            Play.Run("touch 200 200", "drag 300 200", "release", "tap Cut", "tap Cut");
            for (int f = 0; f < 30; f++)
            {
                // Sampled each frame before stepping, so a second swing shown only briefly is
                // still caught; `chained` stays true once set.
                chained |= Play.Field<string>(Hero, "lastAttackAnim") == "Att2";
                Play.Run("frames 1");
            }
        }
        Assert.True(Play.Energy(wolf.Properties) < 30f);
        Assert.True(chained);
    }

    [Fact]
    public void GunShotsAndBeamSpendAmmoAndHurt()
    {
        Play.Start("Level 2");
        Play.Run("frames 10", "walk PISTOL", "frames 20");
        Assert.Equal(WeaponType.GUN, Weapon());
        // Held for 30 frames, so the range allows for however many shots fire in that time.
        Play.Run("touch 1000 300", "drag 1100 300", "frames 30");
        Assert.Equal(Charlie_SM.STATES.GUN, HeroState);
        Assert.InRange(Player.SaveGame.GunsInfo[Game_SC.GUNS.PISTOL].Ammo, 20f, 28f);
        Assert.True(Play.Energy(Puppet("WEREWOLF").Properties) < 30f);
        Play.Run("release");
        Assert.Equal(Charlie_SM.STATES.RUN, HeroState);
        // A shot let go at once still ends the attack, so the blade strikes next.
        DrakkarJoypad.Controls_Shown = true;
        Play.Run("msg Game Add_Bat", "pad", "pad look 1 0", "frames 5", "pad look 0 0", "pad X");
        Assert.Equal(Charlie_SM.STATES.MELEE, HeroState);

        // A second Play.Start in the same test loads Level 4 for the energy weapon.
        Play.Start("Level 4");
        Play.Run("frames 10", "walk ENERGY_SHOCK", "frames 20", "touch 1000 300", "drag 1100 300", "frames 30");
        Assert.Equal(Charlie_SM.STATES.ENERGY, HeroState);
        // Energy ammo falls only slightly, to between 98 and 99.9, over the same 30 frames.
        Assert.InRange(Player.SaveGame.EnergyInfo[Game_SC.ENERGIES.SHOCK].Ammo, 98f, 99.9f);
        Assert.True(Play.Energy(Puppet("WEREWOLF").Properties) < 30f);
        Play.Run("release");
    }

    [Fact]
    public void TrapDrawerDropsTheSlottedTrapWithinItsLimits()
    {
        Play.Start("Level 3");
        Play.Run("frames 10", "walk LEGHOLD", "frames 20", "tap TrapDrawer");
        Assert.Equal(2f, Player.SaveGame.TrapsInfo[(int)TRAPS.Leghold].Ammo);
        Assert.Equal(1, Player.CurrentTrapsNum);
        // Matched by name prefix, so a cloned trap still counts, and it must be active in the
        // scene.
        Assert.Contains(Object.FindObjectsOfType(typeof(Trap)).Cast<Trap>(), t => t.name.StartsWith("LegholdTrap") && t.gameObject.activeInHierarchy);

        // At the limit, or out of ammo, nothing drops.
        Player.CurrentTrapsNum = Charlie_SC.MAX_TRAPS;
        // At the limit the drop is refused and ammo stays at 2.
        Play.Run("msg Charlie SetTrap");
        Assert.Equal(2f, Player.SaveGame.TrapsInfo[(int)TRAPS.Leghold].Ammo);
        Player.CurrentTrapsNum = 0;
        Player.SaveGame.TrapsInfo[(int)TRAPS.Leghold].Ammo = 0f;
        Play.Run("msg Charlie SetTrap");
        // With zero ammo and room for traps nothing drops either, so the count stays 0.
        Assert.Equal(0, Player.CurrentTrapsNum);
    }

    [Fact]
    public void HitsKillTheHeroWhoRespawnsAtTheCheckpoint()
    {
        Play.Start("Level 1");
        // He runs right for 10 frames and stops before the hits.
        Play.Run("frames 10", "touch 200 200", "drag 300 200", "frames 10", "release");
        Hit(10f, 2f);
        Assert.Equal(Charlie_SM.STATES.HIT, HeroState);
        // Energy 100 less the hit's 10.
        Assert.Equal(90f, Play.Energy(Hero.Properties));
        // Still invulnerable: no damage from a second hit.
        Hit(10f, 2f);
        Assert.Equal(90f, Play.Energy(Hero.Properties));
        // 70 frames take him out of the hit and back to RUN.
        Play.Run("frames 70");
        Assert.Equal(Charlie_SM.STATES.RUN, HeroState);

        // 200 damage is more than his full energy, so he dies at once.
        Hit(200f, 5f);
        Assert.Equal(Charlie_SM.STATES.DEAD, HeroState);
        // His layer is 24 while dead and 9 again after the respawn.
        Assert.Equal(24, Hero.gameObject.layer);
        Assert.Contains("CameraRig Camera_SM FOLLOW_CHARLIE_CORPSE", Play.Run("frames 30", "state"));
        Assert.Equal(1, Player.SaveGame.deaths);
        // 160 frames bring the respawn at the checkpoint, near the level start, with x under 1.
        Play.Run("frames 160");
        Assert.Equal(Charlie_SM.STATES.RUN, HeroState);
        Assert.Equal(9, Hero.gameObject.layer);
        Assert.True(Hero.transform.position.x < 1f);
        // Full again (the sentry may have landed a blow since).
        Assert.True(Play.Energy(Hero.Properties) > 50f);
        // The newline after FOLLOW_CHARLIE makes sure the state is not FOLLOW_CHARLIE_CORPSE or
        // FOLLOW_CHARLIE_CUSTOM, which share that prefix.
        Assert.Contains("CameraRig Camera_SM FOLLOW_CHARLIE\n", Play.Run("state"));
    }

    [Fact]
    public void SurvivalDeathOpensTheRetryScreen()
    {
        Play.Start("Surv_Transylvania");
        // Set after loading and before any frame runs.
        Player.GameMode = GAMEMODE.SURVIVAL;
        Play.Run("frames 10");
        // Damage with no type, no sender and no transform, large enough to kill.
        new Damage { BaseDamage = 200f }.SendHit(Hero, null, null);
        string s = Play.Run("frames 200", "state");
        Assert.Contains("Game Game_SM SURVIVAL_RESUME", s);
        Assert.Contains("Charlie Charlie_SM DEAD", s);
    }

    [Fact]
    public void SetWeaponTakesADrawerSlotOrAPickupState()
    {
        Play.Start("Level 2");
        Play.Run("frames 10", "walk PISTOL", "frames 20", "msg Game Add_Bat");
        // The bat added last is the weapon in hand, even though the pistol was picked up first.
        Assert.Equal(WeaponType.CUT, Weapon());
        Hero.Params.P1 = (int)WeaponType.GUN;
        Play.Run("msg Charlie SetWeapon");
        Assert.Equal(WeaponType.GUN, Weapon());
        // Choosing the gun also saves it as the last shootable type.
        Assert.Equal(WeaponType.GUN, Player.SaveGame.lastShootableType);
        // An empty slot, by drawer or by pickup state, changes nothing.
        Hero.Params.P1 = (int)WeaponType.ENERGY;
        Play.Run("msg Charlie SetWeapon");
        // The same P1 parameter carries either a WeaponType or a Charlie_SM.ENERGIESTATES value.
        Hero.Params.P1 = Charlie_SM.ENERGIESTATES.READY;
        Play.Run("msg Charlie SetWeapon");
        Assert.Equal(WeaponType.GUN, Weapon());
    }

    [Fact]
    public void CameraZoneAndKeyBalloonReachTheirTargets()
    {
        Play.Start("Level 1");
        // Walking into the zone switches the camera rig to its custom follow state.
        Assert.Contains("CameraRig Camera_SM FOLLOW_CHARLIE_CUSTOM", Play.Run("frames 10", "walk CameraZone", "state"));
        Play.Run("walk KEY", "msg Gear free", "msg Gear free", "walk Gear", "frames 60");
        // Over the hero's head, which the camera keeps mid-screen.
        Assert.InRange(D_DrakkarGUI.MainGUI.GetSprite("UseKey").GetPixelPosition().x, 600f, 680f);
        // Tapping the key button starts the gear's cinematic, and 100 frames later it is done.
        Assert.Contains("Gear Activator_SM CINEMATIC", Play.Run("tap UseKey", "state"));
        Assert.Contains("Gear Activator_SM DONE", Play.Run("frames 100", "state"));
    }

    [Fact]
    public void TheHeroSlidesOffACorpseAndAPuppet()
    {
        Play.Start("Level 1");
        Play.Run("frames 10");
        // A ragdoll corpse spawned at the hero's own transform; within 30 frames he must be pushed
        // off it along +z while staying on the floor.
        D_MainSpawner.spawn("WEREWOLFRagdoll", Hero.transform);
        Play.Run("frames 30");
        Assert.True(Hero.transform.position.z > 0.5f);
        Assert.InRange(Hero.transform.position.y, -0.05f, 0.05f);

        // On the head of the sentry that chases him.
        Hero.transform.position = Puppet("WEREWOLF").transform.position + Vector3.up * 1.9f;
        Play.Run("frames 60");
        Assert.Equal(Charlie_SM.STATES.RUN, HeroState);
        Assert.InRange(Hero.transform.position.y, -0.05f, 0.05f);
    }
}
