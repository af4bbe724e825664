/*
 * Baseball boxscore made of per-player BaseballPlayerGameBoxscore entries plus a line score.
 */
using LanvaLix.Sport;
using LanvaLix.Sport.Baseball;

namespace LanvaLix.Baseball
{
	public class BaseballBoxscore : Boxscore<BaseballPlayerGameBoxscore>
	{
	    public LineScore Linescore { get; set; }
	}
}
