// Stand-in for the Unity Analytics plug-in (not available): accepts and logs the events and keeps the last ones in
// Events, where tests can read them; nothing is sent anywhere.
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized
    }

    public static class UnityAnalytics
    {
        const int MaxEvents = 100;

        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events =
            new List<KeyValuePair<string, IDictionary<string, object>>>();

        static bool started;

        public static AnalyticsResult StartSDK(string appId)
        {
            started = true;
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult SetUserId(string userId)
        {
            return started ? AnalyticsResult.Ok : AnalyticsResult.NotInitialized;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (!started)
                return AnalyticsResult.NotInitialized;
            Debug.Log("Analytics event: " + customEventName);
            if (Events.Count == MaxEvents)
                Events.RemoveAt(0);
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            return AnalyticsResult.Ok;
        }
    }
}
