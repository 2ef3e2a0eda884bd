// Stand-in for Unity Analytics: CustomEvent records the event (name and data) in Analytics.Events and logs it instead of sending it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        // Stand-in only: every event sent so far, as "Name" or "Name key=value, ...".
        public static readonly List<string> Events = new List<string>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string line = customEventName;
            if (eventData != null && eventData.Count > 0)
            {
                line += " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            }
            Events.Add(line);
            Debug.Log("Analytics: " + line);
        }
    }
}
