using System.Collections.Generic;
using LanvaLix.Baseball.Consolidated.Source;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// The body of an event report request: the filter expressions and the event types to report on.
    /// </summary>
    public class EventReportDescriptor
    {
        public List<string> Expressions { get; set; }
        public EventType[] EventTypes { get; set; }
    }
}
