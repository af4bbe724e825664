/*
 * Links a baseball player to a game with batting order, lineup type, substitute flag, box score
 * and score; BatOrder is null when unset.
 */
namespace LanvaLix.Scraped.Baseball
{
    public class GamePlayer : Core.GamePlayer
    {
        public int? BatOrder { get; set; }

        public LineupType LineupType { get; set; }
        
        public bool Substitute { get; set; }
        
        public PlayerGameBoxscore Boxscore { get; set; }

        public GameScore Score { get; set; }

        public Player Player { get; set; }

        public Game Game { get; set; }
    }
}
