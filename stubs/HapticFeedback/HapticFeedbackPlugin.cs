// Stand-in for Galbezo.HapticFeedback (a native iOS/Android plugin, not here): nothing vibrates; each impact asked for
// is recorded in order and logged.
using System.Collections.Generic;
using UnityEngine;

namespace Galbezo.HapticFeedback
{
    public enum ImpactFeedbackStyle { Light, Medium, Heavy }

    public static class HapticFeedbackPlugin
    {
        static readonly List<ImpactFeedbackStyle> _played = new List<ImpactFeedbackStyle>();

        // For the tests: the impacts played so far, oldest first.
        public static IList<ImpactFeedbackStyle> Played { get { return _played.AsReadOnly(); } }

        public static void ImpactOccured(ImpactFeedbackStyle style)
        {
            _played.Add(style);
            Debug.Log("HapticFeedback: impact " + style);
        }

        // For the tests.
        public static void ResetForTest() { _played.Clear(); }
    }
}
