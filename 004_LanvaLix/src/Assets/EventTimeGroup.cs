/*
 * Named group of event time entries, as held in a content group's EventTimeMap.
 */
using System.Collections.Generic;

namespace LanvaLix.Assets
{
    public class EventTimeGroup
    {
        public string Name { get; set; }
        public List<EventTimeEntry> Entries { get; set; }
    }
}
