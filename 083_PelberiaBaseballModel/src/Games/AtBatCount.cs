using System;


namespace Pelberia.Baseball.Model.Games
{
	/// <summary>
	/// Represents an at-bat's balls and strikes count.
	/// </summary>
	public sealed class AtBatCount : AtBatCountBase, IAtBatCount
	{
		public AtBatCount()
		{
		}

		public AtBatCount(Int32 balls, Int32 strikes)
		{
			Balls = balls;
			Strikes = strikes;
		}

		#region IBaseballAtBatCount

		/// <summary>
		/// Gets or sets the balls fielded count.
		/// </summary>
		public Int32 Balls { get; set; }

		/// <summary>
		/// Gets or sets the strikes fielded count.
		/// </summary>
		public Int32 Strikes { get; set; }

		#endregion


		/// <summary>
		/// Backs the base Balls and Strikes, so reads through IReadOnlyAtBatCount see the settable
		/// values.
		/// </summary>
		protected override Int32 GetBalls() =>
			Balls;

		protected override Int32 GetStrikes() =>
			Strikes;

		/// <summary>
		/// Compares by value, so it matches a ReadOnlyAtBatCount with equal counts.
		/// </summary>
		public Boolean Equals(IAtBatCount other) =>
			base.Equals(other);

		public Int32 CompareTo(IAtBatCount other) =>
			base.CompareTo(other);
	}
}
