/*
 * Starts story levels with Play.Start, steps them with Play.Run scripts and reads results from the
 * "state" dump of running state machines, the "screen" dump of shown GUI sprites, and private
 * fields through Play.Field. Fights are skipped: Hit fills a State_Controller's Params and sends
 * it a "hit" message from the hero, and 1000 damage is used wherever a target must die. The gear,
 * its guards, the crate, the hazards and the wave spawner are found by name, so the tests depend
 * on those scene objects.
 */
using System.Linq;
using Drakkar;
using UnityEngine;
using Xunit;

/// <summary>Level objects in a story level: breakables, hazards, activators, teleports, camera, tutorials, waves.</summary>
[Collection("Engine")]
public class LevelObjectTests
{
    static T Get<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    // A hit as the fight sends it: damage in F1, P1 0 (a single blow), the hitter in O1.
    static void Hit(State_Controller sc, float damage)
    {
        sc.Params.F1 = damage;
        sc.Params.P1 = 0;
        sc.Params.O1 = Charlie_SC.instance.transform;
        sc.Get_Msg("hit", Charlie_SC.instance);
    }

    /// <summary>
    /// Kills both guards of the gear's activator; the gear's UseKey button shows after they are
    /// dead, not before.
    /// </summary>
    static void KillGuards()
    {
        foreach (State_Controller g in Get<Activator_SC>("Gear").Guards) Hit(g, 1000);
    }

    static bool Playing(string hazard, string clip)
    {
        return Get<Animation>(hazard).IsPlaying(clip);
    }

    [Fact]
    public void TheBatBreaksTheCrateWhichDropsABonusAndWakesItsPuppet()
    {
        Play.Start("Level 1");
        Play.Run("frames 10", "walk BASEBALL_BAT");
        // Puts the hero at x 9 facing 180 degrees, next to the crate, whose bonus lands within 1.5
        // of (9, 0, -2).
        Charlie_SC.instance.transform.position = new Vector3(9, 0, -0.9f);
        Charlie_SC.instance.transform.rotation = Quaternion.Euler(0, 180, 0);
        // The bat already touches the crate when the hero is put there: the swings after the first hit it.
        string s = Play.Run("tap Cut", "frames 20", "tap Cut", "frames 20", "tap Cut", "frames 20", "state");
        // A broken crate drops out of the state dump, and the second gear guard is awake.
        Assert.DoesNotContain("Crate Breakable_SM", s);
        Assert.True(Play.Field<bool>(Get<Activator_SC>("Gear").Guards[1], "Awake"));
        Assert.Equal(1, Player.SaveGame.boxBreak);
        Assert.Contains(Object.FindObjectsOfType(typeof(Bonus)).Cast<Bonus>(), b => b.name.EndsWith("(Clone)") && Vector3.Distance(b.transform.position, new Vector3(9, 0, -2)) < 1.5f);
    }

    [Fact]
    public void BreakableFlashesAndRumblesThenBreaksOnce()
    {
        Play.Start("Level 1");
        Play.Run("frames 5");
        Breakable_SC crate = Get<Breakable_SC>("Crate");
        Transform mesh = crate.RumbleTarget;
        Vector3 home = mesh.localPosition;
        // 5 damage does not break the crate: it shows the Hit skin and its mesh is shaken off its
        // rest position, and within 15 frames both are back.
        Hit(crate, 5);
        Engine.Frame();
        Assert.Equal("Hit", crate._skin.Current);
        Assert.NotEqual(home, mesh.localPosition);
        Play.Run("frames 15");
        Assert.Null(crate._skin.Current);
        Assert.Equal(home, mesh.localPosition);

        // The 15-damage hit breaks it: exactly one bonus clone appears above the crate, the crate
        // is switched off and its ActivateOnBreak target wakes.
        Hit(crate, 15);
        Engine.Frame();
        Bonus bonus = Object.FindObjectsOfType(typeof(Bonus)).Cast<Bonus>().Single(b => b.name.EndsWith("(Clone)"));
        Assert.True(bonus.transform.position.y > crate.transform.position.y);
        Assert.False(crate.gameObject.activeSelf);
        Assert.True(Play.Field<bool>(crate.ActivateOnBreak, "Awake"));

        // A hit on the broken crate and switching it back on change nothing: it stays off and
        // boxBreak stays 1.
        Hit(crate, 15);
        crate.gameObject.SetActive(true);
        Assert.False(crate.gameObject.activeSelf);
        Assert.Equal(1, Player.SaveGame.boxBreak);
    }

