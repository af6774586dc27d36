// Stand-in for Unity's reading of serialized fields from text (Unity cannot be had here): fills the fields Unity keeps
// from JSON, shared by JsonUtility and Resources, with the JSON text helpers their writers use.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
    internal sealed class SerializedReader
    {
        static readonly JsonDocumentOptions Options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        readonly GameObject _prefab;

        // prefab: the root that "#..." references point into (null outside a prefab).
        public SerializedReader(GameObject prefab) { _prefab = prefab; }

        public static JsonDocument Parse(string json)
        {
            try { return JsonDocument.Parse(json, Options); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        // Sets each serialized field of target found in json (or under a [FormerlySerializedAs] name); others keep
        // their value. Then OnAfterDeserialize.
        public void Fill(JsonElement json, object target)
        {
            if (json.ValueKind != JsonValueKind.Object) return;
            foreach (var f in SerializationRules.Fields(target.GetType()))
            {
                JsonElement value;
                if (Find(json, f, out value)) f.SetValue(target, Read(value, f.FieldType, f.GetValue(target)));
            }
            var receiver = target as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnAfterDeserialize();
        }

        static bool Find(JsonElement json, FieldInfo f, out JsonElement value)
        {
            if (json.TryGetProperty(f.Name, out value)) return true;
            foreach (FormerlySerializedAsAttribute old in f.GetCustomAttributes(typeof(FormerlySerializedAsAttribute), false))
                if (json.TryGetProperty(old.oldName, out value)) return true;
            return false;
        }

        object Read(JsonElement e, Type t, object current)
        {
            if (typeof(Object).IsAssignableFrom(t)) return Reference(e, t);
            if (e.ValueKind == JsonValueKind.Null) return current;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : current;
            if (t == typeof(bool))
            {
                if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) return e.GetBoolean();
                return e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : current;
            }
            if (t.IsEnum)
            {
                object named;
                if (e.ValueKind == JsonValueKind.String) return Enum.TryParse(t, e.GetString(), true, out named) ? named : current;
                return e.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, Number(e, Enum.GetUnderlyingType(t))) : current;
            }
            if (t.IsPrimitive) return e.ValueKind == JsonValueKind.Number || e.ValueKind == JsonValueKind.String ? Number(e, t) : current;
            if (t.IsArray || SerializationRules.IsList(t))
            {
                if (e.ValueKind != JsonValueKind.Array) return current;
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var list = t.IsArray ? Array.CreateInstance(et, e.GetArrayLength()) : (IList)Activator.CreateInstance(t);
                int i = 0;
                foreach (var item in e.EnumerateArray())
                {
                    var value = Read(item, et, et.IsValueType ? SerializationRules.CreateInstance(et) : null);
                    if (t.IsArray) list[i++] = value;
                    else list.Add(value);
                }
                return list;
            }
            if (e.ValueKind != JsonValueKind.Object) return current;
            var target = current ?? SerializationRules.CreateInstance(t);
            Fill(e, target);
            return target;
        }

        static object Number(JsonElement e, Type t)
        {
            var text = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(float)) return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (t == typeof(double)) return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            var d = Math.Truncate(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
            return t == typeof(char) ? (object)(char)(ushort)d : Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
        }

        // "#" is the prefab root, "#A/B" a GameObject below it; any other string is a Resources path.
        Object Reference(JsonElement e, Type t)
        {
            // A reference is read only from a string, which is a Resources path or a "#..." path
            // inside a prefab; an object such as {"instanceID": ...} gives null here, whereas
            // Unity reads references in that instanceID form.
            if (e.ValueKind != JsonValueKind.String) return null;
            var s = e.GetString();
            if (s.Length == 0) return null;
            if (s[0] != '#') return Resources.LoadReference(s, t);
            GameObject go = null;
            if (_prefab != null)
            {
                var found = s.Length == 1 ? _prefab.transform : _prefab.transform.Find(s.Substring(1));
                if (found != null) go = found.gameObject;
            }
            Object result = go == null ? null : typeof(Component).IsAssignableFrom(t) ? go.GetComponent(t) : t.IsInstanceOfType(go) ? go : null;
            if (result == null) Debug.LogError("Cannot resolve the reference '" + s + "' to a " + t.Name + (_prefab == null ? " outside a prefab" : " in prefab " + _prefab.name));
            return result;
        }
    }

    internal static class JsonText
    {
        public static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // Shortest text that reads back to the same value; NaN and infinities as strings (JSON has no such numbers).
        public static string Float(double value, bool single)
        {
            var text = single ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : value.ToString("R", CultureInfo.InvariantCulture);
            return double.IsNaN(value) || double.IsInfinity(value) ? "\"" + text + "\"" : text;
        }
    }
}
