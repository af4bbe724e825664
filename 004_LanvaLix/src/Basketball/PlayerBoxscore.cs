/*
 * Adds game, team and player references to inherited BoxscoreData counters.
 */
using LanvaLix.Sport;

namespace LanvaLix.Basketball
{
	public class PlayerBoxscore : BoxscoreData
	{
        public GameRef Game { get; set; }
        public TeamRef Team { get; set; }
        public PlayerRef Player { get; set; }

	}
}
