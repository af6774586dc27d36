// Stand-in for the Adjust Unity SDK (com.adjust.sdk; it cannot be had here): tracked events are recorded in Adjust.TrackedEvents while tracking is enabled, and logged; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public class Adjust : MonoBehaviour
    {
        static readonly List<AdjustEvent> _tracked = new List<AdjustEvent>();
        static bool _trackingEnabled = true;

        // For the tests: the events tracked while enabled, oldest first.
        public static IReadOnlyList<AdjustEvent> TrackedEvents { get { return _tracked; } }

        public static bool isEnabled() { return _trackingEnabled; }

        public static void setEnabled(bool enabled)
        {
            _trackingEnabled = enabled;
            Debug.Log("[Adjust] Tracking " + (enabled ? "enabled." : "disabled."));
        }

        /// <summary>
        /// Only records and logs the event; unlike the Adjust SDK, nothing is sent.
        /// </summary>
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (!_trackingEnabled)
            {
                Debug.Log("[Adjust] Tracking is disabled; event '" + adjustEvent.eventToken + "' not tracked.");
                return;
            }
            _tracked.Add(adjustEvent);
            Debug.Log("[Adjust] Event '" + adjustEvent.eventToken + "' tracked.");
        }

        // For the tests: no events, tracking enabled.
        public static void ResetForTest()
        {
            _tracked.Clear();
            _trackingEnabled = true;
        }
    }

    public class AdjustEvent
    {
        public string eventToken;
        public double? revenue;

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }
    }
}
