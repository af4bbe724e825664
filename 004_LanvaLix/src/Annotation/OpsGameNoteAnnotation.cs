/*
 * Concrete GameNoteAnnotation with no members of its own; only its type sets it apart from other
 * game notes.
 */
namespace LanvaLix.Annotation
{
    public class OpsGameNoteAnnotation : GameNoteAnnotation
    {
    }
}
