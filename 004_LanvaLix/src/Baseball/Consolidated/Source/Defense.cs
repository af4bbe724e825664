/*
 * Groups the defensive setup for an event: infield and outfield alignment and depth, how the first
 * baseman holds a runner, and the lineup by position. Each part keeps its default until set.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class Defense
    {
        public DefensiveAlignmentInfield AlignmentInfield { get; set; }

        public DefensiveAlignmentOutfield AlignmentOutfield { get; set; }

        public DefensiveDepthInfield DepthInfield { get; set; }

        public DefensiveDepthOutfield DepthOutfield { get; set; }

        public DefensiveFirstBasemanRunnerHoldType FirstBasemanRunnerHoldType { get; set; }

        public DefensiveLineup Lineup { get; set; }
    }
}
