/*
 * Generic facet service where a delegate, supplied at construction, chooses which list from the
 * simple values provider becomes facets. The delegate runs again on each PopulateFilter call, and
 * facets are created only when the list is non-empty. The filter type is not checked, and the team
 * selection and the token are not used.
 */
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Services;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Data.Services.Facets {
    public class SimpleValuesFacetsService : IFilterFacetsService {

        private readonly ISimpleValuesDataProvider _simpleValuesDataProvider;

        private readonly Func<ISimpleValuesDataProvider, IEnumerable<object>> _facetsSourceFactory;

        public SimpleValuesFacetsService(ISimpleValuesDataProvider simpleValuesDataProvider, Func<ISimpleValuesDataProvider, IEnumerable<object>> facetsSourceFactory) {
            _simpleValuesDataProvider = simpleValuesDataProvider;
            _facetsSourceFactory = facetsSourceFactory;
        }

        public Task PopulateFilter(IDataFilter filter, ITeamSelection? teamSelection = null, CancellationToken cancellationToken = default) {
            var facetsSource = _facetsSourceFactory.Invoke(_simpleValuesDataProvider);
            // The sequence is enumerated once by Any and again by ToArray, so a lazy source is
            // evaluated twice.
            if (facetsSource.Any()) {
                filter.CreateFacets(facetsSource.ToArray());
            }

            return Task.CompletedTask;
        }

    }

}
