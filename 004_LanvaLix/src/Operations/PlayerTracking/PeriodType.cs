/*
 * Period kinds numbered implicitly from 0, with Unknown last at 4.
 */
namespace LanvaLix.Operations.PlayerTracking
{
    public enum PeriodType
    { 
        Setup,
        Regular,
        Overtime,
        TargetScore,
        Unknown
    }
}
