/*
 * Creates the placeholders behind the Overall report. Transition and overall half court load a
 * play-type filter from the facet service and turn on its overall selection. Overall offense loads
 * a shot-results filter with every result selected and refreshes it. The out-of-bounds,
 * after-time-out and defense tags pass one enum value and a name to the placeholder factory's
 * enum-based builder through two private helpers.
 */
using TelvaRia.Data.Extensions;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.DefenseHalfCourt;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.OutOfBounds;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.DataFilters.ShotResults;
using System.Threading.Tasks;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public class OverallReportTagsPlaceholderFactory : IOverallReportTagsPlaceholderFactory
{
    private readonly IFilterFacetsServiceFactory _facetServiceFactory;
    private readonly IPlaceholderFactory _placeholderFactory;

    public OverallReportTagsPlaceholderFactory(IFilterFacetsServiceFactory facetServiceFactory, IPlaceholderFactory placeholderFactory)
    {
        _facetServiceFactory = facetServiceFactory;
        _placeholderFactory = placeholderFactory;
    }

    public Task<TagPlaceholder> CreateAfterTimeOut()
    {
        // After time out goes through the out-of-bounds helper because ATO is a
        // FiltrationOutOfBoundsType value, so it is filtered by OutOfBoundsTypesFilter.
        return CreateOutOfBounds(FiltrationOutOfBoundsType.ATO,
                                 "After Time Out - Half Court");
    }

    public Task<TagPlaceholder> CreateAgainstMan()
    {
        return CreateHalfCourtDefense(FiltrationDefenseHalfCourt.Man, "Against Man - Half Court");
    }

    public Task<TagPlaceholder> CreateAgainstZone()
    {
        return CreateHalfCourtDefense(FiltrationDefenseHalfCourt.Zone, "Against Zone - Half Court");
    }

    public Task<TagPlaceholder> CreateOutOfBoundsEnd()
    {
        return CreateOutOfBounds(FiltrationOutOfBoundsType.EOB,
                                 "Out of Bounds (End) - Half Court");
    }

    public Task<TagPlaceholder> CreateOutOfBoundsSide()
    {
        return CreateOutOfBounds(FiltrationOutOfBoundsType.SOB,
                                 "Out of Bounds (Side) - Half Court");
    }

    public async Task<TagPlaceholder> CreateOverallHalfCourt()
    {
        var filter = await _facetServiceFactory.GetFilter<HalfCourtFilter>(FiltrationPlayType.HalfCourt);
        // IsOverallSelected covers the whole play type rather than marking individual sub-type
        // facets.
        filter.IsOverallSelected = true;

        return _placeholderFactory.GetTagPlaceholder("Overall Half Court", filter);
    }

    /// <summary>
    /// The default name "Overall" is what the Overall report gets. Other callers can pass a
    /// different name.
    /// </summary>
    public async Task<TagPlaceholder> CreateOverallOffense(string placeholderName = "Overall")
    {
        var filter = await _facetServiceFactory.GetFilter<ShotResultsFilter>();
        filter.IsAllSelected = true;
        // The refresh runs after IsAllSelected is set, so it sees the full selection. It is given
        // a refresh context for AppComponent.Lineup.
        filter.RefreshFilter(new FilterRefreshContext(AppComponent.Lineup));

        return _placeholderFactory.GetTagPlaceholder(placeholderName, filter);
    }

    public Task<TagPlaceholder> CreatePressOffense()
    {
        // Press goes through the same defense helper as man and zone, but its name lacks the "Half
        // Court" suffix.
        return CreateHalfCourtDefense(FiltrationDefenseHalfCourt.Press, "Against Press");
    }

    public async Task<TagPlaceholder> CreateTransition()
    {
        var filter = await _facetServiceFactory.GetFilter<TransitionFilter>(FiltrationPlayType.Transition);
        filter.IsOverallSelected = true;

        return _placeholderFactory.GetTagPlaceholder("Transition", filter);
    }

    /// <summary>
    /// The filter type and enum type are fixed here, so callers supply only the value and display
    /// name.
    /// </summary>
    private Task<TagPlaceholder> CreateOutOfBounds(FiltrationOutOfBoundsType filtrationType, string name)
    {
        return _placeholderFactory.CreateEnumBasedPlaceholder<OutOfBoundsTypesFilter, FiltrationOutOfBoundsType>(filtrationType, name);
    }

    private Task<TagPlaceholder> CreateHalfCourtDefense(FiltrationDefenseHalfCourt filtrationType, string name)
    {
        return _placeholderFactory.CreateEnumBasedPlaceholder<DefenseFilter, FiltrationDefenseHalfCourt>(filtrationType, name);
    }
}
