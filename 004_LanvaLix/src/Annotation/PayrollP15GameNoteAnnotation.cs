/*
 * Empty GameNoteAnnotation subclass; only its type sets these payroll notes apart from the others.
 */
namespace LanvaLix.Annotation
{
    public class PayrollP15GameNoteAnnotation : GameNoteAnnotation
    {
    }
}
