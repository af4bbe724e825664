/*
 * Supplies the player list for the shot-based base service by taking the player from each cached
 * shot record for the players filter and removing duplicates by the player type's default
 * equality.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters.Players;
using TelvaRia.Model.DataFilters.Team;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Data.Services.Facets;

public class PlayersShotsBasedFacetsService : ShotsDataBasedFilterFacetService
{
    public PlayersShotsBasedFacetsService(IMultigameShotsCache shotsCache) : base(shotsCache)
    {
    }

    protected override async Task<IReadOnlyCollection<HeatMapShotPlayer>> GetPlayers(ITeamSelection teamSelection,
        CancellationToken cancellationToken)
    {
        var shotsData = GetShotsData<PlayersFilter>();

        // The list is built synchronously and wrapped in a completed task; the selection and
        // cancellation token play no part.
        return await Task.FromResult(shotsData
            .Select(s => s.Player)
            .Distinct()
            .ToArray());
    }
}
