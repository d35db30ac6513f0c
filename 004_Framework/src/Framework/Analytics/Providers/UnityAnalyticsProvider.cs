/*
 * Forwards events to Unity Analytics as custom events named "<domain>.<name>", with the parameters
 * and any key metric flattened into one dictionary. Purchases go through LogEvent only when they
 * carry parameters, and error events are not forwarded.
 */
using Framework.Analytics.Events;
using UnityEngine.Analytics;

namespace Framework.Analytics.Providers
{
    public class UnityAnalyticsProvider : IAnalyticsProvider
    {
        public void Initialize()
        {}

        public void LogEvent(IAnalyticsEvent e)
        {
            string eventName = e.GetDomain().ToString().ToLowerInvariant() + "." + e.GetName();

            //Send cleaned data for result to collect proper count
            var data =
                new System.Collections.Generic.Dictionary<string, object>();
            // Copying into a new dictionary keeps the key metric out of the event's own Params.
            foreach (var pair in e.GetParams())
            {
                data[pair.Key] = pair.Value;
            }

            //if key metric is set, add it with a param key
            if (!string.IsNullOrEmpty(e.GetKeyMetric().Key))
            {
                data[e.GetKeyMetric().Key] = e.GetKeyMetric().Value;
            }

            UnityEngine.Analytics.Analytics.CustomEvent(eventName, data);
        }

        public void LogProgression(ProgressionEvent e)
        {
            string eventName = e.GetDomain().ToString().ToLowerInvariant() + "." + e.GetName();

            // Unlike LogEvent, this writes the status, the ids and the key metric straight into
            // the event's own Params dictionary, so they stay on the event afterwards.
            var data = e.GetParams();
            
            if (data == null)
                data = new System.Collections.Generic.Dictionary<string, object>();

            data["status"] = e.Status.ToString().ToLowerInvariant();
            data["worldId"] = e.WorldId.ToString();
            data["levelId"] = e.LevelId.ToString();

            //if key metric is set, add it with a param key
            if (!string.IsNullOrEmpty(e.GetKeyMetric().Key))
            {
                data[e.GetKeyMetric().Key] = e.GetKeyMetric().Value;
            }

            UnityEngine.Analytics.Analytics.CustomEvent(eventName, data);
        }

        public void LogPurchase(PurchaseEvent e)
        {
            // SetName changes the caller's event, so the custom event becomes
            // "purchase.<productId>" with "price_usd" among its parameters.
            if (e.GetParams().Count > 0)
            {
                e.SetName(e.ProductId);
                LogEvent(e);
            }
        }

        public void LogError(ErrorEvent e)
        {
        }
    }
}
