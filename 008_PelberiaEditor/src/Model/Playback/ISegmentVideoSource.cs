namespace Pelberia.Editor.Model.Playback;

public interface ISegmentVideoSource : ISegmentSource
{
    /// <remarks>
    /// There might be more video segments for one event, those are sequenced using the starting
    /// time of the current segment.
    /// </remarks>
    uint SegmentOrder { get; set; }
    /// <summary>
    /// Settable here, unlike ISegmentMediaSource, so sequencing can assign order and start time.
    /// </summary>
    uint SequenceStartTime { get; set; }

    /// <remarks>
    /// Is media start time synchronized with segment start time.
    /// </remarks>
    bool IsAbsoluteTimings { get; }
}
