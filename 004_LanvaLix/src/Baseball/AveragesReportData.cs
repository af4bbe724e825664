/*
 * Batting totals and rates for one report row: integer counts such as walks, at bats, hits by type
 * and RBI, plus averages and percentages held as doubles. No property computes anything, so every
 * rate is stored exactly as it is given.
 */
using System;

namespace LanvaLix.Baseball
{
	public class AveragesReportData
	{
		public double OnBasePercentage { get; set; }

		public double OPSAverage { get; set; }

		public int Walks { get; set; }

		public int HBP { get; set; }

		public int Sacrifice { get; set; }

		public int AtBat { get; set; }

		public double BattingAverage { get; set; }

		public int StrikeOuts { get; set; }

		public int Hits { get; set; }

		/// <summary>
		/// Single, Double, Triple and HR are counters kept apart from Hits, and nothing here keeps
		/// their sum equal to Hits.
		/// </summary>
		public int Single { get; set; }

		public int Double { get; set; }

		public int Triple { get; set; }

		public int HR { get; set; }

		public double SluggingAverage { get; set; }

        public int RBI { get; set; }

		public int DblPlay { get; set; }

		public double SwingAndMissPercentage { get; set; }

		public double ChasePercentage { get; set; }

		public double HardHitPercentage { get; set; }

		public double SoftHitPercentage { get; set; }

		public double StrikeOutPercentage { get; set; }

		public double WalkPercentage { get; set; }
	}
}
