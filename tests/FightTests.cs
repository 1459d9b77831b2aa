/*
 * Checks combat end to end in story levels. Each test starts a scene through Play.Start and drives
 * it with command lines through Play.Run: walking, pad input, messages and frame counts. It then
 * reads the outcome from the scene, the save game and private fields. Where the rule under test is
 * the damage itself, Hit builds a Damage and sends it straight from the hero to a puppet. Count
 * finds spawned debris, loot and projectiles by name prefix. The class is in the xUnit "Engine"
 * collection, so its tests do not run in parallel with others of that collection, which matters
 * because the engine, save and player state they use are static.
 */
using System;
using System.Linq;
using Drakkar;
using UnityEngine;
using Xunit;

/// <summary>Fights in a story level: weapons, traps, puppets and the hero hit.</summary>
[Collection("Engine")]
public class FightTests
{
    static Charlie_SC Hero => Charlie_SC.instance;
    static Puppet_SC P(string name) => GameObject.Find(name).GetComponent<Puppet_SC>();
    /// <summary>
    /// current_state holds the state as a number; the cast lets asserts compare it with
    /// Puppet_SM.STATES values.
    /// </summary>
    static Puppet_SM.STATES S(Puppet_SC p) => (Puppet_SM.STATES)p.current_state;
    /// <summary>
    /// Takes each GameObject once, since an object with several components would otherwise be
    /// counted once per component. It then counts the names that begin with the prefix, so
    /// "WEREWOLFRagdoll" matches "WEREWOLFRagdoll(Clone)".
    /// </summary>
    static int Count(string name) => UnityEngine.Object.FindObjectsOfType(typeof(Component)).Cast<Component>().Select(c => c.gameObject).Distinct().Count(g => g.name.StartsWith(name));

    // A fresh game on a pad whose help screen was already seen.
    static void Start(string scene)
    {
        Play.Start(scene);
        // Play.Start sets Controls_Shown back to false, so this must come after it.
        DrakkarJoypad.Controls_Shown = true;
        Play.Run("frames 10", "pad");
    }

    static void Hit(Puppet_SC p, DAMAGE_TYPE type, float damage, float knock, bool frag = false, bool vampire = false)
    {
        // The hero is both the attacker and the source transform; frag and vampire stay off unless
        // a test asks for them.
        new Damage { Type = type, BaseDamage = damage, KnockBack = knock, CanFrag = frag, Vampire = vampire }.SendHit(p, Hero, Hero.transform);
    }

    // Turns to the puppet and swings twice (the second press chains), until it is gone.
    static void Fight(Puppet_SC p)
    {
        // At most 12 rounds of about 20 frames each, stopping once the puppet's object is
        // deactivated. The stick side depends on x alone: a puppet at x 3 with the hero at x 0
        // gets "pad stick 1 0".
        for (int i = 0; i < 12 && p.gameObject.activeSelf; i++)
            Play.Run(p.transform.position.x < Hero.transform.position.x ? "pad stick -1 0" : "pad stick 1 0", "pad stick 0 0", "pad X", "pad X", "frames 20");
    }

    [Fact]
    public void KnifeCutsAPuppetInPiecesAndItDropsItsLoot()
    {
        Start("Level 5");
        Play.Run("walk KNIFE", "frames 20");
        Puppet_SC wolf = P("WEREWOLF");
        Fight(wolf);
        Assert.False(wolf.gameObject.activeSelf);
        Assert.Equal(1, Player.SaveGame.cuts);
        // The product is 1 only for exactly one upper and one lower half; two uppers and no lower
        // would give 2 × 0 = 0.
        Assert.Equal(1, Count("WEREWOLFUpper(Clone)") * Count("WEREWOLFLower(Clone)"));
        Assert.Equal(1, Count("COIN(Clone)"));
    }

