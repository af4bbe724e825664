/*
 * Empty GameNoteAnnotation subclass; only its type sets these notes apart from other game notes.
 */
namespace LanvaLix.Annotation
{
    public class P3GameNoteAnnotation : GameNoteAnnotation
    {
    }
}
