/*
 * Tests the pooled spawner, the sequencer and the navigator against the scene engine. Probe
 * objects pair a controller that records messages with a two-state machine that counts how often
 * it enters state 0. Each test resets the engine and builds its objects between BeginScene and
 * EndScene, then advances time with Frame or Frames and reads the probe's record.
 */
using System;
using System.Collections.Generic;
using Drakkar;
using UnityEngine;
using Xunit;

namespace SpawnerTests
{
    /// <summary>
    /// Got keeps received messages in arrival order, and Entered counts entries into state 0.
    /// </summary>
    public class Probe_SC : State_Controller
    {
        public List<string> Got = new List<string>();
        public int Entered;
    }

    // Two states; state 0 counts its entries, "att"/"lost"/"ping" are recorded.
    public class Probe_SM : StateMachine<Probe_SC>
    {
        private void Awake()
        {
            Init_StateMachine(2, 0);
        }

        protected override void Setup_States()
        {
            // Each lambda captures its own msg, because the foreach variable is a fresh one on
            // every pass.
            foreach (string msg in new[] { "att", "lost", "ping" })
                Register_Msg(msg, () => sc.Got.Add(msg));
            Register_Msg("go1", () => Change_State(1));
            // Edit_State selects state 0, so the ENTER handler is attached to that state only.
            Edit_State(0);
            Set_State_Event(SM_STATE_EVENT.ENTER, () => sc.Entered++);
        }
    }

    [Serializable]
    public class Pieces
    {
        [SubSpawnable(1)]
        public GameObject Piece;
    }

    public class Holder : MonoBehaviour
    {
        /// <summary>
        /// Fx is marked as spawnable and NotMarked is not, so spawning the stray prefab returns
        /// null.
        /// </summary>
        [Spawnable]
        public GameObject Fx;
        public Pieces[] Parts;
        public GameObject NotMarked;
    }

    [Collection("Engine")]
    public class SpawnerTests
    {
        private static GameObject Probe(string name, Vector3 at)
        {
            GameObject go = new GameObject(name);
            go.transform.position = at;
            go.AddComponent<Probe_SC>();
            go.AddComponent<Probe_SM>();
            return go;
        }

        [Fact]
        public void Spawn_reuses_free_copies_places_them_and_reports_them()
        {
            Engine.Reset();
            Engine.BeginScene();
            GameObject fx = Engine.Prefab(new GameObject("Fx"));
            GameObject piece = Engine.Prefab(Probe("Piece", Vector3.zero));
            GameObject named = Engine.Prefab(new GameObject("CutFlash"));
            GameObject stray = Engine.Prefab(new GameObject("Stray"));
            Holder h = new GameObject("holder").AddComponent<Holder>();
            h.Fx = fx;
            h.Parts = new[] { new Pieces { Piece = piece } };
            h.NotMarked = stray;
            D_MainSpawner spawner = new GameObject("spawner").AddComponent<D_MainSpawner>();
            // A pool of 2 is filled by a and b, so c has to grow the pool.
            spawner.PoolSize = 2;
            // The Prefabs list is what makes "CutFlash" spawnable by name.
            spawner.Prefabs = new[] { named };
            Transform target = new GameObject("target").transform;
            target.position = new Vector3(1, 2, 3);
            target.rotation = Quaternion.Euler(0, 90, 0);
            Engine.EndScene();

            GameObject a = D_MainSpawner.spawn(fx, target);
            Assert.True(a && a != fx && a.activeSelf);
            Assert.Equal(new Vector3(1, 2, 3), a.transform.position);
            // Comparing forward vectors within 1e-4 checks that the copy takes the target's
            // 90-degree yaw.
            Assert.True((target.forward - a.transform.forward).magnitude < 1e-4f);
            // instance.tr holds the transform of the most recent spawn.
            Assert.Same(a.transform, D_MainSpawner.instance.tr);
            GameObject b = D_MainSpawner.spawn(fx);
            Assert.True(b && b != a);
            // Every copy in use: the pool grows.
            GameObject c = D_MainSpawner.spawn(fx, target);
            Assert.True(c && c != a && c != b);
            Assert.Same(c.transform, D_MainSpawner.instance.tr);
            // Deactivating a frees it, so the next spawn hands back the same object.
            a.SetActive(false);
            Assert.Same(a, D_MainSpawner.spawn(fx, target));

            Assert.NotNull(D_MainSpawner.spawn("CutFlash", target));
            Assert.Null(D_MainSpawner.spawn("Nothing", target));
            Assert.Null(D_MainSpawner.spawn(stray));

            // [SubSpawnable(1)] inside a serializable array makes sub-spawner 1; its spawn reports the
            // object and its controller, whose machine starts over when the copy is reused.
            Assert.Equal(2, D_MainSpawner.SubSpawner.Length);
            GameObject p = D_MainSpawner.SubSpawner[1].Spawn(piece, target);
            Probe_SC sc = p.GetComponent<Probe_SC>();
            Assert.Same(p.transform, D_MainSpawner.SubSpawner[1].tr);
            Assert.Same(sc, D_MainSpawner.SubSpawner[1].sc);
            // One frame lets the machine start in state 0 (Entered 1). Reusing the copy restarts
            // it from state 0, and the next frame enters it again, giving 2.
            Engine.Frame();
            sc.Get_Msg("go1");
            Assert.Equal(1, sc.current_state);
            p.SetActive(false);
            Assert.Same(p, D_MainSpawner.SubSpawner[1].Spawn(piece));
            Engine.Frame();
            Assert.Equal(0, sc.current_state);
            Assert.Equal(2, sc.Entered);
        }

