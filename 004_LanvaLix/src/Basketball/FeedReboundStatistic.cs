/*
 * Enumerates rebound statistics with implicit values; the five Team members run from 4 to 8.
 */
namespace LanvaLix.Basketball
{
    public enum FeedReboundStatistic
    {
        None,
        Rebounds,
        FgRebounds,
        FtRebounds,
        TeamReboundsOpportunities,
        TeamRebounds,
        TeamOpponentRebounds,
        TeamFgRebounds,
        TeamFtRebounds
    }
}
