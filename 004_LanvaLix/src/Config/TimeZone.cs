/*
 * Time zone entity with short and full names, an abbreviation, daylight-saving support and an
 * Offset held as a TimeSpan. It also lists the IANA zone names it covers and marks one of them as
 * primary.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Config {
    public class TimeZone : ApiEntity {

        public string ShortName { get; set; }

        public string Name { get; set; }

        public string Abbr { get; set; }

        public bool SupportsDst { get; set; }

        public TimeSpan Offset { get; set; }

        public string PrimaryIanaZone { get; set; }

        public ICollection<string> IanaZones { get; set; }
    }
}
