/*
 * Empty payroll base type for the annotation classes in this namespace.
 */
namespace LanvaLix.Payroll.Annotation
{
    /// <summary>
    /// The base type is fully qualified because inside this namespace the bare name Annotation
    /// would resolve to the namespace itself.
    /// </summary>
    public class PayrollAnnotation : LanvaLix.Annotation.Annotation
    {
    }
}
