/*
 * Base for group facet services. The subclass supplies PlayType, and PopulateFilter first
 * populates the group filter for that play type. It then populates every child filter at the same
 * time, each through the facet service the factory resolves from that child's runtime type.
 * Filters that are not IPlayTypeGroupFilter are ignored.
 */
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;

namespace TelvaRia.Data.Services.Facets.PlayTypes {

    public abstract class PlayTypeGroupFacetsServiceBase : IFilterFacetsService {

        private readonly IFilterFacetsServiceFactory _facetServiceFactory;

        protected abstract FiltrationPlayType PlayType { get; }

        protected PlayTypeGroupFacetsServiceBase(IFilterFacetsServiceFactory facetServiceFactory) {
            _facetServiceFactory = facetServiceFactory;
        }

        public async Task PopulateFilter(IDataFilter filter, ITeamSelection? teamSelection = null, CancellationToken cancellationToken = default) {
            if (filter is not IPlayTypeGroupFilter playTypeGroupFilter) {
                return;
            }

            // This runs first, so the child Filters are enumerated only after the group has been
            // populated for this play type.
            playTypeGroupFilter.PopulateFilter(PlayType);
            await Task.WhenAll(playTypeGroupFilter.Filters.Select(playTypeFilter => PopulateSingleFilter(playTypeFilter, teamSelection, cancellationToken)).ToArray());
        }

        private Task PopulateSingleFilter(IPlayTypeFilter playTypeFilter, ITeamSelection? teamSelection, CancellationToken cancellationToken) {
            // The key comes from the child's concrete runtime type, so each child goes to the
            // service registered for its own type. The team selection and the token are passed
            // through unchanged.
            var facetsServiceKey = playTypeFilter.GetType().GetFilterRegistrationKey();
            return _facetServiceFactory.GetFilterFacetsService(facetsServiceKey).PopulateFilter(playTypeFilter, teamSelection, cancellationToken);
        }

    }

}
