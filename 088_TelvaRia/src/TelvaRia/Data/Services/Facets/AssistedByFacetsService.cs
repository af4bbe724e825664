/*
 * Builds the assisted-by facet's player list from cached multigame shot data instead of a team
 * query. It takes each shot's assist player, drops nulls and duplicates, and returns the array as
 * an already completed task, ignoring the team selection and token.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters.AssistedBy;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Services;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Data.Services.Facets
{
    public class AssistedByFacetsService : ShotsDataBasedFilterFacetService
    {
        private readonly IDataProvider _dataProvider;
        public AssistedByFacetsService(IDataProvider dataProvider, IMultigameShotsCache shotsCache) : base(shotsCache)
        {
            _dataProvider = dataProvider;
        }

        protected override Task<IReadOnlyCollection<HeatMapShotPlayer>> GetPlayers(ITeamSelection teamSelection,
            CancellationToken cancellationToken)
        {
            return Task.FromResult((IReadOnlyCollection<HeatMapShotPlayer>)GetShotsData<AssistedByFilter>()
                .Select(s => s.AssistPlayer)
                .Where(p => p != null)
                .Distinct()
                .ToArray());
        }
    }
}
