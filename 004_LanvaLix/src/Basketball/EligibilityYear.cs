/*
 * Lists eligibility years from Freshmen 1 to FifthYearSenior 5, with Unknown at zero.
 */
namespace LanvaLix.Basketball
{
    public enum EligibilityYear
    {
        Unknown = 0,
        Freshmen = 1,
        Sophomore = 2,
        Junior = 3,
        Senior = 4,
        FifthYearSenior = 5
    }
}
