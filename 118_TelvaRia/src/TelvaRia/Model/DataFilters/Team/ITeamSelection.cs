/*
 * League, season, competition, division, conference and team ids with a defensive flag; Clone
 * returns another ITeamSelection.
 */
namespace TelvaRia.Model.DataFilters.Team;

public interface ITeamSelection
{
    EntityId LeagueId { get; }
    EntityId SeasonId { get; }
    EntityId CompetitionId { get; }
    EntityId DivisionId { get; }
    EntityId ConferenceId { get; }
    EntityId TeamId { get; }
    EntityId TeamDivisionId { get; }
    bool Defensive { get; }

    ITeamSelection Clone();
}
