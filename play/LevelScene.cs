using System;
using System.Collections.Generic;
using UnityEngine;
using Drakkar;
using static Scenes;

/// <summary>
/// The story levels ("Level 1" ... "Level 30") and the survival arenas ("Surv_Transylvania",
/// "Surv_FarEast", "Surv_Fantasy"). Every one holds the world's look, the HUD and the level's
/// overlays, the music, the camera rig, the level controller, the hero, the spawner with its named
/// prefabs and the world's enemy prefabs, and the floor. A story level adds, along the way from the
/// start (x 0) to the exit (x 80): a tutorial zone, pickups, a breakable, two puppets guarding a gear
/// activator (the key lies before them), a hazard on its timeline, a custom camera zone, a triggered
/// hazard, the wave spawner the gear starts, a teleport and the exit; levels 10, 20 and 30 add the
/// boss, woken when the waves end. A survival arena adds the survival wave spawner, started at once.
/// </summary>
public static class LevelScene
{
    static readonly string[] worlds = { "Transylvania", "FarEast", "Fantasy" };
    static readonly Color[] fogs = { new Color(0.2f, 0.18f, 0.3f, 1f), new Color(0.75f, 0.55f, 0.45f, 1f), new Color(0.35f, 0.55f, 0.4f, 1f) };
    static readonly Color[] suns = { new Color(0.6f, 0.6f, 0.9f, 1f), new Color(1f, 0.85f, 0.6f, 1f), new Color(0.9f, 1f, 0.8f, 1f) };

    // The weapon a story level offers, by level: each kind comes round in turn.
    static readonly BONUS_TYPE[] gifts =
    {
        BONUS_TYPE.BASEBALL_BAT, BONUS_TYPE.PISTOL, BONUS_TYPE.LEGHOLD, BONUS_TYPE.ENERGY_SHOCK, BONUS_TYPE.KNIFE,
        BONUS_TYPE.UZI, BONUS_TYPE.CIRCULAR_SAW, BONUS_TYPE.KATANA, BONUS_TYPE.FREEZE, BONUS_TYPE.SHOTGUN,
        BONUS_TYPE.ENERGY_PLASMA, BONUS_TYPE.MINE, BONUS_TYPE.AXE, BONUS_TYPE.BAZOOKA, BONUS_TYPE.VAMPIRE_BOMB,
        BONUS_TYPE.ENERGY_LASER, BONUS_TYPE.LASERSWORD, BONUS_TYPE.AIRSTRIKE, BONUS_TYPE.ENERGY_DARK, BONUS_TYPE.LASER,
    };

    // Melee weapons, guns, energies and traps in the save's order (Game_SC.WEAPONS/GUNS/ENERGIES, TRAPS).
    static readonly string[] melee = { "BaseballBat", "Knife", "Katana", "Axe", "LaserSword" };
    static readonly string[] guns = { "Pistol", "Uzi", "Shotgun", "Bazooka" };
    static readonly string[] energies = { "Shock", "Plasma", "Laser", "Dark" };
    static readonly Instant_Type[] traps = { Instant_Type.NONE, Instant_Type.NONE, Instant_Type.FREEZE, Instant_Type.NONE, Instant_Type.NONE, Instant_Type.AIRSTRIKE, Instant_Type.NONE };
    // Traps that stay for their LifeTime (the others wait for a touch).
    static readonly bool[] timedTraps = { false, true, false, false, false, false, true };

    // Each world's four enemies are, in order: a brawler (fists), a swordsman, a shooter and a brute.
    const int FISTS = 0, ARMED = 1, RANGED = 2, BRUTE = 3;

    // The waves of a story level and of survival (indices into the world's enemy prefabs); the
    // last survival waves repeat.
    static readonly int[][] storyWaves = { new[] { FISTS, ARMED }, new[] { FISTS, RANGED, ARMED } };
    static readonly int[][] survivalWaves =
    {
        new[] { FISTS, FISTS }, new[] { FISTS, ARMED, RANGED }, new[] { ARMED, RANGED, BRUTE, FISTS },
        new[] { FISTS, ARMED, RANGED, BRUTE, FISTS, ARMED }, new[] { BRUTE, ARMED, RANGED, FISTS, BRUTE, RANGED, ARMED, FISTS },
    };

    // The scene's shared prefabs, made first by Kit.
    static GameObject hitFx, cutFlash, fragFx, freezeOn, freezeOff, freezeFrag, explosion, blast, missile, coin, health, ray, rayEnd;
    // The spawner's named prefabs (ragdolls, FX, cameras, pickups) and each enemy type's death: ragdoll, upper and lower piece.
    static readonly List<GameObject> spawnerPrefabs = new List<GameObject>();
    static readonly Dictionary<PUPPET_TYPE, GameObject[]> deaths = new Dictionary<PUPPET_TYPE, GameObject[]>();