    [Fact]
    public void BazookaBlastsFragAPuppetThroughImpactAndAnEmptyGunIsSilent()
    {
        Start("Level 14");
        Puppet_SC shaolin = P("SHAOLIN");
        Play.Run("walk BAZOOKA", "frames 20", "walk Tutorial", "frames 5", "pad look 1 0", "frames 45", "pad look 0 0", "frames 10");
        Assert.False(shaolin.gameObject.activeSelf);
        // Fire with knockback frags it: one kill, one loot.
        Assert.Equal(1, Player.SaveGame.fragged);
        Assert.Equal(1, Player.SaveGame.kills);
        Assert.Equal(1, Count("COIN(Clone)"));

        // With the bazooka emptied, firing again must spawn no rocket and leave the ammo at 0
        // rather than below it.
        Player.SaveGame.GunsInfo[Game_SC.GUNS.BAZOOKA].Ammo = 0f;
        Play.Run("frames 30", "pad look 1 0", "frames 20");
        Assert.Equal(0, Count("BazookaRocket(Clone)"));
        Assert.Equal(0f, Player.SaveGame.GunsInfo[Game_SC.GUNS.BAZOOKA].Ammo);
    }

    [Fact]
    public void AutoAimTurnsTheShotToAPuppetOffTheLine()
    {
        // The same scene runs twice, first with auto aim at 2 and then with it off. Start restarts
        // the level and the save each round, so the second round begins as fresh as the first.
        foreach (float aim in new[] { 2f, 0f })
        {
            Start("Level 2");
            Player.SaveGame.AutoAim = aim;
            // The sentry is put to sleep behind the hero; the sleeper stands ahead, 2 to the side.
            Play.Run("walk PISTOL", "frames 20", "walk Tutorial", "frames 60", "msg WEREWOLF off", "walk KEY", "frames 20",
                "pad stick 1 0", "pad stick 0 0", "frames 5", "pad look 1 0", "frames 15");
            // The aim point is FRANKIE's position shifted by -0.4 in x and z; only the flat
            // direction counts, as y is zeroed on the next line.
            Vector3 to = P("FRANKIE").transform.position + new Vector3(-0.4f, 0f, -0.4f) - Hero.transform.position;
            // With auto aim on, the hero must face within 2 degrees of that point, so the assert
            // expects true; with it off, the assert expects false.
            Assert.Equal(aim > 0, Vector3.Angle(Hero.transform.forward, new Vector3(to.x, 0f, to.z)) < 2f);
            // Ammo below 30 shows the pistol really fired in both rounds.
            Assert.True(Player.SaveGame.GunsInfo[Game_SC.GUNS.PISTOL].Ammo < 30f);
            Play.Run("pad look 0 0");
        }
    }

    [Fact]
    public void BeamBouncesOffTheWallHurtsPerSecondAndDrains()
    {
        Start("Level 4");
        Play.Run("msg WEREWOLF off", "walk ENERGY_SHOCK", "frames 20", "walk KEY", "frames 20", "hold JoystickButton5", "pad look 0.555 -0.832", "frames 20");
        // The reflected segment starts on the wall (z 5.5) and reaches the sleeper behind the hero's back.
        EnergyBeamHandler[] beams = UnityEngine.Object.FindObjectsOfType(typeof(EnergyBeamHandler)).Cast<EnergyBeamHandler>().ToArray();
        // Two segments: the one from the hero and the bounced one.
        Assert.Equal(2, beams.Length);
        Assert.Contains(beams, b => Mathf.Abs(b.transform.position.z - 5.5f) < 0.1f);
        Puppet_SC frankie = P("FRANKIE");
        // Damaged over the 20 frames, but not killed.
        Assert.InRange(Play.Energy(frankie.Properties), 1f, 39f);
        Assert.True(frankie.Awake);
        // Holding the beam drains only a fraction of the shock ammo.
        Assert.InRange(Player.SaveGame.EnergyInfo[Game_SC.ENERGIES.SHOCK].Ammo, 99f, 99.9f);
        Play.Run("pad look 0 0", "up JoystickButton5");
        // Letting go of the button removes every ray clone.
        Assert.Equal(0, Count("EnergyRay(Clone)"));

        // Let go during the beam's update: no bounced segment is left behind.
        Play.Run("hold JoystickButton5", "pad look 0.555 -0.832", "frames 5");
        Moga_ControllerManager m = Moga_ControllerManager.instance;
        // The axes are zeroed by hand, under the Moga manager's axis names when it exists.
        // PerformEnergyAttack, called directly, then sees the look stick released within its own
        // update.
        Input.SetAxis(m ? m.p1AxisLookHorizontal : "LookHorizontal", 0f);
        Input.SetAxis(m ? m.p1AxisLookVertical : "LookVertical", 0f);
        Hero.PerformEnergyAttack();
        Assert.Equal(0, Count("EnergyRay(Clone)"));
    }

