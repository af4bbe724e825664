/*
 * An API entity spanning Start to End, with a locked flag and an available flag.
 */
using System;

namespace LanvaLix.Operations
{
    public class LoggerAvailabilityWeek : ApiEntity
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool Locked { get; set; }
        public bool Available { get; set; }
    }
}
