/*
 * Shared timeline constant: the minimum segment duration, a long equal to 1000.
 */
namespace Pelberia.Client.Controls.Timeline;

public static class TimelineConstants
{
    public const long MinSegmentDuration = 1000;
}
