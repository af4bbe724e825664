/*
 * Filters for a team search by league, division and conference, with a sort key and optional skip
 * and take paging.
 */
namespace LanvaLix.Basketball
{
    public class SearchTeamsParams
    {
        public string LeagueId { get; set; }
        public string DivisionId { get; set; }
        public string ConferenceId { get; set; }
        public string Sort { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
    }
}
