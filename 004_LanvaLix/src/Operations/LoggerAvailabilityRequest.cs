/*
 * Carries a batch of availability entries together with one time zone identifier.
 */
using System.Collections.Generic;

namespace LanvaLix.Operations
{
    public class LoggerAvailabilityRequest
    {
        public string TimezoneId { get; set; }
        public List<LoggerAvailability> Availability { get; set; }
    }
}
