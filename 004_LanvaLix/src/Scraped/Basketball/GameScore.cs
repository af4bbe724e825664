/*
 * Points for each side; null means no figure was supplied.
 */
namespace LanvaLix.Scraped.Basketball
{
    public class GameScore
    {
        public int? AwayTeamPoints { get; set; }

        public int? HomeTeamPoints { get; set; }
    }
}
