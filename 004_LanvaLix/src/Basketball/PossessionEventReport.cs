/*
 * Adds event, foul, points-created and shot-quality totals to the inherited possession report.
 */
namespace LanvaLix.Basketball
{
	public class PossessionEventReport : PossessionReport 
	{
		public int Events { get; set; }

		public int Fouled { get; set; }

		/// <summary>
		/// Every shot-quality figure is nullable and may stay null, while Events, Fouled and
		/// PointsCreated default to 0.
		/// </summary>
		public double? ShotQualityTotal { get; set; }

		public int? ShotQualityAttempt { get; set; }

		public int? LowShotQualityAttempt { get; set; }

		public int? HighShotQualityAttempt { get; set; }

		public int PointsCreated { get; set; }

		public int? LowShotQualityMade { get; set; }
		public int? LowShotQualityMiss { get; set; }

		public int? HighShotQualityMade { get; set; }
		public int? HighShotQualityMiss { get; set; }
	}
}
