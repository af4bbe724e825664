using System.Net;
using System.Reactive.Linq;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;

namespace TelvaRia.Core.ViewModels.Filters;

public abstract partial class TeamSourcedFilterViewModelBase<TFilter> : CommonFilterViewModelBase<TFilter>
    where TFilter : ITeamDependentDataFilter
{
    private CancellationTokenSource _cancelSource;

    protected IFilterFacetsService FilterFacetsService { get; }

    public TeamSourcedFilterViewModelBase(
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IAppliedFilterStateProvider appliedFilterStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsService filterFacetsService)
        : base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory)
    {
        FilterFacetsService = filterFacetsService;

        // The bus first replays a null for no team filter yet.
        appliedFilterStateProvider.ApplyTeamFilter.AsObservable(this)
            .Where(filterArgs => filterArgs != null)
            .SubscribeAsync(filterArgs => OnFilterStateChanged(filterArgs.Filter))
            .DisposeWith(this);

        // Starts disabled; only RefreshIsEnabled turns it on once a valid team filter is known.
        IsEnabled = false;
    }

    public override string TooltipMessage => IsEnabled ? null : "Select a team first";

    protected override async Task LoadSelection(DataFiltersSelectionState filtersState)
    {
        // Without a team in the saved state there is nothing to populate, so the saved selection
        // is not restored and IsEnabled is left unchanged.
        var teamFilter = CreateTeamFilterFromState(filtersState);
        if (teamFilter == null)
        {
            return;
        }

        // Options must be loaded before the base restores the selection, otherwise the saved
        // values would have no matching options. A filter the state does not hold (it was empty
        // when saved) has no selection to restore.
        await LoadData(teamFilter);
        if (Model.GetFilterSelectionState(filtersState) != null)
        {
            await base.LoadSelection(filtersState);
        }
        RefreshIsEnabled(teamFilter);
    }

    protected virtual bool CanLoadData(TeamFilter filter)
    {
        return base.CanLoadData();
    }

    protected async Task LoadDataIfPossible(TeamFilter filter)
    {
        if (!CanLoadData(filter))
            return;

        using (MakeBusy("Loading..."))
        {
            await LoadData(filter);
        }
    }

    protected virtual async Task LoadData(TeamFilter teamFilter)
    {
        // TeamContext is set before populating so the Model carries the team even if the load
        // fails or is canceled.
        Model.TeamContext = new TeamSelectionAdapter(teamFilter);

        var cancelSource = new CancellationTokenSource();
        try
        {
            // A new source is stored per load; the finally block disposes it and nulls the field
            // if it still holds this load's source.
            _cancelSource = cancelSource;
            // API errors are shown as user messages here; only cancellation exceptions reach the
            // catches below.
            await MessageBoxService.ExecuteAndHandleApiErrors(
                () => FilterFacetsService.PopulateFilter(Model, new TeamSelectionAdapter(teamFilter), cancelSource.Token),
                requestFailedMessage: "An error occurred, could not populate filter.",
                timeoutMessage: "An error occurred, could not populate filter. Connection has timed out.",
                badDataMessage: "An error occurred, could not populate filter. Invalid data.");
        }
        catch (TaskCanceledException)
        {
            // Load data was canceled because user opened another filter
        }
        catch (WebException) when (cancelSource.IsCancellationRequested)
        {
            // Load data was canceled because user opened another filter
        }
        finally
        {
            // Each load disposes only its own source, so overlapping loads leave each other intact.
            cancelSource.Dispose();
            if (_cancelSource == cancelSource)
                _cancelSource = null;
        }
    }

    /// <summary>
    /// Subclasses may tighten this; the base only requires that a team filter exists.
    /// </summary>
    protected virtual bool IsSourceFilterValid(TeamFilter filter)
    {
        return filter != null;
    }

    protected void RefreshIsEnabled(TeamFilter teamFilter)
    {
        IsEnabled = IsSourceFilterValid(teamFilter);
    }
}
