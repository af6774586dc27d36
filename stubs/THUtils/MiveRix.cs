// Stand-in for the MiveRix names of the THUtils library (the same library under its other name): each class here
// forwards to its THUtils original, so both names reach one singleton instance per type.
using System;
using UnityEngine;

namespace MiveRix
{
    public class Singleton<T> : THUtils.Singleton<T> where T : MonoBehaviour { }

    public class SingletonAutoInstance<T> : THUtils.SingletonAutoInstance<T> where T : MonoBehaviour { }

    public class ScriptableSingleton<T> : THUtils.ScriptableSingleton<T> where T : ScriptableObject { }

    public static class MonoBehaviourExtensions
    {
        public static void DelayExec(this MonoBehaviour behaviour, float seconds, Action action, bool realtime = false)
        {
            THUtils.MonoBehaviourExtensions.DelayExec(behaviour, seconds, action, realtime);
        }

        public static void DelayUntil(this MonoBehaviour behaviour, Func<bool> condition, Action action)
        {
            THUtils.MonoBehaviourExtensions.DelayUntil(behaviour, condition, action);
        }

        public static void DelayExecNextFixedUpdate(this MonoBehaviour behaviour, Action action)
        {
            THUtils.MonoBehaviourExtensions.DelayExecNextFixedUpdate(behaviour, action);
        }
    }

    public static class UnityUtils
    {
        public static string ToStringWithThousandSeperator(this int value) { return THUtils.UnityUtils.ToStringWithThousandSeperator(value); }
        public static float Map(float value, float fromMin, float fromMax, float toMin, float toMax) { return THUtils.UnityUtils.Map(value, fromMin, fromMax, toMin, toMax); }
        public static Vector3 Map(Vector3 value, float fromMin, float fromMax, float toMin, float toMax) { return THUtils.UnityUtils.Map(value, fromMin, fromMax, toMin, toMax); }
        public static int RandomBetween(this AdvancedInspector.RangeInt range, bool maxInclusive = false) { return THUtils.UnityUtils.RandomBetween(range, maxInclusive); }
        public static float RandomBetween(this AdvancedInspector.RangeFloat range) { return THUtils.UnityUtils.RandomBetween(range); }
        public static void SetLayer(GameObject gameObject, string layer, bool recursive) { THUtils.UnityUtils.SetLayer(gameObject, layer, recursive); }
        public static void ForceScrollTo(UnityEngine.UI.ScrollRect scroll, Transform target, float offset, float duration = 0f) { THUtils.UnityUtils.ForceScrollTo(scroll, target, offset, duration); }
    }

    public static class Extensions
    {
        public static bool Nearly(this float value, float other, float epsilon = 0.0001f) { return THUtils.Extensions.Nearly(value, other, epsilon); }
        public static Vector3 ToVector3(this float value) { return THUtils.Extensions.ToVector3(value); }
        public static Vector3 SetY(this Vector3 vector, float y) { return THUtils.Extensions.SetY(vector, y); }
        public static string ToReadable(this TimeSpan span, bool showSeconds, bool showZeroUnits) { return THUtils.Extensions.ToReadable(span, showSeconds, showZeroUnits); }
    }

    public static class DisplayDevice
    {
        public static float DotsPerCentimeter { get { return THUtils.DisplayDevice.DotsPerCentimeter; } }
    }
}
