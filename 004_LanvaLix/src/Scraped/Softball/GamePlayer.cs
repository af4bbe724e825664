/*
 * Extends a scraped game player with softball lineup, substitution, boxscore, score, player and
 * game data. Inside this namespace, Player, Game and PlayerGameBoxscore refer to the softball
 * types declared here, not the imported ones.
 */
using LanvaLix.Scraped.Batball;
using LanvaLix.Sport;
using LanvaLix.Scraped.Core;

namespace LanvaLix.Scraped.Softball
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
