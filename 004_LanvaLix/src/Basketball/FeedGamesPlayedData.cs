/*
 * Games-played counts per team and competition. The teams variant adds nothing, while the players
 * variant adds a player reference.
 */
using LanvaLix.Sport;

namespace LanvaLix.Basketball
{
    public abstract class FeedGamesPlayedData
    {
        public MonikerRef Team { get; set; }

        public BasicMonikerRef Competition { get; set; }

        public int GamesPlayed { get; set; }
    }

    public class FeedGamesPlayedTeamsData : FeedGamesPlayedData
    {
    }

    public class FeedGamesPlayedPlayersData : FeedGamesPlayedData
    {
        public PlayerRef Player { get; set; }
    }
}
