using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services.Facets;

public abstract class PlayerFacetsServiceBase : IFilterFacetsService
{
    protected abstract bool IsOffensive { get; }

    private readonly ITeamsService _dataProvider;

    protected PlayerFacetsServiceBase(ITeamsService dataProvider)
    {
        _dataProvider = dataProvider;
    }

    public async Task PopulateFilter(IDataFilter filter, ITeamSelection teamSelection = null,
        CancellationToken cancellationToken = default)
    {
        // A defensive selection flips the side; the value goes in as the offense flag. For example,
        // IsOffensive true with Defensive true passes false, and with Defensive false it passes true.
        var defensive = teamSelection.Defensive ? !IsOffensive : IsOffensive;

        var players = await _dataProvider.GetPlayersWithStats(
            teamSelection.LeagueId,
            teamSelection.SeasonId,
            teamSelection.CompetitionId,
            teamSelection.TeamId,
            defensive,
            cancellationToken);
        // An empty player list leaves the filter's existing facets unchanged.
        if (!players.Any())
        {
            return;
        }

        filter.CreateFacets(players);
    }
}
