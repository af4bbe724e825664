/*
 * Immutable description of a timeline position and how it was produced. It records whether a drag
 * happened and whether scrubbing was active, plus the incident or interval line it relates to. The
 * incident and interval default to null.
 */
using Pelberia;

namespace Pelberia.Client.Controls.Timeline
{
    public class PositionInfo
    {
        public IncidentViewModel Incident { get; }
        public IntervallineViewModel Interval { get; }
        public double Position { get; }
        public bool WasDragging { get; }
        public bool IsScrubbing { get; }

        public PositionInfo(double position, bool wasDragging, IncidentViewModel incident = null, IntervallineViewModel interval = null, bool isScrubbing = false)
        {
            Position = position;
            WasDragging = wasDragging;
            Interval = interval;
            Incident = incident;
            IsScrubbing = isScrubbing;
        }
    }
}
