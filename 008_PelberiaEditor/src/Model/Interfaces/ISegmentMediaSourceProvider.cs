/*
 * A segment media source that can build a new media file from event timings and update itself from
 * another segment source.
 */
using LanvaLix.Assets;

namespace Pelberia.Editor.Model.Interfaces;

public interface ISegmentMediaSourceProvider : ISegmentMediaSource
{
    MediaFile NewSourceWithTimings(EventTiming eventTiming);
    void UpdateSource(ISegmentMediaSource segmentSource);
}
