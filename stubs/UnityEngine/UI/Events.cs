// Stand-in for UnityEngine.Events (Unity cannot be had here): UnityAction and UnityEvent, with persistent listeners that Instantiate copies as Unity copies a prefab's, and runtime ones that stay with their object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Holds one persistent listener; being an Object, a copy of the event keeps the same delegate.
    internal sealed class Listener : Object
    {
        internal readonly Delegate call;
        internal Listener(Delegate call) { this.call = call; }
    }

    // Listeners added before the component owning the event awoke (on a prefab asset, or on an object built inactive)
    // stand for those wired in Unity's inspector: they are persistent, and Instantiate copies them, a listener on an
    // Object inside the copied hierarchy following it to the copy. Listeners added once the owner runs are runtime
    // ones, as AddListener's are in Unity: not copied. Persistent listeners are raised first.
    [Serializable]
    public abstract class UnityEventBase : ISerializationCallbackReceiver
    {
        [SerializeField] List<Listener> m_Persistent = new List<Listener>();
        // The target of each persistent listener when it is an Object: Instantiate remaps it.
        [SerializeField] List<Object> m_Targets = new List<Object>();
        // Persistent calls written in an asset (Resources prefab data): a target (an Object, or a GameObject whose
        // component has the method) and a public parameterless method's name; made listeners when the data is read.
        [SerializeField] List<PersistentCall> m_Calls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> _runtime = new List<Delegate>();
        [NonSerialized] bool _ownerAwoke;

        // Called by the owning component's Awake.
        internal void OwnerAwoke() { _ownerAwoke = true; }

        internal void Add(Delegate call)
        {
            if (call == null) return;
            if (_ownerAwoke)
            {
                _runtime.Add(call);
                return;
            }
            m_Persistent.Add(new Listener(call));
            m_Targets.Add(call.Target as Object);
        }

        internal void Remove(Delegate call)
        {
            _runtime.RemoveAll(d => Equals(d, call));
            for (int i = m_Persistent.Count - 1; i >= 0; i--)
                if (Equals(m_Persistent[i].call, call))
                {
                    m_Persistent.RemoveAt(i);
                    m_Targets.RemoveAt(i);
                }
        }

        public void RemoveAllListeners()
        {
            _runtime.Clear();
            m_Persistent.Clear();
            m_Targets.Clear();
        }

        // The listeners as they are when the event is raised; changes made by a listener apply from the next call.
        internal Delegate[] Calls()
        {
            var calls = new List<Delegate>(m_Persistent.Count + _runtime.Count);
            foreach (var l in m_Persistent) calls.Add(l.call);
            calls.AddRange(_runtime);
            return calls.ToArray();
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize() { }

        internal virtual Type CallType { get { return typeof(UnityAction); } }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            foreach (var c in m_Calls)
            {
                var go = c.m_Target as GameObject;
                var target = go == null ? c.m_Target : go.GetComponents<Component>().FirstOrDefault(x => x.GetType().GetMethod(c.m_MethodName, Type.EmptyTypes) != null);
                if (target == null) Debug.LogError("UnityEvent: no target with a method " + c.m_MethodName);
                else Add(Delegate.CreateDelegate(CallType, target, c.m_MethodName));
            }
            m_Calls.Clear();
            for (int i = 0; i < m_Persistent.Count && i < m_Targets.Count; i++)
            {
                var call = m_Persistent[i].call;
                var target = m_Targets[i];
                if (target != null && !ReferenceEquals(call.Target, target))
                    m_Persistent[i] = new Listener(Delegate.CreateDelegate(call.GetType(), target, call.Method));
            }
        }
    }

    [Serializable]
    internal sealed class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in Calls()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        internal override Type CallType { get { return typeof(UnityAction<T0>); } }

        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls()) call(arg0);
        }
    }
}
