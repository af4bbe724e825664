/*
 * Links a basketball player to a basketball game.
 */
namespace LanvaLix.Scraped.Basketball
{
    public class GamePlayer : Core.GamePlayer
    {
        public Player Player { get; set; }

        public Game Game { get; set; }
    }
}
