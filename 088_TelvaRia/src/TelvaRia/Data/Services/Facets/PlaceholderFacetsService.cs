/*
 * Facet service that does nothing: it leaves the filter as it is and returns an already completed
 * task, whatever the arguments.
 */
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;

namespace TelvaRia.Data.Services.Facets;

public class PlaceholderFacetsService : IFilterFacetsService
{
    public Task PopulateFilter(IDataFilter filter, ITeamSelection teamSelection = null, CancellationToken cancellationToken = default)
    {
        return Task.CompletedTask;
    }
}
