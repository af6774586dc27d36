// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK; it cannot be had here): events are recorded in GameAnalytics.RecordedEvents and logged; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Complete = 2, Fail = 3 }

    public enum GAResourceFlowType { Source = 1, Sink = 2 }

    public static class GameAnalytics
    {
        static readonly List<Event> _events = new List<Event>();

        // An event as the SDK names it: category "design", "progression" or "resource"; EventId joined with ':'
        // ("Complete:Level.3:Distance.120", "Sink:Coins:Slotmachine:Spin"); Value the design value, the
        // progression score or the resource amount (null when not given).
        public sealed class Event
        {
            internal Event(string category, string eventId, float? value)
            {
                Category = category;
                EventId = eventId;
                Value = value;
            }

            public string Category { get; private set; }
            public string EventId { get; private set; }
            public float? Value { get; private set; }

            public override string ToString() { return Category + " " + EventId + (Value.HasValue ? " = " + Value.Value : ""); }
        }

        // For the tests: every event given so far, oldest first.
        public static IReadOnlyList<Event> RecordedEvents { get { return _events; } }

        // For the tests: the id given to SetCustomId (null until then).
        public static string CustomId { get; private set; }

        public static void NewDesignEvent(string eventName) { Record("design", eventName, null); }

        public static void NewDesignEvent(string eventName, float eventValue) { Record("design", eventName, eventValue); }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
        {
            Record("progression", progressionStatus + ":" + progression01 + ":" + progression02, score);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record("resource", flowType + ":" + currency + ":" + itemType + ":" + itemId, amount);
        }

        public static void SetCustomId(string customId)
        {
            CustomId = customId;
            Debug.Log("[GameAnalytics] Custom id: " + customId);
        }

        // For the tests: no events, no custom id.
        public static void ResetForTest()
        {
            _events.Clear();
            CustomId = null;
        }

        static void Record(string category, string eventId, float? value)
        {
            var e = new Event(category, eventId, value);
            _events.Add(e);
            Debug.Log("[GameAnalytics] " + e);
        }
    }
}
