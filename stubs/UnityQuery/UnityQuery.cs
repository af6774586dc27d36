// Stand-in for the parts of UnityQuery the game calls besides Swizzling (which is in src): Colors, Collections, Log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityQuery
{
    public static class Colors
    {
        public static Color WithAlpha(this Color color, float alpha) { return new Color(color.r, color.g, color.b, alpha); }
    }

    public static class Collections
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) { return source == null || !source.Any(); }
    }

    public static class Log
    {
        public static string WithTimestamp(string message) { return "[" + DateTime.Now.ToString("HH:mm:ss.fff") + "] " + message; }
    }
}
