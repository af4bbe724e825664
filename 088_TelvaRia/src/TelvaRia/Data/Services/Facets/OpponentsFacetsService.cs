/*
 * Fills a filter with the opponent teams of the selected team, fetched on every call with no check
 * for existing facets; an empty result leaves the filter as it was.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services.Facets;

public class OpponentsFacetsService : IFilterFacetsService
{
    private readonly IGameStatsServiceFacade _gameStatsServiceFacade;

    public OpponentsFacetsService(IGameStatsServiceFacade gameStatsServiceFacade)
    {
        _gameStatsServiceFacade = gameStatsServiceFacade;
    }

    public async Task PopulateFilter(IDataFilter filter, ITeamSelection teamSelection = null, CancellationToken cancellationToken = default)
    {
        // Requires a non-null team selection; unlike the game stats calls, this query also takes
        // the conference id.
        var opponents = await _gameStatsServiceFacade.GetOpponentTeams(
            teamSelection.LeagueId,
            teamSelection.SeasonId,
            teamSelection.CompetitionId,
            teamSelection.DivisionId,
            teamSelection.ConferenceId,
            teamSelection.TeamId,
            cancellationToken);
        if (!opponents.Any())
        {
            return;
        }

        filter.CreateFacets(opponents);
    }
}
