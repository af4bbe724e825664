/*
 * Empty OperationsAnnotation subclass; only its type sets it apart, and its text is the inherited
 * Content.
 */
namespace LanvaLix.Annotation
{
    public class SalesLeagueNoteAnnotation : OperationsAnnotation
    {
    }
}
