/*
 * Snapshot of the team filter's identifiers, each converted to a string, plus the Defensive flag,
 * used as a destructured log property. Values are copied at construction, so later changes to the
 * filter do not alter an already logged context.
 */
using TelvaRia.Model.DataFilters.Team;

namespace TelvaRia.Core.Logging
{
    public class TeamContextForLogs
    {
        public TeamContextForLogs(TeamFilter teamFilter)
        {
            LeagueId = teamFilter.LeagueId.ToString();
            SeasonId = teamFilter.SeasonId.ToString();
            CompetitionId = teamFilter.CompetitionId.ToString();
            DivisionId = teamFilter.DivisionId.ToString();
            ConferenceId = teamFilter.ConferenceId.ToString();
            TeamId = teamFilter.TeamId.ToString();
            Defensive = teamFilter.Defensive;
        }

        public string LeagueId { get; }
        public string SeasonId { get; }
        public string CompetitionId { get; }
        public string DivisionId { get; }
        public string ConferenceId { get; }
        public string TeamId { get; }
        public bool Defensive { get; }
    }
}
