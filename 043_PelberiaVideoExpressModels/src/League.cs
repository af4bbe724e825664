/*
 * League id, sport type id and name; SeasonLeague repeats these fields and adds season and
 * selection flags.
 */
namespace Pelberia.Video.Express.Models
{
    /// <summary>
    /// Used with "/api/seasons/{season}/leagues"
    /// </summary>
    public class League
    {
        public uint LeagueId { get; set; }
        public uint SportTypeId { get; set; }
        public string LeagueName { get; set; }
    }
}
