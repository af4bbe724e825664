/*
 * Bonus states from NotEligible at 0 through P1 to P3 eligibility, then Paid at 4.
 */
namespace LanvaLix.Payroll.Annotation
{
    public enum BonusEligible
    {
        NotEligible = 0,
        P1Eligible = 1,
        P2Eligible = 2,
        P3Eligible = 3,
        Paid = 4
    }
}
