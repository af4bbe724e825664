using System.Collections.Generic;
using LanvaLix.Baseball.Consolidated.Source;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// The body of a plate appearance report request: the filter expressions and the event types to report on.
    /// </summary>
    public class PlateAppearanceReportDescriptor
    {
        public List<string> Expressions { get; set; }
        public EventType[] EventTypes { get; set; }
    }
}
