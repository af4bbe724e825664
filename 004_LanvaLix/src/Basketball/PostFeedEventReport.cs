/*
 * Feed-event report for posts that adds counters to FeedEventReport: posts and points, two- and
 * three-point shots, field goals, passes and assisted attempts, fouls drawn and committed, blocks,
 * steals, turnovers and dead-ball outcomes. All counters are uint, so none can go negative and
 * each defaults to 0.
 */
namespace LanvaLix.Basketball
{
	public class PostFeedEventReport : FeedEventReport
	{
		/// <summary>
		/// ShotType is the one text field; everything else is a count.
		/// </summary>
		public string ShotType { get; set; }
		public uint TotalPosts { get; set; }
		public uint PointsScored { get; set; }
		public uint Shot2Attempt { get; set; }
		public uint Shot2Made { get; set; }
		public uint Shot2PointsScored { get; set; }
		public uint Shot2Miss { get; set; }
		public uint Shot3Attempt { get; set; }
		public uint Shot3Made { get; set; }
		public uint Shot3PointsScored { get; set; }
		public uint Shot3Miss { get; set; }
		/// <summary>
		/// The field-goal totals are stored values of their own; nothing in this class derives them
		/// from the Shot2 and Shot3 counters, so whoever fills the report must keep them
		/// consistent.
		/// </summary>
		public uint FgAttempt { get; set; }
		public uint FgMade { get; set; }
		public uint FgMiss { get; set; }
		public uint Pass { get; set; }
		public uint Assist2Attempt { get; set; }
		public uint Assist2Made { get; set; }
		public uint Assist2Miss { get; set; }
		public uint Assist2PointsScored { get; set; }
		public uint Assist3Attempt { get; set; }
		public uint Assist3Made { get; set; }
		public uint Assist3Miss { get; set; }
		public uint Assist3PointsScored { get; set; }
		/// <summary>
		/// Likewise, the combined assist totals are set on their own rather than summed from the
		/// Assist2 and Assist3 counters.
		/// </summary>
		public uint AssistAttempt { get; set; }
		public uint AssistMade { get; set; }
		public uint AssistMiss { get; set; }
		public uint AssistPointsScored { get; set; }
		public uint PassToFoul { get; set; }
		public uint PassToTurnover { get; set; }
		public uint Block { get; set; }
		public uint Steal { get; set; }
		public uint OffensiveFoulCommitted { get; set; }
		public uint DefensiveFoulDrawn { get; set; }
		public uint FoulDrawnWithFt { get; set; }
		public uint FoulDrawnWithFtPointsScored { get; set; }
		public uint OnBallDefenderFoulDrawn { get; set; }
		public uint HelpDefenderFoulDrawn { get; set; }
		public uint Turnover { get; set; }
		public uint TurnoverOutOfBounds { get; set; }
		public uint DeadBall { get; set; }
		public uint Timeout { get; set; }
		public uint Violation { get; set; }
		public uint IndirectOther { get; set; }
	}
}
