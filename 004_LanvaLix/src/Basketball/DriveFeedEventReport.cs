/*
 * Counts drive outcomes on top of the keys inherited from FeedEventReport. The counts cover shots
 * by value, passes and assists, fouls drawn, turnovers and stoppages, each as an unsigned total,
 * plus a free-text end type.
 */
namespace LanvaLix.Basketball
{
    public class DriveFeedEventReport : FeedEventReport
    {
        /// <summary>
        /// The only non-numeric field. No value set is enforced here, so any string is accepted.
        /// </summary>
        public string EndType { get; set; }

        public uint TotalDrives { get; set; }

        public uint PointsScored { get; set; }

        /// <summary>
        /// Two- and three-point counters each split into attempts, makes, misses and points scored.
        /// The miss fields for both are declared after Shot3Made, away from their pairs.
        /// </summary>
        public uint Shot2Attempt { get; set; }

        public uint Shot2Made { get; set; }

        public uint Shot2PointsScored { get; set; }

        public uint Shot3Attempt { get; set; }

        public uint Shot3Made { get; set; }

        public uint Shot2Miss { get; set; }

        public uint Shot3Miss { get; set; }

        public uint Shot3PointsScored { get; set; }

        /// <summary>
        /// Field-goal counters with no split by shot value.
        /// </summary>
        public uint FgAttempt { get; set; }

        public uint FgMade { get; set; }

        public uint FgMiss { get; set; }

        /// <summary>
        /// Passing counters follow. Assists are split by the shot value they led to (2, 3, or all),
        /// each with attempt, made, miss and points fields.
        /// </summary>
        public uint Pass { get; set; }

        public uint Assist2Attempt { get; set; }

        public uint Assist2Made { get; set; }

        public uint Assist2Miss { get; set; }

        public uint Assist2PointsScored { get; set; }

        public uint Assist3Attempt { get; set; }

        public uint Assist3Made { get; set; }

        public uint Assist3Miss { get; set; }

        public uint Assist3PointsScored { get; set; }

        public uint AssistAttempt { get; set; }

        public uint AssistMade { get; set; }

        public uint AssistMiss { get; set; }

        public uint AssistPointsScored { get; set; }

        /// <summary>
        /// Passes that ended in a foul or a turnover, and other passes with their own points total.
        /// </summary>
        public uint PassToFoul { get; set; }

        public uint PassToTurnover { get; set; }

        public uint OtherPass { get; set; }

        public uint OtherPassPointsScored { get; set; }

        public uint Block { get; set; }

        public uint Steal { get; set; }

        /// <summary>
        /// Foul counters, including fouls drawn on the on-ball, low-man and nail defenders, and
        /// points scored after shooting fouls and fouls with free throws.
        /// </summary>
        public uint OffensiveFoulCommitted { get; set; }

        public uint DefensiveFoulDrawn { get; set; }

        public uint ShootingFoulDrawn { get; set; }

        public uint ShootingFoulPointsScored { get; set; }

        public uint FoulDrawnWithFt { get; set; }

        public uint FoulDrawnWithFtPointsScored { get; set; }

        public uint BonusFoulDrawn { get; set; }

        public uint OnBallDefenderFoulDrawn { get; set; }

        public uint LowManDefenderFoulDrawn { get; set; }

        public uint NailDefenderFoulDrawn { get; set; }

        /// <summary>
        /// Turnovers and other ways the drive stopped: dribble through, dead ball, timeout,
        /// violation, and IndirectOther.
        /// </summary>
        public uint Turnover { get; set; }

        public uint TurnoverOutOfBounds { get; set; }

        public uint DribbleThrough { get; set; }

        public uint DeadBall { get; set; }

        public uint Timeout { get; set; }

        public uint Violation { get; set; }

        public uint ViolationTurnover { get; set; }

        public uint IndirectOther { get; set; }
    }
}
