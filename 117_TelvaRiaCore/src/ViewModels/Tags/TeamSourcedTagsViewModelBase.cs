/*
 * Base for tag view models whose options come from the currently applied team filter. Each
 * non-null team filter change refreshes IsEnabled and then tries to load, and navigating to the
 * tag reads the current team filter and loads again. A load is attempted only for a non-empty
 * filter that the base also accepts. It stores a new team context on the Model and asks the facets
 * service to fill the Model for that context.
 */
using TelvaRia.Core.Extensions;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.StateProviders;

namespace TelvaRia.Core.ViewModels.Tags;

public abstract class TeamSourcedTagsViewModelBase<TFilterModel, TFilterValue> : CommonTagsViewModelBase<TFilterModel, TFilterValue>
    where TFilterModel : ITeamDependentDataFilter, ICloneableFilter<TFilterModel>, new()
{
    private readonly IApplicationStateProvider _appStateProvider;
    private readonly IAppliedFilterStateProvider _appliedFilterStateProvider;
    private readonly IFilterFacetsService _filterFacetsService;

    protected TeamSourcedTagsViewModelBase(IApplicationStateProvider appStateProvider,
        IAppliedFilterStateProvider appliedFilterStateProvider,
        ITagsStateProvider tagsStateProvider,
        IFilterFacetsService filterFacetsService,
        TagViewType viewType)
        : this(appStateProvider, appliedFilterStateProvider, tagsStateProvider, filterFacetsService, viewType, null)
    {
    }

    protected TeamSourcedTagsViewModelBase(IApplicationStateProvider appStateProvider,
        IAppliedFilterStateProvider appliedFilterStateProvider,
        ITagsStateProvider tagsStateProvider,
        IFilterFacetsService filterFacetsService,
        TagViewType viewType,
        IDataFiltersFactory dataFiltersFactory)
        : base(tagsStateProvider, viewType, dataFiltersFactory)
    {
        _appStateProvider = appStateProvider;
        _appliedFilterStateProvider = appliedFilterStateProvider;
        _filterFacetsService = filterFacetsService;
        // Change events without arguments are dropped. An event whose Filter is null still arrives
        // and disables the tag.
        _appliedFilterStateProvider.ApplyTeamFilter
            .AsObservable(this)
            .Where(args => args != null)
            .SubscribeAsync(args => OnTeamFilterStateChanged(args.Filter), safeSubscribe: true)
            .DisposeWith(this);

        // Sets IsEnabled from the filter already applied when the tag is built, without loading
        // any data.
        var teamFilter = _appliedFilterStateProvider.ApplyTeamFilter.GetCurrentTeamFilter();
        RefreshIsEnabled(teamFilter);
    }

    public override async Task OnNavigatedTo()
    {
        await base.OnNavigatedTo();
        var teamFilter = _appliedFilterStateProvider.ApplyTeamFilter.GetCurrentTeamFilter();
        await LoadDataIfPossible(teamFilter);
    }

    protected virtual bool CanLoadData(TeamFilter teamFilter)
    {
        // The team filter is checked first, so the base check runs only for a non-empty filter.
        return IsSourceFilterValid(teamFilter) && base.CanLoadData();
    }

    protected virtual Task LoadData(TeamFilter teamFilter)
    {
        // A new adapter is built on each load, and the same context stored on the Model is passed
        // to the service.
        Model.TeamContext = new TeamSelectionAdapter(teamFilter);
        return _filterFacetsService.PopulateFilter(Model, Model.TeamContext);
    }

    protected async Task LoadDataIfPossible(TeamFilter teamFilter)
    {
        if (!CanLoadData(teamFilter)) return;

        using var busy = MakeBusy(string.Empty);

        await MessageBoxService.ExecuteAndHandleApiErrors(
            () => LoadData(teamFilter), 
            "An error occurred, could not populate data tags.",
            "An error occurred, could not populate data tags. Connection has timed out.",
            "An error occurred, could not populate data tags. Invalid data."
            );
    }

    protected virtual bool IsSourceFilterValid(TeamFilter teamFilter)
    {
        return teamFilter != null && !teamFilter.IsEmpty;
    }

    protected virtual async Task OnTeamFilterStateChanged(TeamFilter teamFilter)
    {
        // IsEnabled is updated before the load attempt, so a cleared filter disables the tag even
        // though nothing is then loaded.
        RefreshIsEnabled(teamFilter);

        await LoadDataIfPossible(teamFilter);
    }

    private void RefreshIsEnabled(TeamFilter teamFilter)
    {
        IsEnabled = IsSourceFilterValid(teamFilter);
    }
}