    public static void Build(string sceneName)
    {
        bool survival = sceneName.StartsWith("Surv_");
        int level = survival ? 0 : int.Parse(sceneName.Substring("Level ".Length));
        int world = survival ? Array.IndexOf(Survival, sceneName) : (level - 1) / 10;

        foreach (string g in new[] { "GUI_Main", "!GUI_WeaponTraps", "Pause_GUI", "Survival_GUI", "GUI_MOGA", "GUI_SHIELD" }) Gui(g);
        With<JoyPad_Lost>(Gui("Joy_NO_GUI").gameObject);
        Gui("GUI_Confirm");
        Gui("GUI_Achievements");
        Make("Confirm", typeof(Confirm_SC));
        Make("Achievements", typeof(AchieView));
        GameObject results = Gui("GUI_Results").gameObject;
        With<Resume_SC>(results);
        With<Resume_SM>(results);

        With<MusicManager>(Make("Music"), m =>
        {
            m.Music = Sound(worlds[world] + "Music", 120f, true, SoundFX.TYPE.MUSIC);
            m.AlternateMusic = Sound(worlds[world] + "Cave", 120f, true, SoundFX.TYPE.MUSIC);
            m.CombatMusic = Sound(worlds[world] + "Combat", 60f, true, SoundFX.TYPE.MUSIC);
        });

        Kit();
        Camera cam = CameraRig();
        // After the rig: the fog's Awake gives the camera its background colour.
        Look(world);
        Sequencer rumble = With<Sequencer>(Make("Rumble"), s => s.Name = "Rumble");
        rumble.Steps = new[] { new SequenceStep { Rumble = cam.transform, Amount = 0.15f, Duration = 0.3f } };
        Game(cam, level);
        Hero(V(0, 0, 0));

        GameObject[] enemies = new GameObject[4];
        for (int k = 0; k < 4; k++) enemies[k] = Engine.Prefab(Puppet((PUPPET_TYPE)(world * 4 + k), k, Vector3.zero, false));
        With<EnemyPrefabs>(Make("Enemies"), e => e.Enemies = enemies);
        Spawner();

        Floor("Floor", V(40, -0.5f, 0), V(200, 1, 60));
        NewLevel exit;
        if (survival)
        {
            exit = With<NewLevel>(Make("NewLevel"));
            exit.LevelToLoad = Menu;
            // The arena's spawner starts at once (an empty check list is all dead) and repeats its last waves.
            WaveSpawner_SC arena = Waves(V(0, 0, 0), survivalWaves, new State_Controller[0]);
            arena.SurvivalMaxRepeat = 3;
            With<CheckDeadActivation>(arena.gameObject, c => c.CheckList = new GameObject[0]);
            // Arms to score with: a blade (cuts, combos) and an energy weapon (frags) with its refill.
            BONUS_TYPE[] arms = { BONUS_TYPE.KATANA, BONUS_TYPE.ENERGY_PLASMA, BONUS_TYPE.RECHARGE_ENERGY };
            for (int i = 0; i < arms.Length; i++) Pickup(arms[i], V(2 + 2 * i, 0.5f, -2));
            return;
        }

        exit = With<NewLevel>(Box("Exit", null, V(80, 1, 0), V(2, 3, 6), 0, true));
        exit.LevelToLoad = level < 30 ? "Level " + (level + 1) : Ending;
        Story(level);
    }

    /// <summary>What a story level holds between the start and the exit.</summary>
    static void Story(int level)
    {
        With<Tutorial>(Box("Tutorial", null, V(3, 1, 0), V(2, 3, 6), 0, true), t =>
        {
            t.tutorial = (TUTORIALS)((level - 1) % 15);
            t.Texts = new[] { With<Drakkar.TextBox.CCText>(Shape("Text", t.transform, V(0, 2.5f, 1)).gameObject) };
            t.Others = new[] { Shape("Arrow", t.transform, V(1, 2, 1)) };
        });
        for (int i = 0; i < 5; i++) Pickup(BONUS_TYPE.COIN, V(5 + i, 0.5f, 0));
        Pickup(BONUS_TYPE.HEALTH, V(8, 0.5f, 2));
        BONUS_TYPE gift = gifts[(level - 1) % gifts.Length];
        Pickup(gift, V(11, 0.5f, 0));
        // The freeze comes with a blade to shatter what it freezes.
        if (gift == BONUS_TYPE.FREEZE) Pickup(BONUS_TYPE.KATANA, V(11, 0.5f, 2));
        // A boss level adds what its fight is built for: a blade, and in the arena the freeze and
        // the air strike (they share a slot, so one is taken after the other is spent).
        if (level % 10 == 0)
        {
            Pickup(BONUS_TYPE.KATANA, V(9, 0.5f, 2));
            Pickup(BONUS_TYPE.FREEZE, V(38, 0.5f, -4));
            Pickup(BONUS_TYPE.AIRSTRIKE, V(42, 0.5f, -4));
        }
        Pickup(BONUS_TYPE.KEY, V(12, 0.5f, 0));
        // A gun or an energy weapon has its refill past the gear.
        if (Array.Exists(guns, g => g.ToUpper() == gift.ToString())) Pickup(BONUS_TYPE.RECHARGE_GUN, V(22, 0.5f, 0));
        if (gift.ToString().StartsWith("ENERGY_")) Pickup(BONUS_TYPE.RECHARGE_ENERGY, V(22, 0.5f, 0));

        GameObject sentry = Puppet((PUPPET_TYPE)((level - 1) / 10 * 4), FISTS, V(16, 0, 0), true);
        GameObject sleeper = Puppet((PUPPET_TYPE)((level - 1) / 10 * 4 + 1), ARMED, V(18, 0, 2), false);
        Puppet_SC[] guards = { sentry.GetComponent<Puppet_SC>(), sleeper.GetComponent<Puppet_SC>() };
        Breakable(V(9, 0, -2), guards[1]);
        // A wall beside the way, for the energy beam to bounce off.
        Floor("Wall", V(14, 1, 6), V(8, 2, 1));

        // The gear takes the key once its guards are dead and starts the waves; the waves' end
        // wakes the boss on a boss level.
        Ufo_SC boss = level % 10 == 0 ? Boss(V(45, 0, 0), level == 30) : null;
        WaveSpawner_SC waves = Waves(V(40, 0, 0), storyWaves, boss ? new State_Controller[] { boss } : new State_Controller[0]);
        GameObject gear = Box("Gear", null, V(20, 1, 0), V(2, 3, 4), 0, true, typeof(Activator_SC));
        Clips(gear, Clip("Use", 1.5f));
        With<Activator_SC>(gear, a =>
        {
            a.UseAnim = "Use";
            a.Guards = guards;
            a.Targets = new State_Controller[] { waves };
        });
        With<Activator_SM>(gear);
        Shape("GearSlot", gear.transform, V(0, 0.5f, 1));

        Hazard("Hazard", V(25, 0, 0), Hazard_Activation.Always_Active, Hazard_Behaviour.Always_Active);
        // The spikes also spring once when both guards are dead.
        GameObject spikes = Hazard("Spikes", V(35, 0, 0), Hazard_Activation.Triggered, Hazard_Behaviour.Activate_and_Deactivate);
        With<CheckDeadActivation>(spikes, c => c.CheckList = new[] { sentry, sleeper });
        GameObject zone = Box("CameraZone", null, V(30, 1, 0), V(4, 3, 6), 0, true, typeof(CustomCameraTrigger));
        Make("Camera", zone.transform, V(0, 4, -6));
        // Past the zone the camera follows the hero again; by the exit it looks down, backs off or holds a view, by level.
        CameraMode("Normal", V(33, 1, 0));
        CameraMode(new[] { "Vertical", "Backward", "Pivot" }[level % 3], V(75, 1, 0));
        Transform target = Make("TeleportTarget", null, V(60, 0, 0)).transform;
        With<Teleport>(Box("Teleport", null, V(50, 1, 0), V(1.5f, 3, 3), 0, true), t =>
        {
            t.Target = target;
            t.Sfx = Sound("Teleport");
        });
        // Into the cave: its own fog and music; the level's fog comes back through the teleport above.
        With<Teleport>(Box("Cave", null, V(65, 1, 0), V(1.5f, 3, 3), 0, true), t =>
        {
            t.Target = Make("CaveTarget", null, V(72, 0, 0)).transform;
            t.Sfx = Sound("Teleport");
            t.ResetFogColor = false;
            t.NewFog = new Color(0.05f, 0.05f, 0.1f, 1f);
            t.NewFogOffset = 2f;
            t.NewFogScale = 0.1f;
            t.NewSH9Scale = 0.4f;
            t.NewFogToAmbient = new Color(2f, 2f, 1.5f, 1f);
            t.AlternateMusic = true;
        });
    }

