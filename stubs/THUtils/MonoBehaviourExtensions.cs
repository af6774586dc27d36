// Stand-in for THUtils.MonoBehaviourExtensions (the studio's library is not here): delayed calls as coroutines on
// the given behaviour (they stop with it, as Unity coroutines do).
using System;
using System.Collections;
using UnityEngine;

namespace THUtils
{
    public static class MonoBehaviourExtensions
    {
        // seconds <= 0 runs the action on the next frame.
        public static void DelayExec(this MonoBehaviour behaviour, float seconds, Action action, bool realtime = false)
        {
            behaviour.StartCoroutine(DelayRoutine(seconds, action, realtime));
        }

        // Runs the action as soon as the condition holds (at once when it already does), checked once per frame.
        public static void DelayUntil(this MonoBehaviour behaviour, Func<bool> condition, Action action)
        {
            behaviour.StartCoroutine(UntilRoutine(condition, action));
        }

        public static void DelayExecNextFixedUpdate(this MonoBehaviour behaviour, Action action)
        {
            behaviour.StartCoroutine(FixedUpdateRoutine(action));
        }

        static IEnumerator DelayRoutine(float seconds, Action action, bool realtime)
        {
            if (seconds <= 0f) yield return null;
            else if (realtime) yield return new WaitForSecondsRealtime(seconds);
            else yield return new WaitForSeconds(seconds);
            action();
        }

        static IEnumerator UntilRoutine(Func<bool> condition, Action action)
        {
            while (!condition()) yield return null;
            action();
        }

        static IEnumerator FixedUpdateRoutine(Action action)
        {
            yield return new WaitForFixedUpdate();
            action();
        }
    }
}
