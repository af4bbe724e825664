/*
 * Team variant of the shot report, with no members beyond the shared base.
 */
namespace LanvaLix.Basketball
{
    public class TeamShotReportWithRanks : ShotReportWithRanks
    {
    }
}
