/*
 * Baseball boxscore: generic per-player lines typed as BaseballPlayerGameBoxscore, plus the game's
 * line score.
 */
using Pelberia.Baseball.DataContracts.Sport;

namespace Pelberia.Baseball.DataContracts.Baseball
{
    public class BaseballBoxscore : Boxscore<BaseballPlayerGameBoxscore>
    {
        public BaseballBoxscore()
        {

        }

        public LineScore Linescore { get; set; }
    }
}
