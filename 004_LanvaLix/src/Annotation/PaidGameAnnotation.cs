/*
 * Payroll annotation that flags whether a game is paid, with PaidGame starting as false until it
 * is set.
 */
using LanvaLix.Payroll.Annotation;

namespace LanvaLix.Annotation
{
    public class PaidGameAnnotation : PayrollAnnotation
    {
        /// <summary>
        /// Paid Game.
        /// </summary>
        public bool PaidGame { get; set; } = false;
    }
}
