using System;
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Assets
{
    /// <summary>
    /// Tells how to read StartTime, EndTime and InstanceTime.
    /// </summary>
    public enum EventTimingDurationType
    {
        /// <summary>
        /// The event has both a start time and end time.
        /// </summary>
        DurationEvent,

        /// <summary>
        /// The event is just one point in the timeline.
        /// </summary>
        InstanceEvent,

        /// <summary>
        /// The span was set by the automatic clip length.
        /// </summary>
        Automatic,

        /// <summary>
        /// The span was set by the user.
        /// </summary>
        Manual,
        Single = 4,
        PrimaryDuration = 5,
        BasedOnTransientTimingOfProvider = 6
    }
    /// <summary>
    /// Where one event sits on the hyper asset timeline, plus the video segments that build it.
    /// </summary>
    public class EventTiming
    {
        public EventAssetType EventTimingType { get; set; }

        public EventTimingDurationType DurationType { get; set; }

        /// <summary>
        /// In hyper asset play time milliseconds positive value
        /// </summary>
        public TimeSpan? StartTime { get; set; }

        /// <summary>
        /// In hyper asset play time milliseconds positive value
        /// Can be same as StartTime for instance events
        /// </summary>
        public TimeSpan? EndTime { get; set; }

        /// <summary>
        /// For instance events, this just represents the jump to point. This would be
        /// whats used as Source/jump to point in logger client, not start/end.
        /// Can be null for duration events.
        /// </summary>
        public TimeSpan? InstanceTime { get; set; }
        
        /// <summary>
        /// Segments for the current event.  Times are in HyperAsset play time (milliseconds relative to start
        ///  of HyperAsset video.
        /// </summary>
        public List<VideoComponent> VideoComponents { get; set; }
        /// <summary>
        /// Id of the event category this timing belongs to.
        /// </summary>
        public string CategoryId { get; set; }
    }
}
