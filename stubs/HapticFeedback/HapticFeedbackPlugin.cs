// Stand-in for Galbezo.HapticFeedback (a native iOS/Android plugin, not here): nothing vibrates; each impact asked for
// is logged.
using UnityEngine;

namespace Galbezo.HapticFeedback
{
    public enum ImpactFeedbackStyle { Medium, Heavy }

    public static class HapticFeedbackPlugin
    {
        public static void ImpactOccured(ImpactFeedbackStyle style)
        {
            Debug.Log("HapticFeedback: impact " + style);
        }
    }
}
