using System.Collections.Generic;

namespace BelvoTo.InternalBackend.Analytics
{
    /// <summary>
    /// An event of the backend layer itself (e.g. the workspace chosen), with one value. Constructing
    /// it sends it.
    /// </summary>
    public class InternalAnalyticsEvent : BaseAnalyticsEvent
    {
        public InternalAnalyticsEvent(string name, object value)
            : base("Internal", name, new Dictionary<string, object> { { "Value", value } })
        {
            Send();
        }
    }
}
