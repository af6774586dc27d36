/*
 * Sends analytics events to GameAnalytics as design events, and to Adjust when a token is mapped
 * for the same event id. Event ids join the category, action and label, or the dictionary values,
 * with colons. Numeric values reach GameAnalytics as the event value; Adjust receives only the id.
 * Adjust is skipped while its tracking instance or token map is missing.
 */
using System.Collections.Generic;
using System.Globalization;
using com.adjust.sdk;
using Galbezo.Tracking.Adjust;
using GameAnalyticsSDK;

namespace _WildCity
{
    public static class TrackingHandler
    {
        private const string Separator = ":";
        private const string AmountKey = "amount";

        public static void TrackEvent(string category, string action, string label)
        {
            Send(category + Separator + action + Separator + label);
        }

        public static void TrackEvent(string category, string action, int value)
        {
            Send(category + Separator + action, value);
        }

        public static void TrackEvent(string category, string action, float value)
        {
            Send(category + Separator + action, value);
        }

        /// <summary>
        /// Values are joined in the dictionary's enumeration order and keys are dropped. An
        /// "amount" entry that parses as an invariant-culture float becomes the event value
        /// instead. For example, {level: 3, amount: 2.5} under "shop" sends shop:3 with 2.5. An
        /// unparsable amount is joined like any other value.
        /// </summary>
        public static void TrackEvent(string category, Dictionary<string, string> data)
        {
            string eventId = category;
            float amount = 0f;
            bool hasAmount = false;
            foreach (KeyValuePair<string, string> entry in data)
            {
                if (!hasAmount && entry.Key == AmountKey &&
                    float.TryParse(entry.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out amount))
                {
                    hasAmount = true;
                    continue;
                }
                eventId += Separator + entry.Value;
            }

            if (hasAmount)
            {
                Send(eventId, amount);
            }
            else
            {
                Send(eventId);
            }
        }

        public static void SetCustomId(string customId)
        {
            GameAnalytics.SetCustomId(customId);
        }

        private static void Send(string eventId)
        {
            GameAnalytics.NewDesignEvent(eventId);
            SendAdjust(eventId);
        }

        private static void Send(string eventId, float value)
        {
            GameAnalytics.NewDesignEvent(eventId, value);
            SendAdjust(eventId);
        }

        private static void SendAdjust(string eventId)
        {
            AdjustTracking adjustTracking = AdjustTracking.Instance;
            if (adjustTracking == null || adjustTracking.tokenMap == null)
            {
                return;
            }

            string token;
            // The lookup uses the full colon-joined id, so token map keys must match it exactly.
            if (adjustTracking.tokenMap.GetDictionary().TryGetValue(eventId, out token))
            {
                AdjustTracking.Track(new AdjustEvent(token));
            }
        }
    }
}
