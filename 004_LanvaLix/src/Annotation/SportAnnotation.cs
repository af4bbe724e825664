/*
 * Empty Annotation subclass used as the base of BaseballTeamLoggerBaseballGameAnnotation.
 */
namespace LanvaLix.Annotation
{
    public class SportAnnotation : Annotation
    {
    }

}
