/*
 * Holds two shared duration defaults in milliseconds, each stored as a ushort.
 */
namespace Pelberia.Client.Controls.Timeline
{
    internal static class Defaults
    {
        internal static class Durations
        {
            internal static readonly ushort MinLiveIncidentDurationMs = 2000;
            internal static readonly ushort FixedDurationMs = 30000;
        }
    }
}
