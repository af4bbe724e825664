/*
 * A scraped basketball game that adds a points score.
 */
namespace LanvaLix.Scraped.Basketball
{
    public class Game : Core.Game
    {
        public GameScore Score { get; set; }
    }
}
