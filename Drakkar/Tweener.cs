using System;
using System.Collections;
using UnityEngine;

namespace Drakkar
{
    /// <summary>
    /// Timed calls. Each runs as a coroutine on the MonoBehaviour handed in, so its
    /// StopAllCoroutines cancels it. A lerp calls its step with t from 0 to exactly 1 (shaped by the
    /// curve when one is given), then its end callback once with t = 1.
    /// </summary>
    public static class Tweener
    {
        /// <summary>Calls back once after delay seconds of scaled time.</summary>
        public static void DelayCall(MonoBehaviour host, Action<float> callback, float delay)
        {
            host.StartCoroutine(Delay(callback, delay));
        }

        /// <summary>Lerps over duration seconds of scaled time.</summary>
        public static void LerpCall(MonoBehaviour host, Action<float> step, Action<float> end, float duration, AnimationCurve curve = null)
        {
            host.StartCoroutine(Lerp(step, end, duration, curve, false));
        }

        /// <summary>Lerps over duration seconds of real time, so it runs while the game is paused.</summary>
        public static void LerpCallGUI(MonoBehaviour host, Action<float> step, Action<float> end, float duration, AnimationCurve curve)
        {
            host.StartCoroutine(Lerp(step, end, duration, curve, true));
        }

        /// <summary>
        /// Moves mover from where it stands to target (which may move meanwhile): its position,
        /// rotation and scale, each when asked for.
        /// </summary>
        public static void LerpTransform(MonoBehaviour host, Transform mover, Transform target, bool position, float duration, AnimationCurve curve, bool rotation, bool scale)
        {
            Vector3 p = mover.position, s = mover.localScale;
            Quaternion r = mover.rotation;
            host.StartCoroutine(Lerp(t =>
            {
                if (position) mover.position = Vector3.Lerp(p, target.position, t);
                if (rotation) mover.rotation = Quaternion.Lerp(r, target.rotation, t);
                if (scale) mover.localScale = Vector3.Lerp(s, target.localScale, t);
            }, null, duration, curve, false));
        }

        /// <summary>A lerp whose calls also get the transform handed in.</summary>
        public static void LerpTransformCall(MonoBehaviour host, Action<float, Transform> step, Action<float, Transform> end, float duration, AnimationCurve curve, Transform target)
        {
            host.StartCoroutine(Lerp(step == null ? null : t => step(t, target), end == null ? null : t => end(t, target), duration, curve, false));
        }

        private static IEnumerator Delay(Action<float> callback, float delay)
        {
            for (float elapsed = 0f; elapsed < delay; elapsed += Time.deltaTime)
                yield return null;
            callback?.Invoke(1f);
        }

        private static IEnumerator Lerp(Action<float> step, Action<float> end, float duration, AnimationCurve curve, bool realTime)
        {
            float start = Time.realtimeSinceStartup, elapsed = 0f;
            while (elapsed < duration)
            {
                step?.Invoke(Shape(elapsed / duration, curve));
                yield return null;
                elapsed = realTime ? Time.realtimeSinceStartup - start : elapsed + Time.deltaTime;
            }
            step?.Invoke(Shape(1f, curve));
            end?.Invoke(1f);
        }

        private static float Shape(float t, AnimationCurve curve)
        {
            return curve != null ? curve.Evaluate(t) : t;
        }
    }
}
