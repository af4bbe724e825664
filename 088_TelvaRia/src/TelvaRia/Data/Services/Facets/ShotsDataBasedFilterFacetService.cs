/*
 * Abstract base for facet services built from shot data. A subclass supplies the players for a
 * team selection, and PopulateFilter awaits them and creates facets only when at least one player
 * exists. GetShotsData lets subclasses read the shots cache with one filter type ignored.
 */
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Data.Services.Facets {

    public abstract class ShotsDataBasedFilterFacetService : IFilterFacetsService {

        private IMultigameShotsCache ShotsCache { get; }

        protected ShotsDataBasedFilterFacetService(IMultigameShotsCache shotsCache) {
            ShotsCache = shotsCache;
        }

        public async Task PopulateFilter(IDataFilter filter, ITeamSelection? teamSelection = null, CancellationToken cancellationToken = default) {
            var players = await GetPlayers(teamSelection, cancellationToken);
            if (players.Any()) {
                // An empty player list leaves the filter without new facets.
                filter.CreateFacets(players, true);
            }
        }

        protected abstract Task<IReadOnlyCollection<HeatMapShotPlayer>> GetPlayers(ITeamSelection? teamSelection, CancellationToken cancellationToken);

        /// <summary>
        /// Delegates to the shots cache and passes the filter type that should be ignored as a type
        /// argument.
        /// </summary>
        protected IReadOnlyCollection<HeatMapShot> GetShotsData<TFilterToIgnore>() where TFilterToIgnore : IDataFilter {
            return ShotsCache.GetFilteredShotsWithIgnoredFilter<TFilterToIgnore>();
        }

    }

}
