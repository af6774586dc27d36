// Stand-in for UnityEngine.Object (Unity cannot be had here): names, Unity's "destroyed equals null",
// Instantiate as a deep copy with references inside the copy remapped, deferred Destroy, DontDestroyOnLoad, find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        readonly int _id = System.Threading.Interlocked.Increment(ref _nextId);
        string _name = "";
        internal bool _destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public int GetInstanceID() { return _id; }

        /// <summary>
        /// Unity writes the full type name here, as in "Player (UnityEngine.GameObject)", but this
        /// stub writes only the short one, giving "Player (GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public override bool Equals(object other)
        {
            if (ReferenceEquals(this, other)) return true;
            var o = other as Object;
            return other == null ? IsNull(this) : o != null && this == o;
        }

        public override int GetHashCode() { return _id; }

        static bool IsNull(Object o) { return (object)o == null || o._destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        // --- Instantiate ---
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, position, rotation); }

        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var component = original as Component;
            var go = component != null ? component.gameObject : original as GameObject;
            if (go == null)
            {
                var copy = (Object)SerializationRules.CreateInstance(original.GetType());
                SerializationRules.CopyFields(original, copy, new Dictionary<Object, Object> { { original, copy } });
                copy.name = original.name + "(Clone)";
                var so = copy as ScriptableObject;
                if (so != null) so.Created();
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var clone = GameObject.CopyHierarchy(go, map);
            clone.name = go.name + "(Clone)";
            var t = clone.transform;
            if (parent != null) t.SetParent(parent, false);
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            clone.AttachToScene();
            return component != null ? map[component] : clone;
        }

        // --- Destroy ---
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }

        internal virtual void DestroyNow() { _destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            var c = target as Component;
            var go = c != null ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject._keepOnLoad = true;
        }

        // --- Find ---
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type) { return FindAll(type).FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindAll(typeof(T)).Cast<T>().ToArray(); }

        static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in EngineLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go._components)
                    if (type.IsInstanceOfType(c) && !c._destroyed) yield return c;
            }
        }
    }
}
