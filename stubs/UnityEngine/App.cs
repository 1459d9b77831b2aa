// Stand-in for Unity's Time, Screen, Application, Resources, TextAsset, Debug, NavMesh (Unity 4 layer
// names) and Handheld: plain values that the host (Engine) drives; nothing is shown or opened.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        static float? fixedStep;
        public static float fixedDeltaTime { get => fixedStep ?? Engine.Step; set => fixedStep = value; }
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            timeScale = 1;
            fixedStep = null;
            deltaTime = time = realtimeSinceStartup = 0;
            frameCount = 0;
        }
        internal static void Advance(float step)
        {
            frameCount++;
            realtimeSinceStartup += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
    }


    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static int targetFrameRate = -1;
        static string dataDir = Path.Combine(Path.GetTempPath(), "UnityStandIn");
        // Settable by the host or a test; made when read, as the device would have it.
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataDir); return dataDir; }
            set => dataDir = value;
        }

        // Takes effect at the end of the current frame (see Engine).
        public static void LoadLevel(string name) => Engine.pendingLevel = name;
        public static void LoadLevel(int index) => LoadLevel(Engine.Levels[index]);
        /// <summary>
        /// Only prints in this stub; Unity's Application.Quit ends the running player.
        /// </summary>
        public static void Quit() => Console.WriteLine("[Application] Quit");
        /// <summary>
        /// Only prints the URL in this stub; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[Application] OpenURL " + url);
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public byte[] bytes { get; internal set; }
        public override string ToString() => text;
    }

    // Reads Resources/<path>.* under the game's folder (src/Resources is copied there).
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            // Only text assets load in this stub: any other asked type gives null, unlike Unity,
            // whose Resources.Load also loads textures, prefabs and other assets.
            if (!typeof(TextAsset).IsAssignableFrom(type) && type != typeof(Object)) return null;
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(path);
            foreach (var f in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(f) != name && Path.GetFileName(f) != name) continue;
                return new TextAsset { name = name, bytes = File.ReadAllBytes(f), text = File.ReadAllText(f) };
            }
            return null;
        }
    }

    public static class Debug
    {
        public static void Log(object m) => Console.WriteLine(m);
        public static void LogWarning(object m) => Console.WriteLine("Warning: " + m);
        public static void LogError(object m) => Console.WriteLine("Error: " + m);
    }

    // Unity 4 navmesh layers: Default, Not Walkable, Jump, then the project's own.
    public static class NavMesh
    {
        public static string[] layers = { "Default", "Not Walkable", "Jump" };
        public static int GetNavMeshLayerFromName(string name) => Array.IndexOf(layers, name);
    }

    public enum FullScreenMovieControlMode { CancelOnInput = 2 }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode mode)
        {
            // Plays nothing and returns true at once in this stub, unlike Unity, which plays the
            // movie full screen.
            Console.WriteLine("[Handheld] PlayFullScreenMovie " + path + " (" + mode + ")");
            return true;
        }
    }
}
