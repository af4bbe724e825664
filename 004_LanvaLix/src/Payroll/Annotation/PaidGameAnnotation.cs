/*
 * A payroll annotation with one flag marking whether the game is paid.
 */
namespace LanvaLix.Payroll.Annotation
{
    public class PaidGameAnnotation : PayrollAnnotation
    {
        public bool PaidGame { get; set; }
    }
}
