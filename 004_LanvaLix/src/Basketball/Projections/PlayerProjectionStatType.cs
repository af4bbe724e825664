/*
 * Names the statistics a player projection can hold: rate and percentage stats from 1 to 19, made
 * and attempt counts from 20 to 27, then two player attributes.
 */
namespace LanvaLix.Basketball.Projections
{
    public enum PlayerProjectionStatType
    {
        Unknown = 0,

        OffensivePoints = 1,
        OffensivePossessions = 2,
        OffensiveAssists = 3,
        OffensiveRebounds = 4,
        DefensiveRebounds = 5,
        Steals = 6,
        Blocks = 7,
        Turnovers = 8,
        PointsPerPossession = 9,
        FgPercent = 10,
        Offensive3PointsPercent = 11,
        FtPercent = 12,
        PointsPerPossessionOnBall = 13,
        PointsPerPossessionOffBall = 14,
        OffensiveShotQuality = 15,
        OffensiveShotMaking = 16,
        Offensive3PointsAttemptRate = 17,
        TurnoverPercent = 18,
        OffensiveFtPercent = 19,

        /// <summary>
        /// Raw made and attempt counts follow the rate stats, numbered on from 20.
        /// </summary>
        Shot2Made = 20,
        Shot2Attempt = 21,
        Shot3Made = 22,
        Shot3Attempt = 23,
        FgMade = 24,
        FgAttempt = 25,
        FtMade = 26,
        FtAttempt = 27,

        /// <summary>
        /// Eligibility year and height are player attributes, not game stats, yet they share this
        /// enum at 28 and 29.
        /// </summary>
        EligibilityYear = 28,
        PlayerHeight = 29
    }
}
