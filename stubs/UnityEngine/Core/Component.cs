// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and ScriptableObject (Unity cannot be had here):
// script messages found by name as Unity does, enabling and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

        public bool CompareTag(string t) { return _gameObject.tag == t; }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }

        internal override void DestroyNow()
        {
            if (_destroyed) return;
            // Destroying a Transform here destroys its whole GameObject. Unity instead refuses to
            // destroy a Transform component, logs an error and leaves the object in place.
            if (this is Transform) { _gameObject.DestroyNow(); return; }
            var b = this as Behaviour;
            if (b != null && _gameObject._live)
            {
                b.DisableNow();
                var mb = b as MonoBehaviour;
                if (mb != null) mb.StopAllCoroutines();
                if (b._awoken) Messages.Call(b, "OnDestroy");
            }
            _gameObject._components.Remove(this);
            _destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal bool _awoken, _started, _enableCalled;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!_awoken || _destroyed || !gameObject._live || !gameObject.activeInHierarchy) return;
                if (value) EnableNow(); else DisableNow();
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && _gameObject.activeInHierarchy; } }

        internal void AwakeIfNeeded()
        {
            if (_awoken) return;
            _awoken = true;
            EngineLoop.Register(this);
            Messages.Call(this, "Awake");
        }

        internal void EnableNow()
        {
            if (_enableCalled) return;
            _enableCalled = true;
            Messages.Call(this, "OnEnable");
        }

        internal void DisableNow()
        {
            if (!_enableCalled) return;
            _enableCalled = false;
            Messages.Call(this, "OnDisable");
        }

        internal void StartIfNeeded()
        {
            if (_started) return;
            _started = true;
            var result = Messages.Invoke(this, "Start");
            var routine = result as IEnumerator;
            var mb = this as MonoBehaviour;
            if (routine != null && mb != null) mb.StartCoroutine(routine);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy || _destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            var c = StartCoroutine(routine);
            if (c != null) c._methodName = methodName;
            return c;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) EngineLoop.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c._methodName == methodName); }
        public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)SerializationRules.CreateInstance(type);
            so.Created();
            return so;
        }

        internal void Created()
        {
            Messages.Call(this, "Awake");
            Messages.Call(this, "OnEnable");
        }

        internal override void DestroyNow()
        {
            if (_destroyed) return;
            Messages.Call(this, "OnDisable");
            Messages.Call(this, "OnDestroy");
            _destroyed = true;
        }
    }

    // Finds script messages (Awake, Update, ...) by name, in the script's class or its base classes, public or not.
    internal static class Messages
    {
        static readonly Dictionary<string, MethodInfo> _cache = new Dictionary<string, MethodInfo>();

        public static MethodInfo Find(Type type, string name, int parameters)
        {
            var key = type.AssemblyQualifiedName + ":" + name + ":" + parameters;
            lock (_cache)
            {
                MethodInfo m;
                if (_cache.TryGetValue(key, out m)) return m;
                for (var t = type; m == null && t != null && !SerializationRules.IsEngineBase(t); t = t.BaseType)
                    foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (candidate.Name == name && candidate.GetParameters().Length == parameters && !candidate.IsGenericMethodDefinition) { m = candidate; break; }
                return _cache[key] = m;
            }
        }

        public static void Call(object target, string name) { Invoke(target, name); }

        public static object Invoke(object target, string name, params object[] args)
        {
            var m = Find(target.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }
    }
}
