/*
 * Pitch event annotation that adds nothing to its temporal-event base class.
 */
namespace LanvaLix.Annotation
{
    public class BaseballTeamLoggerPitchEventAnnotation : BaseballTeamLoggerTemporalEventAnnotation
    {
        
    }
}
