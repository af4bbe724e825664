/*
 * Enumerates shot statistics with implicit values; PointsScored is 1 and TotalShots comes late, at
 * 13.
 */
namespace LanvaLix.Basketball
{
    public enum FeedShotStatistic
    {
        None,
        PointsScored,
        Fg2Attempt,
        Fg2Made,
        Fg2Miss,
        Fg3Attempt,
        Fg3Made,
        Fg3Miss,
        FgAttempt,
        FgMade,
        FgMiss,
        ShotFoul,
        BlockedShot,
        TotalShots,
        AssistMade,
        AssistOpportunity
    }
}
