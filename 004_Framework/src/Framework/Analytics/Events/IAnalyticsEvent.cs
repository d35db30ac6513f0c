/*
 * Contract for an analytics event: domain, name, parameter map and one named float metric.
 */
using System.Collections.Generic;

namespace Framework.Analytics.Events
{
    public interface IAnalyticsEvent
    {
        Domain GetDomain();
        string GetName();
        Dictionary<string, object> GetParams();
        KeyValuePair<string, float> GetKeyMetric();
    }
}
