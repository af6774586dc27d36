// Stand-in for the THUtils value extensions (the studio's library is not here): float, Vector3, TimeSpan and list
// helpers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace THUtils
{
    public static class Extensions
    {
        public static bool Nearly(this float value, float other, float epsilon = 0.0001f)
        {
            return Math.Abs(value - other) <= epsilon;
        }

        public static Vector3 ToVector3(this float value)
        {
            return new Vector3(value, value, value);
        }

        public static Vector3 SetY(this Vector3 vector, float y)
        {
            vector.y = y;
            return vector;
        }

        public static Vector3 SetZ(this Vector3 vector, float z)
        {
            vector.z = z;
            return vector;
        }

        // Hours (all of them, days included), minutes and, with showSeconds, seconds, from the largest non-zero unit on:
        // "1h 05m 09s", "45s". Zero units after the first are left out unless showZeroUnits ("3h" or "3h 00m").
        // Nothing left gives the smallest unit ("0m" / "0s"); negative spans read as zero.
        public static string ToReadable(this TimeSpan span, bool showSeconds, bool showZeroUnits)
        {
            if (span < TimeSpan.Zero) span = TimeSpan.Zero;
            int[] values = { (int)span.TotalHours, span.Minutes, span.Seconds };
            string[] units = { "h", "m", "s" };
            int last = showSeconds ? 2 : 1;
            var parts = new List<string>();
            for (int i = 0; i <= last; i++)
            {
                bool first = parts.Count == 0;
                if (values[i] == 0 && (first ? i < last : !showZeroUnits)) continue;
                parts.Add((first ? values[i].ToString() : values[i].ToString("00")) + units[i]);
            }
            return string.Join(" ", parts);
        }

        // A new list of amount different entries of the list in random order (all of them when it has fewer).
        public static List<T> GetRandomAmount<T>(this List<T> list, int amount)
        {
            var result = new List<T>(list);
            int count = Math.Max(0, Math.Min(amount, result.Count));
            for (int i = 0; i < count; i++)
            {
                int j = UnityEngine.Random.Range(i, result.Count);
                T swap = result[i];
                result[i] = result[j];
                result[j] = swap;
            }
            result.RemoveRange(count, result.Count - count);
            return result;
        }
    }
}