    [Fact]
    public void VampireBombsFireOnAPuppetAndTheKillLeavesAHeart()
    {
        Start("Level 15");
        Puppet_SC shaolin = P("SHAOLIN");
        Play.Run("walk VAMPIRE_BOMB", "frames 20", "msg Charlie SetTrap", "msg Charlie SetTrap");
        // Both traps set one after the other are counted as live.
        Assert.Equal(2, Player.CurrentTrapsNum);
        Play.Run("walk Tutorial", "frames 90");
        Assert.False(shaolin.gameObject.activeSelf);
        Assert.Equal(1, Count("HEALTH(Clone)"));
        // One vampire bomb is left in the save after the two were set.
        Assert.Equal(1f, Player.SaveGame.TrapsInfo[(int)TRAPS.VampireBomb].Ammo);
        Play.Run("frames 30");
        // After 30 more frames neither trap is live any longer.
        Assert.Equal(0, Player.CurrentTrapsNum);
    }

    [Fact]
    public void FreezeStopsOnlyThisLevelsPuppetsForTenSeconds()
    {
        Start("Level 8");
        // Dropped back at the start, with the sentry running after the hero.
        Play.Run("walk Exit", "frames 30", "tap Continue", "frames 30", "walk FREEZE", "frames 20", "walk Tutorial", "frames 40");
        // Taking the exit and tapping Continue moved the game on to Level 9, where the freeze is
        // then set.
        Assert.Equal("Level 9", Application.loadedLevelName);
        Play.Run("msg Charlie SetTrap");
        Puppet_SC wolf = P("WEREWOLF"), frankie = P("FRANKIE");
        Assert.Equal(Puppet_SM.STATES.FROZEN, S(wolf));
        Assert.Equal(Puppet_SM.STATES.FROZEN, S(frankie));
        // The puppets of level 8 are gone from the command.
        Assert.Equal(2, Player.CommandResponses);
        Assert.Equal(2f, Player.SaveGame.TrapsInfo[(int)TRAPS.Freeze].Ammo);
        // A frozen puppet caught running stays put, and next to the hero it does not strike; the hero
        // dropped from above it, out of its chase for a while, does not thaw it.
        Vector3 at = wolf.transform.position;
        // One unit left of the wolf and three above it.
        Hero.transform.position = at + Vector3.left + Vector3.up * 3f;
        // This energy is the baseline: any strike during the next 120 frames would lower it.
        float energy = Play.Energy(Hero.Properties);
        // 120 frames at 1/30 s are four seconds, well inside the freeze.
        Play.Run("frames 120");
        Assert.Equal(Puppet_SM.STATES.FROZEN, S(wolf));
        Assert.Equal(energy, Play.Energy(Hero.Properties));
        Assert.True(Vector3.Distance(at, wolf.transform.position) < 0.1f);
        Play.Run("frames 200");
        // In all, 320 frames (about 10.7 seconds) have passed since the freeze, so the wolf's
        // private frozen flag must be cleared by now.
        Assert.False(Play.Field<bool>(wolf, "frozen"));
        Assert.NotEqual(Puppet_SM.STATES.FROZEN, S(frankie));
    }

    [Fact]
    public void AirStrikeSendsAHomingBlastAtEveryTarget()
    {
        Start("Level 18");
        Puppet_SC shaolin = P("SHAOLIN"), samurai = P("SAMURAI");
        Play.Run("walk AIRSTRIKE", "frames 20", "msg Charlie SetTrap");
        // Two counted, then two strikes sent.
        Assert.Equal(4, Player.CommandResponses);
        // One strike clone per counted target.
        Assert.Equal(2, Count("AirStrike(Clone)"));
        Play.Run("frames 40");
        // Both targets are hurt within 40 frames.
        Assert.True(Play.Energy(shaolin.Properties) < 30f && Play.Energy(samurai.Properties) < 40f);
        Assert.Equal(2f, Player.SaveGame.TrapsInfo[(int)TRAPS.AirStrike].Ammo);
    }

