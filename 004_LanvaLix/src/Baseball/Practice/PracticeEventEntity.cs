using LanvaLix.Baseball.Consolidated;

namespace LanvaLix.Baseball.Practice
{
    /// <summary>
    /// A logged event of a practice session, in the workout group it belongs to.
    /// </summary>
    public class PracticeEventEntity : ConsolidatedEventEntity
    {
        public PracticeSession Session { get; set; }
        public string TrainingWorkoutGroupId { get; set; }
    }
}
