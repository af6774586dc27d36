// Stand-in for CloudOnce.Internal.DataManager and CloudOnce.Internal.Utils.CloudOnceUtils (CloudOnce is not here).
// The local store of the cloud variables is PlayerPrefs itself: each value under its own key "CloudOnce.<name>",
// written when set and read on every access (ints, floats and strings as such; bool as 0/1; uint as decimal text;
// DateTime as round-trip text). "CloudOnce:Keys" lists the names set so far (for Storage.DeleteAll). SaveToDisk
// flushes PlayerPrefs and writes "CloudOnceDevString" (the time of the save), the key the game tests for a fresh
// install.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace CloudOnce.Internal
{
    public static class DataManager
    {
        const string Prefix = "CloudOnce.";
        const string IndexKey = "CloudOnce:Keys";
        const string DevStringKey = "CloudOnceDevString";

        // Nothing to load: the values are read from PlayerPrefs when asked for.
        public static void InitDataManager() { }

        public static void SaveToDisk()
        {
            PlayerPrefs.SetString(DevStringKey, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
            PlayerPrefs.Save();
        }

        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        internal static T Get<T>(string name, T defaultValue)
        {
            var key = Prefix + name;
            if (!PlayerPrefs.HasKey(key)) return defaultValue;
            var c = CultureInfo.InvariantCulture;
            var text = PlayerPrefs.GetString(key, null);
            object value;
            uint u;
            DateTime d;
            if (typeof(T) == typeof(int)) value = PlayerPrefs.GetInt(key);
            else if (typeof(T) == typeof(float)) value = PlayerPrefs.GetFloat(key);
            else if (typeof(T) == typeof(bool)) value = PlayerPrefs.GetInt(key) != 0;
            else if (typeof(T) == typeof(string)) value = text;
            else if (typeof(T) == typeof(uint)) value = uint.TryParse(text, NumberStyles.Integer, c, out u) ? (object)u : null;
            else value = DateTime.TryParse(text, c, DateTimeStyles.RoundtripKind, out d) ? (object)d : null;
            return value is T ? (T)value : defaultValue;
        }

        internal static void Set<T>(string name, T value)
        {
            var key = Prefix + name;
            object v = value;
            if (v is int) PlayerPrefs.SetInt(key, (int)v);
            else if (v is float) PlayerPrefs.SetFloat(key, (float)v);
            else if (v is bool) PlayerPrefs.SetInt(key, (bool)v ? 1 : 0);
            else if (v is uint) PlayerPrefs.SetString(key, ((uint)v).ToString(CultureInfo.InvariantCulture));
            else if (v is DateTime) PlayerPrefs.SetString(key, ((DateTime)v).ToString("o", CultureInfo.InvariantCulture));
            else PlayerPrefs.SetString(key, (string)v);
            var names = Names();
            if (!names.Contains(name)) PlayerPrefs.SetString(IndexKey, string.Join("\n", names.Append(name)));
        }

        // Every value set so far goes back to its default.
        internal static void DeleteAll()
        {
            foreach (var name in Names()) PlayerPrefs.DeleteKey(Prefix + name);
            PlayerPrefs.DeleteKey(IndexKey);
        }

        static string[] Names()
        {
            return PlayerPrefs.GetString(IndexKey, "").Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }
    }
}

namespace CloudOnce.Internal.Utils
{
    public static class CloudOnceUtils
    {
        public static string ToBase64String(string text) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)); }

        public static string FromBase64StringToString(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
