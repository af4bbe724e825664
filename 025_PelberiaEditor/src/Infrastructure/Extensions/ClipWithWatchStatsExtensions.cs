/*
 * Helpers for clips that track a watched percentage.
 */
using Pelberia.Editor.Model.Interfaces;

namespace Pelberia.Editor.Infrastructure.Extensions;

public static class ClipWithWatchStatsExtensions
{
    public static bool IsWatchedPercentIncreased(this IClipWithWatchStats clip, uint watchedPercent)
    {
        // True when no percentage is recorded yet or the new value is higher. For example, a
        // stored 40 and a new 40 give false, while a new 41 gives true.
        return clip.WatchedPercent == null || clip.WatchedPercent < watchedPercent;
    }

    /// <summary>
    /// Returns the same clip so that calls can be chained.
    /// </summary>
    public static T SetIsWatchedPercentSupported<T>(this T clip, bool isSupported) where T : IClipWithWatchStats
    {
        clip.IsWatchedPercentSupported = isSupported;
        return clip;
    }
}