    [Fact]
    public void TimedHazardLoopsAndTheGearTakesTheKeyToStartTheWaves()
    {
        Play.Start("Level 1");
        // The timed hazard starts active, is asleep by frame 100 and active again by frame 160.
        Assert.Contains("Hazard Hazard_SM ACTIVE", Play.Run("frames 30", "state"));
        Assert.Contains("Hazard Hazard_SM SLEEP", Play.Run("frames 70", "state"));
        Assert.Contains("Hazard Hazard_SM ACTIVE", Play.Run("frames 60", "state"));

        Play.Run("walk KEY");
        // With the key, reaching the gear makes it READY, but the UseKey button stays hidden while
        // the guards live; 60 frames after they die it shows.
        Assert.Contains("Gear Activator_SM READY", Play.Run("walk Gear", "state"));
        Assert.DoesNotContain("GUI_Main UseKey", Play.Run("screen"));
        KillGuards();
        Assert.Contains("GUI_Main UseKey", Play.Run("frames 60", "screen"));
        // Using the key starts the cinematic, empties CurrentKey and counts one slotted gear; 50
        // frames later the gear is done and the waves are on.
        Assert.Contains("Gear Activator_SM CINEMATIC", Play.Run("tap UseKey", "state"));
        Assert.Equal("", Play.Field<string>(Charlie_SC.instance, "CurrentKey"));
        Assert.Equal(1, Player.SaveGame.gearsSlotted);
        string s = Play.Run("frames 50", "state");
        Assert.Contains("Gear Activator_SM DONE", s);
        Assert.Contains("WaveSpawner WaveSpawner_SM ON", s);
        // Past the spawner's intro, which holds the gameplay off.
        Play.Run("frames 80");
    }

    [Fact]
    public void FirstSleepIsSilentOnlyForAHazardThatBootsAsleep()
    {
        Play.Start("Level 1");
        Play.Run("frames 5");
        // Spikes boots asleep, so no off animation plays at start.
        Assert.False(Playing("Spikes", "HazardOff"));
        // The timed hazard booted active: its first "off" (3 s) plays the deactivation.
        Play.Run("frames 88");
        // 5 plus 88 frames passes the 90-frame, 3 s active span, so the timed hazard is asleep and
        // playing HazardOff.
        Assert.Equal((byte)Hazard_SM.STATES.SLEEP, Get<Hazard_SC>("Hazard").current_state);
        Assert.True(Playing("Hazard", "HazardOff"));
    }

    [Fact]
    public void HazardActivationKinds()
    {
        Play.Start("Level 1");
        Hazard_SC spikes = Get<Hazard_SC>("Spikes");
        // Triggered, activate and deactivate: the hero wakes it, its timeout puts it to sleep.
        Assert.Contains("Spikes Hazard_SM ACTIVE", Play.Run("frames 5", "walk Spikes", "state"));
        Assert.True(Playing("Spikes", "HazardOn"));
        Assert.Contains("Spikes Hazard_SM SLEEP", Play.Run("frames 30", "state"));

        // The area kind sleeps on leaving.
        spikes.behaviour = Hazard_Behaviour.Trigger_Area_Activation;
        // Walking away first makes the next walk a fresh entry; the area kind stays active through
        // 40 frames with the hero inside and sleeps on the next walk out.
        Play.Run("walk Tutorial", "frames 5");
        Assert.Contains("Spikes Hazard_SM ACTIVE", Play.Run("walk Spikes", "frames 40", "state"));
        Assert.Contains("Spikes Hazard_SM SLEEP", Play.Run("walk Tutorial", "state"));

        // A puppet wakes it too; the plain kind stays awake after it leaves.
        spikes.behaviour = Hazard_Behaviour.Activate;
        // The second guard placed on the spikes wakes them within 3 frames, and 40 frames after it
        // has moved away they are still active.
        Transform puppet = Get<Activator_SC>("Gear").Guards[1].transform;
        puppet.position = spikes.transform.position;
        Assert.Contains("Spikes Hazard_SM ACTIVE", Play.Run("frames 3", "state"));
        puppet.position = new Vector3(18, 0, 2);
        Assert.Contains("Spikes Hazard_SM ACTIVE", Play.Run("frames 40", "state"));

        // Not triggered: stepping in does nothing.
        spikes.Get_Msg("off");
        spikes.Activation = Hazard_Activation.Sleeping;
        Assert.Contains("Spikes Hazard_SM SLEEP", Play.Run("walk Spikes", "state"));
    }

