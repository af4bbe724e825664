/*
 * Derives playback figures from content's start and end times: the position to seek to for a seek
 * mode, the duration, and the share of the content watched up to a given position.
 */
using DynamicData.Kernel;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Infrastructure.Extensions;

public static class PlaybackContentExtensions
{
    public static TimeSpan? GetSeekPosition(this IPlaybackContent content, SeekMode seekMode)
    {
        // A null seek mode is treated like seeking to start, and SeekToTime is an offset from the
        // playback start, not from zero.
        return seekMode switch
        {
            SeekToStart                 => content.GetPlaybackStartTime().ToTimeInMilliseconds(),
            null                        => content.GetPlaybackStartTime().ToTimeInMilliseconds(),
            SeekToEnd                   => content.GetPlaybackEndTime().ToTimeInMilliseconds(),
            SeekToTime seekToTimeOnLive => (content.GetPlaybackStartTime() + seekToTimeOnLive.SeekTime).ToTimeInMilliseconds(),
            _                           => throw new ArgumentOutOfRangeException($"Unhandled value {seekMode}")
        };
    }

    public static ulong GetDuration(this IPlaybackContent content)
        => content.GetPlaybackEndTime() - content.GetPlaybackStartTime();

    public static Optional<uint> GetPercentWatched(this IPlaybackContent content, double endPosition)
    {
        var duration = content.GetDuration();

        // Zero-length content has no meaningful percentage, and returning None avoids dividing by
        // zero.
        if (duration == 0)
        {
            return Optional<uint>.None;
        }

        var startPlaybackTime = content.GetPlaybackStartTime();

        if (endPosition < startPlaybackTime)
        {
            return Optional<uint>.None;
        }

        // Example: start 1000, end 3000, endPosition 2500 gives 1500 / 2000 * 100 = 75; the cast
        // drops any fraction.
        var percentWatched = (uint)((endPosition - startPlaybackTime) / duration * 100);

        return percentWatched;
    }
}
