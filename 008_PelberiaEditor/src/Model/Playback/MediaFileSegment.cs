/*
 * Presents a media file as a segment video source. Start and end times come from the file's event
 * timing, in milliseconds, and the game id comes from the file. Equality and hashing follow the
 * file name.
 */
using ReactiveUI;
using LanvaLix.Assets;

namespace Pelberia.Editor.Model.Playback;

public class MediaFileSegment : ReactiveObject, ISegmentVideoSource
{
    MediaFile _source;
    /// <summary>
    /// Gives 0 when the end is at or before the start. For example, start 1500 and end 4000 give
    /// 2500.
    /// </summary>
    public uint Duration => SegmentEndTime > SegmentStartTime ? (uint) (SegmentEndTime - SegmentStartTime) : 0u;

    /// <summary>
    /// A missing start time counts as 0 ms, and the next line does the same for a missing end time.
    /// </summary>
    public ulong SegmentStartTime => (ulong) (_source.EventTiming.StartTime?.TotalMilliseconds ?? 0);
    public ulong SegmentEndTime => (ulong) (_source.EventTiming.EndTime?.TotalMilliseconds ?? 0);
    public uint SequenceStartTime { get; set; }
    public uint SegmentOrder { get; set; }
    /// <summary>
    /// A game id of 0 marks the timings as absolute.
    /// </summary>
    public bool IsAbsoluteTimings => GameId == 0u;

    public uint GameId => _source.Game;

    public MediaFileSegment(MediaFile source)
    {
        _source = source;
    }

    /// <summary>
    /// Equality compares file names, so a segment also equals the MediaFile it wraps.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is MediaFileSegment other)
        {
            return _source?.FileName == other._source?.FileName;
        }

        return obj is MediaFile mediaFile
               && _source?.FileName == mediaFile.FileName;
    }

    public override int GetHashCode()
    {
        return _source is not null ? _source.FileName.GetHashCode() : -1;
    }
}
