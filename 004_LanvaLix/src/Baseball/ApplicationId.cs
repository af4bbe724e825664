/*
 * Application ids; explicit values leave 5 and 8 unassigned, so LoggerDashboard is 10.
 */
namespace LanvaLix.Baseball
{
    public enum ApplicationId
    {
        AdvancedTaggingReport,
        PelberiaEditor,
        BaseballClient,
        Sport,
        BaseballTeamLogger,
        BasketballTeamSite = 6,
        WebOps,
        BasketballLoggerClient = 9,
        LoggerDashboard
    }
}
