// Stand-in for UnityEngine.JsonUtility (Unity cannot be had here): Unity's rules (the serialized fields, nested
// [Serializable] classes, lists and arrays, enums as numbers, serialization callbacks); Object references as their
// Resources path.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var w = new Writer(prettyPrint);
            w.WriteObject(obj, obj.GetType(), 0);
            return w.ToString();
        }

        public static T FromJson<T>(string json)
        {
            var result = FromJson(json, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            if (string.IsNullOrWhiteSpace(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var target = SerializationRules.CreateInstance(type);
            Read(json, target);
            return target;
        }

        static void Read(string json, object target)
        {
            using (var doc = SerializedReader.Parse(json))
            {
                if (doc.RootElement.ValueKind != System.Text.Json.JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                new SerializedReader(null).Fill(doc.RootElement, target);
            }
        }

        sealed class Writer
        {
            readonly StringBuilder _sb = new StringBuilder();
            readonly bool _pretty;
            int _indent;

            public Writer(bool pretty) { _pretty = pretty; }

            public override string ToString() { return _sb.ToString(); }

            // Writes obj's serialized fields as the declared type has them (Unity keeps no subclass data).
            public void WriteObject(object obj, Type type, int depth)
            {
                var receiver = obj as ISerializationCallbackReceiver;
                if (receiver != null) receiver.OnBeforeSerialize();
                _sb.Append('{');
                _indent++;
                bool first = true;
                foreach (var f in SerializationRules.Fields(type))
                {
                    Next(ref first);
                    JsonText.Quote(_sb, f.Name);
                    _sb.Append(_pretty ? ": " : ":");
                    WriteValue(f.GetValue(obj), f.FieldType, depth);
                }
                Close(first, '}');
            }

            void WriteValue(object v, Type t, int depth)
            {
                // Object references are written as the Resources path the object was loaded from,
                // or null when it has none, unlike Unity, which writes each reference as an object
                // holding its instanceID.
                if (typeof(Object).IsAssignableFrom(t))
                {
                    var path = Resources.PathOf(v as Object);
                    if (path == null) _sb.Append("null");
                    else JsonText.Quote(_sb, path);
                }
                else if (t == typeof(string)) JsonText.Quote(_sb, (string)v ?? "");
                else if (t == typeof(bool)) _sb.Append((bool)v ? "true" : "false");
                else if (t.IsEnum) _sb.Append(((IFormattable)Convert.ChangeType(v, Enum.GetUnderlyingType(t))).ToString(null, CultureInfo.InvariantCulture));
                else if (t == typeof(float)) _sb.Append(JsonText.Float((float)v, true));
                else if (t == typeof(double)) _sb.Append(JsonText.Float((double)v, false));
                else if (t == typeof(char)) _sb.Append((int)(char)v);
                else if (t.IsPrimitive) _sb.Append(((IFormattable)v).ToString(null, CultureInfo.InvariantCulture));
                else if (t.IsArray || SerializationRules.IsList(t))
                {
                    var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    _sb.Append('[');
                    _indent++;
                    bool first = true;
                    if (v != null)
                        foreach (var item in (IList)v)
                        {
                            Next(ref first);
                            WriteValue(item, et, depth);
                        }
                    Close(first, ']');
                }
                else if (depth >= MaxDepth) _sb.Append("{}");
                else WriteObject(v ?? SerializationRules.CreateInstance(t), t, depth + 1);
            }

            void Next(ref bool first)
            {
                if (!first) _sb.Append(',');
                first = false;
                NewLine();
            }

            void Close(bool empty, char bracket)
            {
                _indent--;
                if (!empty) NewLine();
                _sb.Append(bracket);
            }

            void NewLine()
            {
                if (_pretty) _sb.Append('\n').Append(' ', 4 * _indent);
            }
        }
    }
}