    [Fact]
    public void PuppetsSleepChaseStrikeAndDieWithTheirLoot()
    {
        Start("Level 1");
        Puppet_SC wolf = P("WEREWOLF"), frankie = P("FRANKIE");
        Assert.Equal(Puppet_SM.STATES.APROACHING, S(wolf));
        // The sentry comes to the hero and strikes.
        Play.Run("walk BASEBALL_BAT", "frames 70");
        // The hero has lost energy to the sentry's strike.
        Assert.True(Play.Energy(Hero.Properties) < 100f);
        Assert.Equal(Puppet_SM.STATES.IDLE, S(frankie));
        // FRANKIE is still idle and asleep.
        Assert.False(frankie.Awake);
        // The hero's blow (the melee itself is the knife's test).
        Hit(wolf, DAMAGE_TYPE.BLUNT, 100f, 0f);
        Play.Run("frames 20");
        Assert.False(wolf.gameObject.activeSelf);
        Assert.Equal(1, Count("WEREWOLFRagdoll(Clone)"));
        Assert.Equal(1, Count("COIN(Clone)"));
        Assert.Equal(1, Player.SaveGame.kills);
        Play.Run("msg FRANKIE on", "frames 5");
        // Waking FRANKIE by message sets it approaching within 5 frames.
        Assert.Equal(Puppet_SM.STATES.APROACHING, S(frankie));
        Play.Run("frames 40");
        // Its swing put the blade in a hand ("Wset").
        Assert.Contains(frankie.AttackConfig.CurrentWeapon.transform.parent, frankie.AttackConfig.Hands);
    }

    [Fact]
    public void APuppetsBlowKillsTheHeroWhoComesBackAtTheCheckpoint()
    {
        Start("Level 1");
        Play.Run("walk KEY", "frames 20");
        // Damage equal to the energy minus 1 leaves the hero with one point.
        Hero.Properties.ApplyDamage(Play.Energy(Hero.Properties) - 1f);
        // Waits at most 50 rounds of 2 frames (100 frames) for the hero to reach DEAD.
        for (int i = 0; i < 50 && Hero.current_state != (byte)Charlie_SM.STATES.DEAD; i++) Play.Run("frames 2");
        Assert.True(Play.Field<Drakkar.Sprite>(Hero, "s_Hit").enable);
        Assert.Equal(1, Count("CharlieRagdoll(Clone)"));
        Assert.Contains("FOLLOW_CHARLIE_CORPSE", Play.Run("state"));
        Play.Run("frames 100");
        // 100 frames later the hero is back with full energy, near x 0.
        Assert.Equal(100f, Play.Energy(Hero.Properties));
        Assert.True(Hero.transform.position.x < 1f);
    }

    [Fact]
    public void AFallOffTheLevelKillsCountsAFallAndRespawns()
    {
        Start("Level 1");
        Play.Run("msg WEREWOLF off");
        // x -65 is off the level; with the werewolf switched off, only the fall can kill him.
        Hero.transform.position = new Vector3(-65f, 0f, 0f);
        Play.Run("frames 150");
        Assert.Equal((byte)Charlie_SM.STATES.DEAD, Hero.current_state);
        Assert.Equal(1, Player.SaveGame.falls);
        Assert.Contains("FOLLOW_CHARLIE_CORPSE", Play.Run("state"));
        Play.Run("frames 200");
        Assert.Equal((byte)Charlie_SM.STATES.RUN, Hero.current_state);
        // After 200 more frames he runs again near the origin, within 0.05 of height 0.
        Assert.True(Mathf.Abs(Hero.transform.position.x) < 1f && Mathf.Abs(Hero.transform.position.y) < 0.05f);
    }

