/*
 * Pub-sub event for trim actions. Two factories build its payload from optional start and end
 * points.
 */
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Model.Events;

public class MediaContentTrimActionEvent : PubSubEvent<MediaContentTrimActionEventArgs>
{
    /// <summary>
    /// Uses the given range type, InnerTrim by default; a null start or end stays null in the
    /// trimming.
    /// </summary>
    public static MediaContentTrimActionEventArgs Set(ulong? start = null, ulong? end = null, PlayRangeTrimming.RangeType rangeType = PlayRangeTrimming.RangeType.InnerTrim)
    {
        return new MediaContentTrimActionEventArgs(MediaContentTrimActionEventArgs.ActionType.Set, new PlayRangeTrimming(rangeType) { Start = start, End = end });
    }

    /// <summary>
    /// Always uses InnerTrim; unlike Set, the range type cannot be chosen.
    /// </summary>
    public static MediaContentTrimActionEventArgs Toggle(ulong? start = null, ulong? end = null)
    {
        return new MediaContentTrimActionEventArgs(MediaContentTrimActionEventArgs.ActionType.Toggle, new PlayRangeTrimming(PlayRangeTrimming.RangeType.InnerTrim) { Start = start, End = end });
    }
}
