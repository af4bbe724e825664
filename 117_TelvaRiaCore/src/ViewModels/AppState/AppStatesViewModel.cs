/*
 * Keeps the list of saved application states shown in the load dialog, with text and category
 * filtering, newest-first style ordering by update time, and single selection. Load fills the
 * owned item list from two provider queries, and a derived collection re-filters it whenever the
 * throttled query or the selected filter option changes. Item property changes flow back through
 * change tracking to enforce one selected item and refresh the selection flags. Items are view
 * models owned here and disposed on reload and on disposal.
 */
using Pelberia;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.AppState;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Services;
using TelvaRia.Model.Utils;
using Pelberia.Common;
using Pelberia.Common.Collections;

namespace TelvaRia.Core.ViewModels.AppState;

public class AppStatesViewModel : ViewModelBase
{
    private readonly IAppStatesDataProvider _appStatesDataProvider;
    private readonly IAppStateViewModelFactory _appStateViewModelFactory;
    
    /// <summary>
    /// Owns every loaded item; VisibleItems is only a filtered, sorted projection of it.
    /// </summary>
    private readonly ReactiveList<IAppStateInfoViewModel> _items;
    
    /// <summary>
    /// Created lazily by Loaded, so Load signals nothing until a consumer has read that property.
    /// </summary>
    private ISubject<Unit>? _loaded;
    private ISubject<IAppStateInfoViewModel>? _labelsEdited;
    
    private string? _filteringQuery;

