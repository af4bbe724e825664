/*
 * Holds one BaseRunningGrid per situation: an overall grid, aggregate buckets such as ahead,
 * behind, even, first-pitch strikes, hitter's counts and two strikes, and twelve grids named by
 * count from ZeroZero to ThreeTwo. BaseRunningGrid is a class, so each grid is null until it is
 * assigned.
 */
namespace LanvaLix.Baseball
{
	public class BaseRunningReportData
	{
		public BaseRunningGrid Overall { get; set; }

		public BaseRunningGrid Ahead { get; set; }

		public BaseRunningGrid Behind { get; set; }

		public BaseRunningGrid Even { get; set; }

		public BaseRunningGrid FirstPitchStrikes { get; set; }

		public BaseRunningGrid HittersCount { get; set; }

		public BaseRunningGrid TwoStrikes { get; set; }

		/// <summary>
		/// Stored apart from TwoStrikes, so the two buckets can overlap; nothing here derives one
		/// grid from the other.
		/// </summary>
		public BaseRunningGrid TwoStrikesExclThreeTwo { get; set; }

		public BaseRunningGrid ZeroZero { get; set; }

		public BaseRunningGrid ZeroOne { get; set; }

		public BaseRunningGrid ZeroTwo { get; set; }

		public BaseRunningGrid OneZero { get; set; }

		public BaseRunningGrid OneOne { get; set; }

		public BaseRunningGrid OneTwo { get; set; }

		public BaseRunningGrid TwoZero { get; set; }

		public BaseRunningGrid TwoOne { get; set; }

		public BaseRunningGrid TwoTwo { get; set; }

		public BaseRunningGrid ThreeZero { get; set; }

		public BaseRunningGrid ThreeOne { get; set; }

		public BaseRunningGrid ThreeTwo { get; set; }
	}
}
