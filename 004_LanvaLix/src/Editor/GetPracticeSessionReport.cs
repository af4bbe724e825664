/*
 * Asks for a report over sessions, optionally grouped by session and by segment.
 */
namespace LanvaLix.Editor
{
    public class GetPracticeSessionReport
    {
        public string[] SessionIds { get; set; }
        public bool ApplySessionGrouping { get; set; }
        public bool ApplySegmentGrouping { get; set; }
    }
}
