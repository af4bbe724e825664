/*
 * Drives a single-game screen for any Game type by keeping a set of child view models in step
 * through one shared state provider. The constructor builds the children, which all take the same
 * StateProvider, and subscribes to its channels. Whenever a new Model arrives, the shared
 * selection channels are reset, the innings are rebound, and the game is published. Selecting an
 * inning half rebuilds the list of at-bats, while a quick-select filter replaces that list with
 * one player's at-bats. A refresh records the current selection, awaits the subclass reload hook,
 * and then restores the selection by matching on text and display index.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Splat;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Export;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.ViewModels.Games.QuickSelect;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.Service;
using Pelberia.Common;
using System.Collections.Generic;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common.Services;
using Pelberia.Baseball.Core.ViewModels.Games.QuickSelect.ViewByPlayer;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public abstract partial class CommonGameViewModel<T> : RoutableViewModelBase<T> where T : Game
{
    /// <summary>
    /// Holds the latest user from the application state, set by the subscription at the end of the
    /// constructor.
    /// </summary>
    protected User? _currentUser;

    protected readonly IDataService _dataService;
    protected readonly ICommonGameStateProvider<T> StateProvider;
    protected readonly INotificationService _notificationService;
    protected readonly ISingleGameTelemetry _singleGameTelemetry;

    /// <summary>
    /// Inning view models mirrored from Model.Innings, rebound each time a non-null model is set.
    /// </summary>
    protected readonly IReactiveList<InningViewModel<T>> _gameInnings = new ReactiveList<InningViewModel<T>>();
    /// <summary>
    /// Flat list holding each inning's Top and Bottom half, kept in step with _gameInnings by the
    /// collection-change handlers in InitializeInningStates.
    /// </summary>
    protected readonly IReactiveList<ISelectableModel<InningHalf>> _gameInningHalves = new ReactiveList<ISelectableModel<InningHalf>>();
    /// <summary>
    /// Recreated on every model load, so it is only assigned after InitializeInningStates has run.
    /// </summary>
    protected IReadOnlyReactiveList<ISelectableModel<InningHalf>> _gameSelectedInningHalves;
    /// <summary>
    /// At-bats shown for the current inning-half selection or quick-select filter; the list is
    /// cleared and refilled rather than replaced, so listeners keep the same instance.
    /// </summary>
    protected readonly IReactiveList<ISelectableModel<AtBat>> _gameSelectedAtBats = new ReactiveList<ISelectableModel<AtBat>> { ChangeTrackingEnabled = true };

    private bool _isQuickSelectExpanded;
    private bool _isPitchTypeKeyVisibile = true;

    protected CommonGameViewModel()
    {
    }

    public CommonGameViewModel(
        IDataService dataService,
        ICommonGameStateProvider<T> stateProvider,
        INavigationStateProvider navigationStateProvider,
        ILocalizationStateProvider localizationStateProvider,
        IApplicationStateProvider appState,
        INotificationService notificationService,
        IConfigurationProvider configurationProvider,
        ILocalizationService localizationService,
        ICsvExportHelper csvExportHelper,
        IGameCsvExporterFactory csvExporterFactory,
        ISingleGameTelemetry singleGameTelemetry,
        PracticeSessionType? practiceSessionType = null
        )
    {
        ArgumentNullException.ThrowIfNull(dataService);
        ArgumentNullException.ThrowIfNull(stateProvider);
        ArgumentNullException.ThrowIfNull(navigationStateProvider);
        ArgumentNullException.ThrowIfNull(localizationStateProvider);
        ArgumentNullException.ThrowIfNull(appState);
        ArgumentNullException.ThrowIfNull(notificationService);
        ArgumentNullException.ThrowIfNull(configurationProvider);
        ArgumentNullException.ThrowIfNull(localizationService);
        ArgumentNullException.ThrowIfNull(csvExportHelper);
        ArgumentNullException.ThrowIfNull(csvExporterFactory);
        ArgumentNullException.ThrowIfNull(singleGameTelemetry);

        _dataService = dataService;
        StateProvider = stateProvider;
        _notificationService = notificationService;
        _singleGameTelemetry = singleGameTelemetry;

        // Every child receives the same StateProvider, so they exchange selections only through
        // its channels and are disposed together with this view model.
        AtBats = new AtBatsViewModel<T>(StateProvider, _singleGameTelemetry);
        AtBats.DisposeWith(this);
        AtBatDetails = new AtBatDetailsViewModel<T>(StateProvider, navigationStateProvider, localizationStateProvider, notificationService, appState, configurationProvider, dataService, localizationService, csvExportHelper, csvExporterFactory, _singleGameTelemetry, practiceSessionType);
        AtBatDetails.DisposeWith(this);

        GameInnings = new GameInningsViewModel<T>(StateProvider, _singleGameTelemetry);
        GameInnings.DisposeWith(this);
        QuickSelectViewByPlayer = new QuickSelectViewByPlayerViewModel<T>(StateProvider, navigationStateProvider, notificationService, _singleGameTelemetry, practiceSessionType);
        QuickSelectViewByPlayer.DisposeWith(this);
        // The by-inning quick select exists only outside practice or for Performance practice; for
        // other session types the property stays null.
        if (!practiceSessionType.HasValue || practiceSessionType == PracticeSessionType.Performance)
        {
            QuickSelectViewByInning = new QuickSelectViewByInningViewModel<T>(StateProvider, _singleGameTelemetry);
            QuickSelectViewByInning.DisposeWith(this);
        }

        // The command can run only while a game Model is set.
        RefreshGameCommand = ReactiveCommand.CreateFromTask(OnUserRefreshAsync, this.WhenAnyValue(v => v.Model).Select(g => g != null));

        StateProvider.IsPitchTypeKeyVisible.Listen(this, value => IsPitchTypeKeyVisible = value)
            .DisposeWith(this);

        // A non-null inning-half selection from any source rebuilds the at-bat list through
        // OnInningHalfUISelected.
        StateProvider.SelectedInningHalf.Listen(this, OnInningHalfUISelected)
            .DisposeWith(this);

        // StartWith sets _currentUser immediately instead of waiting for the first state change.
        appState.Changed.Select(x => x.New.User)
            .StartWith(appState.Current.User)
            .Subscribe(user => _currentUser = user)
            .DisposeWith(this);
    }

    public AtBatsViewModel<T> AtBats { get; }
    public AtBatDetailsViewModel<T> AtBatDetails { get; }
    public GameInningsViewModel<T> GameInnings { get; }
    public QuickSelectViewByPlayerViewModel<T> QuickSelectViewByPlayer { get; }
    public QuickSelectViewByInningViewModel<T>? QuickSelectViewByInning { get; set; }
    public ReactiveCommand<Unit, Unit> RefreshGameCommand { get; }

    public DoubleHeader? DoubleHeader => Model.DoubleHeader;

    public bool IsPitchTypeKeyVisible
    {
        get => _isPitchTypeKeyVisibile;
        private set => this.RaiseAndSetIfChanged(ref _isPitchTypeKeyVisibile, value);
    }

    public bool IsQuickSelectExpanded
    {
        get => _isQuickSelectExpanded;
        set
        {
            // Send runs on every set, even when RaiseAndSetIfChanged found the value unchanged.
            this.RaiseAndSetIfChanged(ref _isQuickSelectExpanded, value);
            StateProvider.QuickSelect.IsExpanded.Send(value);
        }
    }


    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        if (Model != null)
        {
            // Clearing first makes listeners see nulls before the new innings and game are
            // published; InitializeInningStates may then send a selected half, and the game is
            // sent last.
            ClearGameState();

            InitializeInningStates();
            StateProvider.Game.Send(Model);

            // This listener is registered again for each non-null model, through DisposeWithModel
            // rather than DisposeWith.
            StateProvider.QuickSelect.SelectedPlayerAtBatFilterType.Listen(this, OnQuickSelectPlayerAtBatFilterTypeChanged)
                .DisposeWithModel(this);
        }
        else
        {
            ClearGameState();
        }
    }

    void ClearGameState()
    {
        // Resets every selection channel to null, including the inning and inning-half
        // collections.
        StateProvider.SelectedInningHalf.Send(null);
        StateProvider.SelectedAtBats.Send(null);
        StateProvider.SelectedAtBat.Send(null);
        StateProvider.HighlightedPitch.Send(null);
        StateProvider.SelectedInningHalves.Send(null);
        StateProvider.InningViewModels.Send(null);
        StateProvider.SelectedPitchViewModelWrapper.Send(null);
    }

    void InitializeInningStates()
    {
        _gameInnings.Clear();
        _gameInningHalves.Clear();
        _gameInnings.BindReactiveListTo(Model.Innings, inning => new InningViewModel<T>(StateProvider, _singleGameTelemetry, inning)).DisposeWithModel(this);
        _gameInnings.SubscribeForCollectionChanges((i, items) =>
        {
            foreach (var c in items)
            {
                _gameInningHalves.Add(c.Top);
                _gameInningHalves.Add(c.Bottom);
            }
        }, (i, items) =>
        {
            foreach (var c in items)
            {
                _gameInningHalves.Remove(c.Top);
                _gameInningHalves.Remove(c.Bottom);
            }
        }).DisposeWithModel(this);

        // The first inning's top half starts selected; sending it fires the listener from the
        // constructor, which builds the at-bat list for that half.
        if (_gameInnings.IsEmpty == false)
        {
            var top = _gameInnings.Select(i => i.Top).FirstOrDefault();
            if (top != null)
            {
                top.IsSelected = true;
                StateProvider.SelectedInningHalf.Send(top);
            }
        }

        // The filter accepts every half, so this is a copy of all halves sorted by
        // InningHalf.CompareTo, not only the selected ones.
        _gameSelectedInningHalves = _gameInningHalves.CreateDerivedCollection(x => x, x => true, (x1, x2) => x1.Model.CompareTo(x2.Model));
        ((IDisposable)_gameSelectedInningHalves).DisposeWithModel(this);
        StateProvider.InningViewModels.Send(_gameInnings);
        StateProvider.SelectedInningHalves.Send(_gameSelectedInningHalves);
    }

    private void OnInningHalfUISelected(ISelectableModel<InningHalf>? half)
    {
        // A null selection is ignored, so clearing the channel leaves the current at-bat list
        // untouched.
        if (half == null) return;
        OnInningHalfUISelected();
    }

    /// <summary>
    /// Collects the at-bats of every selected half in list order; for example, with two selected
    /// halves holding 3 and 4 at-bats the list gets 7 entries. If none of them was already
    /// selected, the first one is selected.
    /// </summary>
    protected void OnInningHalfUISelected()
    {
        ISelectableModel<AtBat>? selAtBat = null;
        // The snapshot is taken before Clear so existing wrappers, with their IsSelected state,
        // can be reused.
        var oldSelectedAtBats = _gameSelectedAtBats.ToArray();

        _gameSelectedAtBats.Clear();
        foreach (var half in _gameInningHalves.Where(s => s.IsSelected))
        {
            foreach (var atBat in half.Model.AtBats)
            {
                // Reuses the wrapper whose Model equals this at-bat by ==; otherwise a new,
                // unselected wrapper is created.
                var atBatViewModel = oldSelectedAtBats.FirstOrDefault(v => v.Model == atBat) ?? new SelectableModel<AtBat>(atBat, false);
                if (atBatViewModel.IsSelected)
                    selAtBat = atBatViewModel;
                _gameSelectedAtBats.Add(atBatViewModel);
            }
        }

        if (selAtBat == null)
        {
            selAtBat = _gameSelectedAtBats.FirstOrDefault();
            if (selAtBat != null) selAtBat.IsSelected = true;
        }

        StateProvider.SelectedAtBats.Send(_gameSelectedAtBats);
        StateProvider.SelectedAtBat.Send(selAtBat);
        // A rebuild driven by inning halves turns off any quick-select filter state.
        StateProvider.IsFilterActive.Send(false);
    }

    private async Task OnUserRefreshAsync()
    {
        // Records the click in telemetry before the shared refresh path, which subclasses can also
        // call without this tracking.
        GameTelemetryHelper.Track(_singleGameTelemetry, StateProvider.Game.GetCurrentOrDefault(), "refreshClicked",
                    "User clicked refresh in single game view");

        await OnRefreshAsync();
    }

    protected virtual async Task OnRefreshAsync()
    {
        // Selection is captured before OnRefreshGame, since a reload through OnModelChanged sends
        // null to these channels.
        var selAtBat = StateProvider.SelectedAtBat.GetCurrentOrDefault()?.Model;
        var selInningHalves = StateProvider.SelectedInningHalves.GetCurrentOrDefault();
        // If no half is selected, DefaultIfEmpty falls back to the selected at-bat's own half, and
        // nulls are filtered out.
        var selInnings = selInningHalves?.Where(h => h.IsSelected).Select(h => h.Model).DefaultIfEmpty(selAtBat?.InningHalf).Where(h => h != null).ToArray();

        await OnRefreshGame();

        if (selAtBat == null) return;

        var innings = StateProvider.SelectedInningHalves.GetCurrentOrDefault();
        if (innings == null) return;

        // Halves are matched by ToString text, so instances created by a reload still match.
        // LastOrDefault walks the whole sequence, so Do updates IsSelected on every half, and the
        // last selected half is kept.
        var lastSel = innings
            .Do(h => h.IsSelected = selInnings!.Any(sh => sh.ToString() == h.Model.ToString()))
            .Where(h => h.IsSelected)
            .LastOrDefault();

        // Sending the half rebuilds the at-bat list first, so the restore below searches the new
        // list.
        StateProvider.SelectedInningHalf.Send(lastSel);
        RestoreSelectedAtBat(selAtBat);
    }

    protected void RestoreSelectedAtBat(AtBat? oldAtBat)
    {
        if (oldAtBat == null) return;

        // The at-bat is matched by its half's text and DisplayIndex; if nothing matches, the
        // selection made by the rebuild stays.
        var selectedAtBat = StateProvider.SelectedAtBats.GetCurrentOrDefault()?.FirstOrDefault(a => a.Model.InningHalf.ToString() == oldAtBat.InningHalf.ToString() && a.Model.DisplayIndex == oldAtBat.DisplayIndex);
        if (selectedAtBat != null)
            StateProvider.SelectedAtBat.Send(selectedAtBat);
    }

    /// <summary>
    /// Reload hook for subclasses; by default nothing is reloaded and only the selection logic
    /// runs.
    /// </summary>
    protected virtual Task OnRefreshGame() => Task.CompletedTask;

    /// <summary>
    /// Clears every flag, then marks only the first entry; with an empty sequence, null is sent as
    /// the selection.
    /// </summary>
    protected void SelectDefaultAtBat(IEnumerable<ISelectableModel<AtBat>> atBats)
    {
        foreach (var ab in atBats)
        {
            ab.IsSelected = false;
        }

        var first = atBats.FirstOrDefault();
        if (first != null) first.IsSelected = true;

        StateProvider.SelectedAtBat.Send(first);
    }

    void OnQuickSelectPlayerAtBatFilterTypeChanged(GamePlayer? selectedPlayer, AtBat? selectedAtBat, QuickSelectFilterType filterType)
    {
        // Both a player and an at-bat are required; otherwise the current list is kept.
        if (selectedAtBat == null || selectedPlayer == null) return;

        ISelectableModel<AtBat>? selectedAtBatVm = null;

        _gameSelectedAtBats.Clear();

        var atBats = selectedPlayer.AtBatsByFilterType(filterType);
        foreach (var atBat in atBats)
        {
            var atBatViewModel = new SelectableModel<AtBat>(atBat, false);
            // The cast forces a reference comparison, so only the exact at-bat instance that was
            // passed in gets selected; without a match, null is sent as the selection.
            if ((object)atBat == selectedAtBat)
            {
                atBatViewModel.IsSelected = true;
                selectedAtBatVm = atBatViewModel;
            }
            _gameSelectedAtBats.Add(atBatViewModel);
        }

        StateProvider.SelectedAtBats.Send(_gameSelectedAtBats);
        StateProvider.SelectedAtBat.Send(selectedAtBatVm);
        // Unlike an inning-half rebuild, this marks the list as filtered.
        StateProvider.IsFilterActive.Send(true);

        // Collapsing through the property also sends false to the QuickSelect.IsExpanded channel.
        IsQuickSelectExpanded = false;
    }
}
