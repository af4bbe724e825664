/*
 * Builds the filter and tag view models for the filtering panel, shaped by the current user's
 * lineup access. Filter view models come from the dependency resolver as one registered
 * collection. Tag view models come from the tags factory in a fixed order. In both methods,
 * HasLineupAccess decides whether lineup items are included.
 */
using TelvaRia.Model.DataFilters.Lineup;
using Splat;
using TelvaRia.Model.DataFilters;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Model.Services;
using Pelberia;

namespace TelvaRia.Core.ViewModels.Filters;

public class FilteringItemsFactory : IFilteringItemsFactory
{
    private readonly IScopeService _scopeService;
    private readonly ITagsViewModelFactory _tagViewModelsFactory;
    private readonly IReadonlyDependencyResolver _dependencyResolver;

    public FilteringItemsFactory(IReadonlyDependencyResolver dependencyResolver,
                                 IScopeService scopeService,
                                 ITagsViewModelFactory factory)
    {
        _dependencyResolver = dependencyResolver;
        _scopeService = scopeService;
        _tagViewModelsFactory = factory;
    }

    public IReadOnlyCollection<IFilterViewModel<IDataFilter>> CreateFilterViewModels()
    {
        // Resolves every registered filter view model as one collection; the lineup check below
        // decides which of them are returned.
        IEnumerable<IFilterViewModel<IDataFilter>> filterViewModels = GetService<IEnumerable<IFilterViewModel<IDataFilter>>>();

        // Without lineup access the collection is split by whether the filter model is an
        // ILineupFilter.
        if (!_scopeService.HasLineupAccess())
        {
            IFilterViewModel<IDataFilter>[] viewModels = filterViewModels.Where(filter => filter.Model is not ILineupFilter)
                                                                         .ToArray();
            IFilterViewModel<IDataFilter>[] item = filterViewModels.Where(filter => filter.Model is ILineupFilter)
                                                              .ToArray();

            // Lineup filter view models that will not be returned are disposed here, because no
            // caller receives them to dispose later.
            item.OfType<IDisposable>()
                .DoNow(f => f.Dispose());

            return viewModels;
        }

        return filterViewModels.ToArray();
    }

    public IReadOnlyCollection<ITagsViewModel<IDataFilter>> CreateTagViewModels()
    {
        // The fixed order of this list is the order the tag view models are returned in.
        var viewModels = new List<ITagsViewModel<IDataFilter>>
        {
            _tagViewModelsFactory.GetBallHandlersTagViewModel(),
            _tagViewModelsFactory.GetShotResultsTagViewModel(),
            _tagViewModelsFactory.GetShotDistancesTagViewModel(),
            _tagViewModelsFactory.GetShotTypesTagViewModel(),
            _tagViewModelsFactory.GetGamesTagViewModel(),
            _tagViewModelsFactory.GetPrimaryDefendersTagViewModel(),
            _tagViewModelsFactory.GetPlayTypesSelectionTagViewModel(),
            _tagViewModelsFactory.GetPeriodTimeTagViewModel(),
            _tagViewModelsFactory.GetSpreadTagViewModel(),
            _tagViewModelsFactory.GetOutOfBoundsTagViewModel(),
            _tagViewModelsFactory.GetDefenseHalfCourtSelectionTagViewModel()
        };

        if (_scopeService.HasLineupAccess())
        {
            // With lineup access the offensive lineup goes to index 0 and the defensive one to
            // index 1, giving 13 items with lineup first instead of 11.
            viewModels.Insert(0, _tagViewModelsFactory.GetOffensiveLineupTagViewModel());
            viewModels.Insert(1, _tagViewModelsFactory.GetDefensiveLineupTagViewModel());
        }

        return viewModels;
    }

    private T? GetService<T>() =>
        (T?)_dependencyResolver.GetService(typeof(T));
}
