/*
 * Concrete GameNoteAnnotation with no members of its own; ContentType and Content come from its
 * bases.
 */
namespace LanvaLix.Annotation
{
    public class CustomerGameNoteAnnotation : GameNoteAnnotation
    {
    }
}
