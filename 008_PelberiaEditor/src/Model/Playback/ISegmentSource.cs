namespace Pelberia.Editor.Model.Playback;

public interface ISegmentSource
{
    /// <summary>
    /// The segment start is ulong while Duration is uint, so their ranges differ.
    /// </summary>
    ulong SegmentStartTime { get; }

    /// <remarks>
    /// Distinction of the video segment Duration from the "IPlayBackRange" one.
    /// Duration of the whole segment, regardless the media (video) range in and
    /// out points.
    /// </remarks>
    uint Duration { get; }
}
