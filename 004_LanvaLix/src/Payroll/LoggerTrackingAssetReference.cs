using System;

namespace LanvaLix.Payroll
{
    /// <summary>
    /// Which piece of content was watched and the span of it.
    /// </summary>
    public class LoggerTrackingAssetReference
    {
        // Asset identifier of watched content
        public string AssetId { get; set; }
        // Offset from which we began watching
        public TimeSpan Offset { get; set; }
        // Time in milliseconds watched
        public int Duration { get; set; }
    }
}
