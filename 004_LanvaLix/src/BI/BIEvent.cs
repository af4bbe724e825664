/*
 * Event record tagged with an environment, whose Timestamp just reads back the inherited Updated
 * value.
 */
using System;

namespace LanvaLix.BI {

    public class BIEvent : ApiEntity {
        public DateTime Timestamp => Updated;
        public string Environment { get; set; }
    }

}
