/*
 * Builds a read-only ITeamSelection copy of a team selection from a live TeamFilter, from
 * persisted TeamFilterSelectionState, or from another ITeamSelection. All three constructors copy
 * the same eight values. A null source leaves every property at its default, so the ids are
 * default and Defensive is false. Clone and ToTeamSelection are shorthands over these
 * constructors.
 */
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Extensions;

namespace TelvaRia.Model.DataFilters.Team
{
    public class TeamSelectionAdapter : ITeamSelection
    {
        public TeamSelectionAdapter(TeamFilter teamFilter)
        {
            if (teamFilter is null)
            {
                return;
            }

            LeagueId = teamFilter.LeagueId;
            SeasonId = teamFilter.SeasonId;
            CompetitionId = teamFilter.CompetitionId;
            DivisionId = teamFilter.DivisionId;
            ConferenceId = teamFilter.ConferenceId;
            TeamId = teamFilter.TeamId;
            TeamDivisionId = teamFilter.TeamDivisionId;
            Defensive = teamFilter.Defensive;
        }

        public TeamSelectionAdapter(TeamFilterSelectionState teamFilterState)
        {
            if (teamFilterState is null)
            {
                return;
            }

            LeagueId = teamFilterState.LeagueId;
            SeasonId = teamFilterState.SeasonId;
            // Persisted competition, division, conference and team division ids are nullable and
            // go through GetNotNullableValue, while league, season and team are taken directly.
            CompetitionId = teamFilterState.CompetitionId.GetNotNullableValue();
            DivisionId = teamFilterState.DivisionId.GetNotNullableValue();
            ConferenceId = teamFilterState.ConferenceId.GetNotNullableValue();
            TeamId = teamFilterState.TeamId;
            TeamDivisionId = teamFilterState.TeamDivisionId.GetNotNullableValue();
            Defensive = teamFilterState.Defensive;
        }

        public TeamSelectionAdapter(ITeamSelection teamSelection)
        {
            if (teamSelection is null)
            {
                return;
            }

            LeagueId = teamSelection.LeagueId;
            SeasonId = teamSelection.SeasonId;
            CompetitionId = teamSelection.CompetitionId;
            DivisionId = teamSelection.DivisionId;
            ConferenceId = teamSelection.ConferenceId;
            TeamId = teamSelection.TeamId;
            TeamDivisionId = teamSelection.TeamDivisionId;
            Defensive = teamSelection.Defensive;
        }

        public EntityId LeagueId { get; }
        public EntityId SeasonId { get; }
        public EntityId CompetitionId { get; }
        public EntityId DivisionId { get; }
        public EntityId ConferenceId { get; }
        public EntityId TeamId { get; }
        public EntityId TeamDivisionId { get; }
        public bool Defensive { get; }

        public ITeamSelection Clone()
        {
            // Goes through the ITeamSelection constructor, so the clone is a new adapter holding
            // the same eight values.
            return new TeamSelectionAdapter(this);
        }

        public static ITeamSelection ToTeamSelection(TeamFilter teamFilter)
        {
            // A null filter gives an all-default selection instead of throwing.
            return new TeamSelectionAdapter(teamFilter);
        }
    }
}
