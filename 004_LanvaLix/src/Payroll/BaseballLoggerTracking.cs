/*
 * Adds baseball context to a logger tracking entry: pitch and inning details, the event type and
 * the at-bat id.
 */
using LanvaLix.Baseball.Consolidated.Source;

namespace LanvaLix.Payroll
{
    public class BaseballLoggerTracking : LoggerTracking
    {
        public LoggerTrackingPitchInfo PitchInfo { get; set; }
        public LoggerTrackingInningInfo InningInfo { get; set; }
        public EventType EventType { get; set; }
        public string AtBatId { get; set; }
    }
}
