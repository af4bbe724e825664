using System;

namespace LanvaLix.Basketball
{
	/// <summary>
	/// One play type's figures for one subject; nullable fields are left out when the figure does
	/// not apply.
	/// </summary>
	public class LeaderboardsRecord
	{
		/// <summary>
		/// stat code of play type. This is a breaking change from the string formatted legacy statcodes. This should only ever be one play type.
		/// These will always be integers from the BasicStatCodes
		/// </summary>
		public int PlayType { get; set; }

		/// <summary>
		/// Report on which possessions counted towards this stat
		/// </summary>
		public PossessionEventReport PossessionReport { get; set; }

		/// <summary>
		/// Number of possessions that this player led to a test case out of. This will be zero for cutting branches of the decision tree but may be non-zero for leaders. This allows calculation of relative weight for leaders. This can also be non-zero for some non-leaf nodes and will be tagged as such. For example secondary assists are not a second level decision tree node, but they do count the primary to secondary assist count for any play the secondary assist count can be more than 0.
		/// </summary>
		public int? ParentSituationPossessions { get; set; }
		/// <summary>
		/// Assisted points and assisted makes are null when the play type has no passing outcome.
		/// </summary>
		public int? PointsAssisted { get; set; }
		public int? AssistiveShot2Made { get; set; }
		public int? AssistiveShot3Made { get; set; }

		/// <summary>
		/// Ranks are positions, not values; null means the subject was not ranked.
		/// </summary>
		public int? PPPRanking { get; set; }

		public double? PercentTime { get; set; }

		public int? PercentTimeRanking { get; set; }

		public int? PPSRanking { get; set; }

		public int? TotalCount { get; set; }

		/// <summary>
		/// Non-nullable, so it defaults to DateTime.MinValue when missing from JSON.
		/// </summary>
		public DateTime Updated { get; set; }
	}

	/// <summary>
	/// @deprecated in favor of just using the sparse leaderboard api
	/// </summary>
	public class LeaderboardsRecordWithSparseRank : LeaderboardsRecord
	{
		public int? PlayerNumber { get; set; }

		/// <summary>
		/// Sparse ranking is required here, while the other ranks on the base record stay nullable.
		/// </summary>
		public int SparseRanking { get; set; }

		public EligibilityYear? EligibilityYear { get; set; }

		public int? PlayerHeight { get; set; }

		public double? PelberiaPlayerImpact { get; set; }
	}
}
