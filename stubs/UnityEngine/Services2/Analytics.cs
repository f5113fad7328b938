// Stand-in for Unity Analytics (UnityEngine.Analytics): events are recorded in memory, nothing is sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        /// <summary>Stand-in-only: each custom event (name, a copy of its data), oldest first.</summary>
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> SentEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            SentEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, data));
            return AnalyticsResult.Ok;
        }
    }
}
