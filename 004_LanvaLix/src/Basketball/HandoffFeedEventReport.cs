/*
 * Counts handoff outcomes on top of the keys inherited from FeedEventReport. The counts cover
 * totals and points, three-point and assist attempts with points, fouls with free throws,
 * turnovers, and at-rim and midrange shots. A second set of Passer-prefixed counters tracks the
 * same kinds of outcome separately.
 */
namespace LanvaLix.Basketball
{
    public class HandoffFeedEventReport : FeedEventReport
    {
        public uint TotalHandoffs { get; set; }

        public uint PointsScored { get; set; }

        public uint Shot3Attempt { get; set; }

        public uint Shot3PointsScored { get; set; }

        public uint FgAttempt { get; set; }

        public uint Assist2Attempt { get; set; }

        public uint Assist2PointsScored { get; set; }

        public uint Assist3Attempt { get; set; }

        public uint Assist3PointsScored { get; set; }

        /// <summary>
        /// Passer-prefixed fields repeat shot, foul, turnover and location counts under separate
        /// names from the handoff's own counters.
        /// </summary>
        public uint PassToPasser { get; set; }

        public uint FoulDrawnWithFt { get; set; }

        public uint FoulDrawnWithFtPointsScored { get; set; }

        public uint Turnover { get; set; }

        public uint PasserShot3Attempt { get; set; }

        public uint PasserShot3PointsScored { get; set; }

        public uint PasserFoul { get; set; }

        public uint PasserFoulPointsScored { get; set; }

        public uint PasserTurnover { get; set; }

        /// <summary>
        /// Shot location counters come in pairs of attempts and points, for at-rim and midrange.
        /// </summary>
        public uint AtRimAttempt { get; set; }

        public uint AtRimPointsScored { get; set; }

        public uint MidrangeAttempt { get; set; }

        public uint MidrangePointsScored { get; set; }

        public uint PasserAtRimAttempt { get; set; }

        public uint PasserAtRimPointsScored { get; set; }

        public uint PasserMidrangeAttempt { get; set; }

        public uint PasserMidrangePointsScored { get; set; }
    }
}
