/*
 * Fills a composite half-court defense filter by passing its two sub-filters to facet services
 * resolved by filter type. Any other filter is ignored.
 */
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.DefenseHalfCourt;
using TelvaRia.Model.DataFilters.Team;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Data.Services.Facets.DefenseHalfCourt {

    public class DefenseHalfCourtFacetsService : IFilterFacetsService {

        private readonly IFilterFacetsService _defenseFacetsService;

        private readonly IFilterFacetsService _doubleTrapFacetsService;

        /// <summary>
        /// Both services are resolved once here, keyed by the DefenseFilter and DoubleTrapFilter
        /// types, and reused for every call.
        /// </summary>
        public DefenseHalfCourtFacetsService(IFilterFacetsServiceFactory filterFacetsServiceFactory) {
            _defenseFacetsService = filterFacetsServiceFactory.GetFilterFacetsService<DefenseFilter>();
            _doubleTrapFacetsService = filterFacetsServiceFactory.GetFilterFacetsService<DoubleTrapFilter>();
        }

        public Task PopulateFilter(IDataFilter filter, ITeamSelection? teamSelection = null, CancellationToken cancellationToken = default) {
            // A filter of another type completes at once without changes; it does not throw.
            if (filter is not DefenseHalfCourtFilter defenseHalfCourtFilter) {
                return Task.CompletedTask;
            }

            // The returned tasks are combined, so the result completes when both calls
            // finish and their exceptions are observed by the caller. Team selection is passed as null.
            Task defenseTask = _defenseFacetsService.PopulateFilter(defenseHalfCourtFilter.DefenseFilter, null, cancellationToken);
            Task doubleTrapTask = _doubleTrapFacetsService.PopulateFilter(defenseHalfCourtFilter.DoubleTrapFilter, null, cancellationToken);
            return Task.WhenAll(defenseTask, doubleTrapTask);
        }

    }

}
