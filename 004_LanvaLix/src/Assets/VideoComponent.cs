using System;

namespace LanvaLix.Assets
{
    /// <summary>
    /// A span of one asset placed on the hyper asset timeline.
    /// </summary>
    public class VideoComponent
    {
        public string AssetId { get; set; }
        // Always used when out-cued.
        public TimeSpan? AssetDuration { get; set; }
        // Present when in-cued.
        public TimeSpan? Offset { get; set; }
        // The start of the video segment time on the hyper-asset timeline.
        public TimeSpan? PositionStart { get; set; }
        // The end of the video segment time on the hyper-asset timeline.
        public TimeSpan? PositionEnd { get; set; }
    }
}
