// Stand-in for UnityEngine.GameObject (Unity cannot be had here): components, activation with Awake/OnEnable/
// OnDisable, hierarchy copies for Instantiate, and asset GameObjects (prefabs) that never run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        bool _active = true;
        internal bool _live;        // in the running scene: its scripts get their messages
        internal bool _keepOnLoad;  // root kept by DontDestroyOnLoad
        Transform _transform;

        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when a tag that is not defined in the
        /// project is assigned.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is accepted as a layer here. Unity allows only layers 0 to 31 and logs an error
        /// for other values.
        /// </summary>
        public int layer;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components) : this(name, true, components) { }

        GameObject(string name, bool live, Type[] components)
        {
            this.name = name;
            var rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (live) { _live = true; EngineLoop.Register(this); }
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        // A GameObject that is an asset (a prefab): it is never in the scene and its scripts never run.
        internal static GameObject CreateAsset(string name, bool rectTransform)
        {
            return new GameObject(name, false, rectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _active; } }

        public bool activeInHierarchy
        {
            get { return _active && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_active == value) return;
            var before = _live && !value ? ActiveSubtree() : null;
            bool was = activeInHierarchy;
            _active = value;
            if (!_live || was == activeInHierarchy) return;
            if (value) ActivateSubtree();
            else Deactivate(before);
        }

        // Every GameObject below and including this one that is active in the hierarchy, parents first.
        internal List<GameObject> ActiveSubtree()
        {
            var list = new List<GameObject>();
            if (activeInHierarchy) Collect(this, list, true);
            return list;
        }

        internal List<GameObject> Subtree()
        {
            var list = new List<GameObject>();
            Collect(this, list, false);
            return list;
        }

        static void Collect(GameObject go, List<GameObject> list, bool activeOnly)
        {
            if (activeOnly && !go._active) return;
            list.Add(go);
            foreach (var child in go._transform._children.ToArray()) Collect(child.gameObject, list, activeOnly);
        }

        internal void ActivateSubtree()
        {
            foreach (var go in ActiveSubtree())
                foreach (var c in go._components.ToArray())
                {
                    var b = c as Behaviour;
                    if (b == null || b._destroyed || !go.activeInHierarchy) continue;
                    b.AwakeIfNeeded();
                    if (b.enabled && !b._destroyed && go.activeInHierarchy) b.EnableNow();
                }
        }

        internal static void Deactivate(List<GameObject> objects)
        {
            foreach (var go in objects)
                foreach (var c in go._components.ToArray())
                {
                    var b = c as Behaviour;
                    if (b == null) continue;
                    b.DisableNow();
                    var mb = b as MonoBehaviour;
                    if (mb != null) mb.StopAllCoroutines();
                }
        }

        // Puts a copied hierarchy (see CopyHierarchy) into the running scene and runs its scripts.
        internal void AttachToScene()
        {
            foreach (var go in Subtree()) { go._live = true; EngineLoop.Register(go); }
            ActivateSubtree();
        }

        internal static GameObject CopyHierarchy(GameObject original, Dictionary<Object, Object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CopyObjects(original, map, pairs);
            foreach (var p in pairs)
            {
                SerializationRules.CopyFields(p.Key, p.Value, map);
                var b = p.Key as Behaviour;
                if (b != null) ((Behaviour)p.Value)._enabled = b._enabled;
            }
            return root;
        }

        static GameObject CopyObjects(GameObject original, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(original.name, false, original._transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy._active = original._active;
            copy.tag = original.tag;
            copy.layer = original.layer;
            map[original] = copy;
            map[original._transform] = copy._transform;
            pairs.Add(new KeyValuePair<Component, Component>(original._transform, copy._transform));
            foreach (var c in original._components)
            {
                if (c is Transform || c._destroyed) continue;
                var cc = (Component)SerializationRules.CreateInstance(c.GetType());
                cc._gameObject = copy;
                copy._components.Add(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (var child in original._transform._children)
                CopyObjects(child.gameObject, map, pairs)._transform.SetParent(copy._transform, false);
            return copy;
        }

        // --- Components ---
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            if (typeof(RectTransform).IsAssignableFrom(type))
            {
                if (_transform is RectTransform) return _transform;
                var rt = new RectTransform();
                _transform.MoveTo(rt);
                _components[0] = rt;
                _transform = rt;
                return rt;
            }
            var c = (Component)SerializationRules.CreateInstance(type);
            c._gameObject = this;
            _components.Add(c);
            var b = c as Behaviour;
            if (b != null && _live && activeInHierarchy)
            {
                b.AwakeIfNeeded();
                if (b.enabled && !b._destroyed && activeInHierarchy) b.EnableNow();
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in _components)
                if (type.IsInstanceOfType(c) && !c._destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>() { return _components.Where(c => c is T && !c._destroyed).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            // as Unity: the GameObject it is called on is always searched, its children only when active (or asked for)
            var objects = includeInactive ? Subtree() : activeInHierarchy ? ActiveSubtree() : new List<GameObject> { this };
            return objects.SelectMany(go => go.GetComponents<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            return EngineLoop.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
        }

        internal override void DestroyNow()
        {
            if (_destroyed) return;
            var objects = Subtree();
            if (_live)
            {
                Deactivate(ActiveSubtree());
                foreach (var go in objects)
                    foreach (var c in go._components.ToArray())
                    {
                        var b = c as Behaviour;
                        if (b != null && b._awoken) Messages.Call(b, "OnDestroy");
                    }
            }
            if (_transform.parent != null) _transform.parent._children.Remove(_transform);
            foreach (var go in objects)
            {
                go._destroyed = true;
                foreach (var c in go._components) c._destroyed = true;
                EngineLoop.Unregister(go);
            }
        }
    }
}
