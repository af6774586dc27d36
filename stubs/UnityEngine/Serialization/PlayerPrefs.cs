// Stand-in for UnityEngine.PlayerPrefs (Unity cannot be had here): ints, floats and strings kept in one JSON file,
// PlayerPrefs.json under Application.persistentDataPath, written on every change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object _lock = new object();
        static readonly string[] Sections = { "ints", "floats", "strings" };
        static Dictionary<string, object> _values;
        static string _file;

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static bool HasKey(string key)
        {
            lock (_lock) return Values().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (_lock) if (Values().Remove(key)) Write();
        }

        public static void DeleteAll()
        {
            lock (_lock)
            {
                Values().Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (_lock)
            {
                Values();
                Write();
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                object value;
                return Values().TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
            }
        }

        static void Set(string key, object value)
        {
            lock (_lock)
            {
                Values()[key] = value;
                // Set, DeleteKey and DeleteAll write the file at once, unlike Unity, which keeps
                // changes in memory until Save is called or the application quits.
                Write();
            }
        }

        // The values of the current persistentDataPath, read again when that folder changes.
        static Dictionary<string, object> Values()
        {
            var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            if (file == _file) return _values;
            _values = new Dictionary<string, object>();
            _file = file;
            if (!File.Exists(file)) return _values;
            try
            {
                using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
                    foreach (var section in Sections)
                    {
                        JsonElement entries;
                        if (!doc.RootElement.TryGetProperty(section, out entries)) continue;
                        foreach (var p in entries.EnumerateObject())
                            _values[p.Name] = section == "ints" ? p.Value.GetInt32()
                                : section == "floats" ? float.Parse(p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture)
                                : (object)p.Value.GetString();
                    }
            }
            catch (System.Exception e)
            {
                Debug.LogError("PlayerPrefs: cannot read " + file + ": " + e.Message);
            }
            return _values;
        }

        // Written to a temporary file first, so a run killed while writing keeps the previous file whole.
        static void Write()
        {
            var sb = new StringBuilder("{");
            for (int i = 0; i < Sections.Length; i++)
            {
                sb.Append(i == 0 ? "\n  " : ",\n  ").Append('"').Append(Sections[i]).Append("\": {");
                bool first = true;
                foreach (var p in _values)
                {
                    if (i != (p.Value is int ? 0 : p.Value is float ? 1 : 2)) continue;
                    sb.Append(first ? "\n    " : ",\n    ");
                    first = false;
                    JsonText.Quote(sb, p.Key);
                    sb.Append(": ");
                    if (p.Value is string) JsonText.Quote(sb, (string)p.Value);
                    else if (p.Value is float) sb.Append(JsonText.Float((float)p.Value, true));
                    else sb.Append(((int)p.Value).ToString(CultureInfo.InvariantCulture));
                }
                sb.Append(first ? "}" : "\n  }");
            }
            sb.Append("\n}\n");
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            var temp = _file + ".tmp";
            File.WriteAllText(temp, sb.ToString());
            File.Move(temp, _file, true);
        }
    }
}
