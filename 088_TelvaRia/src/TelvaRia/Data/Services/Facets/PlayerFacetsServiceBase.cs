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
        // A defensive selection flips the side. For example, IsOffensive true with Defensive true
        // passes true as defensive, and with Defensive false it passes false.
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
