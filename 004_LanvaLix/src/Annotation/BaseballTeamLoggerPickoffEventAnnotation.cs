/*
 * Pickoff event annotation that records the ball and strike count before the pickoff.
 */
namespace LanvaLix.Annotation
{
    public class BaseballTeamLoggerPickoffEventAnnotation : BaseballTeamLoggerTemporalEventAnnotation
    {
        public int BallsBefore { get; set; }
        public int StrikesBefore { get; set; }
    }
}