    public AppStatesViewModel(
        IAppStatesDataProvider appStatesDataProvider,
        IAppStateViewModelFactory appStateViewModelFactory,
        IAppStateInfoFilteringService filteringService)
        : base()
    {
        _appStatesDataProvider = appStatesDataProvider;
        _appStateViewModelFactory = appStateViewModelFactory;
        
        InitializeFilterOptions();

        // Change tracking is what makes ItemChanged fire when an item's IsSelected flips; without
        // it single selection and the selection flags would not update.
        _items = new() { ChangeTrackingEnabled = true };

        var itemsOrderer = new EntityComparer<IAppStateInfoViewModel>(item => item.Model.Updated, true);

        // Signals the derived collection to re-run the filter; CombineLatest emits only after both
        // the throttled query and the filter selection have produced a value.
        var createSortFilter = this.WhenAnyValue(vm => vm.FilteringQuery).ThrottleOnUIBig()
            .CombineLatest(FilterOptions.SelectedChanged, (s1, s2) => (s1, s2));
        
        var visibleItems = _items.CreateDerivedCollection(
            vm => vm,
            vm => filteringService.FilteringPredicate(vm, FilteringQuery, FilterOptions.Selected?.Model ?? AppStatesFilterOptions.All),
            (item1, item2) => itemsOrderer.Compare(item1, item2),
            createSortFilter);

        // Filtering can hide or reveal the selected item, so the selection flags are re-raised on
        // every visible-collection change.
        visibleItems.ObserveCollectionChanged()
            .Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(HasSelection));
                this.RaisePropertyChanged(nameof(IsSelectedItemNotVisible));
            })
            .DisposeWith(this);
        
        VisibleItems = visibleItems;

        ItemSelectionChanged
            .SafeSubscribe(OnItemSelectionChanged)
            .DisposeWith(this);
    }

    protected override void Dispose(bool disposing)
    {
        DisposeItems();
        base.Dispose(disposing);
    }

    public ILoadableCollectionEx<SelectableModel<AppStatesFilterOptions>> FilterOptions { get; private set; }
    
    public IReadOnlyCollection<IAppStateInfoViewModel> VisibleItems { get; }

    public string? FilteringQuery
    {
        get => _filteringQuery;
        set => this.RaiseAndSetIfChanged(ref _filteringQuery, value);
    }

    public bool HasSelection => _items.Any(i => i.IsSelected);
    
    /// <summary>
    /// True when an item is selected but the current filter hides it, for example a selected legacy
    /// state while the Legacy option is not chosen.
    /// </summary>
    public bool IsSelectedItemNotVisible => HasSelection && !VisibleItems.Contains(GetSelectedItem());

    public IObservable<IAppStateInfoViewModel> ItemSelectionChanged =>
        _items.ItemChanged.Where(args => args.PropertyName == nameof(IAppStateInfoViewModel.IsSelected))
            .Select(vm => vm.Sender);

    public IObservable<Unit> Loaded => _loaded ??= new ScheduledSubject<Unit>(RxApp.MainThreadScheduler);
    
    public IObservable<IAppStateInfoViewModel> LabelsEdited => _labelsEdited ??= new ScheduledSubject<IAppStateInfoViewModel>(RxApp.MainThreadScheduler);

    public async Task Load()
    {
        // Options must be loaded before one can be chosen; the New option is then the default
        // filter.
        await FilterOptions.Load();

        FilterOptions.Selected = FilterOptions.First(o => o.Model == AppStatesFilterOptions.New);

        var savedStates = await GetSavedReportsStatesLegacyAndNew();

        // Old item view models are disposed before being cleared, since this class owns them.
        DisposeItems();

        // The query is enumerated once, by AddRange.
        var items = savedStates.Select(state => _appStateViewModelFactory.GetAppStateInfoViewModel(state, OnEditLabels));

        _items.Clear();
        _items.AddRange(items);

        _loaded?.OnNext(Unit.Default);
    }

    public IReadOnlyCollection<IAppStateInfoViewModel> GetAllItems() => _items.ToArray();

    public IAppStateInfoViewModel? GetSelectedItem() => _items.FirstOrDefault(s => s.IsSelected);

    public void ClearSelection() => _items.Where(s => s.IsSelected).DoNow(s => s.IsSelected = false);

    private async Task<IReadOnlyCollection<ApplicationStateInfo>> GetSavedReportsStatesLegacyAndNew()
    {
        var appStatesTask = _appStatesDataProvider.GetSavedReportsStatesList(false, true);
        // Both queries run concurrently; the first flag selects legacy or new storage.
        var legacyAppStatesTask = _appStatesDataProvider.GetSavedReportsStatesList(true, true);

        await Task.WhenAll(appStatesTask, legacyAppStatesTask);

        // Union drops entries equal under the type's equality, so a state returned by both queries
        // appears once.
        return appStatesTask.Result.Union(legacyAppStatesTask.Result).ToArray();
    }

    private void OnEditLabels(IAppStateInfoViewModel appStateInfo) => _labelsEdited?.OnNext(appStateInfo);

    private void OnItemSelectionChanged(IAppStateInfoViewModel appStateInfo)
    {
        // Selecting one item deselects the rest; those deselections raise their own events but
        // take no further action, so there is no loop.
        if (appStateInfo.IsSelected)
        {
            Pelberia.Helpers.Except(_items, appStateInfo).DoNow(i => i.IsSelected = false);
        }
        
        this.RaisePropertyChanged(nameof(HasSelection));
        this.RaisePropertyChanged(nameof(IsSelectedItemNotVisible));
    }

    private void InitializeFilterOptions()
    {
        var options = new [] { AppStatesFilterOptions.All, AppStatesFilterOptions.New, AppStatesFilterOptions.Legacy }
            .Select(option => new SelectableModel<AppStatesFilterOptions>(option, isSelected: false));

        FilterOptions =
            new LoadableCollectionEx<SelectableModel<AppStatesFilterOptions>>(syncIsSelected: true)
                .WithSetAfterLoad();

        FilterOptions.InitLoad(_ => Task.FromResult(options));

        // If the selection is ever cleared, All is reselected so a filter is always active.
        FilterOptions.SelectedChanged
            .Where(_ => !FilterOptions.HasSelection)
            .SafeSubscribe(_ =>
            {
                FilterOptions.Selected = FilterOptions.First(o => o.Model == AppStatesFilterOptions.All);
            }).DisposeWith(this);
    }
    
    private void DisposeItems() => _items.DoNow(vm => vm.Dispose());
}
