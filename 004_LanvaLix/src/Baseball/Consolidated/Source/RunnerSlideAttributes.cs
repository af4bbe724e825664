/*
 * Over-or-under and left-or-right values describing a runner's slide.
 */
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public class RunnerSlideAttributes
    {
        public OverUnder OverSlideUnderSlide { get; set; }
        public LeftRight LeftSlideRightSlide { get; set; }
    }
}
