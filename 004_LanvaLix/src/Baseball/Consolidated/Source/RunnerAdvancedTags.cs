/*
 * Extra flags for one runner, who may be null, plus the raw slide value.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class RunnerAdvancedTags
    {
        public LineupEntry? Runner { get; set; }
        public bool RunnerGoing { get; set; }
        public bool DelayedSteal { get; set; }
        public Slide RawSlide  { get; set; }
    }
}
