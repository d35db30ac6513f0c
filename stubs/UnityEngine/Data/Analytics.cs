// Stand-in for Unity Analytics (UnityEngine.Analytics): custom events are written to the log, nothing is sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName) => CustomEvent(customEventName, null);
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData == null ? "" : " {" + string.Join(", ", eventData.Select(p => p.Key + ": " + p.Value)) + "}";
            Debug.Log("[Analytics] " + customEventName + data);
            // Always Ok here; Unity can return other results such as TooManyItems or
            // NotInitialized.
            return AnalyticsResult.Ok;
        }
    }

    public enum AnalyticsResult
    {
        Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform
    }
}
