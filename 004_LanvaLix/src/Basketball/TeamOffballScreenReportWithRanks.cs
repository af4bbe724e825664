/*
 * Team variant of the off-ball screen report, adding nothing to its base.
 */
namespace LanvaLix.Basketball
{
    public class TeamOffballScreenReportWithRanks : OffballScreenReportWithRanks
    {
    }
}
