/*
 * Fills the play-type, drive-direction and post-up sub-filters of a drive-directions filter with
 * facets read synchronously from a simple-values provider. Any other filter type is left
 * untouched, and the returned task is always already completed; the team selection and
 * cancellation token are not used.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.DataFilters.PlayTypesDriveDirections;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services.Facets;

public class PlayTypesDriveDirectionsFacetsService : IFilterFacetsService
{
    private readonly ISimpleValuesDataProvider _simpleValuesDataProvider;

    public PlayTypesDriveDirectionsFacetsService(ISimpleValuesDataProvider simpleValuesDataProvider)
    {
        _simpleValuesDataProvider = simpleValuesDataProvider;
    }

    public Task PopulateFilter(IDataFilter filter, ITeamSelection teamSelection = null, CancellationToken cancellationToken = default)
    {
        if (filter is not PlayTypesDriveDirectionsFilter playTypesDriveDirectionsFilter)
        {
            return Task.CompletedTask;
        }

        var mainPlayTypes = _simpleValuesDataProvider.GetMainPlayTypes();
        var driveDirections = _simpleValuesDataProvider.GetDriveDirections();
        var postUps = _simpleValuesDataProvider.GetPostUps();

        // Each sub-filter is checked on its own: an empty list skips only that sub-filter, so for
        // example no post-ups still lets play types and drive directions be filled.
        if (mainPlayTypes.Any())
        {
            playTypesDriveDirectionsFilter.PlayTypesFilter.CreateFacets(mainPlayTypes);
        }

        if (driveDirections.Any())
        {
            playTypesDriveDirectionsFilter.DriveDirectionsFilter.CreateFacets(driveDirections);
        }

        if (postUps.Any())
        {
            playTypesDriveDirectionsFilter.PostUpsFilter.CreateFacets(postUps);
        }

        return Task.CompletedTask;
    }
}
