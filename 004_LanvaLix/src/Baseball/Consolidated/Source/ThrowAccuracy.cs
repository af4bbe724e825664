/*
 * Whether a throw was on target, with its left-right and high-low placement.
 */
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public class ThrowAccuracy
    {
        public bool OnTarget { get; set; }
        public LeftRight LeftRight { get; set; }
        public HighLow HighLow { get; set; }
    }
}