    [Fact]
    public void CheckDeadActivationSendsOnceWhenEveryListedObjectIsGone()
    {
        Play.Start("Level 1");
        Play.Run("frames 5");
        CheckDeadActivation check = Get<CheckDeadActivation>("Spikes");
        Activator_SC gear = Get<Activator_SC>("Gear");
        // One dead guard of two does nothing; the second death wakes the spikes within 4 frames
        // and disables the checker so it sends once, and the hazard's own timeout puts them to
        // sleep again.
        Hit(gear.Guards[0], 1000);
        Assert.Contains("Spikes Hazard_SM SLEEP", Play.Run("frames 10", "state"));
        Hit(gear.Guards[1], 1000);
        Assert.Contains("Spikes Hazard_SM ACTIVE", Play.Run("frames 4", "state"));
        Assert.False(check.enabled);
        Assert.Contains("Spikes Hazard_SM SLEEP", Play.Run("frames 60", "state"));
    }

    [Fact]
    public void TeleportCameraZoneAndCameraModes()
    {
        Play.Start("Level 2");
        Transform rig = Camera_SC.instance.transform, dolly = Camera_SC.instance.Config.Dolly;
        Assert.Contains("CameraRig Camera_SM FOLLOW_CHARLIE_CUSTOM", Play.Run("frames 5", "walk CameraZone", "state"));
        // In the custom follow zone the rig snaps to the zone's Camera child.
        Assert.Equal(GameObject.Find("CameraZone").transform.Find("Camera").position, rig.position);
        // Past the zone the camera follows again, so a teleport brings it to the hero.
        Assert.Contains("CameraRig Camera_SM FOLLOW_CHARLIE\n", Play.Run("walk NormalZone", "state"));

        string s = Play.Run("walk Cave", "state");
        Vector3 cave = GameObject.Find("CaveTarget").transform.position;
        // The cave teleport puts hero and rig on the same CaveTarget point and switches the music.
        Assert.Equal(cave, Charlie_SC.instance.transform.position);
        Assert.Equal(cave, rig.position);
        Assert.Contains("CameraRig Camera_SM FOLLOW_CHARLIE\n", s);
        Assert.Equal("TransylvaniaCave", Get<AudioSource>("Music").clip.name);

        // A pivot view, then a follow mode: the dolly gets back its play offset and rotation.
        Assert.Contains("CameraRig Camera_SM PIVOT", Play.Run("walk PivotZone", "state"));
        Assert.Equal(GameObject.Find("PivotZone").transform.Find("Camera").position, rig.position);
        // The pivot view turns the dolly; the Vertical message resets its rotation to identity and
        // its position to PlayDolly.
        Assert.NotEqual(Quaternion.identity, dolly.localRotation);
        Assert.Contains("CameraRig Camera_SM FOLLOW_CHARLIE_VERTICAL", Play.Run("msg CameraRig Vertical", "state"));
        Assert.Equal(Quaternion.identity, dolly.localRotation);
        Assert.Equal(Camera_SC.instance.Config.PlayDolly, dolly.localPosition);
    }

    [Fact]
    public void TutorialHintsFadeAndPointAtTheControl()
    {
        Play.Start("Level 1");
        Tutorial t = Get<Tutorial>("Tutorial");
        // The hint text is hidden before the hero arrives; after walking in and 20 frames it is
        // fully opaque with the touch selector shown, and leaving fades it to 0 and hides it.
        Assert.False(t.Texts[0].gameObject.activeSelf);
        string s = Play.Run("frames 5", "walk Tutorial", "frames 20", "screen");
        Assert.Equal(1f, t.Texts[0].Color.a);
        Assert.Contains("GUI_Main Selector", s);
        Assert.DoesNotContain("GUI_Main Selector", Play.Run("walk CameraZone", "frames 20", "screen"));
        Assert.Equal(0f, t.Texts[0].Color.a);
        Assert.False(t.Texts[0].gameObject.activeSelf);

        // With a pad: the left stick's marker instead of the touch selector.
        s = Play.Run("pad", "pad A", "walk Tutorial", "frames 5", "screen", "pad", "tap Continue");
        Assert.Contains("GUI_Main LS", s);
        Assert.DoesNotContain("GUI_Main Selector", s);

        // With tutorials turned off in the save, the restarted level has no Tutorial object.
        Player.SaveGame.ShowTutorials = false;
        Host.Start("Level 1");
        Play.Run("frames 5");
        Assert.Null(GameObject.Find("Tutorial"));
    }

