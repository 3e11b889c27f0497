/*
 * Component that forwards a named event to AnalyticsManager's ReportAppEvent.
 */
using UnityEngine;

public class AnalyticsEventReporter : MonoBehaviour
{
    public void Report(string event_name)
    {
        Singleton<AnalyticsManager>.Instance.ReportAppEvent(event_name);
    }

}