    [Fact]
    public void HitRulesComboContinuousFrozenAndKnockback()
    {
        Start("Level 1");
        Puppet_SC wolf = P("WEREWOLF");
        // Each check refills the wolf to 100, sets the hero's private combo count and hits. It
        // then compares the energy left to 3 decimal places, and the wolf's state.
        Action<DAMAGE_TYPE, float, float, int, float, Puppet_SM.STATES> check = (type, damage, knock, combo, left, state) =>
        {
            Play.SetEnergy(wolf.Properties, 100f);
            Play.SetField(Hero, "currentCombo", combo);
            Hit(wolf, type, damage, knock);
            Assert.Equal(left, Play.Energy(wolf.Properties), 3);
            Assert.Equal(state, S(wolf));
        };
        // 10 blunt damage at combo 5 takes 15 and plays the hit.
        check(DAMAGE_TYPE.BLUNT, 10f, 0f, 5, 85f, Puppet_SM.STATES.HIT);
        // 10 cut damage at combo 40 takes 30, and knockback 2 knocks the wolf down.
        check(DAMAGE_TYPE.CUT, 10f, 2f, 40, 70f, Puppet_SM.STATES.KNOCKED);
        // Continuous: per second, times the frame (1/30 s); it never knocks.
        check(DAMAGE_TYPE.ENERGY, 30f, 2f, 0, 99f, Puppet_SM.STATES.KNOCKED);
        Play.Run("msg WEREWOLF att");
        // Under the pain threshold no hit animation plays.
        check(DAMAGE_TYPE.BLUNT, 4f, 0f, 0, 96f, Puppet_SM.STATES.ATTACK_WEAPON);
        Play.Run("msg WEREWOLF Frozen");
        // A frozen wolf takes 13 from a 10 blunt hit at combo 0 and stays FROZEN despite knockback
        // 2.
        check(DAMAGE_TYPE.BLUNT, 10f, 2f, 0, 87f, Puppet_SM.STATES.FROZEN);
    }

    [Fact]
    public void DeathKindsFollowTheBlow()
    {
        Start("Level 1");
        Puppet_SC wolf = P("WEREWOLF");
        Action<string, Action> dies = (left, blow) =>
        {
            // The same werewolf is reactivated for each blow, and 5 energy makes every blow here
            // fatal.
            wolf.gameObject.SetActive(true);
            int before = Count(left), kills = Player.SaveGame.kills;
            Play.SetEnergy(wolf.Properties, 5f);
            blow();
            Assert.False(wolf.gameObject.activeSelf);
            // Exactly one new object whose name starts with the expected prefix.
            Assert.Equal(before + 1, Count(left));
            Assert.Equal(kills + 1, Player.SaveGame.kills);
        };
        dies("WEREWOLFRagdoll", () => Hit(wolf, DAMAGE_TYPE.BLUNT, 10f, 2f));
        dies("WEREWOLFUpper", () => Hit(wolf, DAMAGE_TYPE.CUT, 10f, 2f, true));
        // Fragged only at -60 % of the energy or below (-18 of 30), and only if the blow can frag.
        dies("Frag(", () => Hit(wolf, DAMAGE_TYPE.CUT, 30f, 2f, true));
        dies("WEREWOLFRagdoll", () => Hit(wolf, DAMAGE_TYPE.GUN, 30f, 0f));
        dies("Frag(", () => Hit(wolf, DAMAGE_TYPE.GUN, 30f, 0f, true));
        // Fire or energy frags, with knockback or without.
        dies("Frag(", () => Hit(wolf, DAMAGE_TYPE.FIRE, 300f, 5f));
        dies("Frag(", () => Hit(wolf, DAMAGE_TYPE.ENERGY, 300f, 0f));
        // Freezing first turns a plain gun death into a FreezeFrag.
        dies("FreezeFrag", () => { wolf.Get_Msg("Frozen"); Hit(wolf, DAMAGE_TYPE.GUN, 10f, 0f); });
        dies("HEALTH(Clone)", () => Hit(wolf, DAMAGE_TYPE.BLUNT, 10f, 0f, false, true));
        // Only the frag-enabled cut at 10 damage counted as a cut.
        Assert.Equal(1, Player.SaveGame.cuts);
        // The four "Frag(" deaths; the FreezeFrag is not counted among them.
        Assert.Equal(4, Player.SaveGame.fragged);
        // Every death dropped its loot, the ninth past the pool's eight coins.
        Assert.Equal(9, Count("COIN(Clone)"));
    }
}
