/*
 * Holds the data every analytics event carries: a domain, a colon-separated name, free-form
 * parameters and an optional single key metric. Providers read it through the IAnalyticsEvent
 * getters, and subclasses can override those getters to compute values instead of storing them.
 */
using System.Collections.Generic;

namespace Framework.Analytics.Events
{
    public class BaseEvent : IAnalyticsEvent
    {
        protected Domain Domain { get; }
        protected string Name { get; set; }

        protected Dictionary<string, object> Params { get; set; } =
            new Dictionary<string, object>();

        /// <summary>
        /// Keeps its default value, with a null key, until SetKeyMetric is called; both providers
        /// treat an empty key as no metric.
        /// </summary>
        private KeyValuePair<string, float> _keyMetric;

        public BaseEvent(Domain domain, string name)
        {
            this.Domain = domain;
            Name = name;
        }

        public virtual Domain GetDomain() { return this.Domain; }
        public virtual string GetName() { return Name; }
        public virtual Dictionary<string, object> GetParams() { return Params; }
        public virtual KeyValuePair<string, float> GetKeyMetric() { return _keyMetric; }

        public BaseEvent AddParam(string key, object value)
        {
            Params[key] = value;
            return this;
        }

        public void SetKeyMetric(string key, float metric) { _keyMetric = new KeyValuePair<string, float>(key, metric); }
        public void SetName(string name) { Name = name; }
    }
}
