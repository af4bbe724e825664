/*
 * Loads tag authors from the teams service and turns them into facets on whatever filter is
 * passed. An empty result leaves the filter without new facets, and the team selection is not
 * used.
 */
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services.Facets {

    public class TagAuthorsFacetsService : IFilterFacetsService {

        private readonly ITeamsService _dataProvider;

        public TagAuthorsFacetsService(ITeamsService dataProvider) {
            _dataProvider = dataProvider;
        }

        public async Task PopulateFilter(IDataFilter filter, ITeamSelection? teamSelection = null, CancellationToken cancellationToken = default) {
            var tagAuthors = await _dataProvider.GetTagAuthors(cancellationToken);
            if (tagAuthors.Any()) {
                filter.CreateFacets(tagAuthors);
            }
        }

    }

}
