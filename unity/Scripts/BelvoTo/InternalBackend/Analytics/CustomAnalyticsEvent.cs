using System.Collections.Generic;

namespace BelvoTo.InternalBackend.Analytics
{
    /// <summary>
    /// An event of the app's own features. Constructing it sends it.
    /// </summary>
    public class CustomAnalyticsEvent : BaseAnalyticsEvent
    {
        public CustomAnalyticsEvent(string name, Dictionary<string, object> data) : base("Custom", name, data)
        {
            Send();
        }
    }
}
