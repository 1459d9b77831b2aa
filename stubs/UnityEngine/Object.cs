// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// coroutines, and the attributes and enums that go with them. Driven by Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Mimics Unity's object model on lists held by Engine: a GameObject registers itself in
    /// Engine.objects when built, each attached component joins Engine.components, and
    /// DestroyImmediate takes them out again. Lifecycle calls, enabling, coroutine steps and
    /// messages all go through Engine. Instantiate copies a tree by reflection and points
    /// references inside it at the copies.
    /// </summary>
    public enum HideFlags { HideInHierarchy = 1 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] readonly int id = Engine.NewId();
        public string name;
        public HideFlags hideFlags;

        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
        public override string ToString() => name + " (" + GetType().Name + ")";

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b)
        {
            if (Dead(a) || Dead(b)) return Dead(a) && Dead(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void DestroyImmediate(Object o)
        {
            if (Dead(o)) return;
            var go = o as GameObject;
            var c = o as Component;
            if (c is Transform) go = c.gameObject;
            if (go != null)
            {
                foreach (var t in go.transform.children.ToArray()) DestroyImmediate(t.gameObject);
                foreach (var k in go.components.ToArray()) if (!(k is Transform)) DestroyImmediate(k);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.transform.destroyed = true;
                go.destroyed = true;
                Engine.objects.Remove(go);
                return;
            }
            if (c != null)
            {
                var b = c as Behaviour;
                if (b != null && b.onState)
                {
                    b.onState = false;
                    Engine.Call(b, "OnDisable");
                }
                if (c is MonoBehaviour)
                {
                    if (b.awoken) Engine.Call(c, "OnDestroy");
                    Engine.StopCoroutines((MonoBehaviour)c, null);
                }
                c.gameObject.components.Remove(c);
                Engine.components.Remove(c);
            }
            o.destroyed = true;
        }


        /// <summary>
        /// Only components are searched here, so asking for typeof(GameObject) gives an empty
        /// array, whereas Unity returns the active GameObjects.
        /// </summary>
        public static Object[] FindObjectsOfType(Type t)
        {
            return Engine.components.FindAll(c => t.IsInstanceOfType(c) && c.gameObject.IsLive && c.gameObject.activeInHierarchy).ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            var comp = original as Component;
            var src = original as GameObject ?? (comp != null ? comp.gameObject : null);
            if (src == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(src, null, map);
            root.name = src.name + "(Clone)";
            root.asset = false;
            foreach (var kv in map)
            {
                if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
            }
            Engine.RefreshTree(root);
            return (T)(comp != null ? map[comp] : root);
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.layer = src.layer;
            go.tag = src.tag;
            go.hideFlags = src.hideFlags;
            go.activeSelf = src.activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null)
            {
                go.transform.parentT = parent;
                parent.children.Add(go.transform);
            }
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                map[c] = go.Attach(c.GetType());
            }
            foreach (var t in src.transform.children) CloneTree(t.gameObject, go.transform, map);
            return go;
        }

        // Unity copies serialized fields: public or [SerializeField] ones in scripts, all of the engine's own.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            var o = v as Object;
            if (o != null)
            {
                Object m;
                return map.TryGetValue(o, out m) ? m : o;
            }
            var a = v as Array;
            if (a != null)
            {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            var t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) l.Add(CopyValue(x, map));
                return l;
            }
            if (t.IsValueType || (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t))
            {
                var n = t.IsValueType ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                for (var k = t; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
                {
                    foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(n, CopyValue(f.GetValue(v), map));
                    }
                }
                return n;
            }
            return v;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool asset;
        public Transform transform { get; private set; }
        public int layer;
        /// <summary>
        /// Any string can be set as a tag here, whereas Unity throws when the tag is not defined in
        /// the project.
        /// </summary>
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            activeSelf = true;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
            foreach (var t in types) AddComponent(t);
        }

        internal bool IsLive => !destroyed && !transform.root.gameObject.asset;
        public GameObject gameObject => this;
        public bool activeInHierarchy
        {
            get => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Engine.RefreshTree(this);
        }


        internal Component Attach(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            Engine.components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            }
            var c = Attach(t);
            var b = c as Behaviour;
            if (b != null) Engine.Refresh(b);
            return c;
        }

        public Component GetComponent(Type t)
        {
            foreach (var c in components) if (t.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component[] GetComponents(Type t) => components.FindAll(t.IsInstanceOfType).ToArray();
        public T[] GetComponents<T>() => Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
        }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false)
        {
            var r = new List<Component>();
            Collect(t, includeInactive, r);
            return r.ToArray();
        }
        void Collect(Type t, bool inactive, List<Component> r)
        {
            if (!inactive && !activeInHierarchy) return;
            r.AddRange(GetComponents(t));
            foreach (var ch in transform.children) ch.gameObject.Collect(t, inactive, r);
        }

        public void SendMessage(string name, object value = null, SendMessageOptions opt = SendMessageOptions.RequireReceiver)
        {
            bool got = false;
            if (activeInHierarchy)
            {
                foreach (var c in components.ToArray())
                {
                    if (c is MonoBehaviour && !c.destroyed) got |= Engine.Call(c, name, value);
                }
            }
            if (!got && opt == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver on " + this.name);
        }

        public static GameObject Find(string name)
        {
            var path = name.TrimStart('/').Split('/');
            foreach (var go in Engine.objects)
            {
                if (go.name != path[0] || go.transform.parent != null || !go.IsLive) continue;
                var t = go.transform.Find(string.Join("/", path, 1, path.Length - 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            if (path.Length > 1) return null;
            foreach (var go in Engine.objects)
            {
                if (go.name == name && go.IsLive && go.activeInHierarchy) return go;
            }
            return null;
        }

        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Renderer renderer => GetComponent<Renderer>();
        public Collider collider => GetComponent<Collider>();
        public Animation animation => GetComponent<Animation>();
        public Camera camera => GetComponent<Camera>();
        public Light light => GetComponent<Light>();
        public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
    }

    public class Component : Object
    {
        [NonSerialized] GameObject go;
        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public new string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        public Rigidbody rigidbody => go.rigidbody;
        public Renderer renderer => go.renderer;
        public Collider collider => go.collider;
        public Animation animation => go.animation;
        public Light light => go.light;
        public ParticleSystem particleSystem => go.particleSystem;
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool awoken, onState;
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.Refresh(this);
            }
        }
        internal virtual void EngineAwake() { }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(co);
            Engine.Resume(co);
            return co;
        }
        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);

    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Coroutine wait;
        internal int frame = -1;
        internal bool done;
    }

    // ---- attributes (markers only) ----
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute { }
    public sealed class RangeAttribute : PropertyAttribute
    {
        /// <summary>
        /// This stub drops the limits; Unity's RangeAttribute keeps them in its min and max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
    public sealed class SerializeField : Attribute { }
    public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only one required type is taken here; Unity's RequireComponent also has constructors for
        /// two and three types, which fill m_Type1 and m_Type2.
        /// </summary>
        public RequireComponent(Type a) => m_Type0 = a;
    }
}
