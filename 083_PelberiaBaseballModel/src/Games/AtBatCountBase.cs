/*
 * Base for at-bat counts: derived classes supply balls and strikes through GetBalls and
 * GetStrikes, and the base builds equality, hashing, ordering and the "balls-strikes" text form on
 * them. Parse reads that text form back into a ReadOnlyAtBatCount.
 */
using System;


namespace Pelberia.Baseball.Model.Games
{
	/// <summary>
	/// Represents an at-bat's balls and strikes count.
	/// </summary>
	public abstract class AtBatCountBase : IReadOnlyAtBatCount
	{
		protected AtBatCountBase()
		{
		}

		#region IBaseballAtBatCount

		public Int32 Balls => GetBalls();

		public Int32 Strikes => GetStrikes();


		public override Boolean Equals(Object obj) =>
			Equals(obj as IReadOnlyAtBatCount);

		public override Int32 GetHashCode() =>
			Balls.GetHashCode() ^ Strikes.GetHashCode();

		public override String ToString() =>
			$"{Balls}-{Strikes}";

		#endregion

		#region GetBalls and GetStrikes

		protected abstract Int32 GetBalls();

		protected abstract Int32 GetStrikes();

		#endregion


		public static readonly IReadOnlyAtBatCount Empty = new ReadOnlyAtBatCount();


		public static IReadOnlyAtBatCount Parse(String value)
		{
			// For "3-2" the index is 1, giving 3 balls and 2 strikes; text without a hyphen makes
			// Substring throw.
			var index = value.IndexOf('-');
			return new ReadOnlyAtBatCount(
				Int32.Parse(value.Substring(0, index)),
				Int32.Parse(value.Substring(index + 1))
				);
		}


		/// <summary>
		/// Orders by balls, then strikes, so 1-2 sorts before 2-0.
		/// </summary>
		public Int32 CompareTo(IReadOnlyAtBatCount other)
		{
			var result = Balls.CompareTo(other.Balls);
			if (result == 0)
				result = Strikes.CompareTo(other.Strikes);
			return result;
		}

		public Boolean Equals(IReadOnlyAtBatCount other) =>
			other != null
			&& Balls == other.Balls
			&& Strikes == other.Strikes;
	}
}
