/*
 * Links one game to one league within a sport by id strings.
 */
namespace LanvaLix.Sport
{
    public class GameLeague
    {
        public string SportId { get; set; }

        public string GameId { get; set; }

        public string LeagueId { get; set; }
    }
}
