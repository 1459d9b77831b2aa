namespace Drakkar
{
    /// <summary>Debug log of the framework.</summary>
    public static class DDebug
    {
        public static void Log(string message)
        {
            UnityEngine.Debug.Log(message);
        }
    }

    /// <summary>On-screen console of the framework; its lines go to the engine's log.</summary>
    public static class DrakkarConsole
    {
        public static void Log(string message)
        {
            UnityEngine.Debug.Log(message);
        }
    }
}
