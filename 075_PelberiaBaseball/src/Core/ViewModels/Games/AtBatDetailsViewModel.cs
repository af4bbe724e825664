/*
 * Shows the details of one at-bat from a game or practice session and keeps them in step with
 * shared game state. A change of selected at-bat sets Model, and OnModelChanged then rebuilds
 * Events, Pitches and PitchesWrappers. UpdatePitchesState pushes the view point, highlight and
 * video options into every item, and it runs again whenever the highlight, data filter, order
 * flag, view point or pickoff setting changes. Each game change runs BuildSelectableColumns, which
 * picks the columns offered for that game, then applies the saved or default six-column layout and
 * widths. Every later column change is saved and reported to telemetry; suppression flags keep
 * loads and resets out of that reporting. The class also starts whole-game video playback and the
 * CSV and PitchCom exports.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Controls;
using DynamicData;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Export;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Configurations;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Games.Video;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using Pelberia.Common.Services;
using ISelectableModel = Pelberia.Common.ISelectableModel;
using Pelberia.Controls.Wrappers;
using Pelberia;
using Pelberia.Baseball.Core.Export;
using System.IO;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed partial class AtBatDetailsViewModel<T> : ViewModelBase<AtBat> where T : Game
{
    /// <summary>
    /// Backing list for Events. It is cleared and refilled in place and never replaced, so the
    /// filtered DataSource derived from it keeps following it.
    /// </summary>
    private readonly ReactiveList<IPitchEventViewModelBase> _events = [];

    private readonly ICommonGameStateProvider<T> _stateProvider;
    private readonly INavigationStateProvider _navigationStateProvider;
    private readonly INotificationService _notificationService;
    private readonly IConfigurationProvider _configurationProvider;
    private readonly IDataService _dataService;
    private readonly ICsvExportHelper _csvExportHelper;
    private readonly IGameCsvExporterFactory _csvExporterFactory;
    private readonly ILocalizationService _localizationService;
    private readonly ISingleGameTelemetry _singleGameTelemetry;
    /// <summary>
    /// When null, every play-video request is handled; otherwise only requests made while a
    /// practice session of this same type is current.
    /// </summary>
    private readonly PracticeSessionType? _practiceSessionType;
    private PitchViewModelWrapper? _selectedPitchWrapper;
    /// <summary>
    /// Index of the details tab; FormatAtBatDetailsViewName names indices 0 to 3.
    /// </summary>
    private int _atBatDetailsTabStripType;
    /// <summary>
    /// The six column choices as they stood at the last telemetry check, in Column1Type to
    /// Column6Type order. Each new selection is compared with it to describe what changed.
    /// </summary>
    private readonly SelectableColumn[] _previousColumnModels = new SelectableColumn[6];
    /// <summary>
    /// True while the SelectedPitchEvent setter runs, so that a wrapper change made in reaction to
    /// it does not write the selection back again.
    /// </summary>
    private bool _suppressPitchEventSelection;
    /// <summary>
    /// True only inside the SelectedPitch setter, so the selection telemetry reports "chart" rather
    /// than "table".
    /// </summary>
    private bool _pitchSelectionFromChart;
    /// <summary>
    /// False until all six columns hold a value. The first complete set becomes the telemetry
    /// baseline without being reported.
    /// </summary>
    private bool _columnsInitialized;
    /// <summary>
    /// Set while columns are assigned by code (loading or reset), so those assignments are not
    /// reported as user changes.
    /// </summary>
    private bool _suppressColumnChangeTracking;
    /// <summary>
    /// Set while OnModelChanged restores the tab index, so the restore is not reported as a user
    /// tab change.
    /// </summary>
    private bool _suppressAtBatDetailsViewTracking;
    /// <summary>
    /// False until a non-null at-bat is shown, so tab changes made with no at-bat are not tracked.
    /// </summary>
    private bool _atBatDetailsViewChangeTrackingEnabled;
    /// <summary>
    /// Fires after the columns are reset to defaults.
    /// </summary>
    private readonly Subject<Unit> _refreshDataTemplates = new();
    /// <summary>
    /// Starts with six zero widths so a subscriber always gets a value. Later emissions pass the
    /// live _columnWidths array itself, not a copy.
    /// </summary>
    private readonly BehaviorSubject<double[]> _columnWidthsLoaded = new(new double[6]);
    /// <summary>
    /// Widths for columns 1 to 6 at indices 0 to 5. They are filled from saved or default settings
    /// and updated by SaveColumnWidth.
    /// </summary>
    private readonly double[] _columnWidths = new double[6];
    private bool _isDataFilterActive;
    private Pitch? _highlightedPitch;
    private IPitchEventViewModelBase? _selectedPitchEvent;
    private User? _currentUser;
    /// <summary>
    /// The pickoff-free view of Events currently used as DataSource. It is disposed before a new
    /// one is built.
    /// </summary>
    private IDisposable? _pickoffFilteredEvents;

    /// <summary>
    /// The pickoff toggle is offered only in the baseball configuration.
    /// </summary>
    public bool IsVisibleDisplayPickoffAttempts => _configurationProvider.IsBaseball;

    /// <summary>
    /// False when there is no model, no description, or an empty description.
    /// </summary>
    public bool IsDescriptionAvailable => Model?.Description?.IsEmpty() == false;

    public IObservable<Unit> RefreshDataTemplates => _refreshDataTemplates;

    public IObservable<double[]> ColumnWidthsLoaded => _columnWidthsLoaded;

    /// <summary>
    /// Leaves every dependency unset and wires no subscriptions.
    /// </summary>
    private AtBatDetailsViewModel()
    {
    }

    /// <summary>
    /// Subscription order matters. Pitches and PitchesWrappers are created before any stream that
    /// can deliver a current value at once, because OnModelChanged and UpdatePitchesState use them.
    /// Several streams run their async work through Select(FromAsync).Concat(), so each run
    /// finishes on the main thread before the next one starts.
    /// </summary>
    public AtBatDetailsViewModel(
        ICommonGameStateProvider<T> stateProvider,
        INavigationStateProvider navigationStateProvider,
        ILocalizationStateProvider localizationStateProvider,
        INotificationService notificationService,
        IApplicationStateProvider appStateProvider,
        IConfigurationProvider configurationProvider,
        IDataService dataService,
        ILocalizationService localizationService,
        ICsvExportHelper csvExportHelper,
        IGameCsvExporterFactory csvExporterFactory,
        ISingleGameTelemetry singleGameTelemetry,
        PracticeSessionType? practiceSessionType = null)
    {
        ArgumentNullException.ThrowIfNull(stateProvider);
        ArgumentNullException.ThrowIfNull(navigationStateProvider);
        ArgumentNullException.ThrowIfNull(notificationService);
        ArgumentNullException.ThrowIfNull(configurationProvider);
        ArgumentNullException.ThrowIfNull(dataService);
        ArgumentNullException.ThrowIfNull(localizationService);
        ArgumentNullException.ThrowIfNull(csvExportHelper);
        ArgumentNullException.ThrowIfNull(csvExporterFactory);
        ArgumentNullException.ThrowIfNull(singleGameTelemetry);

        _stateProvider = stateProvider;
        _navigationStateProvider = navigationStateProvider;
        _notificationService = notificationService;
        _configurationProvider = configurationProvider;
        _dataService = dataService;
        _localizationService = localizationService;
        _csvExportHelper = csvExportHelper;
        _csvExporterFactory = csvExporterFactory;
        _singleGameTelemetry = singleGameTelemetry;
        _practiceSessionType = practiceSessionType;

        // Starting display: the pitch-type key and the pitch order numbers are shown.
        IsPitchTypeKeyVisible = true;
        IsPitchesOrderVisible = true;
        Pitches = [];
        PitchesWrappers = [];

        // Each view-point command is enabled only when it would change the view point. For
        // example, while the view is Pitcher, SwitchToPitchersViewCommand cannot execute.
        SwitchToPitchersViewCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.PitchViewPoint).Select(value => value != PitchViewPoint.Pitcher),
            () => PitchViewPoint = PitchViewPoint.Pitcher);
        SwitchToBattersViewCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.PitchViewPoint).Select(value => value != PitchViewPoint.Batter),
            () => PitchViewPoint = PitchViewPoint.Batter);

        // These two commands are also mutually exclusive: hit location can run only while the
        // spray chart is hidden, and pitch location only while it is shown.
        SwitchToHitLocationViewCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.IsSprayChartVisible).Select(value => !value),
            () => IsSprayChartVisible = true);
        SwitchToPitchLocationViewCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.IsSprayChartVisible).Select(value => value),
            () => IsSprayChartVisible = false);

        PlayGameCommand = ReactiveCommand.CreateFromTask(PlayGame);
        ExportToCsvCommand = ReactiveCommand.CreateFromTask<Window, Unit>(ExportEventsToCsv);
        // Home and away exports share one method. The button-name string both selects the team and
        // labels the telemetry event.
        ExportHomePitchComToCsvCommand = ReactiveCommand.CreateFromTask<Window, Unit>(wnd => ExportPitchComToCsv(wnd, Master.CsvExportPitchComHome));
        ExportAwayPitchComToCsvCommand = ReactiveCommand.CreateFromTask<Window, Unit>(wnd => ExportPitchComToCsv(wnd, Master.CsvExportPitchComAway));
        ResetColumnsCommand = ReactiveCommand.CreateFromTask(ResetColumns);

        // The current selected at-bat, and each later one, is unwrapped and forced into Model.
        _stateProvider.SelectedAtBat
            .ListenIncludeLatest(
                this,
                selectedAtBat =>
                {
                    SetModelForced(Helpers.GetModelOrDefault(selectedAtBat));
                })
            .DisposeWith(this);

        // If a multi-selection is current, its first item flagged as selected overrides the model
        // just set. When no item is flagged, FirstOrDefault makes Model null.
        if (_stateProvider.SelectedAtBats.GetCurrentOrDefault() is { } selectedAtBats)
        {
            Model = selectedAtBats.Where(m => m.IsSelected).Select(m => m.Model).FirstOrDefault();
        }

        // The highlighted pitch is kept so UpdatePitchesState can flag the pitch view model whose
        // model is that same object.
        _stateProvider.HighlightedPitch
            .ListenIncludeLatest(
                this,
                hlPitch =>
                {
                    _highlightedPitch = hlPitch;
                    UpdatePitchesState();
                })
            .DisposeWith(this);

        // The data-filter flag goes into the video options that every pitch and event receives.
        _stateProvider.IsFilterActive
            .ListenIncludeLatest(
                this,
                a =>
                {
                    _isDataFilterActive = a;
                    UpdatePitchesState();
                })
            .DisposeWith(this);

        // Play requests are ignored when this instance is bound to a practice session type that
        // differs from the current session, so only the matching view starts playback. Only
        // requests sent from now on count: the bus's latest value is empty before any request.
        _stateProvider.PlayVideos.AsObservable(this, includeLatest: false).Where(_ => ShouldHandlePlayVideos())
            .ReportErrorAndRetry()
            .Select(_ => Observable.FromAsync(PlayGame, RxApp.MainThreadScheduler))
            .Concat() // We want to wait for the end of the previous command before starting a new one
            .Subscribe()
            .DisposeWith(this);

        // Each game value, including null, updates the export flags and rebuilds the columns.
        // Concat lets one rebuild finish before the next one starts.
        _stateProvider.Game.AsObservable(this).ReportErrorAndRetry()
            .Select(gameOrSession => Observable.FromAsync(() => OnGameChangedAsync(gameOrSession), RxApp.MainThreadScheduler))
            .Concat().Subscribe().DisposeWith(this);

        TogglePitchTypeKeyVisibilityCommand = ReactiveCommandFactory.Create(TogglePitchTypeKeyVisibility);

        // Skip(1) ignores the initial value, so the pitches are updated only on a real change of
        // the order flag.
        this.WhenAnyValue(vm => vm.IsPitchesOrderVisible).Skip(1)
            .ReportErrorAndRetry()
            .Subscribe(_ => UpdatePitchesState())
            .DisposeWith(this);

        // Skip(1) keeps the starting view point from being reported to telemetry as a user change.
        this.WhenAnyValue(vm => vm.PitchViewPoint).Skip(1)
            .ReportErrorAndRetry()
            .Subscribe(viewPoint =>
            {
                UpdatePitchesState();
                TrackPitchViewChanged(viewPoint);
            })
            .DisposeWith(this);

        // Rebuilds DataSource whenever the pickoff setting changes or the Events or Pitches
        // reference is raised. For events [pitch, pickoff, pitch] with DisplayPickoffAttempts
        // false, DataSource is a derived collection that shows the two pitches. With the setting
        // true, DataSource is Events itself.
        this.WhenAnyValue(
                vm => vm.DisplayPickoffAttempts,
                vm => vm.Events,
                vm => vm.Pitches)
            .ReportErrorAndRetry()
            .Subscribe(_ =>
            {
                // The old derived collection is disposed before a new one is made, so only one of
                // them follows Events at a time.
                _pickoffFilteredEvents?.Dispose();
                _pickoffFilteredEvents = null;

                if (DisplayPickoffAttempts)
                {
                    DataSource = Events;
                }
                else
                {
                    var filteredEvents = Events.CreateDerivedCollection(
                        e => e,
                        e => !e.Model.AtBatEventType.IsPickOffEvent());
                    _pickoffFilteredEvents = filteredEvents;
                    DataSource = filteredEvents;
                }

                UpdatePitchesState();
            })
            .DisposeWith(this);

        // Only changes after the initial value are shared through the state provider and reported
        // to telemetry.
        this.WhenAnyValue(vm => vm.DisplayPickoffAttempts).Skip(1)
            .ReportErrorAndRetry()
            .Subscribe(isEnabled =>
            {
                _stateProvider.DisplayPickoffAttempts.Send(DisplayPickoffAttempts);
                TrackDisplayPickoffAttemptsToggled(isEnabled);
            })
            .DisposeWith(this);

        // ChartPitch, StateBeforePitch and the other computed properties raised here have no
        // backing field, so they are raised by hand when the model or the selection changes. A
        // pitch with base runnings has two wrappers; FirstOrDefault finds its Default wrapper
        // because the extra wrapper is inserted after it.
        this.WhenAnyValue(vm => vm.Model, vm => vm.SelectedPitchEvent)
            .ReportErrorAndRetry()
            .Subscribe(_ =>
            {
                //check if selected wrapper reflects the selected pitch event and update it otherwise
                //we don't want to sent notification changing the selected pitch event in rising revents, as it would case infinity loop for next selected pitch event
                if (!ReferenceEquals(SelectedPitchWrapper?.PitchViewModel, SelectedPitch))
                {
                    SelectedPitchWrapper = PitchesWrappers.FirstOrDefault(w => w.PitchViewModel.Equals(SelectedPitch));
                }

                this.RaisePropertyChanged(nameof(ChartPitch));
                this.RaisePropertyChanged(nameof(SelectedPitch));
                this.RaisePropertyChanged(nameof(IsPickOffChartVisible));
                this.RaisePropertyChanged(nameof(StateBeforePitch));
                this.RaisePropertyChanged(nameof(BatterFieldPosition));
                this.RaisePropertyChanged(nameof(PitchesWithBaseRunnings));
                this.RaisePropertyChanged(nameof(Assets));
            })
            .DisposeWith(this);

        // A change of velocity unit clears the lists and rebuilds the columns, since the column
        // sets are built with the velocity text. It then rebuilds the event and pitch view models
        // for the current model.
        localizationStateProvider.CurrentMeasureVelocityChanged
            .AsObservable(this)
            .ReportErrorAndRetry()
            .Select(_ => Observable.FromAsync(async () =>
            {
                Events.Clear();
                Pitches.Clear();
                PitchesWrappers.Clear();

                if (Model is not null)
                {
                    await BuildSelectableColumns();

                    // The at-bat may have been shown during the wait (OnModelChanged fills the lists): rebuild them, don't append.
                    Events.Clear();
                    Pitches.Clear();
                    Events.AddRange(Model.Events.Where(PitchEventViewModelFactory.IsViewModelRegistered).OrderBy(e => e.AtBatEventIndex).Select(PitchEventViewModelFactory.Create));
                    Pitches.AddRange(Events.OfType<PitchViewModel>());
                    UpdatePitchesState();
                    UpdatePitchesWrappers();
                }
            }, RxApp.MainThreadScheduler))
            .Concat()
            .Subscribe()
            .DisposeWith(this);

        // Keeps the logged-in user for the permission checks, then loads that user's saved column
        // layouts by user id.
        appStateProvider
            .LoggedIn
            .ReportErrorAndRetry()
            .SubscribeAsync(async user =>
            {
                _currentUser = user;
                await _dataService.ColumnsConfiguration.LoadSavedColumns(_currentUser.Id.Id);
            })
            .DisposeWith(this);

        // Skip(1) ignores the initial all-column emission; later changes go to
        // TrackTableColumnChanged, which applies its own suppression and baseline rules.
        this.WhenAnyValue(
                vm => vm.Column1Type,
                vm => vm.Column2Type,
                vm => vm.Column3Type,
                vm => vm.Column4Type,
                vm => vm.Column5Type,
                vm => vm.Column6Type)
            .Skip(1)
            .ReportErrorAndRetry()
            .Subscribe(_ => TrackTableColumnChanged())
            .DisposeWith(this);

        // Every column change, including the initial one, is saved, and Concat runs the saves one
        // after another. SaveSelectedColumns does nothing while any column is still null.
        this.WhenAnyValue(
                vm => vm.Column1Type,
                vm => vm.Column2Type,
                vm => vm.Column3Type,
                vm => vm.Column4Type,
                vm => vm.Column5Type,
                vm => vm.Column6Type)
            .ReportErrorAndRetry()
            .Select(_ => Observable.FromAsync(SaveSelectedColumns, RxApp.MainThreadScheduler))
            .Concat()
            .Subscribe()
            .DisposeWith(this);
    }

    private void TrackAtBatDetailsViewChanged(int tabIndex)
    {
        TrackGameUserAction(
            "atBatDetailsViewChanged",
            "User changed at-bat details view",
            FormatAtBatDetailsViewName(tabIndex));
    }

    /// <summary>
    /// Maps the known tab indices to fixed names. Any other index is sent as invariant digits, so 7
    /// gives "7" and -1 gives "-1".
    /// </summary>
    internal static string FormatAtBatDetailsViewName(int tabIndex)
    {
        return tabIndex switch
        {
            0 => "atBatSummary",
            1 => "pitchList",
            2 => "pitchDetail",
            3 => "sequential",
            _ => tabIndex.ToString(CultureInfo.InvariantCulture)
        };
    }

    private void TrackPitchViewChanged(PitchViewPoint viewPoint)
    {
        // Every view point other than Pitcher is reported as "catcher".
        var name = viewPoint == PitchViewPoint.Pitcher ? "pitcher" : "catcher";
        TrackGameUserAction(
            "pitchViewChanged",
            "User changed pitch chart view",
            name);
    }

    private void TrackDisplayPickoffAttemptsToggled(bool isEnabled)
    {
        TrackGameUserAction(
            "displayPickoffAttemptsToggled",
            "User toggled display pickoff attempts",
            isEnabled.ToString().ToLowerInvariant());
    }

    /// <summary>
    /// Reports which column slots changed since the last baseline. Nothing is reported while
    /// suppressed, and nothing on the pass that first sees all six columns set, which only records
    /// the baseline.
    /// </summary>
    private void TrackTableColumnChanged()
    {
        if (_suppressColumnChangeTracking)
        {
            return;
        }

        if (!_columnsInitialized)
        {
            _columnsInitialized = Column1Type is not null && Column2Type is not null && Column3Type is not null &&
                Column4Type is not null && Column5Type is not null && Column6Type is not null;

            if (_columnsInitialized)
            {
                CaptureColumnModels(_previousColumnModels);
            }

            return;
        }

        // Each slot is compared with the baseline. If slot 2 went from A to B, the entry is "hide
        // A, show B"; several entries are joined with "; ".
        var currentColumnModels = GetCurrentColumnModels();
        var changedColumns = new List<string>();

        for (var columnIndex = 0; columnIndex < currentColumnModels.Length; columnIndex++)
        {
            if (currentColumnModels[columnIndex] != _previousColumnModels[columnIndex])
            {
                changedColumns.Add(
                    $"hide {FormatColumnName(_previousColumnModels[columnIndex])}, show {FormatColumnName(currentColumnModels[columnIndex])}");
            }
        }

        // The baseline is refreshed before the empty check, so the next comparison starts from the
        // current layout.
        CaptureColumnModels(_previousColumnModels);

        if (changedColumns.Count == 0)
        {
            return;
        }

        _singleGameTelemetry.TrackUserAction(GameTelemetryHelper.CreateContext(
            _stateProvider.Game.GetCurrentOrDefault(),
            "tableColumnChanged",
            "User changed table column selection",
            string.Join("; ", changedColumns)));
    }

    /// <summary>
    /// An unset slot counts as SelectableColumn.None, so a null and a None choice compare equal.
    /// </summary>
    private SelectableColumn[] GetCurrentColumnModels()
    {
        return
        [
            Column1Type?.Model ?? SelectableColumn.None,
            Column2Type?.Model ?? SelectableColumn.None,
            Column3Type?.Model ?? SelectableColumn.None,
            Column4Type?.Model ?? SelectableColumn.None,
            Column5Type?.Model ?? SelectableColumn.None,
            Column6Type?.Model ?? SelectableColumn.None
        ];
    }

    /// <summary>
    /// Copies element by element into the given array instead of replacing it, so
    /// _previousColumnModels stays the same array.
    /// </summary>
    private void CaptureColumnModels(SelectableColumn[] target)
    {
        var currentColumnModels = GetCurrentColumnModels();

        for (var columnIndex = 0; columnIndex < target.Length; columnIndex++)
        {
            target[columnIndex] = currentColumnModels[columnIndex];
        }
    }

    private static string FormatColumnName(SelectableColumn column)
    {
        return column == SelectableColumn.None ? "None" : column.ToString();
    }

    /// <summary>
    /// Selection telemetry is sent only when there is a selected event; clearing the selection is
    /// not reported.
    /// </summary>
    private void TrackPitchSelected(string source)
    {
        if (_selectedPitchEvent is null)
        {
            return;
        }

        TrackGameUserAction(
            "pitchSelected",
            "User changed selected pitch",
            source);
    }

    /// <summary>
    /// With no bound session type, every request is handled. Otherwise the current game must be a
    /// practice session of the same type; a regular game or null returns false.
    /// </summary>
    private bool ShouldHandlePlayVideos()
    {
        if (_practiceSessionType is null)
        {
            return true;
        }

        return _stateProvider.Game.GetCurrentOrDefault() is PracticeSession practiceSession
               && practiceSession.PracticeType == _practiceSessionType;
    }

    private void TrackExport(string exportButtonName)
    {
        TrackGameUserAction(
            "export",
            "User initiated single game export",
            exportButtonName);
    }

    /// <summary>
    /// The description says practice or game view, depending on whether the current game is a
    /// practice session.
    /// </summary>
    private void TrackPlayClicked(string playContext)
    {
        var description = _stateProvider.Game.GetCurrentOrDefault() is PracticeSession
            ? "User clicked play in single practice view"
            : "User clicked play in single game view";

        TrackGameUserAction("playClicked", description, playContext);
    }

    /// <summary>
    /// Every user-action event goes through here with the current game, which can be null.
    /// </summary>
    private void TrackGameUserAction(string activityName, string description, string? actionContext = null)
    {
        GameTelemetryHelper.Track(_singleGameTelemetry, _stateProvider.Game.GetCurrentOrDefault(), activityName, description, actionContext);
    }

    /// <summary>
    /// Resets the columns to the defaults for the current game. Tracking is suppressed during the
    /// reset so it is reported once, as tableColumnsReset, and not as per-slot changes. The
    /// baseline is captured before the save, so the reset layout is what later changes are compared
    /// with.
    /// </summary>
    private async Task ResetColumns()
    {
        _suppressColumnChangeTracking = true;
        try
        {
            var defaultColumns = AtBatDetailsHelpers<T>.GetDefaultColumns(await _stateProvider.Game.GetCurrentOrDefaultAsync());
            SetColumns(defaultColumns);
            CaptureColumnModels(_previousColumnModels);
            _refreshDataTemplates.OnNext(Unit.Default);
            await SaveSelectedColumns();
            TrackGameUserAction("tableColumnsReset", "User reset table columns to defaults");
        }
        finally
        {
            _suppressColumnChangeTracking = false;
        }
    }

    /// <summary>
    /// columnIndex must be 0 to 5; any other value throws IndexOutOfRangeException. All six columns
    /// and widths are saved together, and nothing is saved while a column is unset.
    /// </summary>
    public async Task SaveColumnWidth(int columnIndex, double width)
    {
        _columnWidths[columnIndex] = width;
        await SaveSelectedColumns();
    }

    /// <summary>
    /// Sets the export flags from the logged-in user's permissions and the game content, then
    /// rebuilds the columns. A null game turns every export off.
    /// </summary>
    private Task OnGameChangedAsync(Game? game)
    {
        if (game is not null)
        {
            // Event export needs both permission and at least one game event.
            CanExportDataFromSingleGame = _currentUser.CanExportDataFromSingleGame() && game.Events.Any();
            var teamOwnerIsEmpty = game.Owner.IsEmpty;
            var hasPitchComHomeTeam = game.PitchComHomeTeam?.Any() ?? false;
            var hasPitchComAwayTeam = game.PitchComAwayTeam?.Any() ?? false;
            // Each PitchCom export needs data for that team and permission for that league and
            // team; the check is also given whether the game owner is empty.
            IsExportHomePitchComVisible = hasPitchComHomeTeam && _currentUser.CanExportPitchComData(
                game.Season.League.Id.Id,
                game.HomeTeam.Team.Id.Id,
                teamOwnerIsEmpty);
            IsExportAwayPitchComVisible = hasPitchComAwayTeam && _currentUser.CanExportPitchComData(
                game.Season.League.Id.Id,
                game.AwayTeam.Team.Id.Id,
                teamOwnerIsEmpty);
        }
        else
        {
            CanExportDataFromSingleGame = false;
            IsExportHomePitchComVisible = false;
            IsExportAwayPitchComVisible = false;
        }

        return BuildSelectableColumns();
    }

    /// <summary>
    /// Builds the offered columns for the current game. Batting practice and bullpen have their own
    /// sets; other practice types and regular games use the sim-game set, and TrackMan columns are
    /// added for users with access. Clearing _columnsInitialized first makes the next complete
    /// layout a fresh baseline.
    /// </summary>
    private async Task BuildSelectableColumns()
    {
        _columnsInitialized = false;
        var game = await _stateProvider.Game.GetCurrentOrDefaultAsync();

        static bool IsBattingPracticeOrBullpen(Game? game) =>
            game is PracticeSession
            {
                PracticeType: PracticeSessionType.BattingPractice or PracticeSessionType.Bullpen
            };

        HideSimpleScenario = IsBattingPracticeOrBullpen(game);

        // The existing collection is cleared and reused rather than replaced, so anything bound to
        // it keeps the same instance.
        if (SelectableColumns is null)
        {
            SelectableColumns = new ObservableCollection<NamedModel<SelectableColumn>>();
        }
        else
        {
            SelectableColumns.Clear();
        }

        var columns = new List<NamedModel<SelectableColumn>>();
        if (game is PracticeSession practice)
        {
            if (practice.PracticeType == PracticeSessionType.BattingPractice)
            {
                columns.AddRange([.. AtBatDetailsHelpers<T>.BattingPracticeColumns(_localizationService.MeasureVelocityText!)]);
            }
            else if (practice.PracticeType == PracticeSessionType.Bullpen)
            {
                columns.AddRange([.. AtBatDetailsHelpers<T>.BullpenColumns(_localizationService.MeasureVelocityText!)]);
            }
            else
            {
                columns.AddRange([.. AtBatDetailsHelpers<T>.SimGameGameColumns(_localizationService.MeasureVelocityText!)]);
            }
        }
        else
        {
            columns.AddRange([.. AtBatDetailsHelpers<T>.SimGameGameColumns(_localizationService.MeasureVelocityText!)]);
        }

        if (_currentUser.HasTrackManAccess(game))
        {
            columns.AddRange([.. AtBatDetailsHelpers<T>.TrackmanColumns]);
        }

        SelectableColumns.AddRange(columns);

        await SetColumnsOrDefaults();
        _columnWidthsLoaded.OnNext(_columnWidths);
    }

    /// <summary>
    /// Applies the saved layout, or the defaults, with tracking suppressed. It marks the columns
    /// initialized and makes that layout the baseline, so loading is never reported as a user
    /// change.
    /// </summary>
    private async Task SetColumnsOrDefaults()
    {
        _suppressColumnChangeTracking = true;
        try
        {
            SetColumns(await GetSelectedColumns());
            _columnsInitialized = true;
            CaptureColumnModels(_previousColumnModels);
            _columnWidthsLoaded.OnNext(_columnWidths);

        }
        finally
        {
            _suppressColumnChangeTracking = false;
        }
    }

    /// <summary>
    /// Each slot gets the offered entry whose Model matches. If a saved column is not offered for
    /// this game, for example a TrackMan column for a user without access, that slot keeps its
    /// previous choice. The widths array must have at least six entries.
    /// </summary>
    private void SetColumns((SelectableColumn c1, SelectableColumn c2, SelectableColumn c3, SelectableColumn c4, SelectableColumn c5, SelectableColumn c6, double[] widths) previouslySelectedColumns)
    {
        if (SelectableColumns is null)
        {
            return;
        }

        Column1Type = SelectableColumns.FirstOrDefault(x => x.Model == previouslySelectedColumns.c1) ?? Column1Type;
        Column2Type = SelectableColumns.FirstOrDefault(x => x.Model == previouslySelectedColumns.c2) ?? Column2Type;
        Column3Type = SelectableColumns.FirstOrDefault(x => x.Model == previouslySelectedColumns.c3) ?? Column3Type;
        Column4Type = SelectableColumns.FirstOrDefault(x => x.Model == previouslySelectedColumns.c4) ?? Column4Type;
        Column5Type = SelectableColumns.FirstOrDefault(x => x.Model == previouslySelectedColumns.c5) ?? Column5Type;
        Column6Type = SelectableColumns.FirstOrDefault(x => x.Model == previouslySelectedColumns.c6) ?? Column6Type;

        for (var i = 0; i < 6; ++i)
        {
            _columnWidths[i] = previouslySelectedColumns.widths[i];
        }

    }

    /// <summary>
    /// Returns the live width array, so later updates show up in the caller's reference.
    /// </summary>
    public double[] GetColumnWidths() => _columnWidths;

    /// <summary>
    /// Saved layouts are keyed by a context built from the sport and the game. A missing or empty
    /// saved layout falls back to the defaults for that game.
    /// </summary>
    private async Task<(SelectableColumn c1, SelectableColumn c2, SelectableColumn c3, SelectableColumn c4, SelectableColumn c5, SelectableColumn c6, double[] widths)> GetSelectedColumns()
    {
        var game = await _stateProvider.Game.GetCurrentOrDefaultAsync();
        var context = AtBatDetailsHelpers<T>.GetContext(_configurationProvider.IsBaseball, game);
        var savedColumns = await _dataService.ColumnsConfiguration.GetColumn(context);

        if (savedColumns is null || savedColumns.IsEmpty)
        {
            return AtBatDetailsHelpers<T>.GetDefaultColumns(game);
        }

        return (savedColumns.Column1, savedColumns.Column2, savedColumns.Column3, savedColumns.Column4, savedColumns.Column5,
            savedColumns.Column6, [savedColumns.Column1Width, savedColumns.Column2Width, savedColumns.Column3Width, savedColumns.Column4Width,
            savedColumns.Column5Width, savedColumns.Column6Width]);
    }

    /// <summary>
    /// Saves all six choices and widths under the current context. While any slot is unset it
    /// returns without saving, so a half-built layout never replaces a saved one.
    /// </summary>
    private async Task SaveSelectedColumns()
    {
        var game = await _stateProvider.Game.GetCurrentOrDefaultAsync();
        var context = AtBatDetailsHelpers<T>.GetContext(_configurationProvider.IsBaseball, game);

        if (Column1Type is null || Column2Type is null || Column3Type is null ||
            Column4Type is null || Column5Type is null || Column6Type is null)
        {
            return;
        }

        var savedColumns = new SavedColumn(context)
        {
            Column1 = Column1Type.Model,
            Column2 = Column2Type.Model,
            Column3 = Column3Type.Model,
            Column4 = Column4Type.Model,
            Column5 = Column5Type.Model,
            Column6 = Column6Type.Model,
            Column1Width = _columnWidths[0],
            Column2Width = _columnWidths[1],
            Column3Width = _columnWidths[2],
            Column4Width = _columnWidths[3],
            Column5Width = _columnWidths[4],
            Column6Width = _columnWidths[5]
        };

        await _dataService.ColumnsConfiguration.SetColumns(savedColumns, context);
    }

    /// <summary>
    /// Checks every pitch event of the whole game, not only this at-bat. It is false when there is
    /// no model.
    /// </summary>
    private bool HasVideoAssetIdInFullGame()
    {
        var game = Model?.InningHalf.Inning.Game;
        return game != null &&
               game.PitchEvents.Any(HasValidVideo);
    }

    /// <summary>
    /// Events with no assets count as having no video. An InvalidVideoClipException is logged and
    /// treated the same way, so one bad clip does not stop the scan.
    /// </summary>
    private bool HasValidVideo(IVideoEvent videoEvent)
    {
        if (videoEvent.Assets is null)
        {
            return false;
        }

        try
        {
            return videoEvent.Assets.IsValidVideo();
        }
        catch (InvalidVideoClipException ex)
        {
            this.LogError("SynergyData", ex, "Invalid video component.");
            return false;
        }
    }

    public IReactiveCommand SwitchToPitchersViewCommand { get; }

    public IReactiveCommand SwitchToBattersViewCommand { get; }

    public IReactiveCommand SwitchToHitLocationViewCommand { get; }

    public IReactiveCommand SwitchToPitchLocationViewCommand { get; }

    public IReactiveCommand TogglePitchTypeKeyVisibilityCommand { get; }

    public ReactiveCommand<Unit, Unit> PlayGameCommand { get; }

    public ReactiveCommand<Window, Unit> ExportToCsvCommand { get; }

    public ReactiveCommand<Window, Unit> ExportHomePitchComToCsvCommand { get; }

    public ReactiveCommand<Window, Unit> ExportAwayPitchComToCsvCommand { get; }

    public ICommand ResetColumnsCommand { get; }


    /// <summary>
    /// Replaced only by assignment; the at-bat code clears and refills it in place.
    /// </summary>
    [Reactive] public partial ReactiveList<PitchViewModelWrapper> PitchesWrappers { get; private set; }

    [Reactive] public partial ReactiveList<PitchViewModel> Pitches { get; private set; }

    public ReactiveList<IPitchEventViewModelBase> Events => _events;

    public ObservableCollection<NamedModel<SelectableColumn>>? SelectableColumns { get; set; }

    [Reactive] public partial NamedModel<SelectableColumn>? Column1Type { get; set; }

    [Reactive] public partial NamedModel<SelectableColumn>? Column2Type { get; set; }

    [Reactive] public partial NamedModel<SelectableColumn>? Column3Type { get; set; }

    [Reactive] public partial NamedModel<SelectableColumn>? Column4Type { get; set; }

    [Reactive] public partial NamedModel<SelectableColumn>? Column5Type { get; set; }

    [Reactive] public partial NamedModel<SelectableColumn>? Column6Type { get; set; }

    /// <summary>
    /// Either Events itself or a pickoff-free view of it, chosen by DisplayPickoffAttempts.
    /// </summary>
    [Reactive] public partial System.Collections.IEnumerable? DataSource { get; set; }

    [Reactive] public partial bool CanExportDataFromSingleGame { get; private set; }

    [Reactive] public partial bool IsExportHomePitchComVisible { get; private set; }

    [Reactive] public partial bool IsExportAwayPitchComVisible { get; private set; }

    [Reactive]
    public partial bool HideSimpleScenario { get; set; }

    /// <summary>
    /// Acts only on a change of reference. Unless the change comes from the SelectedPitchEvent
    /// setter, it also selects the wrapper's pitch view model. The new wrapper, even null, is
    /// always sent to the state provider.
    /// </summary>
    public PitchViewModelWrapper? SelectedPitchWrapper
    {
        get => _selectedPitchWrapper;
        set
        {
            if (!ReferenceEquals(_selectedPitchWrapper, value))
            {
                _selectedPitchWrapper = value;
                this.RaisePropertyChanged(nameof(SelectedPitchWrapper));
                if (!_suppressPitchEventSelection)
                {
                    SelectedPitchEvent = _selectedPitchWrapper?.PitchViewModel;
                }

                _stateProvider.SelectedPitchViewModelWrapper.Send(SelectedPitchWrapper);
            }
        }
    }

    /// <summary>
    /// Null when the selected event is not a pitch view model, for example a pickoff. A value set
    /// here is reported as a chart selection.
    /// </summary>
    public PitchViewModel? SelectedPitch
    {
        get => SelectedPitchEvent as PitchViewModel;
        set
        {
            _pitchSelectionFromChart = true;
            try
            {
                SelectedPitchEvent = value;
            }
            finally
            {
                _pitchSelectionFromChart = false;
            }
        }
    }

    private bool IsSelectedPickOffEvent => SelectedPitchEvent?.Model is IPickOffEvent;

    /// <summary>
    /// Acts only on a change of reference. The suppression flag stays set while change
    /// notifications run, so a wrapper update caused by them does not write back into this
    /// property.
    /// </summary>
    public IPitchEventViewModelBase? SelectedPitchEvent
    {
        get => _selectedPitchEvent;
        set
        {
            if (ReferenceEquals(_selectedPitchEvent, value))
            {
                return;
            }

            _suppressPitchEventSelection = true;
            try
            {
                this.RaiseAndSetIfChanged(ref _selectedPitchEvent, value);
                if (value is not null)
                {
                    TrackPitchSelected(_pitchSelectionFromChart ? "chart" : "table");
                }
            }
            finally
            {
                _suppressPitchEventSelection = false;
            }
        }
    }

    /// <summary>
    /// Falls back from the selected event to the at-bat's last pitch, then to its last pitch event.
    /// It is null only when none of these exist.
    /// </summary>
    public IPitchEvent? ChartPitch => (SelectedPitchEvent?.Model as IPitchEvent) ?? Model?.LastPitch ?? Model?.LastPitchEvent;

    /// <summary>
    /// Without a selection this is the at-bat's first pitch event, which is the state at the start
    /// of the at-bat.
    /// </summary>
    public IPitchEvent? StateBeforePitch => (SelectedPitchEvent?.Model as IPitchEvent) ??
                                           Model?.FirstPitchEvent;

    [Reactive]
    public partial bool IsPitchesOrderVisible { get; set; }

    public bool IsPickOffChartVisible => SelectedPitchEvent?.Model is IPickOffEvent;

    [Reactive]
    private partial bool IsVideoAssetId { get; set; }

    [Reactive]
    public partial PitchViewPoint PitchViewPoint { get; private set; }

    [Reactive]
    public partial bool IsSprayChartVisible { get; set; }

    [Reactive]
    public partial bool DisplayPickoffAttempts { get; set; }

    /// <summary>
    /// A new index is sent to the state provider before it is raised here. It is reported only as a
    /// user action, not while OnModelChanged restores it and not while no at-bat is shown.
    /// </summary>
    public int AtBatDetailsTabStripType
    {
        get => _atBatDetailsTabStripType;
        set
        {
            if (_atBatDetailsTabStripType == value)
            {
                return;
            }

            _stateProvider.AtBatDetailsTabStripType.Send(value);
            this.RaiseAndSetIfChanged(ref _atBatDetailsTabStripType, value);

            if (_atBatDetailsViewChangeTrackingEnabled && !_suppressAtBatDetailsViewTracking)
            {
                TrackAtBatDetailsViewChanged(value);
            }
        }
    }

    /// <summary>
    /// Builds a new list on every read: the base runnings of all the model's pitches, flattened in
    /// pitch order.
    /// </summary>
    public ReactiveList<BaseRunning> PitchesWithBaseRunnings =>
        new(Model?.Pitches.Where(p => p.BaseRunnings.Count() > 0).SelectMany(p => p.BaseRunnings));

    [Reactive]
    public partial bool IsPitchTypeKeyVisible { get; private set; }

    /// <summary>
    /// Uses the batter shift of the first pitch of the at-bat that holds StateBeforePitch. It is
    /// None when there is no such event or that at-bat has no pitches.
    /// </summary>
    public FieldPosition BatterFieldPosition => StateBeforePitch is not null &&
        !StateBeforePitch.AtBat.Pitches.IsEmpty
        ? StateBeforePitch.AtBat.FirstPitch.BatterShift.Position
        : FieldPosition.None;

    /// <summary>
    /// Rebuilds the event and pitch view models from the new model, keeping only event types that
    /// have a registered view model and ordering them by event index. The selection is cleared and
    /// the pickoff setting and tab index are restored from the shared state. With a null model, the
    /// lists are only emptied and tab tracking is turned off.
    /// </summary>
    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        IsVideoAssetId = HasVideoAssetIdInFullGame();

        if (Model is null)
        {
            _atBatDetailsViewChangeTrackingEnabled = false;
            Events.Clear();
            Pitches.Clear();
            PitchesWrappers.Clear();
        }
        else
        {
            Events.Clear();
            Events.AddRange(Model.Events.Where(PitchEventViewModelFactory.IsViewModelRegistered).OrderBy(e => e.AtBatEventIndex).Select(PitchEventViewModelFactory.Create));

            Pitches.Clear();
            Pitches.AddRange(Events.OfType<PitchViewModel>());

            UpdatePitchesState();

            if (Pitches.Count > 0)
            {
                UpdatePitchesWrappers();
            }
            else
            {
                PitchesWrappers.Clear();
            }

            DisplayPickoffAttempts = _stateProvider.DisplayPickoffAttempts.GetCurrentOrDefault();
            SelectedPitchEvent = null;
        }

        // The shared tab index is restored without being reported to telemetry.
        _suppressAtBatDetailsViewTracking = true;
        try
        {
            AtBatDetailsTabStripType = _stateProvider.AtBatDetailsTabStripType.GetCurrentOrDefault();
        }
        finally
        {
            _suppressAtBatDetailsViewTracking = false;
        }

        _atBatDetailsViewChangeTrackingEnabled = Model is not null;

        this.RaisePropertyChanged(nameof(IsDescriptionAvailable));
    }

    /// <summary>
    /// Adds one Default wrapper per pitch. Each pitch with base runnings, except the last pitch,
    /// then gets a second wrapper right after its own. Going from last to first keeps the earlier
    /// positions valid. For P1..P4 where P1 and P2 have runnings: P2's extra wrapper goes in at 2,
    /// then P1's at 1, giving W1, R1, W2, R2, W3, W4.
    /// </summary>
    private void UpdatePitchesWrappers()
    {
        PitchesWrappers.Clear();
        PitchesWrappers.AddRange(Pitches.Select(m => new PitchViewModelWrapper
        {
            PitchViewModel = m,
            PitchPresentationType = PitchPresentationType.Default
        }));

        foreach (var pitchViewModel in Pitches.Reverse().Skip(1)
                     .Where(pitchViewModel => pitchViewModel.Model.BaseRunnings.Any()))
        {
            PitchesWrappers.Insert(Pitches.IndexOf(pitchViewModel) + 1, new PitchViewModelWrapper
            {
                PitchViewModel = pitchViewModel,
                PitchPresentationType = PitchPresentationType.RunsAndEndPlayersOnBase
            });
        }
    }

    /// <summary>
    /// The playlist title of this at-bat's game, as the video view shows it.
    /// </summary>
    private string GetPlaylistName() => (Model?.InningHalf?.Inning?.Game).GetPlaylistName(_localizationService) ?? string.Empty;

    /// <summary>
    /// One options object is built and shared by every pitch and event view model, so they all get
    /// the same playlist name, filter flag and pickoff setting.
    /// </summary>
    private void UpdatePitchesState()
    {
        var videoOptions = new AtBatVideoOptions
        {
            PlaylistName = GetPlaylistName(),
            IsDataFilterActive = _isDataFilterActive,
            DisplayPickOffAttempts = DisplayPickoffAttempts
        };

        if (Pitches is not null)
        {
            foreach (var pitchViewModel in Pitches)
            {
                pitchViewModel.IsOrderVisible = IsPitchesOrderVisible;
                pitchViewModel.PitchViewPoint = PitchViewPoint;
                // A pitch is highlighted only when its model is the same object as the highlighted
                // pitch.
                pitchViewModel.IsHighlighted = ReferenceEquals(_highlightedPitch, pitchViewModel.Model);
                pitchViewModel.VideoOptions = videoOptions;
            }
        }

        if (Events is not null)
        {
            foreach (var eventViewModel in Events)
            {
                eventViewModel.VideoOptions = videoOptions;
            }
        }
    }

    /// <summary>
    /// Collects the assets of every pitch event in the whole current game. A null event or null
    /// asset list adds nothing, and an empty array is returned when there is no game.
    /// </summary>
    public VideoAsset[] Assets => _stateProvider.Game.GetCurrentOrDefault()?.PitchEvents?.SelectMany(p => p?.Assets ?? Enumerable.Empty<VideoAsset>()).ToArray() ?? Enumerable.Empty<VideoAsset>().ToArray();

    /// <summary>
    /// Plays video for the whole current game, not only this at-bat. The pickoff setting is read
    /// from the shared state, and the selected or first pitch event is passed on as the starting
    /// point.
    /// </summary>
    private async Task PlayGame()
    {
        var game = _stateProvider.Game.GetCurrentOrDefault();

        var practiceSessionStateProvider = _stateProvider as IPracticeGameStateProvider;
        var openedFromPracticeSessionList = practiceSessionStateProvider?.IsOpeningVideoFromSessionList ?? false;
        // A play started from the practice session list is not reported as a play click.
        if (game is PracticeSession or Game &&
            !openedFromPracticeSessionList)
        {
            TrackPlayClicked("playFullGame");
        }

        // Only video events whose type has a registered view model are used.
        var atBatsVideos = game!.Events.OfType<IReadOnlyAtBatVideoEvent>()
            .Where(PitchEventViewModelFactory.IsViewModelRegistered);

        var displayPickoffAttempts = _stateProvider.DisplayPickoffAttempts.GetCurrentOrDefault();
        var assets = atBatsVideos.Where(HasValidVideo)
            .SelectMany(video => video.Assets.RemoveNoVideoAssets().Item1)
            .ToArray();

        var options = new ShowVideoOptions
        {
            PlaylistName = game.GetPlaylistName(_localizationService) ?? string.Empty,
            ShowPickoff = displayPickoffAttempts,
            OpenedFromPracticeSessionList = openedFromPracticeSessionList,
            PracticeType = game is PracticeSession practice ? practice.PracticeType : default,
            GameType = game is PracticeSession ? GameType.PracticeGame : GameType.SingleGame
        };

        // The same message is shown when the game has no valid video at all and when no playable
        // asset is left after filtering.
        if (!HasVideoAssetIdInFullGame())
        {
            await _notificationService.ShowCustomMessage(Pelberia.Baseball.Resources.Core.DataPanel.NoVideoAssets);
        }
        else if (assets.Any())
        {
            _navigationStateProvider.GoToDataPanelVideo.Send(assets, StateBeforePitch, options);
        }
        else
        {
            await _notificationService.ShowCustomMessage(Pelberia.Baseball.Resources.Core.DataPanel.NoVideoAssets);
        }

        this.LogInformation(LogAreaBaseballClient.Single, "TeamId: {@teamId}, OpponentId: {@OpponentId}, GameId: {@gameid}, User clicked on video button: {@PlayFullGameButton}", game.HomeTeam?.Team.Id.Id, game.AwayTeam?.Team.Id.Id, game.Id.Id, "PlayFullGame");
    }

    /// <summary>
    /// Exports the events of the game that this at-bat belongs to, honouring the pickoff setting.
    /// With no model or no game it does nothing. An empty path means the save dialog gave no file:
    /// nothing is exported or tracked. Otherwise the chosen folder is remembered for the next
    /// export.
    /// </summary>
    private async Task<Unit> ExportEventsToCsv(Window wnd)
    {
        // check if Game is set
        if (Model?.InningHalf?.Inning?.Game is not { } game)
        {
            return Unit.Default;
        }

        var csvExporter = _csvExporterFactory.CreateSingleGameCsvExporter(new WindowWrapper(wnd), _dataService, game, DisplayPickoffAttempts,
            _csvExportHelper, _configurationProvider, _notificationService, _localizationService);
        var savedFilePath = await csvExporter.SelectFilePath();
        if (!string.IsNullOrEmpty(savedFilePath))
        {
            TrackExport(Master.CsvExportEvents);
            _configurationProvider.CsvDocumentsFolder = Path.GetDirectoryName(savedFilePath);
            await csvExporter.ExportToCsvFile(savedFilePath);
        }

        return Unit.Default;
    }

    /// <summary>
    /// The new visibility is also sent to the state provider so other views share it.
    /// </summary>
    private void TogglePitchTypeKeyVisibility()
    {
        IsPitchTypeKeyVisible = !IsPitchTypeKeyVisible;
        _stateProvider.IsPitchTypeKeyVisible.Send(IsPitchTypeKeyVisible);
    }

    /// <summary>
    /// Exports one team's PitchCom data; the team is home only when the button name equals the home
    /// export name. An IOException gets its own file-already-open message, and any other failure a
    /// general one. Every outcome is logged and shown to the user.
    /// </summary>
    private async Task<Unit> ExportPitchComToCsv(Window wnd, string exportButtonName)
    {
        var game = _stateProvider.Game.GetCurrentOrDefault();
        if (game == null)
        {
            return Unit.Default;
        }

        var homeTeamData = exportButtonName == Master.CsvExportPitchComHome;

        var csvExporter = _csvExporterFactory.CreatePitchComSingleGameCsvExporter(new WindowWrapper(wnd), _dataService, game, homeTeamData,
            _csvExportHelper, _configurationProvider, _notificationService);
        var savedFilePath = await csvExporter.SelectFilePath();
        if (!string.IsNullOrEmpty(savedFilePath))
        {
            TrackExport(exportButtonName);
            try
            {
                _configurationProvider.CsvDocumentsFolder = Path.GetDirectoryName(savedFilePath);
                await csvExporter.ExportToCsvFile(savedFilePath);
                this.LogInformation(LogAreaBaseballClient.CSVSendTo, Master.PitchComDataFileCsvExportSuccessful);
                await _notificationService.ShowMessage(Master.PitchComDataFileCsvExportSuccessful, Master.CsvExportCaption,
                    icon: Pelberia.Common.Services.MessageIcon.Information);
            }
            catch (IOException ex)
            {
                this.LogError(LogAreaBaseballClient.CSVSendTo, ex,
                    "Failed to export PitchCom data file to CSV (csv file already opened).");
                await _notificationService.ShowMessage(Master.CsvExportFileAlreadyOpenError, Master.CsvExportCaption,
                    icon: Pelberia.Common.Services.MessageIcon.Error);
            }
            catch (Exception ex)
            {
                this.LogError(LogAreaBaseballClient.CSVSendTo, ex, "Failed to export PitchCom data file to CSV.");
                await _notificationService.ShowMessage(Master.PitchComDataFileCsvExportFailed, Master.CsvExportCaption,
                    icon: Pelberia.Common.Services.MessageIcon.Error);
            }
        }

        return Unit.Default;
    }
}
