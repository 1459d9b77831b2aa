// Stand-in for Unity's rendering, audio, particles, shaders and gizmos: nothing is drawn or heard;
// every value set is kept so that code and tests can read it back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Shader : Object
    {
        internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
        /// <summary>
        /// Any name gives a new Shader here, a different object on each call, so two Finds of one
        /// name are never the same shader; Unity's Shader.Find gives null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static void SetGlobalFloat(string n, float v) => globals[n] = v;
        public static void SetGlobalColor(string n, Color v) => globals[n] = v;
        public static void SetGlobalVector(string n, Vector4 v) => globals[n] = v;
        public static float GetGlobalFloat(string n) => globals.TryGetValue(n, out var v) ? (float)v : 0f;
        public static Color GetGlobalColor(string n) => globals.TryGetValue(n, out var v) ? (Color)v : Color.clear;
        public static Vector4 GetGlobalVector(string n) => globals.TryGetValue(n, out var v) ? (Vector4)v : new Vector4(0, 0, 0, 0);
    }

    public class Material : Object
    {
        public Shader shader;
        [NonSerialized] Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) => this.shader = shader;
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            props = new Dictionary<string, object>(source.props);
        }
        T Get<T>(string n, T d) { object v; return props.TryGetValue(n, out v) && v is T ? (T)v : d; }
        public void SetFloat(string n, float v) => props[n] = v;
        public float GetFloat(string n) => Get(n, 0f);
        public void SetColor(string n, Color v) => props[n] = v;
        public Color GetColor(string n) => Get(n, Color.white);
        public void SetTexture(string n, Texture v) => props[n] = v;
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetTextureOffset(string n, Vector2 v) => props[n + "_ST.offset"] = v;
        public void SetTextureScale(string n, Vector2 v) => props[n + "_ST.scale"] = v;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
    }

    // renderer.material gives this renderer its own copy of the shared material, as in Unity.
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material[] sharedMaterials = new Material[0];
        [NonSerialized] bool own;
        // Seen by a camera: enabled, active, its position in an enabled camera's view. `seen` is the
        // last frame's answer (the engine sends OnBecameVisible/OnBecameInvisible when it changes).
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy && Camera.Sees(transform.position);
        [NonSerialized] internal bool seen;
        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set { sharedMaterials = new[] { value }; own = false; }
        }
        public Material[] materials
        {
            get
            {
                if (!own)
                {
                    sharedMaterials = Array.ConvertAll(sharedMaterials, m => m != null ? new Material(m) : null);
                    own = true;
                }
                return sharedMaterials;
            }
            set { sharedMaterials = value; own = true; }
        }
        public Material material
        {
            get
            {
                if (sharedMaterials.Length == 0) sharedMaterials = new[] { new Material((Shader)null) { name = "Default" } };
                return materials[0];
            }
            set { sharedMaterials = new[] { value }; own = true; }
        }
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public Color startColor = Color.white, endColor = Color.white;
        public void SetPosition(int i, Vector3 p) => positions[i] = p;
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5;
    }


    // A plain pinhole camera looking down its forward axis; screen pixels from Screen.width/height.
    public class Camera : Behaviour
    {
        public float fieldOfView = 60, farClipPlane = 1000;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);

        public static Camera main
        {
            get
            {
                foreach (var c in Engine.components)
                {
                    var cam = c as Camera;
                    if (cam != null && cam.onState && cam.gameObject.tag == "MainCamera") return cam;
                }
                return null;
            }
        }

        float Focal => Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float f = l.z != 0 ? Focal / l.z : 0;
            return new Vector3(Screen.width * 0.5f + l.x * f, Screen.height * 0.5f + l.y * f, l.z);
        }
        Vector3 ScreenDir(Vector3 s)
        {
            float dx = s.x - Screen.width * 0.5f, dy = s.y - Screen.height * 0.5f;
            return new Vector3(dx / Focal, dy / Focal, 1);
        }
        // Whether an enabled camera has p in front of it, within its far plane and on screen.
        internal static bool Sees(Vector3 p)
        {
            foreach (var c in Engine.components)
            {
                var cam = c as Camera;
                if (cam == null || !cam.onState || !cam.gameObject.IsLive) continue;
                var s = cam.WorldToScreenPoint(p);
                if (s.z > 0 && s.z < cam.farClipPlane && s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height) return true;
            }
            return false;
        }
        public Ray ScreenPointToRay(Vector3 s)
        {
            return new Ray(transform.position, transform.rotation * ScreenDir(s));
        }
    }


    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1;
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f);
    }

    // Keeps its state: playing or not (playOnAwake until told), emission, colour; emits nothing.
    public class ParticleSystem : Component
    {
        public bool enableEmission = true, playOnAwake = true;
        [NonSerialized] bool? playing;
        public bool isPlaying => (playing ?? playOnAwake) && gameObject.activeInHierarchy;
        public void Play(bool withChildren = true) => Each(withChildren, p => p.playing = true);
        public void Stop(bool withChildren = true) => Each(withChildren, p => p.playing = false);
        public void Clear(bool withChildren = true) { }
        void Each(bool children, Action<ParticleSystem> f)
        {
            if (children) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) f(p);
            else f(this);
        }
    }

    public sealed class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    // Keeps what it plays; isPlaying stays true for a looping clip, else until the clip's length
    // has passed in game time.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        [NonSerialized] float endsAt = -1;
        public bool isPlaying => endsAt >= 0 && (loop || Time.time < endsAt);
        public void Play()
        {
            if (clip != null) endsAt = Time.time + clip.length;
        }
        public void Stop() => endsAt = -1;
        public void PlayOneShot(AudioClip c, float volumeScale = 1) { }
    }


    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawSphere(Vector3 c, float r) { }
        public static void DrawWireSphere(Vector3 c, float r) { }
        public static void DrawIcon(Vector3 c, string name, bool allowScaling = true) { }
    }

}
