/*
 * Saved team context carried by team-dependent filter states. League, season and team ids are
 * always set, while competition, division, conference and team division may be null, alongside a
 * defensive flag. Clone builds a new instance with the same eight values, so one snapshot can be
 * changed without reassigning another's properties. The two Create overloads read the same fields,
 * one from a TeamFilter and the other from any ITeamSelection, and pass the optional ids through
 * GetNullableValue to fit the nullable properties.
 */
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;

namespace TelvaRia.Model.DataFilters.Persistance
{
    public class TeamFilterSelectionState : ISelectionState
    {
        public EntityId LeagueId { get; set; }
        public EntityId SeasonId { get; set; }
        public EntityId? CompetitionId { get; set; }
        public EntityId? DivisionId { get; set; }
        public EntityId? ConferenceId { get; set; }
        public EntityId TeamId { get; set; }
        public EntityId? TeamDivisionId { get; set; }
        public bool Defensive { get; set; }

        /// <summary>
        /// Lets a caller take a separate snapshot before editing, so properties set on the copy
        /// leave this instance's properties as they were.
        /// </summary>
        public TeamFilterSelectionState Clone()
        {
            return new TeamFilterSelectionState
            {
                LeagueId = LeagueId,
                SeasonId = SeasonId,
                CompetitionId = CompetitionId,
                DivisionId = DivisionId,
                ConferenceId = ConferenceId,
                TeamDivisionId = TeamDivisionId,
                TeamId = TeamId,
                Defensive = Defensive
            };
        }

        /// <summary>
        /// Used when the source is a TeamFilter; the field mapping matches the ITeamSelection
        /// overload one for one.
        /// </summary>
        public static TeamFilterSelectionState Create(TeamFilter filter)
        {
            return new TeamFilterSelectionState
            {
                LeagueId = filter.LeagueId,
                SeasonId = filter.SeasonId,
                CompetitionId = filter.CompetitionId.GetNullableValue(),
                DivisionId = filter.DivisionId.GetNullableValue(),
                ConferenceId = filter.ConferenceId.GetNullableValue(),
                TeamId = filter.TeamId,
                TeamDivisionId = filter.TeamDivisionId.GetNullableValue(),
                Defensive = filter.Defensive
            };
        }

        /// <summary>
        /// Accepts any team selection, such as the filter's TeamContext used when PeriodTimeFilter
        /// saves its state.
        /// </summary>
        public static TeamFilterSelectionState Create(ITeamSelection teamSelection)
        {
            return new TeamFilterSelectionState
            {
                LeagueId = teamSelection.LeagueId,
                SeasonId = teamSelection.SeasonId,
                CompetitionId = teamSelection.CompetitionId.GetNullableValue(),
                DivisionId = teamSelection.DivisionId.GetNullableValue(),
                ConferenceId = teamSelection.ConferenceId.GetNullableValue(),
                TeamId = teamSelection.TeamId,
                TeamDivisionId = teamSelection.TeamDivisionId.GetNullableValue(),
                Defensive = teamSelection.Defensive
            };
        }
    }
}
