/*
 * Reports a rate-us popup answer as a POPUP event named "rate_us" whose single "action" parameter
 * holds the string passed in, such as ACCEPT or DECLINE.
 */
using System.Collections.Generic;

namespace Framework.Analytics.Events
{
    public class RateUsEvent : BaseEvent
    {
        public const string ACCEPT = "accept";
        public const string DECLINE = "decline";

        public RateUsEvent(string action) : base(Domain.POPUP, "rate_us")
        {
            Params = new Dictionary<string, object>
            {
                ["action"] = action
            };
        }
    }
}