    // Hits each puppet dead as soon as it is out, until the list ends or the frames run out; gives the count.
    static int KillWaves(WaveSpawner_SC waves, int frames, ref Puppet_SC last)
    {
        int killed = 0;
        // The loop also ends as soon as the spawner leaves ON, so the count stops with the last
        // wave.
        for (int f = 0; f < frames && waves.current_state == (byte)WaveSpawner_SM.STATES.ON; f++)
        {
            // AliveList is private; the filter skips empty or destroyed entries and puppets
            // already dead, so each puppet is counted once.
            foreach (Puppet_SC p in Play.Field<Puppet_SC[]>(waves, "AliveList").Where(p => p && !p.Properties.IsDead()))
            {
                Hit(p, 1000);
                last = p;
                killed++;
            }
            Engine.Frame();
        }
        return killed;
    }

    [Fact]
    public void AWaveEndsOnlyWhenAllOfItHasSpawnedAndDied()
    {
        Play.Start("Level 1");
        WaveSpawner_SC waves = Get<WaveSpawner_SC>("WaveSpawner");
        // A first wave of twelve, longer than the second: its dead must not count for the next one.
        waves.WaveList[0].Wave = Enumerable.Repeat(waves.WaveList[1].Wave[0], 12).ToArray();
        // A 0.1 s interval spawns the twelve in 1.2 s, 36 frames, inside the 80 frames that
        // follow.
        waves.WaveList[0].SpawnFrequency = 0.1f;
        Play.Run("frames 5", "msg WaveSpawner on", "frames 80");
        Puppet_SC last = null;
        // 15 is the twelve plus 3 from the waves after the first; the next test, with the list
        // unchanged, kills 5, so its first wave has 2.
        Assert.Equal(15, KillWaves(waves, 300, ref last));
        Play.Run("frames 32");
    }

    [Fact]
    public void WavesEndInTheBulletTimeKillCam()
    {
        Play.Start("Level 1");
        Play.Run("frames 5", "walk KEY");
        KillGuards();
        Play.Run("walk Gear", "frames 60", "tap UseKey", "frames 50");
        WaveSpawner_SC waves = Get<WaveSpawner_SC>("WaveSpawner");
        Camera main = Camera_SC.instance.maincamera;
        // During the spawner's intro its own camera is on and the main camera off; 80 frames later
        // the main camera is back.
        Assert.True(GameObject.Find("_intro").GetComponent<Camera>().enabled);
        Assert.False(main.enabled);
        Play.Run("frames 80");
        Assert.True(main.enabled);

        Puppet_SC last = null;
        Assert.Equal(5, KillWaves(waves, 300, ref last));
        // The last kill sets the bullet-time scale at once and puts the kill camera at that puppet
        // with the main camera off; 32 frames later time, cameras and spawner are back to normal.
        Assert.Equal(Game_SC.BULLET_TIME_SCALE, Time.timeScale);
        GameObject cam = Play.Field<GameObject>(Game_SC.instance, "bulletTimeCamera");
        Assert.True(cam.activeSelf);
        Assert.Equal(last.transform.position, cam.transform.position);
        Assert.False(main.enabled);
        Play.Run("frames 32");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(main.enabled);
        Assert.False(cam.activeSelf);
        Assert.Contains("WaveSpawner WaveSpawner_SM OFF", Play.Run("state"));

        // A later slow motion with no puppet hit keeps the main camera on.
        Play.SetField(Charlie_SC.instance, "lastPuppetHit", null);
        Game_SC.instance.Params.F1 = 2f;
        Game_SC.instance.Get_Msg("timeScale", waves);
        Engine.Frame();
        Assert.True(main.enabled);
        Play.Run("frames 32");
    }
}
