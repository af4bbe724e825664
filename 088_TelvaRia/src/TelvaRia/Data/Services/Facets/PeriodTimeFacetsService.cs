/*
 * Fills a filter with the periods for the selection's league and season; the other selection ids
 * do not affect the result, and the selection must be non-null.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Data.Reporting;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;

namespace TelvaRia.Data.Services.Facets;

public class PeriodTimeFacetsService : IFilterFacetsService
{
    private readonly IPeriodInfoService _periodInfoService;

    public PeriodTimeFacetsService(IPeriodInfoService periodInfoService)
    {
        _periodInfoService = periodInfoService;
    }

    public async Task PopulateFilter(IDataFilter filter, ITeamSelection teamSelection = null, CancellationToken cancellationToken = default)
    {
        var periods = await _periodInfoService.GetPeriods(teamSelection.LeagueId, teamSelection.SeasonId, cancellationToken);
        // An empty period list leaves the filter as it was.
        if (periods.Any())
        {
            filter.CreateFacets(periods);
        }
    }
}
