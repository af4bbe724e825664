using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Model.Interfaces;

public interface ISegmentMediaSource : ISegmentSource, IResourceMediaSource
{
    /// <remarks>
    /// Is media start time synchronized with segment start time.
    /// </remarks>
    bool IsAbsoluteTimings { get; }

    /// <summary>
    /// Read-only here, while ISegmentVideoSource lets SequenceStartTime be set.
    /// </summary>
    uint GameId { get; }

    uint SequenceStartTime { get; }
}