        [Fact]
        public void Sequence_steps_fire_at_their_times()
        {
            Engine.Reset();
            // With a 0.125 s step, frame 2 reaches 0.25 (ping) and frame 4 reaches 0.5 (lamp off).
            // The steps are listed out of time order on purpose.
            Engine.Step = 0.125f;
            Engine.BeginScene();
            Probe_SC owner = Probe("owner", Vector3.zero).GetComponent<Probe_SC>();
            GameObject lamp = new GameObject("lamp");
            GameObject child = new GameObject("seq");
            child.transform.parent = owner.transform;
            Sequencer seq = child.AddComponent<Sequencer>();
            seq.Name = "Activate";
            seq.Steps = new[]
            {
                new SequenceStep { Time = 0.5f, Target = lamp, Active = false },
                new SequenceStep { Time = 0.25f, Message = "ping" },
            };
            Engine.EndScene();

            Assert.Same(seq, Sequencer.Sequences["Activate"]);
            // Find looks up the sequence by name under the owner, which is the sequencer's parent;
            // an unknown name gives null.
            Assert.Same(seq, Sequencer.Find(owner, "Activate"));
            Assert.Null(Sequencer.Find(owner, "Deactivate"));
            // Init comes before Play.
            seq.Init();
            seq.Play();
            Engine.Frame();
            Assert.Empty(owner.Got);
            Engine.Frame();
            Assert.Equal(new[] { "ping" }, owner.Got);
            // At 0.375 the 0.5 step has not fired yet, so the lamp is still active.
            Engine.Frame();
            Assert.True(lamp.activeSelf);
            Engine.Frame();
            Assert.False(lamp.activeSelf);
        }

        [Fact]
        public void Navigator_tells_att_in_reach_and_lost_when_target_too_high()
        {
            Engine.Reset();
            Engine.BeginScene();
            GameObject puppet = Probe("puppet", Vector3.zero);
            DrakkarNav nav = puppet.AddComponent<DrakkarNav>();
            // The navigator stops within 2 units and reports the target lost when it is more than
            // 1 unit higher.
            nav.StopAtDistance = 2f;
            nav.LostTargetHeight = 1f;
            Transform hero = new GameObject("hero").transform;
            hero.position = new Vector3(10, 0, 0);
            Engine.EndScene();
            Probe_SC sc = puppet.GetComponent<Probe_SC>();

            nav.StartNavigation(hero);
            Engine.Frames(2);
            Assert.True(nav.Navigation);
            // A target along +x gives a heading of 90, and one along +z gives 0.
            Assert.Equal(90f, nav.NavigationDir, 3);
            Assert.Empty(sc.Got);

            // The horizontal distance is sqrt(1+1), about 1.41, which is under 2, and the height
            // 0.5 is under 1, so "att" is sent and navigation stops.
            hero.position = new Vector3(1, 0.5f, 1);
            Engine.Frame();
            Assert.False(nav.Navigation);
            Assert.Equal(new[] { "att" }, sc.Got);

            // A height of 3 exceeds 1, so within two frames navigation stops with "lost". The
            // heading is already set at StartNavigation.
            hero.position = new Vector3(0, 3, 10);
            nav.StartNavigation(hero);
            Assert.Equal(0f, nav.NavigationDir, 3);
            Engine.Frames(2);
            Assert.False(nav.Navigation);
            Assert.Equal(new[] { "att", "lost" }, sc.Got);
        }
    }
}
