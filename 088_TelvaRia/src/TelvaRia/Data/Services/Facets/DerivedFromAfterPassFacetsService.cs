/*
 * Fills the two sub-filters of a derived-from/after-pass filter with facets read synchronously
 * from a simple-values provider. Any other filter type is left untouched, and the returned task is
 * always already completed; the team selection and cancellation token are not used.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.DerivedFromAfterPass;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services.Facets;

public class DerivedFromAfterPassFacetsService : IFilterFacetsService
{
    private readonly ISimpleValuesDataProvider _simpleValuesDataProvider;

    public DerivedFromAfterPassFacetsService(ISimpleValuesDataProvider simpleValuesDataProvider)
    {
        _simpleValuesDataProvider = simpleValuesDataProvider;
    }

    public Task PopulateFilter(IDataFilter filter, ITeamSelection teamSelection = null, CancellationToken cancellationToken = default)
    {
        if (filter is not DerivedFromAfterPassFilter derivedFromAfterPassFilter)
        {
            return Task.CompletedTask;
        }

        var derivedFroms = _simpleValuesDataProvider.GetDerivedFrom();
        var afterPasses = _simpleValuesDataProvider.GetAfterPass();

        // Each list is checked on its own, so an empty derived-from list still lets the after-pass
        // sub-filter be filled.
        if (derivedFroms.Any())
        {
            derivedFromAfterPassFilter.DerivedFromFilter.CreateFacets(derivedFroms);
        }

        if (afterPasses.Any())
        {
            derivedFromAfterPassFilter.AfterPassFilter.CreateFacets(afterPasses);
        }

        return Task.CompletedTask;
    }
}
