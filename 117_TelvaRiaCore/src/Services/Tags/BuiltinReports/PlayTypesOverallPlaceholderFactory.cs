/*
 * Builds tag placeholders for eleven play types, each with its filter's overall option switched
 * on. Every public method supplies a fixed name and a filter type to one of two private helpers.
 * The helpers ask the facet service factory for that filter asynchronously, set IsOverallSelected
 * to true, then hand the name and filter to the placeholder factory. They differ only in their
 * constraint: P&R Ball Handler, Post-Up and Isolation use group filters (IPlayTypeGroupFilter),
 * while the other eight use plain play type filters (IPlayTypeFilter).
 */
using System.Threading.Tasks;
using TelvaRia.Core.Extensions;
using TelvaRia.Data.Extensions;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.Extensions;
namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public class PlayTypesOverallPlaceholderFactory : IPlayTypesOverallPlaceholderFactory
{
    private readonly IFilterFacetsServiceFactory _facetServiceFactory;
    private readonly IPlaceholderFactory _placeholderFactory;

    public PlayTypesOverallPlaceholderFactory(IFilterFacetsServiceFactory facetServiceFactory, IPlaceholderFactory placeholderFactory)
    {
        _facetServiceFactory = facetServiceFactory;
        _placeholderFactory = placeholderFactory;
    }

    public Task<TagPlaceholder> CreatePandRBallHandler() =>
        CreatePlaceholderWithGroupOverallFilter<PAndRBallHandlerGroupFilter>("P&R Ball Handler");

    public Task<TagPlaceholder> CreateSpotUp() => CreatePlaceholderWithOverallFilter<SpotUpFilter>("Spot Up");

    public Task<TagPlaceholder> CreateTransition() => CreatePlaceholderWithOverallFilter<TransitionFilter>("Transition");

    public Task<TagPlaceholder> CreateOffensiveRebounds() =>
        CreatePlaceholderWithOverallFilter<OffensiveReboundFilter>("Offensive Rebounds (Put Backs)");

    public Task<TagPlaceholder> CreatePAndRRollMan() => CreatePlaceholderWithOverallFilter<PAndRRollManFilter>("P&R Roll Man");

    public Task<TagPlaceholder> CreateOffScreen() => CreatePlaceholderWithOverallFilter<OffScreenFilter>("Off Screen");

    public Task<TagPlaceholder> CreateHandOff() => CreatePlaceholderWithOverallFilter<HandOffFilter>("Hand Off");

    public Task<TagPlaceholder> CreateCut() => CreatePlaceholderWithOverallFilter<CutFilter>("Cut");

    public Task<TagPlaceholder> CreateMiscellaneous() => CreatePlaceholderWithOverallFilter<MiscellaneousFilter>("Miscellaneous");

    public Task<TagPlaceholder> CreatePostUp() => CreatePlaceholderWithGroupOverallFilter<PostUpGroupFilter>("Post-Up");

    public Task<TagPlaceholder> CreateIsolation() => CreatePlaceholderWithGroupOverallFilter<IsoGroupFilter>("Isolation");

    private async Task<TagPlaceholder> CreatePlaceholderWithOverallFilter<TFilter>(string placeholderName)
        where TFilter : IPlayTypeFilter, new()
    {
        // The flag is set only after GetFilter completes, on whatever instance it returns, and
        // that instance is what GetTagPlaceholder receives together with the name.
        TFilter filter = await _facetServiceFactory.GetFilter<TFilter>();
        filter.IsOverallSelected = true;

        return _placeholderFactory.GetTagPlaceholder(placeholderName, filter);
    }

    private async Task<TagPlaceholder> CreatePlaceholderWithGroupOverallFilter<TFilter>(string placeholderName)
        where TFilter : IPlayTypeGroupFilter, new()
    {
        // Same three steps as the plain helper, for types constrained to IPlayTypeGroupFilter.
        TFilter filter = await _facetServiceFactory.GetFilter<TFilter>();
        filter.IsOverallSelected = true;

        return _placeholderFactory.GetTagPlaceholder(placeholderName, filter);
    }
}
