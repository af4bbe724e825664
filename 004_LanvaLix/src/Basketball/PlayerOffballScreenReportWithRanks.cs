/*
 * Player variant of the off-ball screen report, adding nothing to the shared base.
 */
namespace LanvaLix.Basketball
{
    public class PlayerOffballScreenReportWithRanks : OffballScreenReportWithRanks
    {
    }
}