    // ------------------------------------------------------------ the world and the rig

    /// <summary>The world's look: its fog and ambience, its sun, the light probe's pivot.</summary>
    static void Look(int world)
    {
        With<FogManager>(Make("Fog"), f =>
        {
            f.FogColor = fogs[world];
            f.FogOffset = 10f;
            f.FogScale = 0.02f;
        });
        GameObject sun = Make("Directional Light", typeof(Light));
        sun.transform.rotation = Quaternion.Euler(50, -30, 0);
        With<Light>(sun, l => l.color = suns[world]);
        With<DirLightParams>(sun);
        Make("SH9Pivot", null, V(0, 1, 0), typeof(SH9Pivot));
        // A lamp by the start: its halo fades with the camera's distance.
        GameObject halo = Shape("Halo", Shape("Lamp", null, V(6, 3, 3)).transform, Vector3.zero).gameObject;
        With<DrawHalo>(halo, h => { h.MinRange = 2f; h.MaxRange = 8f; h.Pivot = halo.transform; });
    }

    /// <summary>The camera rig: its controller, the dolly, and the "Main Camera" on it.</summary>
    static Camera CameraRig()
    {
        GameObject rig = Make("CameraRig");
        Transform dolly = Make("Dolly", rig.transform, V(0, 1, -8)).transform;
        Camera cam = With<Camera>(Make("Main Camera", dolly, Vector3.zero), c => c.farClipPlane = 200);
        cam.tag = "MainCamera";
        With<Camera_SC>(rig, c =>
        {
            c.maincamera = cam;
            c.FollowDampening = 0.5f;
            c.AngleDampening = 0.3f;
            c.InitialMode = CAMERA_MODE.Normal;
            c.Config = new CameraConfig { Dolly = dolly, CinematicTransition = Line() };
        });
        With<Camera_SM>(rig);
        return cam;
    }

