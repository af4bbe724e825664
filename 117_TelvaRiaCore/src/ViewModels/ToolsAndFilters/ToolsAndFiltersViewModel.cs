/*
 * Drives the tools-and-filters panel: an actions menu for refresh, PDF export, save and load of
 * filters, and reset, plus a router that shows the selected filter editor. Every command is
 * disabled while the global progress holder reports work in progress. Save and load further need a
 * signed-in user with PCLA or MGSC access for the current view, and PDF export needs a valid,
 * non-empty team filter. Each action closes the menu, then sends a request to a state provider or
 * raises SaveRequested or LoadRequested.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.AppState;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;
using Pelberia.Common;
using Pelberia.Filtering;

namespace TelvaRia.Core.ViewModels.ToolsAndFilters;

public class ToolsAndFiltersViewModel : ViewModelBase, IToolsAndFiltersViewModel
{
    private readonly ITagReportsStateProvider _tagReportsStateProvider;
    private readonly ITagsStateProvider _tagsStateProvider;
    private readonly IAppliedFilterStateProvider _appliedFiltersStateProvider;
    private readonly IAppModalsService _appModalsService;
    private bool _isActionsOpen;
    private DataFiltersSelectionViewModel _dataFiltersSelection;
    /// <summary>
    /// Created lazily by the SaveRequested getter; until something reads that property, the save
    /// command's null check skips OnNext and the click does nothing beyond closing the menu.
    /// </summary>
    private ISubject<Unit> _saveRequested;
    private ISubject<Unit> _loadRequested;

    public RoutingState FiltersRouter { get; } = new();

    public ToolsAndFiltersViewModel(
        IApplicationStateProvider appState,
        IFiltersViewModelFactory filtersViewModelFactory,
        ITagReportsStateProvider tagReportsStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        ITagsStateProvider tagsStateProvider,
        IAppliedFilterStateProvider appliedFiltersStateProvider,
        IGlobalProgressStateHolder globalProgressStateHolder,
        IAppModalsService appModalsService,
        IScopeService scopeService,
        IAuthenticationService authenticationService)
    {
        _tagReportsStateProvider = tagReportsStateProvider;
        _tagsStateProvider = tagsStateProvider;
        _appliedFiltersStateProvider = appliedFiltersStateProvider;
        _appModalsService = appModalsService;

        // Inverted busy flag shared by every command's can-execute condition.
        var trueWhenNotBusy = globalProgressStateHolder.WhenAnyValue(h => h.IsInProgress)
            .Select(v => !v);

        var refreshReportsCommand = ReactiveCommand
            .Create(RefreshReportsState, trueWhenNotBusy);
        refreshReportsCommand.DisposeWith(this);

        var canSaveToPdf = CanSaveToPdf(tagReportsStateProvider, appState, trueWhenNotBusy);
        // Emits only once both the user stream and the current view have produced a value; a null
        // user gives false whatever the view.
        var isPclaOrMgscAccessObservable = authenticationService.CurrentUserChanged.CombineLatest(appState.CurrentView.AsObservable(this, true),(user, currentView) =>
        {
            return user != null && ((currentView.GetCurrentComponent().IsAnyFlagSet(AppComponent.Pcla) && scopeService.HasPCLABuilderAccess()) ||
                   (currentView.GetCurrentComponent().IsAnyFlagSet(AppComponent.Mgsc) && scopeService.HasMGSCAccess()));
        });

        // Save and load need both conditions at once, e.g. not busy but without scope access stays
        // disabled.
        var savingAndLoadingEnabled = trueWhenNotBusy.CombineLatest(isPclaOrMgscAccessObservable,(notBusy, hasScope) => notBusy && hasScope);

        var saveFiltersHighlightsCommand = ReactiveCommand
            .Create(() =>
                {
                    IsActionsOpen = false;
                    _saveRequested?.OnNext(Unit.Default);
                },
                savingAndLoadingEnabled);
        saveFiltersHighlightsCommand.DisposeWith(this);

        var loadFiltersHighlightsCommand = ReactiveCommand
            .Create(() =>
                {
                    IsActionsOpen = false;
                    _loadRequested?.OnNext(Unit.Default);
                },
                savingAndLoadingEnabled);
        loadFiltersHighlightsCommand.DisposeWith(this);

        var saveReportsCommand = ReactiveCommand
            .Create(() =>
                {
                    IsActionsOpen = false;
                    _tagReportsStateProvider.SaveToPdf.Send();
                },
                canSaveToPdf);
        saveReportsCommand.DisposeWith(this);

        // Built from a task, so the command stays executing while the reset confirmation modal is
        // open.
        var resetCommand = ReactiveCommand
            .CreateFromTask(OpenResetConfirmationView, trueWhenNotBusy);
        resetCommand.DisposeWith(this);

        MenuItems = new ReactiveList<IMenuItemViewModel>
        {
            new MenuItemViewModel("_Refresh", refreshReportsCommand),
            new MenuItemViewModel("_Save to PDF", saveReportsCommand),
            new SeparatorItemViewModel(),
            new MenuItemViewModel("_Save", saveFiltersHighlightsCommand),
            new MenuItemViewModel("_Load", loadFiltersHighlightsCommand),
            new SeparatorItemViewModel(),
            new MenuItemViewModel("R_eset", resetCommand),
        };

        // The Where guard creates the selection view model only on the first login; later logins
        // keep the existing one, which lives as long as this view model.
        authenticationService.LoggedIn
            .Where(_ => DataFiltersSelection == null)
            .SafeSubscribe(_ =>
            {
                DataFiltersSelection = filtersViewModelFactory.GetDataFiltersSelectionViewModel();
                DataFiltersSelection.DisposeWith(this);
            })
            .DisposeWith(this);

        filtersRoutingStateProvider.CurrentFilter.AsObservable(this, false)
            .SafeSubscribeAsync(OnSelectedFilterChanged)
            .DisposeWith(this);
    }

    #region IToolsAndFiltersViewModel
    public IReadOnlyReactiveList<IMenuItemViewModel> MenuItems { get; }

    /// <summary>
    /// Events are delivered on the main thread scheduler, so subscribers can touch UI state
    /// directly.
    /// </summary>
    public IObservable<System.Reactive.Unit> SaveRequested => _saveRequested ??= new ScheduledSubject<Unit>(RxApp.MainThreadScheduler);
    public IObservable<System.Reactive.Unit> LoadRequested => _loadRequested ??= new ScheduledSubject<Unit>(RxApp.MainThreadScheduler);

    public bool IsActionsOpen
    {
        get => _isActionsOpen;
        set => this.RaiseAndSetIfChanged(ref _isActionsOpen, value);
    }

    /// <summary>
    /// Null before the first login, because DataFiltersSelection is not created until then.
    /// </summary>
    public ICompositeFilter CompositeFilter => DataFiltersSelection?.Model;

    public DataFiltersSelectionViewModel DataFiltersSelection
    {
        get => _dataFiltersSelection;
        private set => this.RaiseAndSetIfChanged(ref _dataFiltersSelection, value);
    }

    public void SaveFilters(DataFiltersSelectionState filtersState)
    {
        // Requires a prior login, since DataFiltersSelection is null until the first LoggedIn
        // event.
        DataFiltersSelection.SaveFilters(filtersState);
    }

    public Task<OperationResult> LoadFilters(DataFiltersSelectionState filtersState)
    {
        return DataFiltersSelection.LoadFilters(filtersState);
    }
    #endregion

    private void RefreshReportsState()
    {
        IsActionsOpen = false;
        _tagReportsStateProvider.RefreshReports.Send();
    }

    /// <summary>
    /// Tells the filter on top of the router stack it is being left, then either clears the stack
    /// when no filter is selected or navigates to the new one.
    /// </summary>
    private async Task OnSelectedFilterChanged(IFilterViewModel<IDataFilter> filterViewModel)
    {
        (FiltersRouter.NavigationStack.LastOrDefault() as IFilterViewModel<IDataFilter>)?.OnNavigatedFrom();

        if (filterViewModel == null)
        {
            FiltersRouter.NavigationStack.Clear();
        }
        else
        {
            await NavigateFilter(filterViewModel);
        }
    }

    private async Task OpenResetConfirmationView()
    {
        IsActionsOpen = false;
        var resetMode = await _appModalsService.OpenResetState();
        switch (resetMode)
        {
            case ResetMode.All:
                _appliedFiltersStateProvider.ResetAllFilters.Send();
                _tagsStateProvider.ResetAllTags.Send();
                break;
            case ResetMode.FiltersOnly:
                _appliedFiltersStateProvider.ResetAllFilters.Send();
                break;
            case ResetMode.ReportsOnly:
                _tagsStateProvider.ResetAllTags.Send();
                break;
            // Any other mode returns early, so reports are refreshed only after something was
            // actually reset.
            default:
                return;
        }

        // Reset state is pushed before the refresh, so reports rebuild against the cleared filters
        // or tags.
        RefreshReportsState();
    }

    private async Task NavigateFilter<TViewModel>(TViewModel viewModel)
        where TViewModel : IFilterViewModel<IDataFilter>
    {
        // Navigation completes before OnNavigatedTo receives the current composite filter, or the
        // default when none is set.
        await FiltersRouter.Navigate.Execute(viewModel);
        var model = _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault();
        await viewModel.OnNavigatedTo(model);
    }

    private IObservable<bool> CanSaveToPdf(
        ITagReportsStateProvider tagReportsStateProvider,
        IApplicationStateProvider appState,
        IObservable<bool> trueWhenNotBusy)
    {
        // Passes when PCLA is not active, or when it is active and reports exist.
        var trueWhenPclaActive = appState.IsPclaActiveObservable().CombineLatest(
            tagReportsStateProvider.HasReports.AsObservable(),
            (isPcla, hasReports) => !isPcla || hasReports);

        // true only when team filter have valid selected team
        var trueWhenTeamFilterHaveValidReport =
            tagReportsStateProvider.CompositeFilter.AsObservable(this, false).Select(p =>
            {
                var teamFilter = p.GetChildFilter<TeamFilter>();
                return teamFilter.IsValid && !teamFilter.IsEmpty;
            });

        // All three conditions must hold, and CombineLatest emits only after each source has
        // produced at least one value.
        return trueWhenNotBusy.CombineLatest(trueWhenTeamFilterHaveValidReport, trueWhenPclaActive,
            (p, x, y) => p && x && y);
    }
}
