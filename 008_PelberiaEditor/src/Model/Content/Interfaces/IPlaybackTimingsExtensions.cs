/*
 * Reports whether playback timings carry a trim-in or a trim-out time, each by a non-null check.
 */
namespace Pelberia.Editor.Model.Content.Interfaces
{
    public static class IPlaybackTimingsExtensions
    {
        public static bool HasTrimIn(this IPlaybackTimings timings) => timings.TrimInTime != null;

        public static bool HasTrimOut(this IPlaybackTimings timings) => timings.TrimOutTime != null;
    }
}
