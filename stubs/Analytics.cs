// Stands in for Unity Analytics (UnityEngine.Analytics), a service that can't be had here:
// a custom event is written to the console instead of being sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class AnalyticsEvent
    {
        public static AnalyticsResult Custom(string eventName, IDictionary<string, object> eventData = null)
        {
            string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Analytics: " + eventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }
    }
}
