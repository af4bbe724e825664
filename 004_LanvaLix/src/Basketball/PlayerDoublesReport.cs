/*
 * Counts a player's double-doubles and triple-doubles for one team.
 */
namespace LanvaLix.Basketball
{
	using LanvaLix.Sport;

	public class PlayerDoublesReport
	{
		public PlayerRef Player { get; set; }

		public TeamRef Team { get; set; }		

		public int DoubleDoubles { get; set; }

		public int TripleDoubles { get; set; }
	}
}
