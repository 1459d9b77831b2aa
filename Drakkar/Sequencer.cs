using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Drakkar
{
    /// <summary>
    /// One timed effect of a sequence, Time seconds after it starts: shakes Rumble by up to Amount for
    /// Duration seconds, switches Target on or off (Active), and sends Message to the owner the
    /// sequence was found for, each when set.
    /// </summary>
    [System.Serializable]
    public class SequenceStep
    {
        public float Time;
        public Transform Rumble;
        public float Amount, Duration;
        public GameObject Target;
        public bool Active = true;
        public string Message = string.Empty;
    }

    /// <summary>
    /// A named chain of timed effects. Every sequencer is listed in Sequences by its Name when it
    /// wakes; Find gives the one of that name on an owner's object or under it. Play runs the steps
    /// in the order of their times, on scaled time; plays may overlap.
    /// </summary>
    public class Sequencer : MonoBehaviour
    {
        public static Dictionary<string, Sequencer> Sequences = new Dictionary<string, Sequencer>();

        public string Name = string.Empty;
        public SequenceStep[] Steps = new SequenceStep[0];

        private State_Controller owner;
        private SequenceStep[] order;

        public static Sequencer Find(State_Controller owner, string name)
        {
            foreach (Sequencer s in owner.GetComponentsInChildren<Sequencer>(true))
            {
                if (s.Name != name) continue;
                s.owner = owner;
                return s;
            }
            return null;
        }

        /// <summary>Puts the steps in the order of their times (Play does it first when not done).</summary>
        public void Init()
        {
            order = Steps.OrderBy(s => s.Time).ToArray();
        }

        public void Play()
        {
            if (order == null) Init();
            StartCoroutine(Run(order));
        }

        private void Awake()
        {
            Sequences[Name] = this;
        }

        private void OnDestroy()
        {
            Sequencer s;
            if (Sequences.TryGetValue(Name, out s) && s == this) Sequences.Remove(Name);
        }

        private IEnumerator Run(SequenceStep[] steps)
        {
            float elapsed = 0f;
            foreach (SequenceStep s in steps)
            {
                while (elapsed < s.Time)
                {
                    yield return null;
                    elapsed += UnityEngine.Time.deltaTime;
                }
                if (s.Rumble) Rumbler.Play_Rumble(this, s.Rumble, s.Amount, s.Duration);
                if (s.Target) s.Target.SetActive(s.Active);
                if (s.Message != string.Empty && owner) owner.Get_Msg(s.Message);
            }
        }
    }

    /// <summary>Shakes transforms: a coroutine on the owner moves the target about its place, then puts it back.</summary>
    public static class Rumbler
    {
        private class Shake
        {
            public Vector3 Home;
            public int Count;
        }

        private static readonly Dictionary<Transform, Shake> shaking = new Dictionary<Transform, Shake>();

        /// <summary>
        /// Shakes target's local position by up to amount on each axis every frame for duration seconds
        /// of scaled time (nothing without a target). A target already shaking keeps its place from the first shake.
        /// </summary>
        public static void Play_Rumble(MonoBehaviour owner, Transform target, float amount, float duration)
        {
            if (!target) return;
            Shake s;
            if (!shaking.TryGetValue(target, out s)) shaking[target] = s = new Shake { Home = target.localPosition };
            s.Count++;
            owner.StartCoroutine(Run(target, s, amount, duration));
        }

        private static IEnumerator Run(Transform target, Shake s, float amount, float duration)
        {
            for (float t = 0f; t < duration; t += Time.deltaTime)
            {
                target.localPosition = s.Home + new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), Random.Range(-amount, amount));
                yield return null;
            }
            target.localPosition = s.Home;
            if (--s.Count == 0) shaking.Remove(target);
        }
    }
}
