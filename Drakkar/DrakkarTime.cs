using UnityEngine;

namespace Drakkar
{
    /// <summary>
    /// Game pause. Pausing stops scaled time (Time.timeScale 0, so scaled tweens, animation and
    /// physics hold); unpausing gives back the time scale that was running, e.g. bullet time's 0.2.
    /// </summary>
    public static class DrakkarTime
    {
        private static float resumeScale = 1f;

        public static bool Pause { get; private set; }

        public static void SetPause(bool pause)
        {
            if (pause == Pause) return;
            Pause = pause;
            if (pause)
            {
                resumeScale = Time.timeScale;
                Time.timeScale = 0f;
            }
            else Time.timeScale = resumeScale;
        }

        /// <summary>The frame's game time: 0 while paused.</summary>
        public static float DeltaTime()
        {
            return Pause ? 0f : Time.deltaTime;
        }
    }
}