    /// <summary>The level's controller: the HUD's sounds and curves, the FX it spawns, the medal coins.</summary>
    static void Game(Camera cam, int level)
    {
        GameObject game = Make("Game");
        With<Game_SC>(game, g =>
        {
            g.Sounds = new GameSoundSet
            {
                Coin = Sound("Coin"), Health = Sound("Health"), Recharge = Sound("Recharge"), GUIButton = Sound("GUIButton"),
                GUIBack = Sound("GUIBack"), LevelComplete = Sound("LevelComplete", 3f), FinalMedal = Sound("FinalMedal", 2f),
            };
            g.BonusTrailPrefabs = new GameObject[0];
            g.EnterFX = Fx("EnterFX");
            g.KeyTakenFX = Fx("KeyTakenFX");
            // The strike's blast is a plain blow: the boss's legs shrug off fire (BossPart_SM).
            GameObject strike = Explosion("StrikeBlast", false);
            strike.GetComponent<Impact>().damage = new Damage { Type = DAMAGE_TYPE.BLUNT, BaseDamage = 40, KnockBack = 5 };
            g.AirStrikePrefab = Missile("AirStrike", 12f, strike);
            g.BonusTrailsCurve = Line();
            g.BonusPopUpCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
            g.DrawerSlide = Line();
            g.TitleFade = g.WaveFade = g.NotifyFade = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 1), new Keyframe(0.8f, 1), new Keyframe(1, 0));
            g.NotifyScroll = Line();
            g.gameCamera = cam;
            g.LightHaloMaterial = Mat("LightHalo");
            g.GUI_Ingame = Mat("GUI_Ingame");
            g.GUI_Moga = new Texture2D(1024, 1024) { name = "GUI_Moga" };
            g.GUI_Shield = new Texture2D(1024, 1024) { name = "GUI_Shield" };
            // A story level holds five coins; a gold medal takes them all.
            g.GoldMedalCoins = 5;
            g.SilverMedalCoins = 3;
        });
        With<Game_SM>(game);
    }

    /// <summary>The scene's spawner with its named prefabs (FX, cameras, ragdolls, pickups by type name).</summary>
    static void Spawner()
    {
        GameObject bt = Prefab("BulletTimeCamera", typeof(Camera), typeof(BulletTimeCamera));
        Clips(bt, Clip("BulletT1", 1.5f), Clip("BulletT2", 1.5f), Clip("BulletT3", 1.5f));
        With<BulletTimeCamera>(bt, b => b.localCamera = bt.GetComponent<Camera>());
        // Ragdolls are not [Spawnable] fields, so they are listed here too.
        spawnerPrefabs.AddRange(new[] { bt, Fx("CharlieSpawn"), hitFx, Fx("HitCut"), Fx("HitGun"), cutFlash, fragFx, explosion, blast, health });
        With<D_MainSpawner>(Make("Spawner"), s => s.Prefabs = spawnerPrefabs.ToArray());
    }

    /// <summary>The shared prefabs the hero, the puppets and the boss point to.</summary>
    static void Kit()
    {
        spawnerPrefabs.Clear();
        deaths.Clear();
        hitFx = Fx("Hit");
        cutFlash = Fx("CutFlash");
        fragFx = Fx("Frag");
        freezeOn = Fx("FreezeOn");
        freezeOff = Fx("FreezeOff");
        freezeFrag = Fx("FreezeFrag");
        explosion = Explosion("Explosion", true);
        blast = Explosion("Blast", false);
        missile = Missile("Missile", 8f, explosion);
        coin = Engine.Prefab(Pickup(BONUS_TYPE.COIN, Vector3.zero));
        health = Engine.Prefab(Pickup(BONUS_TYPE.HEALTH, Vector3.zero));
        ray = Prefab("EnergyRay", typeof(LineRenderer), typeof(BoxCollider), typeof(EnergyBeamHandler));
        With<LineRenderer>(ray, l => l.sharedMaterial = Mat("EnergyRay"));
        With<BoxCollider>(ray, c => c.isTrigger = true);
        With<EnergyBeamHandler>(ray, e => e.flare = Shape("flare", ray.transform, Vector3.zero).gameObject);
        rayEnd = Fx("EnergyEnd");
    }

    // ------------------------------------------------------------ the hero

    static void Hero(Vector3 at)
    {
        GameObject go = Make("Charlie", null, at, typeof(Rigidbody), typeof(BoxCollider), typeof(RootMove), typeof(Charlie_SC), typeof(Charlie_SM));
        go.layer = 9;
        Body(go, 0.6f, 1.8f);
        Transform t = go.transform, mesh = Make("MeshRoot", t, Vector3.zero).transform;
        Renderer body = Shape("Body", mesh, V(0, 0.9f, 0));
        Transform right = Make("RightHand", mesh, V(0.4f, 1.1f, 0.3f)).transform, left = Make("LeftHand", mesh, V(-0.4f, 1.1f, 0.3f)).transform;

        Animation anim = Clips(go, Loop(Clip("Idle", 1f)), Loop(Clip("Run", 0.8f)), Clip("JumpA", 0.5f), Clip("Flip", 0.5f), Clip("JumpC", 0.4f),
            Loop(Clip("Energy", 1f)), Clip("Fire1", 0.3f), Loop(Clip("IdleGun", 1f)), Loop(Clip("RunGun", 0.8f)));
        foreach (string a in new[] { "Att1", "Att2", "Att3", "Att4", "Att5" }) anim.AddClip(Clip(a, 0.5f, Msg(0.1f, "Won"), Msg(0.35f, "Woff")), a);
        foreach (string h in Charlie_SC.HitAnims) anim.AddClip(Clip(h, 0.4f), h);
        With<RootMove>(go, r => r.Clips = Speeds("Run", 5f, "RunGun", 5f, "Energy", 0f, "JumpA", 5f, "Flip", 5f, "JumpC", 5f));

        With<Charlie_SC>(go, c =>
        {
            c.PadVelocityCurve = Line();
            c.Properties = Properties(t, mesh, 100f);
            c.DeathConfig = new PuppetDeathConfig { RagDollType = Ragdoll("CharlieRagdoll", false) };
            c.LeftGauntlet = Shape("LeftGauntlet", left, Vector3.zero).gameObject;
            c.RightGauntlet = Shape("RightGauntlet", right, Vector3.zero).gameObject;
            c.shadowBlob = Blob(t);
            c.ImpactWavePoint = Make("ImpactWavePoint", mesh, V(0, 0.2f, 0.8f)).transform;
            c.ShootPoint = Make("ShootPoint", mesh, V(0, 1.1f, 0.6f)).transform;
            c.MeshRoot = mesh;
            c.Head = Make("Head", t, V(0, 1.8f, 0)).transform;
            c.CharlieMaterial = body.sharedMaterial;
            c.GauntletMaterial = Mat("Gauntlet");
            c.Meshes = new[] { body };
            With<CopyVisibility>(Shape("Hair", mesh, V(0, 1.8f, 0)).gameObject, h => h.Source = body);
            c.GroundCollision = Ground();
            c.Weapons = Weaponry(go, right, left, Make("EnergySpot", mesh, V(0, 1.1f, 0.5f)).transform);
            c.Sounds = new CharlieSounds
            {
                Steps = Sounds("Step"), AttacksSmall = Sounds("SwingSmall"), AttacksMed = Sounds("SwingMed"), AttacksBig = Sounds("SwingBig"),
                Jumps = Sounds("Jump"), Hits = Sounds("Ouch"), Deaths = Sounds("Death"), Falls = Sounds("Fall"),
            };
        });
        spawnerPrefabs.Add(go.GetComponent<Charlie_SC>().DeathConfig.RagDollType);
    }

    /// <summary>The hero's arsenal, one entry per item of the save's lists.</summary>
    static Weaponry Weaponry(GameObject hero, Transform right, Transform left, Transform energySpot)
    {
        Weaponry w = new Weaponry
        {
            Wielder = hero, RightHand = right, LeftHand = left, EnergySpot = energySpot,
            GunLayers = Mask("Puppets", "BossPart", "Destroyable", "Floor", "Dynamics"),
            TrapSpawnFX = Fx("TrapSpawnFX"),
            NoAmmoSound = Sound("NoAmmo"),
            Weapons = new WeaponConfig[melee.Length],
            Guns = new GunConfig[guns.Length],
            Energy = new EnergyConfig[energies.Length],
            Traps = new TrapConfig[traps.Length],
        };
        for (int i = 0; i < melee.Length; i++)
        {
            GameObject blade = WeaponObject(melee[i], null, i == Game_SC.WEAPONS.BASEBALLBAT ? DAMAGE_TYPE.BLUNT : DAMAGE_TYPE.CUT, 10 + 5 * i, null);
            Engine.Prefab(blade);
            w.Weapons[i] = new WeaponConfig { Prefab = blade, SpriteFrame = i, IdleAnimation = "Idle", RunAnimation = "Run" };
        }
        for (int i = 0; i < guns.Length; i++)
        {
            w.Guns[i] = new GunConfig
            {
                damage = new Damage { Type = DAMAGE_TYPE.GUN, BaseDamage = 8 + 6 * i, KnockBack = i },
                MaxDistance = 15, IdleAnimation = "IdleGun", RunAnimation = "RunGun", DefaultAmmo = new[] { 30, 60, 12, 5 }[i],
                SpriteFrame = 8 + i,
                RightHand = Hand(guns[i] + "R"),
                // The uzi is held in both hands.
                LeftHand = i == Game_SC.GUNS.UZI ? Hand(guns[i] + "L") : null,
                Trail = i == Game_SC.GUNS.BAZOOKA ? null : Prefab(guns[i] + "Trail", typeof(LineRenderer)),
                SpawnableBullet = i == Game_SC.GUNS.BAZOOKA ? Missile(guns[i] + "Rocket", 15f, blast) : null,
                FireFX = Fx(guns[i] + "Flash"),
                ShotSound = Sounds(guns[i] + "Shot"),
            };
        }
        for (int i = 0; i < energies.Length; i++)
        {
            w.Energy[i] = new EnergyConfig
            {
                damagePerSecond = new Damage { Type = DAMAGE_TYPE.ENERGY, BaseDamage = 30 + 10 * i },
                EnergyRay = ray, EnergyEnd = rayEnd, DefaultAmmo = 100, SpriteFrame = 16 + i,
            };
        }
        for (int i = 0; i < traps.Length; i++)
        {
            GameObject trap = Box(((TRAPS)i).ToString() + "Trap", null, Vector3.zero, V(1, 0.5f, 1), 0, true, typeof(Trap), typeof(Weapon));
            Clips(trap, Loop(Clip("TrapIdle", 1f)), Clip("TrapActivate", 1f));
            With<TrapLimiter>(Shape("Mesh", trap.transform, Vector3.zero).gameObject);
            // The vampire bomb's kill leaves a heart.
            With<Weapon>(trap, k => { k.damage = new Damage { BaseDamage = 25, Vampire = (TRAPS)i == TRAPS.VampireBomb }; k.ActiveAtStart = true; });
            With<Trap>(trap, k =>
            {
                k.Timed = timedTraps[i];
                k.Instant = traps[i];
                k.IdleAnim = "TrapIdle";
                k.ActivationAnim = "TrapActivate";
                k.weaponComponent = trap.GetComponent<Weapon>();
                k.ActivationFX = hitFx;
            });
            Engine.Prefab(trap);
            w.Traps[i] = new TrapConfig { Prefab = trap, Instant = traps[i] != Instant_Type.NONE, SpriteFrame = 32 + i, DefaultAmmo = 3 };
        }
        return w;
    }

    /// <summary>A gun hand model with its "fire" point and "shell" particles.</summary>
    static GameObject Hand(string name)
    {
        GameObject h = Prefab(name, typeof(Renderer));
        Make("fire", h.transform, V(0, 0, 0.4f));
        Make("shell", h.transform, Vector3.zero, typeof(ParticleSystem));
        return h;
    }

    /// <summary>A hit zone carried by a wielder: off until a swing switches it on.</summary>
    static GameObject WeaponObject(string name, Transform parent, DAMAGE_TYPE type, float damage, GameObject wielder)
    {
        GameObject go = Box(name, parent, Vector3.zero, V(0.4f, 0.4f, 1.6f), 0, true, typeof(Weapon));
        go.GetComponent<BoxCollider>().center = V(0, 0, 0.6f);
        go.AddComponent<Renderer>().sharedMaterial = Mat(name);
        With<Weapon>(go, k =>
        {
            k.Wielder = wielder;
            k.damage = new Damage { Type = type, BaseDamage = damage, KnockBack = 2, CanFrag = type == DAMAGE_TYPE.CUT };
            k.HitSound = Sounds(name + "Hit");
            k.HissSound = Sounds(name + "Hiss");
            k.Impact = hitFx;
        });
        return go;
    }

    // ------------------------------------------------------------ puppets, ragdolls, the boss

    /// <summary>
    /// A puppet of that kind: its body, hands and hit zone, its clips (attack clips set the hand
    /// ("Wset"), switch the hit zone on and off ("Won", "Woff"); the shooter's "Push" fires ("shoot")),
    /// its death (ragdoll, pieces, loot) and its sounds. awake: it hunts the hero from the start.
    /// </summary>
    static GameObject Puppet(PUPPET_TYPE type, int kind, Vector3 at, bool awake)
    {
        GameObject go = Make(type.ToString(), null, at, typeof(Rigidbody), typeof(BoxCollider), typeof(DrakkarNav), typeof(RootMove), typeof(Puppet_SC), typeof(Puppet_SM));
        go.layer = 10;
        float size = kind == BRUTE ? 1.3f : 1f;
        Body(go, 0.8f * size, 1.8f * size);
        Transform t = go.transform, mesh = Make("MeshRoot", t, Vector3.zero).transform;
        Shape("Body", mesh, V(0, 0.9f * size, 0));
        Transform right = Make("RightHand", mesh, V(0.4f, 1.1f, 0.3f)).transform, left = Make("LeftHand", mesh, V(-0.4f, 1.1f, 0.3f)).transform;

        Animation anim = Clips(go, Loop(Clip("Idle", 1f)), Loop(Clip("Run", 0.8f)), Clip("JumpC", 0.4f), Clip("Knockback", 0.8f), Clip("Launch", 1f),
            Clip("Push", 0.6f, Msg(0.3f, "shoot")));
        foreach (string h in Puppet_SC.HitAnims) anim.AddClip(Clip(h, 0.4f), h);
        for (int i = 0; i < 4; i++) anim.AddClip(Clip("Att" + (i + 1), 0.7f, Msg(0f, "Wset", i % 2), Msg(0.25f, "Won"), Msg(0.5f, "Woff")), "Att" + (i + 1));
        for (int i = 0; i < 2; i++) anim.AddClip(Clip("Fist" + (i + 1), 0.5f, Msg(0f, "Wset", i), Msg(0.15f, "Won"), Msg(0.35f, "Woff")), "Fist" + (i + 1));
        With<RootMove>(go, r => r.Clips = Speeds("Run", 3.5f, "JumpC", 2f));
        // A hero on its head (at its height) is out of the chase, so he slides off instead of riding it.
        With<DrakkarNav>(go, n => { n.StopAtDistance = kind == RANGED ? 7f : 1.8f; n.LostTargetHeight = 1.5f * size; });
        // Drag keeps a boss's launch (a big one-step push out of its hatch) within the arena.
        With<Rigidbody>(go, r => r.drag = 1.5f);

        GameObject[] death;
        if (!deaths.TryGetValue(type, out death))
        {
            deaths[type] = death = new[] { Ragdoll(type + "Ragdoll", true), Ragdoll(type + "Upper", true), Ragdoll(type + "Lower", true) };
            spawnerPrefabs.Add(death[0]);
        }
        With<Puppet_SC>(go, p =>
        {
            p.Awake = awake;
            p.Type = type;
            p.Properties = Properties(t, mesh, 30f + 10f * kind);
            p.Properties.PainThreshold = kind == BRUTE ? 25f : 5f;
            p.GroundCollision = Ground();
            p.DeathConfig = new PuppetDeathConfig
            {
                RagDollType = death[0],
                Piece1 = death[1],
                Piece2 = death[2],
                Piece1Anchor = Make("Piece1Anchor", mesh, V(0, 1.3f, 0)).transform,
                Piece2Anchor = Make("Piece2Anchor", mesh, V(0, 0.5f, 0)).transform,
                CutPoint = Make("CutPoint", mesh, V(0, 1f, 0)).transform,
                Loot = coin,
            };
            p.AttackConfig = new PuppetAttackConfig
            {
                Armed = kind == ARMED || kind == BRUTE,
                IdleAnim = "Idle",
                RunAnim = "Run",
                RangedAttack = kind == RANGED,
                Missile = kind == RANGED ? missile : null,
                ShootSpot = Make("ShootSpot", mesh, V(0, 1.2f, 0.6f)).transform,
                PreAttackIdle = 0.5f,
                ComboLength = kind == FISTS ? 2 : 3,
                Hands = new[] { right, left },
                CurrentWeapon = kind == RANGED ? null : WeaponObject(kind == FISTS ? "Fists" : "Blade", right, kind == FISTS ? DAMAGE_TYPE.BLUNT : DAMAGE_TYPE.CUT, 5 + 3 * kind, go).GetComponent<Weapon>(),
            };
            p.Sounds = new PuppetAudio { Awake = Sounds(type + "Awake"), Attack = Sounds(type + "Attack"), Hit = Sounds(type + "Hit") };
            p.shadowBlob = Blob(t);
        });
        return go;
    }

    /// <summary>A body falling apart: dissolves after a while (a puppet's), or waits to be hidden (the hero's).</summary>
    static GameObject Ragdoll(string name, bool dissolve)
    {
        GameObject go = Box(name, null, Vector3.zero, V(0.6f, 0.6f, 1.6f), 18, false, typeof(Rigidbody), typeof(RagdollHelper));
        Renderer mesh = Shape("Mesh", go.transform, Vector3.zero);
        With<RagdollHelper>(go, r => r.impact = go.GetComponent<Rigidbody>());
        // The hero's death push is an impulse sized for a body's weight.
        if (!dissolve) With<Rigidbody>(go, r => r.mass = 10f);
        else
        {
            With<Dissolver>(go, d =>
            {
                d.meshRenderer = mesh;
                d.particle = With<ParticleSystem>(Make("Dust", go.transform, Vector3.zero));
                d.Shadow = Blob(go.transform);
                d.Colliders = new[] { go };
            });
        }
        return Engine.Prefab(go);
    }

    /// <summary>The boss: the body with its navigator, glow, shadow, rotor, shield, hatches, spawn points and three legs.</summary>
    static Ufo_SC Boss(Vector3 at, bool last)
    {
        GameObject go = Make("Ufo", null, at, typeof(Rigidbody), typeof(BoxCollider), typeof(Ufo_SC), typeof(Ufo_SM));
        // Drag brings a frozen chase to rest.
        With<Rigidbody>(go, r => { r.useGravity = false; r.drag = 2f; });
        // It hovers at 2.5: the body reaches down to the hero's blows, the legs to the floor.
        With<BoxCollider>(go, c => { c.center = V(0, -0.5f, 0); c.size = V(6, 3, 6); });
        Transform t = go.transform, mesh = Make("MeshRoot", t, Vector3.zero).transform;
        Shape("Body", mesh, V(0, 1.5f, 0));
        Clips(go, Clip("Close", 1f), Loop(Clip("Idle", 2f)), Clip("Hit", 0.8f));
        Ufo_SC ufo = go.GetComponent<Ufo_SC>();
        ufo.IsTheLastBoss = last;
        ufo.IntroMovement = ufo.OutroMovement = Line();
        ufo.Properties = Properties(t, mesh, 300f);
        ufo.Navigator = With<DrakkarNav>(Make("Navigator", t, Vector3.zero), n => n.StopAtDistance = 8f);
        ufo.Glow = With<Drakkar.QuadMapper>(Shape("Glow", mesh, V(0, 0.5f, 0)).gameObject);
        ufo.GlowColor = new Color(1f, 0.3f, 0.2f, 1f);
        ufo.Shadow = Blob(t);
        ufo.rotator = With<Rotator>(Make("Rotor", mesh, V(0, 2.5f, 0)), r => r.Rotation = V(0, 90, 0));
        ufo.Shield = Shape("Shield", mesh, V(0, 1.5f, 0)).gameObject;
        ufo.ShieldMaterial = ufo.Shield.GetComponent<Renderer>().sharedMaterial;
        // The beam leaves from the body's centre, at the hero's height, toward where he stands.
        ufo.ShootSpot = Make("ShootSpot", mesh, V(0, -1.5f, 0)).transform;
        ufo.Portelli = new[] { Make("Hatch0", mesh, V(-2, 1, 0)).transform, Make("Hatch1", mesh, V(2, 1, 0)).transform };
        ufo.SpawnPoints = new[] { Make("SpawnPoint0", t, V(-4, 0, 2)).transform, Make("SpawnPoint1", t, V(4, 0, 2)).transform };
        ufo.Spawnables = new[] { FISTS, ARMED };
        ufo.SpawnFX = Fx("UfoSpawnFX");
        ufo.damage = new Damage { Type = DAMAGE_TYPE.ENERGY, BaseDamage = 20 };
        ufo.EnergyRay = ray;
        ufo.EnergyEnd = rayEnd;
        ufo.LegExplosion = Fx("LegExplosion");
        ufo.UfoSound = Sound("UfoHum", 5f, true);
        ufo.LegExplosionSound = Sound("LegExplosion");
        ufo.ExplosionSound = Sound("UfoExplosion");
        ufo.HitSound = Sound("UfoHit");
        ufo.LeaveSound = Sound("UfoLeave");
        ufo.PreAttackSound = Sound("UfoCharge");
        ufo.Legs = new GameObject[3];
        ufo.LegsDamage = new Transform[3];
        ufo.LegsParticles = new ParticleSystem[3];
        ufo.LegsController = new BossPart_SC[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject leg = Box("Leg" + i, mesh, V(2 * (i - 1), -2.5f, i == 1 ? -2 : 1), V(0.8f, 3f, 0.8f), 11, false, typeof(Rigidbody), typeof(BossPart_SC), typeof(BossPart_SM));
            With<Rigidbody>(leg, r => r.isKinematic = true);
            Shape("LegMesh", leg.transform, Vector3.zero);
            ufo.Legs[i] = leg;
            ufo.LegsDamage[i] = Make("LegDamage" + i, mesh, leg.transform.localPosition).transform;
            ufo.LegsParticles[i] = With<ParticleSystem>(Make("LegSmoke" + i, ufo.LegsDamage[i], Vector3.zero));
            BossPart_SC part = ufo.LegsController[i] = leg.GetComponent<BossPart_SC>();
            part.Boss = ufo;
            part.BossPart = (byte)i;
            part.Properties = Properties(leg.transform, leg.transform, 60f);
            part.HitSound = Sound("LegHit");
        }
        return ufo;
    }

    // ------------------------------------------------------------ level furniture

    /// <summary>A wave spawner with two spawn points and its intro camera ("_intro").</summary>
    static WaveSpawner_SC Waves(Vector3 at, int[][] waves, State_Controller[] onEnd)
    {
        GameObject go = Make("WaveSpawner", null, at, typeof(WaveSpawner_SC), typeof(WaveSpawner_SM));
        GameObject intro = Make("_intro", go.transform, V(0, 6, -10), typeof(Camera), typeof(IntroCamera));
        Clips(intro, Clip("Intro", 2.5f));
        With<IntroCamera>(intro, i => { i.cam = intro.GetComponent<Camera>(); i.anim = "Intro"; });
        With<WaveSpawner_SC>(go, w =>
        {
            w.SpawnPoints = new[] { Make("SpawnPoint0", go.transform, V(-3, 0, 2)).transform, Make("SpawnPoint1", go.transform, V(3, 0, 2)).transform };
            w.ActivateOnEnd = onEnd;
            w.WaveList = Array.ConvertAll(waves, list => new SpawnWave { name = "Wave", SpawnFrequency = 1f, Wave = list });
        });
        return go.GetComponent<WaveSpawner_SC>();
    }

    /// <summary>A pickup of that type, named by it (the spawner finds pooled ones by that name).</summary>
    static GameObject Pickup(BONUS_TYPE type, Vector3 at)
    {
        GameObject go = Box(type.ToString(), null, at, V(0.8f, 0.8f, 0.8f), 0, true, typeof(Bonus));
        go.GetComponent<Bonus>().Type = type;
        go.AddComponent<Renderer>().sharedMaterial = Mat(type.ToString());
        return go;
    }

    /// <summary>A zone that sends the camera its mode as the hero enters; a pivot's view looks on along the way.</summary>
    static void CameraMode(string mode, Vector3 at)
    {
        GameObject go = Box(mode + "Zone", null, at, V(1, 3, 6), 0, true, typeof(CameraModeTrigger));
        go.GetComponent<CameraModeTrigger>().Mode = mode;
        if (mode == "Pivot") Make("Camera", go.transform, V(2, 3, -8)).transform.rotation = Quaternion.Euler(15, 0, 0);
    }

    /// <summary>A crate: hits flash it, breaking it drops a coin or a heart and wakes a puppet.</summary>
    static void Breakable(Vector3 at, State_Controller wakes)
    {
        GameObject go = Box("Crate", null, at, V(1, 1, 1), 15, false, typeof(Breakable_SC), typeof(Breakable_SM));
        Transform mesh = Shape("Mesh", go.transform, V(0, 0.5f, 0)).transform;
        With<Breakable_SC>(go, b =>
        {
            b.Properties = new PuppetProperties { Energy = 20 };
            b.FxSpot = Make("FxSpot", go.transform, V(0, 0.5f, 0)).transform;
            b.HitFX = Fx("CrateHit");
            b.DestroyFX = Fx("CrateBreak");
            b.BonusObject = new[] { new Breakable_SC.SpawnArray { spawnable = coin }, new Breakable_SC.SpawnArray { spawnable = health } };
            b.RumbleTarget = mesh;
            b.ActivateOnBreak = wakes;
        });
    }

    /// <summary>
    /// Blades: on, their "Activate" sequence re-enables the blade's hit zone and rumbles; off,
    /// "Deactivate" puts the blade away. One that boots active runs its timeline (off at 3 s, on at 1 s
    /// of every 4); a triggered one wakes when the hero or a puppet steps into its box.
    /// </summary>
    static GameObject Hazard(string name, Vector3 at, Hazard_Activation activation, Hazard_Behaviour behaviour)
    {
        bool triggered = activation == Hazard_Activation.Triggered;
        GameObject go = triggered ? Box(name, null, at, V(2, 3, 4), 0, true, typeof(Hazard_SC), typeof(Hazard_SM))
            : Make(name, null, at, typeof(Hazard_SC), typeof(Hazard_SM), typeof(Hazard_Activator));
        Clips(go, Clip("HazardOn", 0.5f), Clip("HazardOff", 0.5f)).playAutomatically = false;
        GameObject blade = Make("Blade", go.transform, V(0, 0.5f, 0), typeof(SphereCollider), typeof(Impact));
        With<SphereCollider>(blade, c => { c.isTrigger = true; c.radius = 1f; c.enabled = false; });
        With<Impact>(blade, i =>
        {
            i.LifeTime = 0.5f;
            i.damage = new Damage { Type = DAMAGE_TYPE.CUT, BaseDamage = 15, KnockBack = 4, NoActivators = false };
            i.CallSequencer = string.Empty;
            i.HarmPlayer = true;
        });
        With<Hazard_SC>(go, h =>
        {
            h.Activation = activation;
            h.behaviour = behaviour;
            h.ActivateSound = Sound("HazardOn");
            h.DeactivateSound = Sound("HazardOff");
            h.ActivateAnim = "HazardOn";
            h.DeactivateAnim = "HazardOff";
            h.SleepWhenInvisible = false;
        });
        With<Sequencer>(Make("Activate", go.transform, Vector3.zero), s =>
        {
            s.Name = "Activate";
            s.Steps = new[]
            {
                new SequenceStep { Target = blade, Active = false },
                new SequenceStep { Time = 0.05f, Target = blade },
                new SequenceStep { Time = 0.05f, Rumble = go.transform, Amount = 0.05f, Duration = 0.2f },
            };
        });
        With<Sequencer>(Make("Deactivate", go.transform, Vector3.zero), s =>
        {
            s.Name = "Deactivate";
            s.Steps = new[] { new SequenceStep { Target = blade, Active = false } };
        });
        if (!triggered) With<Hazard_Activator>(go, a => a.Events = new[] { new HazardEvent { time = 1f, message = "on" }, new HazardEvent { time = 3f, message = "off" }, new HazardEvent { time = 4f, message = "" } });
        return go;
    }

    // ------------------------------------------------------------ small builders

    static Vector3 V(float x, float y, float z)
    {
        return new Vector3(x, y, z);
    }

    static int Mask(params string[] layers)
    {
        int m = 0;
        foreach (string l in layers) m |= 1 << LayerMask.NameToLayer(l);
        return m;
    }

    static AnimationCurve Line()
    {
        return new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    }

    static AnimationClip Loop(AnimationClip c)
    {
        c.wrapMode = WrapMode.Loop;
        return c;
    }

    /// <summary>Root-motion speeds: clip name, speed, clip name, speed, ...</summary>
    static RootMove.ClipSpeed[] Speeds(params object[] pairs)
    {
        RootMove.ClipSpeed[] s = new RootMove.ClipSpeed[pairs.Length / 2];
        for (int i = 0; i < s.Length; i++) s[i] = new RootMove.ClipSpeed { Clip = (string)pairs[2 * i], Speed = (float)pairs[2 * i + 1] };
        return s;
    }

    static SoundFX[] Sounds(string name)
    {
        return new[] { Sound(name) };
    }

    /// <summary>A placeholder effect prefab (particles only).</summary>
    static GameObject Fx(string name)
    {
        return Prefab(name, typeof(ParticleSystem));
    }

    /// <summary>An explosion prefab: a short-lived hit zone that rumbles the camera; the enemies' hurts the hero.</summary>
    static GameObject Explosion(string name, bool harmsHero)
    {
        GameObject go = Prefab(name, typeof(SphereCollider), typeof(Impact));
        With<SphereCollider>(go, c => { c.isTrigger = true; c.radius = 1.5f; });
        With<Impact>(go, i =>
        {
            // Fire counts as damage per second (times the frame's time), so 600 is 20 a blast.
            i.damage = new Damage { Type = DAMAGE_TYPE.FIRE, BaseDamage = 600, KnockBack = 5 };
            i.CallSequencer = "Rumble";
            i.HarmPlayer = harmsHero;
        });
        return go;
    }

    /// <summary>A flying shot prefab that explodes (explosion, a pooled prefab) on what it meets.</summary>
    static GameObject Missile(string name, float speed, GameObject explosion)
    {
        GameObject go = Prefab(name, typeof(Rigidbody), typeof(SphereCollider), typeof(Bullet));
        With<Rigidbody>(go, r => r.useGravity = false);
        With<SphereCollider>(go, c => { c.isTrigger = true; c.radius = 0.2f; });
        With<Bullet>(go, b => { b.Speed = speed; b.Explosion = explosion; });
        return go;
    }

    /// <summary>A blank visible shape (a renderer with its own placeholder material).</summary>
    static Renderer Shape(string name, Transform parent, Vector3 at)
    {
        Renderer r = With<Renderer>(Make(name, parent, at));
        r.sharedMaterial = Mat(name);
        return r;
    }

    /// <summary>A GameObject on layer with a box collider of that size (its base at the object's origin).</summary>
    static GameObject Box(string name, Transform parent, Vector3 at, Vector3 size, int layer, bool trigger, params Type[] components)
    {
        GameObject go = Make(name, parent, at, components);
        go.layer = layer;
        With<BoxCollider>(go, c => { c.size = size; c.center = V(0, size.y * 0.5f, 0); c.isTrigger = trigger; });
        return go;
    }

    static void Floor(string name, Vector3 at, Vector3 size)
    {
        With<BoxCollider>(Make(name, null, at, typeof(Renderer)), c => c.size = size).gameObject.layer = 8;
    }

    /// <summary>A character's standing body: an upright box collider and a rigidbody kept from tipping.</summary>
    static void Body(GameObject go, float width, float height)
    {
        With<BoxCollider>(go, c => { c.size = V(width, height, width); c.center = V(0, height * 0.5f, 0); });
        With<Rigidbody>(go, r => r.freezeRotation = true);
    }

    /// <summary>What a character stands on, bumps into, and slides off.</summary>
    static GroundColl Ground()
    {
        return new GroundColl
        {
            CollisionLayers = Mask("Floor", "Dynamics", "Pushable", "Destroyable"), GroundCollisionLayers = Mask("Floor"),
            UnstableGround = Mask("Dynamics", "Puppets"), GroundCollisionOffset = 0.2f,
        };
    }

    static ShadowBlob Blob(Transform owner)
    {
        return With<ShadowBlob>(Shape("Shadow", owner, Vector3.zero).gameObject);
    }

    /// <summary>Energy and its effects: fire and ice particles, the fire's sound, the hit spot.</summary>
    static PuppetProperties Properties(Transform owner, Transform mesh, float energy)
    {
        ParticleSystem fire = With<ParticleSystem>(Make("FireFX", owner, V(0, 1, 0)));
        ParticleSystem ice = With<ParticleSystem>(Make("IceFX", owner, V(0, 1, 0)));
        fire.playOnAwake = ice.playOnAwake = false;
        return new PuppetProperties
        {
            Energy = energy, PainThreshold = 5f, FireFX = fire, IceFX = ice,
            FireSFX = With<AudioSource>(Make("FireSFX", owner, Vector3.zero)),
            FreezeOn = freezeOn, FreezeOff = freezeOff, FreezeFrag = freezeFrag,
            HitSpot = Make("HitSpot", owner, V(0, 1.2f, 0)).transform,
            MeshRoot = mesh,
        };
    }
}
