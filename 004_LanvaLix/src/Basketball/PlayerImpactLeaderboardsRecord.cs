/*
 * One row of a player impact leaderboard: a SparseRanking position, player and team references,
 * eligibility year, height, and nullable metric values, each paired with a matching Percentile
 * field.
 */
namespace LanvaLix.Basketball;
using LanvaLix.Sport;

public class PlayerImpactLeaderboardsRecord
{
	public int SparseRanking { get; set; }
	public BasicMonikerRef Player { get; set; }
	public int? PlayerNumber { get; set; }
	public TeamRef Team { get; set; }
	/// <summary>
	/// GamesPlayed and TotalPossessions are doubles rather than integers, so they can hold
	/// non-whole values.
	/// </summary>
	public double? GamesPlayed { get; set; }
	public double? GamesPlayedPercentile { get; set; }
	public double? TotalPossessions { get; set; }
	public double? TotalPossessionsPercentile { get; set; }
	public double? PelberiaPlayerImpact { get; set; }
	public double? PelberiaPlayerImpactPercentile { get; set; }
	public double? OffensiveImpact { get; set; }
	public double? OffensiveImpactPercentile { get; set; }
	public double? DefensiveImpact { get; set; }
	public double? DefensiveImpactPercentile { get; set; }
	public double? WinsAdded { get; set; }
	public double? WinsAddedPercentile { get; set; }
	public EligibilityYear? EligibilityYear { get; set; }
	public int? PlayerHeight { get; set; }
}
