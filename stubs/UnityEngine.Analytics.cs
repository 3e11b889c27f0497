// Stand-in for Unity Analytics (namespace UnityEngine.Analytics): each call is written as a log
// line (UnityEngine.Debug.Log); nothing is sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
            Debug.Log("Analytics.CustomEvent " + customEventName + " {" + data + "}");
        }
    }
}
