/*
 * Points to a neighbouring touch by its fielder's LineupEntryRef only.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class TouchRef
    {
        public LineupEntryRef Fielder { get; set; }
    }
}
