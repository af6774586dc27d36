// Stand-in for Unity's serialization rules (Unity cannot be had here): which fields Unity keeps, used by
// Object.Instantiate to copy and by JsonUtility to read and write.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    internal static class SerializationRules
    {
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // The fields Unity serializes: public or [SerializeField], not static, const, readonly or [NonSerialized],
        // of a type Unity can serialize; base class fields first. The engine's own base classes keep no data.
        public static FieldInfo[] Fields(Type type)
        {
            lock (_fields)
            {
                FieldInfo[] result;
                if (_fields.TryGetValue(type, out result)) return result;
                var list = new List<FieldInfo>();
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType) chain.Insert(0, t);
                foreach (var t in chain)
                    foreach (var f in t.GetFields(Flags))
                    {
                        if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (f.Name.EndsWith(">k__BackingField", StringComparison.Ordinal) && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (!IsSerializable(f.FieldType)) continue;
                        list.Add(f);
                    }
                return _fields[type] = list.ToArray();
            }
        }

        public static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        public static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            if (t.IsGenericTypeDefinition || t.IsAbstract && !typeof(Object).IsAssignableFrom(t)) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0 && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        static bool IsElementSerializable(Type t)
        {
            return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t);
        }

        public static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        public static object CreateInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            var o = ctor != null ? ctor.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            if (o is Object || IsSerializable(t)) FillNulls(o, new List<Type> { t });
            return o;
        }

        // Unity's serializer leaves no serialized field of a script null: strings, lists, arrays and nested
        // serializable classes get empty values (a class that contains itself stops the nesting).
        static void FillNulls(object o, List<Type> chain)
        {
            foreach (var f in Fields(o.GetType()))
            {
                var ft = f.FieldType;
                if (f.GetValue(o) != null || typeof(Object).IsAssignableFrom(ft) || ft.IsValueType) continue;
                if (ft == typeof(string)) f.SetValue(o, "");
                else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                else if (IsList(ft)) f.SetValue(o, Activator.CreateInstance(ft));
                else if (!chain.Contains(ft))
                {
                    var ctor = ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    var value = ctor != null ? ctor.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ft);
                    // Here the nesting stops at the first repeat of a type already on the chain,
                    // whereas Unity keeps nesting a self-containing serializable class until its
                    // serialization depth limit of 10 levels.
                    chain.Add(ft);
                    FillNulls(value, chain);
                    chain.Remove(ft);
                    f.SetValue(o, value);
                }
            }
        }

        // Copies the serialized state of source into target (same type), cloning nested data; Object references
        // found in map are replaced by their copies.
        public static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            var receiver = source as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnBeforeSerialize();
            foreach (var f in Fields(source.GetType()))
                f.SetValue(target, CloneValue(f.GetValue(source), f.FieldType, map));
            var after = target as ISerializationCallbackReceiver;
            if (after != null) after.OnAfterDeserialize();
        }

        public static object CloneValue(object value, Type declared, Dictionary<Object, Object> map)
        {
            // A null field value stays null in the copy, whereas Unity's serializer keeps no null
            // strings, lists, arrays or serializable classes, so a Unity clone would get an empty
            // value instead.
            if (value == null) return null;
            var obj = value as Object;
            if (obj != null)
            {
                Object copy;
                return map != null && map.TryGetValue(obj, out copy) ? copy : obj;
            }
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return value;
            if (t.IsArray)
            {
                var src = (Array)value;
                var arr = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) arr.SetValue(CloneValue(src.GetValue(i), t.GetElementType(), map), i);
                return arr;
            }
            if (IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                var et = t.GetGenericArguments()[0];
                foreach (var item in (IList)value) list.Add(CloneValue(item, et, map));
                return list;
            }
            if (!IsSerializable(declared) && !IsSerializable(t)) return null;
            // The copy takes the value's runtime type, so subclass data survives. Unity's
            // serializer, without SerializeReference, copies a plain serializable class as the
            // declared field type and drops the subclass part.
            var clone = CreateInstance(t);
            CopyFields(value, clone, map);
            return clone;
        }
    }
}
