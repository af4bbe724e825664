/*
 * Holds a report's basketball counters as plain ints plus one double. No property is computed from
 * another, so totals such as ShotAttempt, TotReb or PointMade must be filled consistently with
 * their parts by whoever builds the object.
 */
namespace LanvaLix.Basketball
{
	public class PbpReportData
	{
		public int Assist { get; set; }

		public int Block { get; set; }

		public int Blocked { get; set; }

		public int DefReb { get; set; }

		public int DblDbl { get; set; }

		public int FtAttempt { get; set; }

		public int FtMade { get; set; }

		public int Ftmiss { get; set; }

		public int FgAttempt { get; set; }

		public int FgMade { get; set; }

		public int FtTimes { get; set; }

		public int Gp { get; set; }

		public int Offreb { get; set; }

		public int PointMade { get; set; }

		public int Possessions { get; set; }

		public int PlusOne { get; set; }

		public int Shot2Attempt { get; set; }

		public int Shot2Made { get; set; }

		public int Shot2Miss { get; set; }

		public int Shot3Attempt { get; set; }

		public int Shot3Made { get; set; }

		public int Shot3Miss { get; set; }

		public int ShotAttempt { get; set; }

		public int ShotMade { get; set; }

		public int ShotMiss { get; set; }

		public int Steal { get; set; }

		public int Stolen { get; set; }

		public int ShotFoul { get; set; }

		public int Foul { get; set; }

		public int ChargeTaken { get; set; }

		public int ChargeCommitted { get; set; }

		public int Score { get; set; }

		/// <summary>
		/// Time is the only fractional field. Every other counter is an int that stays zero when
		/// unset.
		/// </summary>
		public double Time { get; set; }

		public int TotReb { get; set; }

		public int TrpDbl { get; set; }

		public int Turnover { get; set; }
	}
}
