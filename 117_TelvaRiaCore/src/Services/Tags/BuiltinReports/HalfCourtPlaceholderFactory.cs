/*
 * Builds the half-court tag placeholders, each one a named filter handed to the shared placeholder
 * factory. The jump-shot tags reuse a per-distance filter and can OR several together. The
 * off-the-dribble tag writes its filter as a query string. The catch-and-shoot tags load a facet
 * filter for the HalfCourt play type and mark chosen sub-type facets selected before wrapping it.
 * Because that facet load is asynchronous, those tags return tasks, while the jump-shot tags
 * return placeholders directly.
 */
using Pelberia;
using TelvaRia.Data.Extensions;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.DataFilters.ShotDistances;
using TelvaRia.Model.DataFilters.ShotResults;
using System.Linq;
using System.Threading.Tasks;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public partial class HalfCourtPlaceholderFactory : IHalfCourtPlaceholderFactory
{
    /// <summary>
    /// Supplies the play-type filters whose facets GetFilter marks as selected.
    /// </summary>
    private readonly IFilterFacetsServiceFactory _facetServiceFactory;
    private readonly IPlaceholderFactory _placeholderFactory;

    public HalfCourtPlaceholderFactory(IFilterFacetsServiceFactory facetServiceFactory, IPlaceholderFactory placeholderFactory)
    {
        _facetServiceFactory = facetServiceFactory;
        _placeholderFactory = placeholderFactory;
    }

    public Task<TagPlaceholder> CreateCatchAndShoot()
    {
        // Only CatchAndShoot is passed as a sub-type, so every facet tagged with it is selected,
        // whether guarded or open.
        return CreatePlayTypePlaceholder<HalfCourtFilter>("Catch and Shoot", FiltrationPlayType.HalfCourt, FiltrationPlayType.CatchAndShoot);
    }

    public Task<TagPlaceholder> CreateGuardedCatchAndShoot()
    {
        // Selection matches any listed sub-type, so a facet tagged with either CatchAndShoot or
        // CatchAndShootGuarded ends up selected.
        return CreatePlayTypePlaceholder<HalfCourtFilter>("Guarded - Catch and Shoot", FiltrationPlayType.HalfCourt, FiltrationPlayType.CatchAndShoot, FiltrationPlayType.CatchAndShootGuarded);
    }

    public TagPlaceholder CreateJumpShots()
    {
        var longJumpShots = GetJumpShotFilter(FiltrationShotDistance.Long3pt);
        var mediumJumpShot = GetJumpShotFilter(FiltrationShotDistance.Medium17to3pt);
        var shortJumpShot = GetJumpShotFilter(FiltrationShotDistance.Shortto17);

        // With Or, a shot passes if it fits any one band. A medium jump shot counts here even
        // though it fails the long and short filters.
        return _placeholderFactory.GetTagPlaceholder("Jump Shots", LogicalOperator.Or, longJumpShots, mediumJumpShot, shortJumpShot);
    }

    public TagPlaceholder CreateJumpShotsOffDribble()
    {
        // The "and" joins both conditions: blocked shots and fouls are excluded, and the play must
        // be JumpShotOffDribble.
        var filter = new QueryStringFilterBuilder("and")
                                    .WithNotIn("result", FiltrationShotResult.BlockedShot, FiltrationShotResult.Foul)
                                    .WithEqual("play", FiltrationPlayType.JumpShotOffDribble)
                                    .Build();

        return _placeholderFactory.GetTagPlaceholder("All Jump Shots off the Dribble", filter);
    }

    public TagPlaceholder CreateLongJumpShots()
    {
        var longJumpShots = GetJumpShotFilter(FiltrationShotDistance.Long3pt);

        return _placeholderFactory.GetTagPlaceholder("Long (3 point) Jump Shots", longJumpShots);
    }

    public TagPlaceholder CreateMediumJumpShots()
    {
        var mediumJumpShot = GetJumpShotFilter(FiltrationShotDistance.Medium17to3pt);

        return _placeholderFactory.GetTagPlaceholder("Medium (17' to 3 point line) Jump Shots", mediumJumpShot);
    }

    public TagPlaceholder CreateShortJumpShots()
    {
        var shortJumpShot = GetJumpShotFilter(FiltrationShotDistance.Shortto17);

        return _placeholderFactory.GetTagPlaceholder("Short (<17') Jump Shots", shortJumpShot);
    }

    public Task<TagPlaceholder> CreateUnguardedCatchAndShoot()
    {
        return CreatePlayTypePlaceholder<HalfCourtFilter>("Unguarded - Catch and Shoot", FiltrationPlayType.HalfCourt, FiltrationPlayType.CatchAndShoot, FiltrationPlayType.CatchAndShootOpen);
    }

    /// <summary>
    /// Loads the facet filter through GetFilter, then wraps it under the given name. The name is
    /// not used in the filter itself.
    /// </summary>
    private async Task<TagPlaceholder> CreatePlayTypePlaceholder<TFilter>(string name, FiltrationPlayType type, params FiltrationPlayType[] subTypes) where TFilter : PlayTypeFilterBase<TFilter>, new()
    {
        var filter = await GetFilter<TFilter>(type, subTypes);
        return _placeholderFactory.GetTagPlaceholder(name, filter);
    }

    private async Task<IFilter> GetFilter<TFilter>(FiltrationPlayType type, params FiltrationPlayType[] subTypes) where TFilter : PlayTypeFilterBase<TFilter>, IPlayTypeFilter, new()
    {
        var filter = await _facetServiceFactory.GetFilter<TFilter>(type);

        // Flattens the facet groups and selects each facet whose model lists any requested
        // sub-type. If no sub-types are passed, Any is false for every facet and nothing is
        // selected.
        filter.FacetsGroups
              .SelectMany(x => x)
              .Where(x => subTypes.Any(st => x.Model.FiltrationPlayTypes.Contains(st)))
              .DoNow(p => p.IsSelected = true);

        return filter;
    }
}
