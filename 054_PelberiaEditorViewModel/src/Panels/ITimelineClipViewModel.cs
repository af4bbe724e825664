using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services.Sport;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// Clip on a timeline that can hold media made of several segments.
/// </summary>
internal interface ITimelineClipViewModel : ISegmentScopedPlayback, IPlaybackTimingsWithPlaybackMode
{
    /// <summary>
    /// Sport specific data of the clip.
    /// </summary>
    ISportsContent SportsData { get; }

    /// <summary>
    /// Segment order is used for calculating offset of incidents on segmented media.
    /// It's used for segmenting logic.
    /// </summary>
    int SegmentOrder { get; }

    /// <summary>
    /// Offset in playback time for location on a multi-media timeline.
    /// </summary>
    ulong GetSegmentOffsetTime();

    /// <summary>
    /// Sets segment source and segment order.
    /// </summary>
    void SetSegmentSource(ISegmentMediaSource segmentSource, int segmentOrder);
}
