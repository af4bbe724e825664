/*
 * Holds balls and strikes in readonly fields set once at construction and feeds them to the base
 * class; the copy constructor snapshots another count, and the parameterless one gives 0-0.
 */
using System;


namespace Pelberia.Baseball.Model.Games
{
	/// <summary>
	/// Represents read-only baseball at-bat count.
	/// </summary>
	public sealed class ReadOnlyAtBatCount : AtBatCountBase
	{
		private readonly Int32 _balls;
		private readonly Int32 _strikes;

		public ReadOnlyAtBatCount()
		{
		}

		public ReadOnlyAtBatCount(IReadOnlyAtBatCount source)
		{
			_balls = source.Balls;
			_strikes = source.Strikes;
		}

		public ReadOnlyAtBatCount(Int32 balls, Int32 strikes)
		{
			_balls = balls;
			_strikes = strikes;
		}


		protected override Int32 GetBalls() =>
			_balls;

		protected override Int32 GetStrikes() =>
			_strikes;
	}
}
