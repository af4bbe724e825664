/*
 * Drives a practice-session browser. Sessions for the chosen data source are loaded once into a
 * private list and passed through a filter view to four grids: sim game, batting practice,
 * bullpen, and training workouts, where each workout is split into one row per group. League,
 * season, team and player lists are built from the loaded sessions and cascade, so each choice
 * reloads the next list. Search suggestions and a label filter narrow the same view. Opening a
 * session loads it in full, sets Model, and sends it to the practice state; the Model subscription
 * then builds the matching screen. A signed-out user resets everything, while a signed-in user
 * with access to the configured sport triggers the initial load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using Pelberia.Common.Collections;
using Pelberia.Common.Services;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.Practice;

public partial class PracticeViewModel : AsyncViewModelBase<Model.Practice.PracticeSession>, IPracticeViewModel, IRootViewModel, IRoutableViewModel
{
    public static TimeSpan SearchDelay { get; } = TimeSpan.FromSeconds(0.5);

    /// <summary>
    /// SearchTeamsAndPlayers and SearchLabels both return nothing for shorter terms. For example,
    /// "ab" never reaches the search helper, while "abc" does.
    /// </summary>
    public static int MinSearchTermLength { get; } = 3;

    /// <summary>
    /// Caps passed to the search helper on each team and player suggestion: at most 10 players and
    /// 5 teams.
    /// </summary>
    const int NumberOfPlayersToReturn = 10;

    const int NumberOfTeamsToReturn = 5;

    readonly IDataService _dataService;

    readonly ILocalizationService _localizationService;

    readonly IConfigurationProvider _configurationProvider;

    /// <summary>
    /// Every loaded session row for the current data source. The grids never see this list
    /// directly; they receive filtered views derived from it, and the League, Season, Team and
    /// Player lists are also computed from it.
    /// </summary>
    readonly LoadableCollectionEx<SelectablePracticeSessionViewModel> _sessions = new LoadableCollectionEx<SelectablePracticeSessionViewModel>()
    {
        PreserveSelectionType = PreserveSelectionType.SetAfterLoad
    };

    readonly IPracticeGameStateProvider _stateProvider;

    readonly IPracticeSessionSearchHelper _searchHelper;

    readonly ISingleGameTelemetry _singleGameTelemetry;

    /// <summary>
    /// Stays null until the first data source is selected, so that first selection is recorded but
    /// not reported as a change.
    /// </summary>
    DataSourceType? _lastTrackedDataSource;

    public SimGameGridViewModel SimGame { get; }

    public BattingPracticeGridViewModel BattingPractice { get; }

    public BullpenGridViewModel Bullpen { get; }

    public TrainingWorkoutGridViewModel TrainingWorkout { get; }

    public IReactiveCommand RefreshCommand { get; }

    public IReactiveCommand ResetAllCommand { get; }

    public IReactiveCommand ClearSearchCommand { get; }

    public IReactiveCommand ClearSessionFiltersCommand { get; }

    public IReactiveCommand ViewSessionCommand { get; }

    public ReactiveCommandBase<PracticeSessionSearchItem, Unit> SelectSearchItemCommand { get; }

    public ReactiveCommandBase<string, Unit> SelectLabelCommand { get; }

    public IReactiveCommand RemoveLabelCommand { get; }

    [Reactive]
    public partial User CurrentUser { get; private set; }

    public ILoadableCollectionEx<NamedModel<DataSourceType>> DataSources { get; } = new LoadableCollectionEx<NamedModel<DataSourceType>>()
    {
        PreserveSelectionType = PreserveSelectionType.SetAfterLoad
    };

    public ILoadableCollectionEx<League> Leagues { get; } = new LoadableCollectionEx<League>()
    {
        PreserveSelectionType = PreserveSelectionType.ResetAndSetAfterLoad
    };

    public ILoadableCollectionEx<Season> Seasons { get; } = new LoadableCollectionEx<Season>()
    {
        PreserveSelectionType = PreserveSelectionType.ResetAndSetAfterLoad
    };

    public ILoadableCollectionEx<Team> Teams { get; } = new LoadableCollectionEx<Team>()
    {
        PreserveSelectionType = PreserveSelectionType.ResetAndSetAfterLoad
    };

    public ILoadableCollectionEx<Player> Players { get; } = new LoadableCollectionEx<Player>()
    {
        PreserveSelectionType = PreserveSelectionType.ResetAndSetAfterLoad
    };

    [Reactive]
    public partial string SearchTerm { get; set; }

    [Reactive]
    public partial string LabelsSearchTerm { get; set; }

    [Reactive]
    public partial PracticeSessionSearchItem SelectedSearchResult { get; set; }

    [Reactive]
    public partial string SelectedLabel { get; set; }

    /// <summary>
    /// Starts true. OnRefreshSessionsAsync does nothing while it is false, and OnViewSessionAsync
    /// sets it to false when a session is opened.
    /// </summary>
    [Reactive]
    public partial bool IsSessionPickerOpen { get; set; } = true;

    /// <summary>
    /// The one row selected across all four grids. ManageSelections keeps it in step with the
    /// grids, and ViewSessionCommand's enablement reads it.
    /// </summary>
    [Reactive]
    public partial SelectablePracticeSessionViewModel SelectedPracticeSession { get; set; }

    /// <summary>
    /// The screen of the open session: a sim game, batting practice or bullpen view model, made
    /// when the session is opened, which takes the session the practice state sends.
    /// </summary>
    [Reactive]
    public partial object SelectedViewModel { get; private set; }

    string IRoutableViewModel.UrlPathSegment => null;

    IScreen IRoutableViewModel.HostScreen => null;

    public bool IsFullScreen => false;

    public void OnNavigateTo(IRootViewModel nextViewModel)
    {
    }

    public void OnNavigateFrom(IRootViewModel previousViewModel)
    {
    }

    /// <summary>
    /// Only the field initializers run here; no command, grid or subscription is created.
    /// </summary>
    PracticeViewModel()
    {
    }

    public PracticeViewModel(IDataService dataService,
        ILocalizationService localizationService,
        IPracticeGameStateProvider stateProvider,
        IApplicationStateProvider appState,
        INotificationService notificationService,
        INavigationStateProvider navigationStateProvider,
        ILocalizationStateProvider localizationStateProvider,
        IConfigurationProvider configurationProvider,
        IPracticeSessionSearchHelper searchHelper,
        ISingleGameTelemetry singleGameTelemetry,
        Func<SimGameViewModel> simGameSession,
        Func<BattingPracticeViewModel> battingPracticeSession,
        Func<BullpenViewModel> bullpenSession)
    {
        // The guards run before any field is assigned, so a null argument among these stops
        // construction before any wiring is done.
        ArgumentNullException.ThrowIfNull(stateProvider);
        ArgumentNullException.ThrowIfNull(appState);
        ArgumentNullException.ThrowIfNull(dataService);
        ArgumentNullException.ThrowIfNull(localizationService);
        ArgumentNullException.ThrowIfNull(configurationProvider);
        ArgumentNullException.ThrowIfNull(searchHelper);
        ArgumentNullException.ThrowIfNull(singleGameTelemetry);

        _dataService = dataService;
        _localizationService = localizationService;
        _stateProvider = stateProvider;
        _configurationProvider = configurationProvider;
        _searchHelper = searchHelper;
        _singleGameTelemetry = singleGameTelemetry;

        // Reloading on culture change rebuilds the data source names, because LoadDataSources
        // localizes each name as it creates it.
        localizationStateProvider.CurrentCultureChanged.Listen(this, () => DataSources.Load())
            .DisposeWith(this);

        // Applies IsSessionVisible, which checks the filters and label, to every session. The four
        // grids further split this view by practice type. IsSessionVisible reads the selections
        // each time it runs, which is why _sessions.Reset() is called wherever a filter changes.
        var sessionsView = _sessions
            .CreateDerivedCollection(vm => vm, IsSessionVisible);

        sessionsView.DisposeWith(this);

        // The comparer reads SimGame's sort field and order each time it compares rather than
        // capturing them once. The other grids below are wired the same way with their own sort
        // settings.
        SimGame = new SimGameGridViewModel(sessionsView
            .CreateDerivedCollection(vm => vm,
                                     vm => vm.Model.PracticeType == PracticeSessionType.SimGame,
                                     (vm1, vm2) => ComparePracticeSessions(vm1, vm2, SimGame.SortField, SimGame.SortOrder)),
            stateProvider);

        BattingPractice = new BattingPracticeGridViewModel(sessionsView
            .CreateDerivedCollection(vm => vm,
                                     vm => vm.Model.PracticeType == PracticeSessionType.BattingPractice,
                                     (vm1, vm2) => ComparePracticeSessions(vm1, vm2, BattingPractice.SortField, BattingPractice.SortOrder)),
            stateProvider);

        Bullpen = new BullpenGridViewModel(sessionsView
            .CreateDerivedCollection(vm => vm,
                                     vm => vm.Model.PracticeType == PracticeSessionType.Bullpen,
                                     (vm1, vm2) => ComparePracticeSessions(vm1, vm2, Bullpen.SortField, Bullpen.SortOrder)),
            stateProvider);

        // Each training workout becomes one new row per group. For example, a workout with three
        // groups yields three rows carrying the same model and different group ids. The player
        // filter here matches by full name on the row instead of through IsSessionVisible's player
        // check. Because the rows are rebuilt on every enumeration, RestoreSelectedPracticeSession
        // matches rows by model and GroupId rather than by reference.
        var trainingSessions = sessionsView
            .Where(vm => vm.Model.PracticeType == PracticeSessionType.TrainingWorkout)
            .SelectMany(vm => vm.Model.Groups, (vm, group) => (vm, group))
            .Select(tuple => new SelectablePracticeSessionViewModel(tuple.vm.Model, false, tuple.group.Id.Id))
            .Where(vm => Players.Selected is null || vm.Players.Contains(Players.Selected.FullName));

        // trainingSessions is a plain LINQ query, so sessionsView.Changed is passed as an extra
        // trigger that tells this collection when to recompute.
        TrainingWorkout = new TrainingWorkoutGridViewModel(trainingSessions
            .CreateDerivedCollection(vm => vm,
                                     filter: null,
                                     (vm1, vm2) => ComparePracticeSessions(vm1, vm2, TrainingWorkout.SortField, TrainingWorkout.SortOrder),
                                     additionalChangesTrigger: sessionsView.Changed),
            notificationService,
            _dataService,
            stateProvider,
            navigationStateProvider);

        SimGame.DisposeWith(this);
        BattingPractice.DisposeWith(this);
        Bullpen.DisposeWith(this);
        TrainingWorkout.DisposeWith(this);

        // One session screen at a time: they share the practice state, so the screen of the
        // previous session is disposed before the opened session's screen takes the state's game.
        this.WhenAnyValue(vm => vm.Model)
            .Subscribe(session =>
            {
                (SelectedViewModel as IDisposable)?.Dispose();
                SelectedViewModel = session?.PracticeType switch
                {
                    PracticeSessionType.SimGame => simGameSession(),
                    PracticeSessionType.BattingPractice => battingPracticeSession(),
                    PracticeSessionType.Bullpen => bullpenSession(),
                    _ => null
                };
            })
            .DisposeWith(this);

        // True when any of the four cascading filters has a selection. It enables
        // ClearSessionFiltersCommand and is one of the inputs to ResetAllCommand.
        var isQueryValidObservable = this.WhenAnyValue(vm => vm.Leagues.HasSelection,
                                                       vm => vm.Seasons.HasSelection,
                                                       vm => vm.Teams.HasSelection,
                                                       vm => vm.Players.HasSelection)
                                         .Select(values => values.Item1 || values.Item2 || values.Item3 || values.Item4);

        // True for any non-null term, including an empty string, whereas the label checks below
        // use IsNullOrWhiteSpace.
        var searchTermObservable = this.WhenAnyValue(vm => vm.SearchTerm).Select(x => x != null);

        var selectedLabelObservable = this.WhenAnyValue(vm => vm.SelectedLabel).Select(x => !string.IsNullOrWhiteSpace(x));

        var labelsSearchTermObservable = this.WhenAnyValue(vm => vm.LabelsSearchTerm).Select(x => !string.IsNullOrWhiteSpace(x));

        RefreshCommand = ReactiveCommand.CreateFromTask(OnRefreshSessionsAsync);

        // Reset is enabled when any cascading filter, a non-null search term, a label, or a
        // selected data source other than ProSportData is present.
        ResetAllCommand = ReactiveCommand.Create(OnResetAll,
                                                 Observable.CombineLatest(isQueryValidObservable,
                                                                          searchTermObservable,
                                                                          selectedLabelObservable,
                                                                          this.WhenAnyValue(vm => vm.DataSources.Selected).Select(v => v is not null &&
                                                                                                                                       v.Model != DataSourceType.ProSportData))
                                                                   .Select(tuple => tuple[0] || tuple[1] || tuple[2] || tuple[3]));

        ClearSearchCommand = ReactiveCommand.Create(OnClearSearch,
                                                    Observable.CombineLatest(searchTermObservable, labelsSearchTermObservable)
                                                              .Select(tuple => tuple[0] || tuple[1]));

        ClearSessionFiltersCommand = ReactiveCommand.Create(OnClearSessionFilters, isQueryValidObservable);

        // The session comes in as the command parameter. Enablement excludes training workouts,
        // which map to no screen in the Model switch above.
        ViewSessionCommand = ReactiveCommand.CreateFromTask<PracticeSession>(session => OnViewSessionAsync(session),
                                                                             this.WhenAnyValue(vm => vm.SelectedPracticeSession)
                                                                                 .Select(s => s is not null &&
                                                                                              s.Model.PracticeType != PracticeSessionType.TrainingWorkout));

        SelectSearchItemCommand = ReactiveCommand.Create<PracticeSessionSearchItem>(OnSelectSearchItem);

        SelectLabelCommand = ReactiveCommand.Create<string>(OnSelectLabel);

        RemoveLabelCommand = ReactiveCommand.Create(OnRemoveLabel);

        // Skip(1) drops the value emitted at subscription time. A selection in one grid then
        // clears the other three, so only one grid holds a selection at a time.
        this.WhenAnyValue(vm => vm.SimGame.SelectedPracticeSession)
            .Skip(1)
            .Subscribe(vm => ManageSelections(vm, InnerViewModels.Except([SimGame])))
            .DisposeWith(this);

        this.WhenAnyValue(vm => vm.BattingPractice.SelectedPracticeSession)
            .Skip(1)
            .Subscribe(vm => ManageSelections(vm, InnerViewModels.Except([BattingPractice])))
            .DisposeWith(this);

        this.WhenAnyValue(vm => vm.Bullpen.SelectedPracticeSession)
            .Skip(1)
            .Subscribe(vm => ManageSelections(vm, InnerViewModels.Except([Bullpen])))
            .DisposeWith(this);

        this.WhenAnyValue(vm => vm.TrainingWorkout.SelectedPracticeSession)
            .Skip(1)
            .Subscribe(vm => ManageSelections(vm, InnerViewModels.Except([TrainingWorkout])))
            .DisposeWith(this);

        // The loader reads CurrentUser to decide which sources to offer.
        DataSources.InitLoad(_ => LoadDataSources());

        // After every load, ProSportData is selected again through FirstOrFirstOrDefault.
        DataSources.Loaded
            .Subscribe(_ => DataSources.Selected = DataSources.FirstOrFirstOrDefault(ds => ds.Model == DataSourceType.ProSportData))
            .DisposeWith(this);

        // TrackDataSourceChanged and the refresh below both subscribe to the same SelectedChanged
        // stream.
        DataSources.SelectedChanged
            .Subscribe(selected => TrackDataSourceChanged(selected))
            .DisposeWith(this);

        // The session loader filters by the selected source, so changing the source must reload
        // the sessions.
        DataSources.SelectedChanged
            .SubscribeAsync(OnRefreshSessionsAsync)
            .DisposeWith(this);

        // Leagues are derived from the loaded sessions, so their load is tied to _sessions.Loaded.
        // Each list below is tied to its parent's selection: seasons are ordered newest year
        // first, while teams and players are ordered by name.
        Leagues.InitLoad(_ => LoadLeagues(), transformFunc: v => v.OrderBy(l => l.Name));

        Leagues.LoadWhen(_sessions.Loaded);

        Seasons.InitLoad(LoadSeasons, transformFunc: v => v.OrderByDescending(s => s.Year));

        Seasons.LoadWhen(Leagues.SelectedChanged);

        Teams.InitLoad(LoadTeams, transformFunc: v => v.OrderBy(t => t.Name));

        Teams.LoadWhen(Seasons.SelectedChanged);

        Players.InitLoad(LoadPlayers, transformFunc: v => v.OrderBy(p => p.FullName));

        Players.LoadWhen(Teams.SelectedChanged);

        // Skip(1) ignores the initial emission. Any later filter change resets _sessions so that
        // sessionsView re-applies IsSessionVisible.
        this.WhenAnyValue(vm => vm.Players.Selected, vm => vm.Teams.Selected, vm => vm.Seasons.Selected, vm => vm.Leagues.Selected)
            .Skip(1)
            .Subscribe(_ => _sessions.Reset())
            .DisposeWith(this);

        // Runs from OnInitializeAsync and OnRefreshSessionsAsync.
        _sessions.InitLoad(LoadPracticeSessionsWithDetails);

        // Starts with the current user, drops repeats, and assigns CurrentUser on the UI thread.
        // Only a null user, meaning signed out, reaches the subscriber, which clears filters,
        // search, selection and the open session.
        appState.Changed.Select(x => x.New.User)
                        .StartWith(appState.Current.User)
                        .DistinctUntilChanged()
                        .ObserveOnUI()
                        .Do(user => CurrentUser = user)
                        .Where(user => user is null)
                        .Subscribe(a =>
                                   {
                                       OnResetAll();

                                       SelectedPracticeSession = null;
                                       CurrentUser = null;
                                       Model = null;
                                   })
                        .DisposeWith(this);

        // Skip(1) drops the initial null emission. The initial load then runs only for a signed-in
        // user.
        this.WhenAnyValue(vm => vm.CurrentUser)
            .Skip(1)
            .WhereNotNull()
            .SubscribeAsync(async user =>
                            {
                                // A user whose access does not match the configured sport matches
                                // no case, so nothing loads. For example, a user with softball
                                // access only, while IsBaseball is true, gets no load.
                                switch (_configurationProvider.IsBaseball)
                                {
                                    case true when user.IsExternalWithBaseballAccess():
                                    case false when user.IsExternalWithSoftballAccess():
                                        await OnInitializeAsync();
                                        break;
                                }
                            })
            .DisposeWith(this);

        this.WhenAnyValue(vm => vm.SelectedSearchResult)
            .Skip(1)
            .Where(r => r is not null && !r.NoResult)
            .Subscribe(FilterBySelectedSearchResult)
            .DisposeWith(this);

        // Subscribed with includeLatest: false. The flags are set before opening so that the
        // layout change caused by the open is not tracked. If opening fails they are reset and the
        // exception rethrown; on success they are left set here.
        _stateProvider.OpenAndPlayVideos
            .AsObservable(this, includeLatest: false)
            .SubscribeAsync(async model =>
            {
                _stateProvider.IsOpeningVideoFromSessionList = true;
                VideoPlayerTelemetryBridge.SuppressLayoutChangeTelemetry = true;
                VideoPlayerTelemetryBridge.SuppressNextLayoutChangeTelemetryCount = 1;

                try
                {
                    await OnViewSessionAsync(model, openVideo: true);
                    // Model holds the full session that OnViewSessionAsync just loaded, not the
                    // list item passed in.
                    _stateProvider.PlayVideos.Send(Model);
                }
                catch
                {
                    _stateProvider.IsOpeningVideoFromSessionList = false;
                    VideoPlayerTelemetryBridge.SuppressLayoutChangeTelemetry = false;
                    VideoPlayerTelemetryBridge.SuppressNextLayoutChangeTelemetryCount = 0;
                    throw;
                }
            })
            .DisposeWith(this);

        // Clearing Model makes the Model subscription dispose the current screen and set
        // SelectedViewModel to null.
        _stateProvider.ClearGameContext
            .Listen(this, () => Model = null)
            .DisposeWith(this);

        // Only track when the user returns to the session list (IsSessionPickerOpen becomes true)
        this.WhenAnyValue(vm => vm.IsSessionPickerOpen)
            .Skip(1)
            .Where(isOpen => isOpen)
            .Select(_ => Model)
            .Where(session => session is not null)
            .Subscribe(TrackSessionExited)
            .DisposeWith(this);
    }

    /// <summary>
    /// Data sources load first because LoadPracticeSessionsWithDetails reads
    /// DataSources.Selected.Model.
    /// </summary>
    protected override async Task OnInitializeAsync(CancellationToken cancellation = default)
    {
        await DataSources.Load(cancellation);

        await _sessions.Load(cancellation);
    }

    /// <summary>
    /// Every active filter must match, and the first mismatch rejects the session. A team matches
    /// either the home side or the away side, and the away side may be null. For example, with team
    /// X selected, a session with home Y and away X is visible. Labels must match SelectedLabel
    /// exactly by name.
    /// </summary>
    bool IsSessionVisible(SelectablePracticeSessionViewModel vm)
    {
        var session = vm.Model;

        if (Players.HasSelection && !session.Players.Any(p => Players.Selected.Equals(p))) return false;

        if (Teams.HasSelection && !Teams.Selected.Equals(session.HomeTeam.Team) &&
                                  !Teams.Selected.Equals(session.AwayTeam?.Team))
        {
            return false;
        }

        if (Seasons.HasSelection && !Seasons.Selected.Equals(session.Season)) return false;

        if (Leagues.HasSelection && !Leagues.Selected.Equals(session.Season.League)) return false;

        if (!string.IsNullOrWhiteSpace(SelectedLabel) && !session.Labels.Any(l => l.Name == SelectedLabel)) return false;

        return true;
    }

    /// <summary>
    /// ProSportData is always offered. BaseballReference is added only when the current user has
    /// shared access.
    /// </summary>
    Task<IEnumerable<NamedModel<DataSourceType>>> LoadDataSources()
    {
        var dataSources = new List<DataSourceType> { DataSourceType.ProSportData };

        if (CurrentUser.HasSharedAccess())
        {
            dataSources.Add(DataSourceType.BaseballReference);
        }

        return Task.FromResult(dataSources.Select(v => new NamedModel<DataSourceType>(v, _localizationService.Localize(v))));
    }

    /// <summary>
    /// Sessions with SourceInfo set contribute leagues only when BaseballReference is selected.
    /// Duplicate leagues are removed through League equality.
    /// </summary>
    Task<IEnumerable<League>> LoadLeagues()
    {
        return Task.FromResult(_sessions
            .Where(s => DataSources.Selected.Model == DataSourceType.BaseballReference || s.Model.SourceInfo == null)
            .Select(g => g.Model.Season.League)
            .Distinct());
    }

    /// <summary>
    /// Returns an empty list until a league is selected, so clearing the league also empties
    /// seasons.
    /// </summary>
    Task<IEnumerable<Season>> LoadSeasons(CancellationToken token = default)
    {
        if (!Leagues.HasSelection) return Task.FromResult(Enumerable.Empty<Season>());

        return Task.FromResult(_sessions.Select(g => g.Model.Season)
                                     .Where(s => s.League.Equals(Leagues.Selected))
                                     .Distinct());
    }

    /// <summary>
    /// Requires both a league and a season. Null team entries, such as a missing away side, are
    /// skipped before Distinct.
    /// </summary>
    Task<IEnumerable<Team>> LoadTeams(CancellationToken token = default)
    {
        if (!Leagues.HasSelection || !Seasons.HasSelection) return Task.FromResult(Enumerable.Empty<Team>());

        return Task.FromResult(_sessions.Where(s => s.Model.Season.Equals(Seasons.Selected) &&
                                                    s.Model.Season.League.Equals(Leagues.Selected))
                                     .SelectMany(g => g.Model.Teams)
                                     .Where(t => t != null)
                                     .Select(t => t.Team)
                                     .Distinct());
    }

    /// <summary>
    /// Players come only from sessions in the selected season and league in which the selected team
    /// took part.
    /// </summary>
    Task<IEnumerable<Player>> LoadPlayers(CancellationToken token = default)
    {
        if (!Leagues.HasSelection || !Seasons.HasSelection || !Teams.HasSelection)
        {
            return Task.FromResult(Enumerable.Empty<Player>());
        }

        return Task.FromResult(_sessions.Where(s => s.Model.Season.Equals(Seasons.Selected) &&
                                                    s.Model.Season.League.Equals(Leagues.Selected) &&
                                                    s.Model.Teams.Any(t => Teams.Selected.Equals(t?.Team)))
                                     .SelectMany(g => g.Model.Players)
                                     .Distinct());
    }

    /// <summary>
    /// The helper is initialized with the same filtered array that becomes the rows, so suggestions
    /// only point at sessions in the list. A failure after cancellation returns no rows; any other
    /// exception propagates.
    /// </summary>
    async Task<IEnumerable<SelectablePracticeSessionViewModel>> LoadPracticeSessionsWithDetails(CancellationToken cancellation)
    {
        using var busy = MakeBusy(BusyIndicator.PleaseWait);

        try
        {
            var sessions = (await _dataService.PracticeSessions
                                     .LoadPracticeSessionsWithDetails(_configurationProvider.IsBaseball, true, true, cancellation)
                             ).ToArray()
                              .Where(s => DataSources.Selected.Model == DataSourceType.BaseballReference || s.SourceInfo == null)
                              .ToArray();

            _searchHelper.Initialize(sessions);

            return sessions.Select(x => new SelectablePracticeSessionViewModel(x)).ToArray();
        }
        catch (Exception) when (cancellation.IsCancellationRequested)
        {
            return Enumerable.Empty<SelectablePracticeSessionViewModel>();
        }
    }

    /// <summary>
    /// Clears filters and search first, then reselects ProSportData, which triggers a refresh
    /// through SelectedChanged if the source actually changes, and finally resets _sessions.
    /// </summary>
    void OnResetAll()
    {
        OnClearSessionFilters();

        OnClearSearch();

        DataSources.Selected = DataSources.FirstOrFirstOrDefault(ds => ds.Model == DataSourceType.ProSportData);

        _sessions.Reset();
    }

    void OnClearSessionFilters()
    {
        Players.Selected = null;
        Teams.Selected = null;
        Seasons.Selected = null;
        Leagues.Selected = null;
    }

    /// <summary>
    /// Closes the picker, then clears Model so the previous screen is disposed before the load.
    /// Setting Model afterwards builds the new screen, and only then is the session sent to the
    /// practice state, so the new screen receives it. The full load is called with a default token
    /// and cannot be cancelled.
    /// </summary>
    async Task OnViewSessionAsync(PracticeSession model, bool openVideo = false)
    {
        IsSessionPickerOpen = false;

        using var _ = MakeBusy(BusyIndicator.PleaseWait);

        Model = null;

        var session = await _dataService.PracticeSessions.LoadFullPracticeSession(model.Id.Id, default);

        Model = session;

        _stateProvider.Game.Send(session);

        TrackSessionViewed(session, openVideo);
    }

    /// <summary>
    /// Any filter left empty falls back to the session's own data. For example, with no league
    /// selected, the league comes from session.Season.League.
    /// </summary>
    void TrackSessionViewed(PracticeSession session, bool openVideo)
    {
        var dataSource = DataSources.Selected?.Model ?? DataSourceType.ProSportData;
        var league = Leagues.Selected ?? session.Season?.League;
        var season = Seasons.Selected ?? session.Season;
        var selectedTeam = Teams.Selected ?? session.HomeTeam?.Team;

        _singleGameTelemetry.TrackPracticeSessionSelected(new PracticeSessionSelectionTelemetryContext
        {
            DataSourceType = dataSource,
            League = league,
            Season = season,
            SelectedTeam = selectedTeam,
            Session = session,
            CurrentUser = CurrentUser,
            OpenVideo = openVideo
        });
    }

    void TrackSessionExited(PracticeSession session)
    {
        GameTelemetryHelper.Track(
            _singleGameTelemetry,
            session,
            "sessionExited",
            $"User returned to practice sessions list",
            UserActionTelemetryFormatters.FormatPracticeSessionType(session.PracticeType));
    }

    /// <summary>
    /// The first non-null selection is only recorded. A later, different value is reported, such as
    /// ProSportData followed by BaseballReference; reselecting the same value is not.
    /// </summary>
    void TrackDataSourceChanged(NamedModel<DataSourceType> selected)
    {
        if (selected is null) return;

        if (_lastTrackedDataSource.HasValue && _lastTrackedDataSource.Value != selected.Model)
        {
            GameTelemetryHelper.TrackDataSourceChanged(_singleGameTelemetry, "SinglePractice", selected.Model);
        }

        _lastTrackedDataSource = selected.Model;
    }

    void OnClearSearch()
    {
        SearchTerm = null;
        LabelsSearchTerm = null;
        SelectedSearchResult = null;
        SelectedLabel = null;
    }

    /// <summary>
    /// A null sender means a grid lost its selection. The shared selection is cleared only when no
    /// loaded row still reports IsSelected.
    /// </summary>
    void ManageSelections(SelectablePracticeSessionViewModel sender, IEnumerable<GridViewModelBase> viewModelsToClearSelected)
    {
        if (sender is null)
        {
            if (SelectedPracticeSession is not null && !_sessions.Any(s => s.IsSelected))
            {
                SelectedPracticeSession = null;
            }

            return;
        }

        // Clearing the other grids re-enters this method through their subscriptions with a null
        // sender; SelectedPracticeSession is assigned only after these calls.
        foreach (var gvm in viewModelsToClearSelected)
        {
            gvm.SelectedPracticeSession = null;
        }

        if (SelectedPracticeSession?.Model.Id != sender.Model.Id)
        {
            // Track only when the user selects a different session, not on re-select of the same one
            TrackPracticeSessionListSelected(sender.Model);
        }

        SelectedPracticeSession = sender;
    }

    void TrackPracticeSessionListSelected(PracticeSession session)
    {
        var dataSource = DataSources.Selected?.Model ?? DataSourceType.ProSportData;
        var league = Leagues.Selected ?? session.Season?.League;
        var season = Seasons.Selected ?? session.Season;
        var selectedTeam = Teams.Selected ?? session.HomeTeam?.Team;

        GameTelemetryHelper.TrackPracticeSessionListSelected(
            _singleGameTelemetry,
            session,
            dataSource,
            league,
            season,
            selectedTeam);
    }

    /// <summary>
    /// Whitespace or short terms return an empty result without calling the search helper.
    /// </summary>
    public IEnumerable<object> SearchTeamsAndPlayers(string searchTerm)
    {
        if (string.IsNullOrWhiteSpace(searchTerm) || searchTerm.Length < MinSearchTermLength)
        {
            return [];
        }

        return SearchTeamsAndPlayersInternal(searchTerm);
    }

    /// <summary>
    /// Uses the same length gate as SearchTeamsAndPlayers.
    /// </summary>
    public IEnumerable<object> SearchLabels(string searchTerm)
    {
        if (string.IsNullOrWhiteSpace(searchTerm) || searchTerm.Length < MinSearchTermLength)
        {
            return [];
        }

        return SearchLabelsInternal(searchTerm);
    }

    /// <summary>
    /// The scope ids are nested. A season id is passed only when a league is also selected, and a
    /// team id only when a season is too. For example, a league and team selected without a season
    /// pass only the league id. No results or an exception both yield a single default item, which
    /// OnSelectSearchItem ignores if it is flagged NoResult.
    /// </summary>
    IEnumerable<PracticeSessionSearchItem> SearchTeamsAndPlayersInternal(string searchTerm)
    {
        if (string.IsNullOrWhiteSpace(searchTerm))
        {
            return [];
        }

        string leagueId = null, seasonId = null, teamId = null;

        if (Leagues.HasSelection)
        {
            leagueId = Leagues.Selected.Id.Id;

            if (Seasons.HasSelection)
            {
                seasonId = Seasons.Selected.Id.Id;

                if (Teams.HasSelection)
                {
                    teamId = Teams.Selected.Id.Id;
                }
            }
        }

        try
        {
            var searchResults = SuggestTeamsAndPlayers(leagueId, seasonId, teamId, searchTerm)
                               .ToArray();

            return searchResults.Any() ?
                       searchResults :
                       [new PracticeSessionSearchItem()];
        }
        catch (Exception)
        {
            return
            [
                new PracticeSessionSearchItem()
            ];
        }
    }

    /// <summary>
    /// Duplicate labels are removed. An empty result or an exception returns the single
    /// Master.NoResultsFound entry, which OnSelectLabel refuses to apply.
    /// </summary>
    string[] SearchLabelsInternal(string searchTerm)
    {
        if (string.IsNullOrWhiteSpace(searchTerm))
        {
            return [Master.NoResultsFound];
        }

        string leagueId = null, seasonId = null, teamId = null;

        if (Leagues.HasSelection)
        {
            leagueId = Leagues.Selected.Id.Id;

            if (Seasons.HasSelection)
            {
                seasonId = Seasons.Selected.Id.Id;

                if (Teams.HasSelection)
                {
                    teamId = Teams.Selected.Id.Id;
                }
            }
        }

        try
        {
            var searchResults = SuggestLabels(leagueId, seasonId, teamId, searchTerm)
                               .Distinct()
                               .ToArray();

            return searchResults.IsEmpty() ?
                       [Master.NoResultsFound] :
                       searchResults;
        }
        catch (Exception)
        {
            return [Master.NoResultsFound];
        }
    }

    IEnumerable<PracticeSessionSearchItem> SuggestTeamsAndPlayers(string leagueId,
                                                                  string seasonId,
                                                                  string teamId,
                                                                  string searchTerm)
    {
        // A null practice type searches across all session types.
        return _searchHelper.SuggestTeamsAndPlayers(practiceType: null,
                                                                    leagueId,
                                                                    seasonId,
                                                                    teamId,
                                                                    searchTerm,
                                                                    numberOfPlayersToReturn: NumberOfPlayersToReturn,
                                                                    numberOfTeamsToReturn: NumberOfTeamsToReturn);
    }

    IEnumerable<string> SuggestLabels(string leagueId, string seasonId, string teamId, string searchTerm)
    {
        return _searchHelper.SuggestLabels(practiceType: null, leagueId, seasonId, teamId, searchTerm);
    }

    /// <summary>
    /// League, season and team are filled only where empty, so an existing selection is kept, while
    /// a player from the item always replaces the current one. Each assignment drives the cascade
    /// and the _sessions reset. Setting SelectedSearchResult back to null lets the same item fire
    /// again when it is chosen next time.
    /// </summary>
    void FilterBySelectedSearchResult(PracticeSessionSearchItem searchItem)
    {
        if (Leagues.Selected is null)
        {
            Leagues.Selected = searchItem.League;
        }

        if (Seasons.Selected is null)
        {
            Seasons.Selected = searchItem.Season;
        }

        if (Teams.Selected is null)
        {
            Teams.Selected = searchItem.Team;
        }

        if (searchItem.Player is not null)
        {
            Players.Selected = searchItem.Player;
        }

        SelectedSearchResult = null;
    }

    /// <summary>
    /// The chosen field decides the order first. Date has no case here, so it leaves compare at 0.
    /// A non-zero result is negated for descending order. For example, away runs of 3 and 5 give a
    /// negative result ascending and a positive one descending. Labels order sessions without
    /// labels before those with labels, since false is less than true.
    /// </summary>
    static int ComparePracticeSessions(SelectablePracticeSessionViewModel x,
                                       SelectablePracticeSessionViewModel y,
                                       PracticeSessionSortField sortField,
                                       SortOrder sortOrder)
    {
        var compare = 0;

        switch (sortField)
        {
            case PracticeSessionSortField.AwayTeam:
                compare = string.Compare(x.Model.AwayTeam.Team.Name, y.Model.AwayTeam.Team.Name, StringComparison.Ordinal);
                break;
            case PracticeSessionSortField.HomeTeam:
                compare = string.Compare(x.Model.HomeTeam.Team.Name, y.Model.HomeTeam.Team.Name, StringComparison.Ordinal);
                break;
            case PracticeSessionSortField.Player:
                compare = string.Compare(x.PlayerSummary, y.PlayerSummary, StringComparison.Ordinal);
                break;
            case PracticeSessionSortField.PracticeType:
                compare = x.Model.PracticeType.CompareTo(y.Model.PracticeType);
                break;
            case PracticeSessionSortField.Score:
                compare = x.Model.AwayTeam.RunsCount.CompareTo(y.Model.AwayTeam.RunsCount);
                // Equal away runs fall back to home runs.
                if (compare == 0) compare = x.Model.HomeTeam.RunsCount.CompareTo(y.Model.HomeTeam.RunsCount);
                break;
            case PracticeSessionSortField.DoubleHeader:
                compare = x.Model.DoubleHeader.CompareTo(y.Model.DoubleHeader);
                break;
            case PracticeSessionSortField.Labels:
                compare = x.Labels.Any().CompareTo(y.Labels.Any());
                break;
        }

        if (compare == 0)
        {
            // Ties and Date sorting go to the model's own comparison. sortOrder is passed through
            // only when sorting by Date; otherwise the first order argument is descending.
            compare = x.Model.CompareTo(y.Model,
                                        sortField == PracticeSessionSortField.Date ? sortOrder : SortOrder.Descending,
                                        SortOrder.Ascending,
                                        SortOrder.Descending);
        }
        else if (sortOrder == SortOrder.Descending) compare *= -1;

        return compare;
    }

    /// <summary>
    /// Saves the current season, team, player and selected row, then clears the selection. When a
    /// season was set, one-shot handlers restore it after the next Leagues load and Seasons load,
    /// and from there the team and player. The session reload happens afterwards.
    /// </summary>
    async Task OnRefreshSessionsAsync()
    {
        if (!IsSessionPickerOpen) return;

        var currentSeason = Seasons.Selected;
        var currentTeam = Teams.Selected;
        var currentPlayer = Players.Selected;
        var currentSession = SelectedPracticeSession;

        SelectedPracticeSession = null;

        if (currentSeason != null)
        {
            Leagues.Loaded
                   .Take(1)
                   .Subscribe(_ =>
                              {
                                  // Restores only when nothing is selected yet and the season
                                  // still exists after the reload.
                                  Seasons.Loaded
                                         .Take(1)
                                         .Where(_ => Seasons.Selected == null && Seasons.Contains(currentSeason))
                                         .Subscribe(_ =>
                                                    {
                                                        // The team and player listeners are attached before
                                                        // the season is set, so they are already waiting
                                                        // when that assignment triggers the Teams load.
                                                        if (currentTeam != null)
                                                        {
                                                            Teams.Loaded
                                                                 .Take(1)
                                                                 .Where(_ => Teams.Selected == null && Teams.Contains(currentTeam))
                                                                 .Subscribe(_ => Teams.Selected = currentTeam);
                                                        }

                                                        if (currentPlayer != null)
                                                        {
                                                            Players.Loaded
                                                                   .Take(1)
                                                                   .Where(_ => Players.Selected == null && Players.Contains(currentPlayer))
                                                                   .Subscribe(_ => Players.Selected = currentPlayer);
                                                        }

                                                        Seasons.Selected = currentSeason;
                                                    });
                              });
        }

        // The filter restoration runs inside the Loaded callbacks; only the row restoration waits
        // on this load.
        await _sessions.Load();

        if (currentSession != null)
        {
            RestoreSelectedPracticeSession(currentSession);
        }
    }

    /// <summary>
    /// After a reload the grids hold new row instances, so the row is matched by model equality and
    /// GroupId. The first grid that contains it wins, and its subscription then clears the others
    /// through ManageSelections.
    /// </summary>
    void RestoreSelectedPracticeSession(SelectablePracticeSessionViewModel vm)
    {
        foreach (var gridVm in InnerViewModels)
        {
            var restored = gridVm.Sessions.FirstOrDefault(s => s.Model.Equals(vm.Model) && s.GroupId == vm.GroupId);
            if (restored != null)
            {
                gridVm.SelectedPracticeSession = restored;
                break;
            }
        }
    }

    /// <summary>
    /// The fixed grid order decides which grid is searched first when restoring a selection.
    /// </summary>
    IEnumerable<GridViewModelBase> InnerViewModels
    {
        get
        {
            yield return SimGame;
            yield return BattingPractice;
            yield return Bullpen;
            yield return TrainingWorkout;
        }
    }

    /// <summary>
    /// Items flagged NoResult are ignored so the placeholder cannot drive the filters.
    /// </summary>
    void OnSelectSearchItem(PracticeSessionSearchItem searchItem)
    {
        if (!searchItem.NoResult)
        {
            SelectedSearchResult = searchItem;
        }
    }

    /// <summary>
    /// The NoResultsFound placeholder is ignored. A real label is applied, and _sessions is reset
    /// so the label filter takes effect.
    /// </summary>
    void OnSelectLabel(string label)
    {
        if (!string.IsNullOrWhiteSpace(label) && label != Master.NoResultsFound)
        {
            SelectedLabel = label;
            _sessions.Reset();
        }
    }

    /// <summary>
    /// Clearing the label and resetting _sessions brings back sessions that the label filter had
    /// hidden.
    /// </summary>
    internal void OnRemoveLabel()
    {
        SelectedLabel = null;
        _sessions.Reset();
    }
}
