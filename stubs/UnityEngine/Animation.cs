// Stand-in for Unity's legacy Animation: named clips with a length and events; states advance with
// Time.deltaTime after LateUpdate; an event calls SendMessage(functionName, parameter) on the object
// when its state's time crosses it; a clip that does not loop stops (and rewinds) at its end.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only Default and Loop exist here. Unity's WrapMode also has Once, Clamp, PingPong and
    /// ClampForever, and every mode but Loop acts here as a clip that stops and rewinds at its end.
    /// </summary>
    public enum WrapMode { Default = 0, Loop = 2 }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
        public string stringParameter;
    }

    public sealed class AnimationClip : Object
    {
        /// <summary>
        /// This is settable and set by the constructor here; in Unity, length is read-only and
        /// comes from the clip's curves.
        /// </summary>
        public float length;
        public WrapMode wrapMode;
        [NonSerialized] internal readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
        public AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default) { this.name = name; this.length = length; this.wrapMode = wrapMode; }
        public void AddEvent(AnimationEvent e) => eventList.Add(e);
    }

    public sealed class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float time, speed = 1, weight;
        public bool enabled;
        public int layer;
        public WrapMode wrapMode;
        public float length => clip.length;
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public AnimationClip[] clips = new AnimationClip[0];
        [NonSerialized] List<AnimationState> states;

        List<AnimationState> States
        {
            get
            {
                if (states != null) return states;
                states = new List<AnimationState>();
                if (clip != null) Make(clip, clip.name);
                foreach (var c in clips) if (c != null && this[c.name] == null) Make(c, c.name);
                return states;
            }
        }
        AnimationState Make(AnimationClip c, string n)
        {
            var s = new AnimationState { clip = c, name = n, wrapMode = c.wrapMode };
            states.RemoveAll(x => x.name == n);
            states.Add(s);
            return s;
        }

        internal override void EngineAwake()
        {
            if (playAutomatically && clip != null) Play();
        }
        internal bool Runs => onState;

        public AnimationState this[string name] => States.Find(s => s.name == name);
        public IEnumerator GetEnumerator() => States.ToArray().GetEnumerator();
        public void AddClip(AnimationClip c, string name)
        {
            States.RemoveAll(x => x.name == name);
            var l = new List<AnimationClip>(clips) { c };
            clips = l.ToArray();
            Make(c, name);
        }

        public bool IsPlaying(string name)
        {
            var s = this[name];
            return s != null && s.enabled;
        }

        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string name) => Start(name);
        /// <summary>
        /// fadeLength is ignored: the state jumps to full weight at once and the others on its
        /// layer stop, where Unity blends weights over fadeLength seconds.
        /// </summary>
        public void CrossFade(string name, float fadeLength = 0.3f) => Start(name);

        // A state already playing keeps its time, as in Unity.
        bool Start(string name)
        {
            var s = this[name];
            if (s == null)
            {
                Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (var o in States)
            {
                if (o != s && o.layer == s.layer) Halt(o);
            }
            if (!s.enabled) s.time = 0;
            s.enabled = true;
            s.weight = 1;
            return true;
        }
        static void Halt(AnimationState s)
        {
            s.enabled = false;
            s.time = 0;
            s.weight = 0;
        }
        public void Stop() { foreach (var s in States) Halt(s); }
        public void Stop(string name)
        {
            var s = this[name];
            if (s != null) Halt(s);
        }

        internal void Advance(float dt)
        {
            foreach (var s in States.ToArray())
            {
                if (!s.enabled) continue;
                float from = s.time, to = from + dt * s.speed, len = s.length;
                var mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                bool loops = mode == WrapMode.Loop;
                s.time = to;
                foreach (var e in s.clip.eventList.ToArray())
                {
                    if (Crosses(e.time, from, to, loops ? len : 0)) gameObject.SendMessage(e.functionName, e, SendMessageOptions.DontRequireReceiver);
                }
                if (!loops && to >= len) Halt(s);
            }
        }

        static bool Crosses(float t, float from, float to, float loop)
        {
            if (loop <= 0) return from < t && t <= to || from == 0 && t == 0 && to > 0;
            for (float k = Mathf.Floor(from / loop) * loop; k <= to; k += loop)
            {
                float at = k + t;
                if (from < at && at <= to || from == 0 && at == 0 && to > 0) return true;
            }
            return false;
        }
    }
}
