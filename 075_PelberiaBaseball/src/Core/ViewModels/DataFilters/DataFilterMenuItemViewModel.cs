/*
 * Drives one entry of a data filter side menu, tied to a single DataFilterMenuItem and to
 * whichever DataFilter is assigned through the internal DataFilter property. Most of the
 * constructor turns notifications into PropertyChanged raises for computed properties such as
 * CanExecuteSelectCommand, ModifiedString, HasPlayerHistory and ShowTrackManIcon. Those
 * notifications come from the state provider's SelectedMenu, CompleteFilter and FilterApplied
 * channels, from the report and velocity-unit channels, and from changes on the assigned filter.
 * The entry broadcasts its MenuItem through SelectedMenu when it is selected, and SelectedMenu
 * broadcasts set IsSelected on the matching entry. Child entries are swapped in through
 * ReplaceChildItems, and their TrackMan icon state rolls up into the parent. Expansion is stored
 * on the filter's MenuState, keyed by the enum name.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using DataFilterResources = Pelberia.Baseball.Resources.Core.DataFilter;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// ViewModel representing an item in the side menu within a data filter panel.
/// Each item is tied to a specific filter.
/// </summary>
public partial class DataFilterMenuItemViewModel : SelectableViewModel
{
    private readonly IDataFilterStateProvider _stateProvider;
    private readonly ILocalizationService _localizationService;
    private readonly ILocalizationStateProvider _localizationStateProvider;
    private readonly IDataPanelStateProvider _dataPanelState;
    private readonly INavigationStateProvider _navigationStateProvider;
    /// <summary>
    /// Source for ChildItems; it is edited only through ReplaceChildItems.
    /// </summary>
    private readonly SourceList<DataFilterMenuItemViewModel> _childItems = new();
    /// <summary>
    /// Holds the most recent menu item received from SelectedMenu, whichever entry it belongs to.
    /// </summary>
    private DataFilterMenuItem _currentSelectedMenuItem;
    /// <summary>
    /// Snapshot of the main player and selected seasons, taken when a filter is assigned or a
    /// matching CompleteFilter arrives; any change re-raises CanExecuteSelectCommand.
    /// </summary>
    private EntityId? _lastAppliedPlayer;
    private PlayerSeasonId[] _lastAppliedPlayerSeasons;
    private DataFilter _dataFilter;
    /// <summary>
    /// Watches the seasons collection of the current filter; it is replaced on every filter swap
    /// and disposed in Dispose.
    /// </summary>
    private IDisposable _playerSeasonsChangedSubscription;
    private bool _isPickoffReportOpened;

    internal DataFilterMenuItemViewModel(IDataFilterStateProvider stateProvider, DataFilterMenuItem menuItem,
        ILocalizationService localizationService, ILocalizationStateProvider localizationStateProvider,
        IDataPanelStateProvider dataPanelState, INavigationStateProvider navigationStateProvider,
        bool isTrackMan)
    {
        _stateProvider = stateProvider ?? throw new ArgumentNullException(nameof(stateProvider));
        _localizationService = localizationService ?? throw new ArgumentNullException(nameof(localizationService));
        _localizationStateProvider = localizationStateProvider ??
                                     throw new ArgumentNullException(nameof(localizationStateProvider));
        _dataPanelState = dataPanelState ?? throw new ArgumentNullException(nameof(dataPanelState));
        _navigationStateProvider = navigationStateProvider ??
                                   throw new ArgumentNullException(nameof(navigationStateProvider));
        MenuItem = menuItem;
        IsTrackMan = isTrackMan;

        // Every entry hears every selection, and OnMenuItemSelected selects only the one whose
        // MenuItem matches.
        stateProvider.SelectedMenu.Listen(this, OnMenuItemSelected).DisposeWith(this);
        stateProvider.CompleteFilter.Listen(this, (item, filter) =>
        {
            // Only a completed filter that is the same instance this entry shows is relevant;
            // completions of other filters are ignored.
            if (filter != null && DataFilter == filter)
            {
                LastAppliedPlayer = filter.MainPlayerFilter.PlayerId;
                LastAppliedPlayerSeasons = filter.PlayerSeasonsFilter.Selected.ToArray();
                if (item.IsPlayerMenu())
                {
                    // A role's players filter is added when its editor first opens, so the
                    // entries find their filter again once a player editor is applied.
                    this.RaisePropertyChanged(nameof(MenuFilter));
                    // With an empty player id, the snapshot may hold the same value as before and
                    // raise nothing, so the command state is raised here directly.
                    if (filter.MainPlayerFilter.PlayerId.IsEmpty)
                    {
                        this.RaisePropertyChanged(nameof(CanExecuteSelectCommand));
                    }
                }

                this.RaisePropertyChanged(nameof(HasPlayerHistory));
            }
        }).DisposeWith(this);
        // After a filter is applied, TrackMan entries recount their filterable items.
        stateProvider.FilterApplied.Listen(this, RefreshTrackManFilterableItems).DisposeWith(this);

        // CanExecuteSelectCommand is computed, so each input it reads must raise its change by
        // hand; these watches cover the filter's mode, validity, loading and game state.
        this.WhenAnyValue(
                vm => vm.DataFilter,
                vm => vm.DataFilter.Mode,
                vm => vm.DataFilter.IsNew,
                vm => vm.DataFilter.IsValid,
                vm => vm.DataFilter.IsChanged,
                vm => vm.DataFilter.AllGames.IsEmpty,
                vm => vm.DataFilter.CameraAngleFilter.HasAngles)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(CanExecuteSelectCommand)))
            .DisposeWith(this);

        this.WhenAnyValue(
                vm => vm.DataFilter.MainPlayerFilter.PlayerType,
                vm => vm.DataFilter.MainPlayerFilter.PlayerId,
                vm => vm.DataFilter.MainPlayerFilter.IsValid,
                vm => vm.DataFilter.MainPlayerFilter.TeamId,
                vm => vm.DataFilter.IsLoading,
                vm => vm.DataFilter.IsLoadingReportWithDataFilter)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(CanExecuteSelectCommand)))
            .DisposeWith(this);

        this.WhenAnyValue(
                vm => vm.LastAppliedPlayer,
                vm => vm.LastAppliedPlayerSeasons)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(CanExecuteSelectCommand)))
            .DisposeWith(this);

        // MenuFilter is computed from DataFilter and MenuItem, so the display properties that read
        // it are re-raised whenever it, its emptiness or its summary changes.
        this.WhenAnyValue(vm => vm.MenuFilter, vm => vm.MenuFilter.IsEmpty, vm => vm.MenuFilter.ShortSummary)
            .Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(IsModified));
                this.RaisePropertyChanged(nameof(ModifiedString));
                this.RaisePropertyChanged(nameof(SidebarToolTip));
                this.RaisePropertyChanged(nameof(HasPlayerHistory));
            })
            .DisposeWith(this);

        if (menuItem == DataFilterMenuItem.PickoffAttempts)
        {
            // For each assigned filter, follows its pickoff filter's tooltip; a null filter emits
            // one empty string so the tooltip is still re-raised once.
            this.WhenAnyValue(vm => vm.DataFilter)
                .Select(static df => df?.PickoffAttemptsFilter)
                .SelectMany(filter =>
                    filter is null
                        ? Observable.Return(string.Empty)
                        : filter.WhenAnyValue(f => f.SidebarToolTip))
                .Subscribe(_ => this.RaisePropertyChanged(nameof(SidebarToolTip)))
                .DisposeWith(this);
        }

        // Selecting sets IsSelected, which goes through OnIsSelectedChanged and broadcasts this
        // entry's MenuItem; the command is enabled by the private CanExecuteSelectCommand.
        SelectMenuCommand = ReactiveCommand.Create(
            () => { IsSelected = true; },
            this.WhenAnyValue(vm => vm.CanExecuteSelectCommand));

        // Sends PlayerHistory to the menu instead of selecting this entry, under the same
        // enablement rule.
        OpenHistoryCommand = ReactiveCommand.Create(
            () => _stateProvider.SelectedMenu.Send(DataFilterMenuItem.PlayerHistory),
            this.WhenAnyValue(vm => vm.CanExecuteSelectCommand));

        if (menuItem.IsPlayerMenu())
        {
            // A player entry's MenuFilter depends on the main player's type, so a type change
            // makes bindings re-read it.
            this.WhenAnyValue(vm => vm.DataFilter.MainPlayerFilter.PlayerType)
                .Subscribe(_ => this.RaisePropertyChanged(nameof(MenuFilter)))
                .DisposeWith(this);
        }

        // ModifiedString formats velocities in the chosen unit, so a unit change rebuilds it.
        _localizationStateProvider.CurrentMeasureVelocityChanged.Listen(this, () =>
            this.RaisePropertyChanged(nameof(ModifiedString)));

        _dataPanelState.SelectedReportType.Listen(this, (report) =>
        {
            // Recorded on each report change, and command enablement is re-evaluated.
            _isPickoffReportOpened = report == DataPanelReports.PickoffAttempt;
            this.RaisePropertyChanged(nameof(CanExecuteSelectCommand));
        });

        this.WhenAnyValue(vm => vm.MenuFilter, vm => vm.MenuFilter.HasFilterableItems)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(ShowTrackManIcon)))
            .DisposeWith(this);

        // AutoRefresh re-emits when a child's icon flag changes, and Bind keeps the bound
        // collection in sync. Do updates HasChildItems before the raise, because IsExpanded reads
        // it and both raised properties depend on the children.
        _childItems.Connect()
            .AutoRefresh(item => item.ShowTrackManIcon)
            .Bind(out var childItems)
            .Do(_ => HasChildItems = childItems.Count > 0)
            .Subscribe(_ => this.RaisePropertiesChanged([nameof(IsExpanded), nameof(ShowTrackManIcon)]))
            .DisposeWith(this);
        // Bind fills childItems when the pipeline is subscribed, so it is assigned only after
        // that.
        ChildItems = childItems;
    }

    public ReadOnlyObservableCollection<DataFilterMenuItemViewModel> ChildItems { get; }

    [Reactive]
    public partial bool HasChildItems { get; private set; }

    public DataFilterMenuItem MenuItem { get; internal set; }

    public ReactiveCommand<Unit, Unit> SelectMenuCommand { get; }

    public ReactiveCommand<Unit, Unit> OpenHistoryCommand { get; }

    /// <summary>
    /// In MultiPractice mode the game entries are titled as practices; all other entries take the
    /// resource named after the enum value.
    /// </summary>
    public string Title =>
        DataFilter.Mode == DataFilterMode.MultiPractice
            ? MenuItem switch
            {
                DataFilterMenuItem.Games => DataFilterResources.Practices,
                DataFilterMenuItem.PreviousGames => DataFilterResources.PreviousPractices,
                _ => DataFilterResources.ResourceManager.GetString(MenuItem.ToString())
            }
            : DataFilterResources.ResourceManager.GetString(MenuItem.ToString());

    /// <summary>
    /// An entry counts as modified only when its filter exists and holds a non-empty selection.
    /// </summary>
    private bool IsModified => MenuFilter != null && !MenuFilter.IsEmpty;

    /// <summary>
    /// The leading space lets the text follow the title directly. When the service unit is KPH and
    /// the filter implements IVelocityDataFilter, the filter localizes its own velocity text;
    /// otherwise its ShortSummary is shown.
    /// </summary>
    public string ModifiedString =>
        MenuFilter == null
            ? string.Empty
            : _localizationService.MeasureVelocity.Equals(MeasureVelocity.KPH) && MenuFilter is IVelocityDataFilter velocityFilter
                ? $" {velocityFilter.LocalizeVelocity()}"
                : $" {MenuFilter.ShortSummary}";

    public string SidebarToolTip
    {
        get
        {
            // Only the pickoff attempts entry has a tooltip, and only while its filter is not
            // empty.
            if (MenuItem != DataFilterMenuItem.PickoffAttempts)
            {
                return string.Empty;
            }

            return MenuFilter is PickoffAttemptsFilter ph && !ph.IsEmpty ? ph.SidebarToolTip : string.Empty;
        }
    }

    private DataFilterMenuItem CurrentSelectedMenuItem
    {
        get => _currentSelectedMenuItem;
        set => this.RaiseAndSetIfChanged(ref _currentSelectedMenuItem, value);
    }

    private EntityId? LastAppliedPlayer
    {
        get => _lastAppliedPlayer;
        set => this.RaiseAndSetIfChanged(ref _lastAppliedPlayer, value);
    }

    private PlayerSeasonId[] LastAppliedPlayerSeasons
    {
        get => _lastAppliedPlayerSeasons;
        set => this.RaiseAndSetIfChanged(ref _lastAppliedPlayerSeasons, value);
    }

    /// <summary>
    /// Null while no filter is assigned.
    /// </summary>
    public IDataFilter MenuFilter => _dataFilter?.GetFilterByMenu(MenuItem);

    internal DataFilter DataFilter
    {
        get => _dataFilter;
        set
        {
            // Re-assigning the same instance does nothing, so the snapshot and subscription are
            // not reset.
            if (_dataFilter == value)
            {
                return;
            }

            _dataFilter = value;
            // The snapshot is taken from the new filter before anything is raised, so
            // CanExecuteSelectCommand sees consistent values.
            LastAppliedPlayer = value?.MainPlayerFilter.PlayerId;
            LastAppliedPlayerSeasons = value?.PlayerSeasonsFilter.Selected.ToArray();

            _playerSeasonsChangedSubscription?.Dispose();
            _playerSeasonsChangedSubscription = value?.PlayerSeasonsFilter.Selected.Changed.Subscribe(_ =>
                this.RaisePropertyChanged(nameof(CanExecuteSelectCommand)));

            // If this entry is already selected, its MenuItem is broadcast again so listeners pick
            // up the new filter.
            OnIsSelectedChanged();
            this.RaisePropertyChanged();
            this.RaisePropertyChanged(nameof(MenuFilter));
        }
    }

    private bool CanExecuteSelectCommand
    {
        get
        {
            // The checks run in order and the first failing one decides.
            if (DataFilter == null)
            {
                return false;
            }

            // While the data panel loads a report from this filter, every entry is disabled.
            if (_dataFilter.Mode == DataFilterMode.DataPanel && _dataFilter.IsLoadingReportWithDataFilter)
            {
                return false;
            }

            switch (MenuItem)
            {
                // None is not a valid menu selection
                case DataFilterMenuItem.None:
                    return false;

                case DataFilterMenuItem.Pitchers:
                case DataFilterMenuItem.Batters:
                case DataFilterMenuItem.Fielders:
                case DataFilterMenuItem.BaseRunners:
                case DataFilterMenuItem.Catchers:
                    // Player entries return here and skip the validity and pending-change checks;
                    // for example, Batters on a filter that is not new and is still loading gives
                    // false.
                    return _dataFilter.IsNew || !_dataFilter.IsLoading;

                case DataFilterMenuItem.Games:
                    // In the data panel, Games needs at least one game to choose from.
                    if (_dataFilter.Mode == DataFilterMode.DataPanel && _dataFilter.AllGames.IsEmpty)
                    {
                        return false;
                    }

                    break;

                case DataFilterMenuItem.CameraAngle:
                    if (!_dataFilter.CameraAngleFilter.HasAngles)
                    {
                        return false;
                    }

                    break;
                default:
                    // All other entries stay disabled until the filter is no longer new.
                    if (_dataFilter.IsNew)
                    {
                        return false;
                    }

                    break;
            }

            if (!DataFilter.IsValid)
            {
                return false;
            }

            // Multi-game and multi-practice filters also need games before any entry past this
            // point is enabled.
            if (_dataFilter.Mode == DataFilterMode.MultiGame ||
                _dataFilter.Mode == DataFilterMode.MultiPractice)
            {
                if (_dataFilter.AllGames.IsEmpty)
                {
                    return false;
                }
            }

            // An open player history keeps entries enabled even with unapplied server-side
            // changes.
            if (_dataFilter.PlayerSeasonsFilter.IsPlayerHistoryOpen)
            {
                return true;
            }

            // Any changed server-side filter disables the entry until those changes are applied.
            if (_dataFilter.Filters
                .Where(f => f.IsServerFilter)
                .Any(f => f.IsChanged))
            {
                return false;
            }

            return true;
        }
    }

    protected override void OnIsSelectedChanged()
    {
        if (IsSelected)
        {
            _stateProvider.SelectedMenu.Send(MenuItem);
        }
    }

    private void OnMenuItemSelected(DataFilterMenuItem selectedMenuItem)
    {
        // This method is notified by the state provider when the menu item selection changes.
        CurrentSelectedMenuItem = selectedMenuItem;
        // Entries whose MenuItem differs are deselected.
        IsSelected = selectedMenuItem == MenuItem;
    }

    /// <summary>
    /// Edit applies Clear and AddRange as one change set, so the child pipeline reacts once per
    /// replacement.
    /// </summary>
    internal void ReplaceChildItems(IEnumerable<DataFilterMenuItemViewModel> items)
        => _childItems.Edit(list =>
        {
            list.Clear();
            list.AddRange(items);
        });

    protected override void Dispose(bool disposing)
    {
        // This subscription is swapped per filter rather than tied to the view model's lifetime,
        // so it is released here.
        _playerSeasonsChangedSubscription?.Dispose();
        base.Dispose(disposing);
    }

    public bool IsExpanded
    {
        // Reads true only with children present and this enum name stored in the filter's expanded
        // set; with no filter it is false.
        get => HasChildItems && DataFilter?.MenuState.ExpandedMenus.Contains(MenuItem.ToString()) is true;
        set
        {
            // The set only updates the stored names and raises when the requested value differs
            // from the current one.
            if (IsExpanded != value)
            {
                if (value)
                {
                    DataFilter?.MenuState.ExpandedMenus.Add(MenuItem.ToString());
                }
                else
                {
                    DataFilter?.MenuState.ExpandedMenus.Remove(MenuItem.ToString());
                }

                this.RaisePropertyChanged();
            }

        }
    }

    /// <summary>
    /// True for the player entry matching the main player's type when a player is chosen, and that
    /// player is either unchanged since applied or has changed seasons as well.
    /// </summary>
    public bool HasPlayerHistory =>
        MenuItem.IsPlayerMenu() &&
        DataFilter is not null &&
        MenuItem.GetPlayerFilterType() == DataFilter.MainPlayerFilter.PlayerType &&
        !DataFilter.MainPlayerFilter.IsEmpty &&
        (!DataFilter.MainPlayerFilter.IsChanged || DataFilter.PlayerSeasonsFilter.IsChanged) &&
        !DataFilter.MainPlayerFilter.PlayerId.IsEmpty;

    /// <summary>
    /// Fixed at construction; it gates the TrackMan icon and the refresh after a filter is applied.
    /// </summary>
    private bool IsTrackMan { get; }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, a child showing the icon shows it on this entry
    /// even when this entry is not TrackMan.
    /// </summary>
    public bool ShowTrackManIcon => IsTrackMan && MenuFilter?.HasFilterableItems == true ||
                                    ChildItems.Any(x => x.ShowTrackManIcon);

    private void RefreshTrackManFilterableItems(DataFilter filter)
    {
        // Only a TrackMan entry showing the very filter that was applied refreshes.
        if (filter is null ||
            DataFilter is null ||
            DataFilter != filter ||
            !IsTrackMan)
        {
            return;
        }

        // Server-side filters and ones that update lazily are left alone.
        if (MenuFilter is not { IsServerFilter: false } facetGroup ||
            facetGroup.ShouldLazyUpdateState())
        {
            return;
        }

        // The count is captured before UpdateState, so the icon is raised only when the filterable
        // state actually flips.
        var hasFilterableItems = facetGroup.HasFilterableItems;

        filter.UpdateState(facetGroup);

        if (hasFilterableItems == facetGroup.HasFilterableItems)
        {
            return;
        }

        this.RaisePropertyChanged(nameof(ShowTrackManIcon));
    }
}
