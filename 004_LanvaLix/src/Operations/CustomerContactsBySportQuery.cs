/*
 * Filter criteria for listing customer contacts in one sport, narrowed by arrays of league,
 * division, conference, team and group ids and by scopes, plus two boolean flags; the paged
 * subclass adds optional Skip and Take counts.
 */
namespace LanvaLix.Operations
{
    public class CustomerContactsBySportQuery
    {
        public string SportId { get; set; }

        public string[] LeagueIds { get; set; }

        public string[] DivisionIds { get; set; }

        public string[] ConferenceIds { get; set; }

        public string[] TeamIds { get; set; }

        public string[] GroupIds { get; set; }

        public string[] Scopes { get; set; }

        public bool Status { get; set; }

        public bool Expired { get; set; }
    }

    public class CustomerContactsBySportPagedQuery : CustomerContactsBySportQuery
    {
        public int? Skip { get; set; }

        public int? Take { get; set; }
    }
}
