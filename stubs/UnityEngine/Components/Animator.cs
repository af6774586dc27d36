// Stand-in for UnityEngine.Animator, RuntimeAnimatorController and Experimental.Director.DirectorPlayer (Unity cannot be had here): parameters and triggers are kept; nothing animates.
using System.Collections.Generic;
using UnityEngine.Experimental.Director;

namespace UnityEngine.Experimental.Director
{
    public class DirectorPlayer : Behaviour
    {
        public void Stop() { }
    }
}

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class Animator : DirectorPlayer
    {
        [SerializeField] private RuntimeAnimatorController _controller;
        readonly HashSet<string> _triggers = new HashSet<string>();
        readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> _integers = new Dictionary<string, int>();

        // A new controller starts over, with its parameters at their defaults.
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _controller; }
            set
            {
                if (value == _controller) return;
                _controller = value;
                _triggers.Clear();
                _bools.Clear();
                _integers.Clear();
            }
        }

        /// <summary>
        /// A trigger stays set until ResetTrigger because no transition consumes it here, unlike
        /// Unity.
        /// </summary>
        public void SetTrigger(string name) { _triggers.Add(name); }
        public void ResetTrigger(string name) { _triggers.Remove(name); }
        public bool IsTriggerSet(string name) { return _triggers.Contains(name); }

        public void SetBool(string name, bool value) { _bools[name] = value; }
        public bool GetBool(string name) { bool value; return _bools.TryGetValue(name, out value) && value; }

        public void SetInteger(string name, int value) { _integers[name] = value; }
        public int GetInteger(string name) { int value; return _integers.TryGetValue(name, out value) ? value : 0; }

        /// <summary>
        /// Empty here, whereas Unity moves the state machine to the named state.
        /// </summary>
        public void Play(string stateName) { }
    }
}
