// Stand-in for the Unity engine's player loop: the host (play/ or a test) drives it.
//
// HOST API
//   Engine.Reset()              destroy every object (no OnDisable/OnDestroy), clear Input, Time back
//                               to 0, Screen 1280x720, no pending level, Random.seed 12345, Step 1/30.
//                               Call before each test/scene.
//   Engine.BeginScene() ... Engine.EndScene()
//                               build a scene like Unity deserialises one: objects/components made in
//                               between get NO callbacks, so set their inspector fields freely; EndScene
//                               then calls Awake (+ OnEnable if enabled) on every active object, in
//                               creation order. Start runs before the first Update of the next Frame.
//                               Outside BeginScene/EndScene, AddComponent calls Awake/OnEnable at once
//                               (like Unity), and Instantiate does so on the clone.
//   Engine.Prefab(go)           marks go (and what is parented under it) as an asset: no callbacks, not
//                               found by GameObject.Find/FindObjectsOfType, no physics. Object.Instantiate
//                               makes live copies (fields copied, references inside the hierarchy
//                               remapped to the copy). Make prefabs inside BeginScene/EndScene, or call
//                               Prefab(go) before adding components.
//   Engine.SceneLoader          Action<string>: the host's scene builder. Application.LoadLevel takes
//                               effect at the end of the current frame: every object is
//                               destroyed, Application.loadedLevelName is set, then
//                               SceneLoader(name) runs inside BeginScene/EndScene.
//   Engine.LoadScene(name)      does the same at once (the host's first scene).
//   Engine.Levels               string[] of scene names in build order (Application.LoadLevel(int)).
//   Engine.Frame() / Frames(n)  run one / n frames (see order below).
//   Engine.Step                 seconds per frame (default 1/30). Time.deltaTime = Step * timeScale.
//   Engine.ApplicationPause(b)  sends OnApplicationPause(b) to every live MonoBehaviour.
//   Input.SetKey/SetAxis/SetTouches/SetMouse/SetJoystickNames feed input (see Input.cs);
//   Down/Up edges compare with the previous frame, so they last one frame.
//   Application.persistentDataPath is settable (default <temp>/UnityStandIn).
//
// FRAME ORDER: time advances; Start (once, for enabled components not started yet); FixedUpdate (once,
// when timeScale > 0); physics step (Rigidbody velocity/gravity/support, then trigger messages
// OnTriggerEnter/Stay/Exit, which need a Rigidbody on one side as in Unity); Update; coroutines;
// LateUpdate; renderers whose visibility changed get OnBecameVisible/OnBecameInvisible; animation advance (clip events via SendMessage); pending LoadLevel.
// Messages are instance methods of any visibility found by reflection (cached per type); an
// exception thrown by one propagates out of Frame() (so a test sees it).
// Notes: Camera.main is the first enabled camera whose GameObject.tag is "MainCamera". Layer names come
// from <game dir>/ProjectSettings/Layers.txt; Resources.Load reads <game dir>/Resources/<path>.*.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static Action<string> SceneLoader;
        public static string[] Levels = new string[0];
        public static float Step = 1f / 30f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool building, silent;
        internal static string pendingLevel;
        static int nextId = 1;
        internal static int NewId() => nextId++;

        public static void Reset()
        {
            building = false;
            silent = true;
            foreach (var go in objects.ToArray())
            {
                if (go.transform.parent == null) Object.DestroyImmediate(go);
            }
            silent = false;
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            pendingLevel = null;
            Step = 1f / 30f;
            Time.Reset();
            Input.Reset();
            Screen.width = 1280;
            Screen.height = 720;
            Application.loadedLevelName = "";
            Random.seed = 12345;
            Physics.Reset();
            Shader.globals.Clear();
        }

        public static void BeginScene() => building = true;

        public static void EndScene()
        {
            building = false;
            foreach (var go in objects.ToArray())
            {
                if (go.transform.parent == null) RefreshTree(go);
            }
        }

        public static GameObject Prefab(GameObject go)
        {
            go.asset = true;
            return go;
        }

        public static void LoadScene(string name)
        {
            pendingLevel = null;
            foreach (var go in objects.ToArray())
            {
                if (go && go.transform.parent == null) Object.DestroyImmediate(go);
            }
            Application.loadedLevelName = name;
            BeginScene();
            try { if (SceneLoader != null) SceneLoader(name); }
            finally { EndScene(); }
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Frame()
        {
            Time.Advance(Step);
            if (Time.timeScale > 0)
            {
                Each("FixedUpdate");
                Physics.Simulate(Time.deltaTime);
            }
            Each("Update");
            RunCoroutines();
            Each("LateUpdate");
            foreach (var c in components.ToArray())
            {
                var r = c as Renderer;
                if (r == null || !r.gameObject.IsLive || !r.gameObject.activeInHierarchy || r.isVisible == r.seen) continue;
                r.seen = !r.seen;
                r.gameObject.SendMessage(r.seen ? "OnBecameVisible" : "OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
            }
            foreach (var c in components.ToArray())
            {
                var a = c as Animation;
                if (a != null && a.Runs) a.Advance(Time.deltaTime);
            }
            Input.EndFrame();
            if (pendingLevel != null) LoadScene(pendingLevel);
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (var c in components.ToArray())
            {
                var b = c as MonoBehaviour;
                if (b && b.gameObject.IsLive && b.awoken) Call(b, "OnApplicationPause", paused);
            }
        }

        // Runs a per-frame message on every live, active, enabled MonoBehaviour (Start first if needed).
        static void Each(string msg)
        {
            foreach (var c in components.ToArray())
            {
                var b = c as MonoBehaviour;
                if (b == null || !b.onState) continue;
                if (!b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                    if (!b.onState) continue;
                }
                Call(b, msg);
            }
        }

        // Awake / OnEnable / OnDisable for every behaviour in go's hierarchy, as its state now asks.
        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                var b = c as Behaviour;
                if (b != null) Refresh(b);
            }
            foreach (var t in go.transform.children.ToArray()) RefreshTree(t.gameObject);
        }

        internal static void Refresh(Behaviour b)
        {
            if (b.destroyed) return;
            bool live = !building && b.gameObject.IsLive && b.gameObject.activeInHierarchy;
            if (live && !b.awoken)
            {
                b.awoken = true;
                b.EngineAwake();
                if (b is MonoBehaviour) Call(b, "Awake");
                if (b.destroyed) return;
            }
            bool on = live && b.enabled && b.awoken;
            if (on == b.onState) return;
            b.onState = on;
            if (b is MonoBehaviour)
            {
                Call(b, on ? "OnEnable" : "OnDisable");
                if (!on && !b.gameObject.activeInHierarchy) StopCoroutines((MonoBehaviour)b, null);
            }
        }

        // ---- messages ----
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo Find(Type t, string name)
        {
            Dictionary<string, MethodInfo> m;
            if (!cache.TryGetValue(t, out m)) cache[t] = m = new Dictionary<string, MethodInfo>();
            MethodInfo mi;
            if (m.TryGetValue(name, out mi)) return mi;
            for (var k = t; k != null && mi == null; k = k.BaseType)
            {
                foreach (var x in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition) { mi = x; break; }
                }
            }
            return m[name] = mi;
        }

        // Calls the message on c if it has it; the argument is passed when the method takes one.
        internal static bool Call(Component c, string name, object arg = null)
        {
            if (silent) return false;
            var mi = Find(c.GetType(), name);
            if (mi == null) return false;
            var ps = mi.GetParameters();
            try
            {
                object r = mi.Invoke(c, ps.Length == 0 ? null : new[] { Arg(ps[0].ParameterType, arg) });
                var e = r as IEnumerator;
                if (e != null && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine(e);
            }
            catch (TargetInvocationException ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
            return true;
        }

        static object Arg(Type t, object arg)
        {
            var ev = arg as AnimationEvent;
            if (ev != null && t != typeof(AnimationEvent)) arg = t == typeof(int) ? ev.intParameter : t == typeof(string) ? ev.stringParameter : null;
            if (arg == null && t.IsValueType) return Activator.CreateInstance(t);
            return arg;
        }

        // ---- coroutines ----
        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.frame == Time.frameCount) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) continue;
                Resume(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Resume(Coroutine co)
        {
            if (co.wait != null && !co.wait.done) return;
            co.frame = Time.frameCount;
            co.wait = null;
            if (!co.routine.MoveNext())
            {
                co.done = true;
                return;
            }
            object y = co.routine.Current;
            if (y is Coroutine) co.wait = (Coroutine)y;
            else if (y is IEnumerator) co.wait = co.owner.StartCoroutine((IEnumerator)y);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines)
            {
                if (co.owner == (object)owner && (which == null || which(co))) co.done = true;
            }
        }
    }
}
