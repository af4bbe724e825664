using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace BelvoTo.InternalBackend.Analytics
{
    /// <summary>
    /// An analytics event of the app: its name and values. Making it records it (in the log, and
    /// in the events kept for the backend's analytics); Send records one that was not yet.
    /// </summary>
    public class CustomAnalyticsEvent
    {
        private static readonly List<CustomAnalyticsEvent> RecordedEvents = new List<CustomAnalyticsEvent>();

        /// <summary>The events recorded in this run, oldest first.</summary>
        public static IReadOnlyList<CustomAnalyticsEvent> Recorded => RecordedEvents;

        public string Name { get; }
        public Dictionary<string, object> Data { get; }
        private bool _sent;

        public CustomAnalyticsEvent(string name, Dictionary<string, object> data)
        {
            Name = name;
            Data = data ?? new Dictionary<string, object>();
            Send();
        }

        public CustomAnalyticsEvent Send()
        {
            if (_sent)
            {
                return this;
            }
            _sent = true;
            RecordedEvents.Add(this);
            string values;
            try
            {
                values = JsonConvert.SerializeObject(Data, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, MaxDepth = 4 });
            }
            catch (JsonException)
            {
                values = string.Join(", ", Data.Keys);
            }
            Debug.Log($"[Analytics] {Name} {values}");
            return this;
        }
    }
}
