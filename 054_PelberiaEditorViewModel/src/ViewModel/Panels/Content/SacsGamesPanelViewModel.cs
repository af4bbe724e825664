/*
 * Shows recorded games from a repository in a selectable, filterable panel, and lets the user play
 * a game, request its ingestion, drag games out, or build an edit from several of them. The
 * constructor wires everything reactively: the occurrence and competition pickers and the
 * throttled filter text lead to ReloadData, which clears the repository and then loads folders and
 * games, while repository changes flow sorted into ItemsSourceList. Loading waits on the external
 * token status stream, and the first Valid status triggers the first reload. Each user action
 * first refreshes the affected games' statuses and asks for confirmation when a game is still
 * Created. While the panel is selected, a timer keeps refreshing games whose encoding is pending.
 * Picking a folder re-applies a predicate that limits the visible items to that folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Splat;
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using Pelberia.Client;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Telemetry;
using Pelberia.Controls;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services.Configuration;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Common;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Panels.Folders;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Services.Sacs;
using Pelberia.Editor.ViewModel.Telemetry;
using Pelberia.Editor.ViewModel.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using LanvaLix.Assets;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

public partial class SacsGamesPanelViewModel : DataPanelBaseViewModel<SacsGameViewModel>
    , IPaneDescriptor
    , IContextMenuProvider
    , IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>
{
    /// <summary>
    /// Id of the permanent root folder, passed to the folder factory; IsSacsGameForSelectedFolder
    /// hides every game while this folder is selected.
    /// </summary>
    public const string SacsGamesRootFolderId = "C9A206E5-6789-42DE-B00B-D1E8AC765FEC";
    /// <summary>
    /// Id of the permanent search folder; while it or no folder is selected, every loaded game
    /// passes the filter.
    /// </summary>
    public const string SacsGamesSearchFolderId = "B294B99B-C609-432D-BE14-14502A293C02";
    private readonly ISchedulerProvider _schedulerProvider;
    private readonly ISacsRepository _sacsRepository;
    private readonly IScopeAccessProvider _scopeAccess;
    private readonly IDialogService _dialogService;
    private readonly IUserContext _userContext;
    private readonly IOptionsProvider _optionsProvider;
    private readonly IUserConfigurationService _configuration;
    private readonly FolderViewModelFactory _folderViewModelFactory;

    /// <summary>
    /// Statuses that UpdatePendingGames polls, because a game in either state can still change
    /// without user action.
    /// </summary>
    private readonly SacsGameStatus[] _pendingStates = [SacsGameStatus.EncodingScheduled, SacsGameStatus.EncodingProcessing];
    /// <summary>
    /// Random per instance, and used as the Id in GetDescriptor so playback events published from
    /// this panel carry it.
    /// </summary>
    private readonly int _id = Guid.NewGuid().GetHashCode();
    /// <summary>
    /// Current occurrence passed to LoadSacsGames; the setter compares against it to skip a reload
    /// when the value is unchanged, and the initial picker selection is derived from it.
    /// </summary>
    private GameOccurrence _gameOccurrence = GameOccurrence.Recent;
    /// <summary>
    /// Current competition filter passed to LoadSacsGames, handled the same way as _gameOccurrence.
    /// </summary>
    private CompetitionType _competitionType = CompetitionType.MyEvents;
    /// <summary>
    /// Holds the polling timer only while the panel is selected, and is null otherwise; Dispose
    /// also releases it.
    /// </summary>
    private CompositeDisposable? _pendingStatesSubscriptions;
    private bool _isDisposed;
    /// <summary>
    /// Last status pushed by the token checker; ReloadData returns right after clearing the
    /// repository unless this is Valid.
    /// </summary>
    private ExternalTokenStatusEnum _externalTokenStatus;

    public override HeaderViewModel Header { get; } = new("Camera", null);

    public override bool CanUserClose => false;

    public override bool IsHeaderBarVisible => false;

    public override bool IsHiddenInTabStrip => true;
    public PaneHeaderSharedActionsViewModel PaneHeaderSharedActions { get; }
    public SacsLoginViewModel SacsLoginViewModel { get; }

    /// <summary>
    /// Read from scope access on each get, so bindings only see a change when OnRefreshCompleted
    /// raises PropertyChanged for it.
    /// </summary>
    public bool CanManageEdits => _scopeAccess.ManageSourceEdits;

    public ReactiveCommand<string, Unit> FilterCommand { get; }
    public ReactiveCommand<Unit, Unit> CancelFilterCommand { get; }
    public ICommand PlayAssetCommand { get; }
    public ICommand OpenMyArenaScheduleCommand { get; }
    public ICommand IngestVideoCommand { get; }
    public IFilterOptionsProvider FilterOptionsProvider { get; }
    public ReactiveCommand<Unit, Unit> CreateEditWithSelectedRecordingsCommand { get; }

    private readonly ObservableAsPropertyHelper<bool> _isOnline;
    /// <summary>
    /// Stays false until Online.ServiceStatus produces its first value.
    /// </summary>
    public bool IsOnline => _isOnline.Value;
    public BusyIndicatorViewModel GridBusyIndicator { get; }

    [Reactive]
    public partial double VerticalScrollValue { get; set; }

    [Reactive]
    public partial ListSortDirection DateDefaultSortDirection { get; set; } = ListSortDirection.Descending;

    [Reactive]
    public partial ListSortDirection? DateSortDirection { get; set; } = ListSortDirection.Descending;

    public LayoutOptionsViewModel LayoutOptions { get; }

    [Reactive]
    public partial SacsGamesFoldersViewModel SacsGamesFolders { get; set; }
    public ISacsGamesFolderService FolderService { get; }

    /// <summary>
    /// True while an occurrence or competition switch reloads; the FilterText pipeline drops
    /// changes during that time so two reloads do not overlap.
    /// </summary>
    [Reactive]
    public partial bool IsReloading { get; private set; }

    public IEnumerable<GameOccurrenceOption> GameOccurrenceOptions { get; }
    [Reactive]
    public partial GameOccurrenceOption SelectedGameOccurrenceOption { get; set; }

    public IEnumerable<CompetitionTypeOption> CompetitionTypeOptions { get; }
    [Reactive]
    public partial CompetitionTypeOption SelectedCompetitionTypeOption { get; set; }

    public SacsGamesPanelViewModel(
        PanelPlacement placement,
        AppBroker appBroker,
        InfrastructureBroker infrastructureBroker,
        DataBroker dataBroker,
        ContextBroker contextBroker,
        SacsServices sacsServices,
        PaneHeaderSharedActionsViewModel paneHeaderSharedActions,
        SacsLoginViewModel sacsLoginViewModel,
        ISchedulerProvider schedulerProvider,
        IFilterOptionsProviderFactory filterOptionsProviderFactory)
        : base(placement, appBroker, infrastructureBroker, dataBroker)
    {
        ArgumentNullException.ThrowIfNull(appBroker);
        ArgumentNullException.ThrowIfNull(infrastructureBroker);
        ArgumentNullException.ThrowIfNull(dataBroker);
        ArgumentNullException.ThrowIfNull(contextBroker);
        ArgumentNullException.ThrowIfNull(sacsServices);

        _schedulerProvider = schedulerProvider;
        FilterOptionsProvider = filterOptionsProviderFactory.ForView(PresentationViewType.Camera);

        _scopeAccess = contextBroker.ScopeAccess;
        _dialogService = infrastructureBroker.DialogService;
        _userContext = contextBroker.UserContext;
        _sacsRepository = sacsServices.SacsRepository;
        _optionsProvider = contextBroker.OptionsProvider;
        _configuration = contextBroker.UserConfigurationService;
        LayoutOptions = contextBroker.LayoutOptions;
        PaneHeaderSharedActions = paneHeaderSharedActions;
        SacsLoginViewModel = sacsLoginViewModel;

        GridBusyIndicator = new BusyIndicatorViewModel();

        GameOccurrenceOptions = new[]
        {
            new GameOccurrenceOption(GameOccurrence.Recent, "Recent"),
            new GameOccurrenceOption(GameOccurrence.UpcomingLive, "Upcoming/Live")
        };
        // Setting the selection before subscribing means the subscription's first value matches
        // _gameOccurrence, so SelectGameOccurrence returns without an extra reload at startup.
        SelectedGameOccurrenceOption = GameOccurrenceOptions.First(x => x.GameOccurrence == _gameOccurrence);
        // Every later picker change goes to SelectGameOccurrence; when the setter assigns the
        // option back, the equality check stops any second reload.
        this.WhenAnyValue(x => x.SelectedGameOccurrenceOption)
            .SubscribeAsync(async x => await SelectGameOccurrence(x.GameOccurrence))
            .DisposeWith(Disposables);

        CompetitionTypeOptions = new[]
        {
            new CompetitionTypeOption(CompetitionType.MyEvents, "My Events"),
            new CompetitionTypeOption(CompetitionType.SynergyGames, "Synergy Games"),
            new CompetitionTypeOption(CompetitionType.All, "All")
        };
        // As with the occurrence picker, the first value emitted equals _competitionType and
        // triggers no reload.
        SelectedCompetitionTypeOption = CompetitionTypeOptions.First(x => x.CompetitionType == _competitionType);
        this.WhenAnyValue(x => x.SelectedCompetitionTypeOption)
            .SubscribeAsync(async x => await SelectCompetitionType(x.CompetitionType))
            .DisposeWith(Disposables);

        _isOnline = Online.ServiceStatus
            .ToProperty(this, nameof(IsOnline), scheduler: null, initialValue: false)
            .DisposeWith(Disposables);

        // Enabled only with exactly one selected item; SelectedItem is read when the command runs,
        // not when it is created.
        PlayAssetCommand = ReactiveCommand
            .CreateFromTask(
                cancellationToken => DoPlayGameAsset(SelectedItem, cancellationToken),
                this.WhenAnyValue(x => x.IsSingleSelectedItem))
            .DisposeWith(Disposables);

        // Each run starts DoFilter and stops it when CancelFilterCommand fires, because TakeUntil
        // unsubscribes and StartAsync then cancels the token; the lambda reads CancelFilterCommand
        // only at run time, after it has been assigned below.
        FilterCommand = ReactiveCommand
            .CreateFromObservable<string, Unit>(text => Observable
                .StartAsync(ct => DoFilter(text, ct))
                .TakeUntil(CancelFilterCommand))
            .DisposeWith(Disposables);

        // Cancel is enabled only while a filter is executing.
        CancelFilterCommand = ReactiveCommand
            .Create(() => { }, FilterCommand.IsExecuting)
            .DisposeWith(Disposables);

        // Skip(1) ignores the initial value; typing "ab" then "abc" within one second yields a
        // single "abc" filter, and after trimming "abc " is dropped by DistinctUntilChanged.
        this.WhenAnyValue(x => x.FilterText)
            .Skip(1)
            .Throttle(TimeSpan.FromSeconds(1), schedulerProvider.TaskPool)
            .Select(query => query?.Trim())
            .DistinctUntilChanged()
            .ObserveOn(schedulerProvider.MainThread)
            .Where(_ => !IsReloading)
            .Subscribe(filter =>
            {
                // Any running filter is cancelled before the new one starts; Subscribe is needed
                // because a command's Execute does nothing until subscribed.
                CancelFilterCommand.Execute().Subscribe();
                FilterCommand.Execute(filter).Subscribe();
            })
            .DisposeWith(Disposables);

        // Needs a selection and edit permission; since CanManageEdits is a plain getter,
        // WhenAnyValue sees it change only when OnRefreshCompleted raises PropertyChanged.
        CreateEditWithSelectedRecordingsCommand = ReactiveCommand
            .CreateFromTask(
                cancellationToken => DoCreateEditWithSelectedRecordings(cancellationToken),
                this.WhenAnyValue(x => x.HasSelection, x => x.CanManageEdits, (hasSelection, canManageEdits) => hasSelection && canManageEdits))
            .DisposeWith(Disposables);

        // Opens the external schedule page, enabled by the online service status observed on the
        // UI thread.
        OpenMyArenaScheduleCommand = ReactiveCommand
            .Create(() =>
                {
                    appBroker.Application.NavigateToUri("https://myarena.bralavan.com/");
                },
                dataBroker.Online.ServiceStatus.ObserveOnUI())
            .DisposeWith(Disposables);

        // Ingestion is offered only for a single selected game whose status is still Created.
        IngestVideoCommand = ReactiveCommand
            .CreateFromTask(
                cancellationToken => DoIngestVideo(SelectedItem, cancellationToken),
                this.WhenAnyValue(x => x.IsSingleSelectedItem, x => x.SelectedItem.Status,
                    (isSingle, status) => isSingle && status == SacsGameStatus.Created))
            .DisposeWith(Disposables);

        OpenMyArenaScheduleCommand = ReactiveCommand
            .Create(() => { appBroker.Application.NavigateToUri("https://myarena.bralavan.com/"); },
                dataBroker.Online.ServiceStatus.ObserveOnUI())
            .DisposeWith(Disposables);

        // Repository changes are moved to the UI thread, sorted by StartRecording newest first,
        // and copied into ItemsSourceList.
        _sacsRepository.Connect()
            .ObserveOnUI()
            .SortBy(game => game.StartRecording, SortDirection.Descending)
            .PopulateIntoSourceList(ItemsSourceList);

        // Matches the view sort to the default Recent occurrence, descending by StartRecording;
        // SetSelectedGameOccurrenceAndReload replaces it when the occurrence changes.
        ItemsProxy.UpdateSorting(nameof(SacsGameViewModel.StartRecording), false);

        // An edits refresh anywhere in the app reloads this panel on a background thread.
        EventManager.GetEvent<RefreshEditsEvent>()
            .SubscribeAsync(RefreshEditsEventHandler, ThreadOption.BackgroundThread)
            .DisposeWith(Disposables);

        // On logout the panel's items are cleared on the UI thread.
        EventManager.GetEvent<ApplicationLogoutEvent>()
            .Subscribe(ApplicationLogoutEventHandler, ThreadOption.UIThread)
            .DisposeWith(Disposables);

        // A login to the external service reloads the list, recording telemetry in
        // SacsLoginEventHandler.
        EventManager.GetEvent<SacsLoginEvent>()
            .SubscribeAsync(SacsLoginEventHandler, ThreadOption.BackgroundThread)
            .DisposeWith(Disposables);

        // A folder change drops the selection, so no game hidden by the new folder stays selected,
        // then re-applies the filter.
        this.WhenAnyValue(x => x.SacsGamesFolders.SelectedFolder)
            .Subscribe(_ =>
            {
                SelectedItem = null;
                RefreshItemsInCurrentFolder();
            })
            .DisposeWith(Disposables);

        // The folder factory gets the two permanent ids and a callback that does nothing.
        _folderViewModelFactory = new FolderViewModelFactory(SacsGamesRootFolderId, SacsGamesSearchFolderId, _ => { });
        FolderService = new SacsGamesFolderService(_sacsRepository);
        SacsGamesFolders = new SacsGamesFoldersViewModel("Camera Folders", FolderService, _folderViewModelFactory, [])
        {
            CanShowInfoDialog = false
        };

        // The folders view can ask for the visible items to be filtered again, which reuses the
        // same predicate.
        SacsGamesFolders.RefreshEditsRequested.Subscribe(_ => RefreshItemsInCurrentFolder()).DisposeWith(Disposables);
        // Registers the two fixed folders; IsSacsGameForSelectedFolder gives each of them special
        // handling by id.
        FolderService.AddPermanentFolder(SacsGamesRootFolderId, "Arenas");
        FolderService.AddPermanentFolder(SacsGamesSearchFolderId, "Display all Recordings");

        // Shows loading until the token checker reports a result.
        IsLoading = true;
        // Every status is stored for ReloadData; Waiting shows loading, Valid hides it, Invalid
        // hides it and empties the list, and any other value leaves IsLoading as it was.
        sacsServices.ExternalRefreshTokenCheckerService.ExternalTokenStatus.ObserveOnUI()
            .Subscribe(status =>
            {
                _externalTokenStatus = status;
                switch (status)
                {
                    case ExternalTokenStatusEnum.WaitingForTokenCheckResult:
                        IsLoading = true;
                        break;
                    case ExternalTokenStatusEnum.Valid:
                        IsLoading = false;
                        break;
                    case ExternalTokenStatusEnum.Invalid:
                        IsLoading = false;
                        ItemsSourceList.Clear();
                        break;
                }
            }).DisposeWith(Disposables);

        // Only the first Valid status triggers a load; later reloads come from events, picker
        // changes or filtering.
        sacsServices.ExternalRefreshTokenCheckerService.ExternalTokenStatus.ObserveOnUI()
            .Where(o => o == ExternalTokenStatusEnum.Valid)
            .Take(1)
            .SubscribeAsync(_ => ReloadDataWithBusyIndicator()).DisposeWith(Disposables);

        // The periodic token check starts the first time the panel is selected, and only once.
        this.WhenAnyValue(o => o.IsSelected)
            .Where(o => o)
            .Take(1)
            .SubscribeAsync(async _ => { await sacsServices.ExternalRefreshTokenCheckerService.StartPeriodicCheck(); })
            .DisposeWith(Disposables);

        // While the panel is selected, pending games are refreshed 10 seconds after selection and
        // then every 60 seconds; deselecting disposes the timer and clears the field, so each
        // selection period gets a new one.
        this.WhenAnyValue(o => o.IsSelected)
            .Subscribe(isSelected =>
            {
                if (isSelected)
                {
                    _pendingStatesSubscriptions ??= [];

                    Observable
                        .Timer(TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(60), _schedulerProvider.TaskPool)
                        .ObserveOnUI().SubscribeAsync(UpdatePendingGames)
                        .DisposeWith(_pendingStatesSubscriptions);
                }
                else
                {
                    _pendingStatesSubscriptions?.Dispose();
                    _pendingStatesSubscriptions = null;
                }
            });
    }

    /// <summary>
    /// Builds three new items on every get, each bound to its command so enablement follows that
    /// command's can-execute.
    /// </summary>
    public IEnumerable<ContextMenuItemViewModel> MenuItems
    {
        get
        {
            yield return new ContextMenuItemViewModel("Play", PlayAssetCommand);
            yield return new ContextMenuItemViewModel("Create Edit...", CreateEditWithSelectedRecordingsCommand);
            yield return new ContextMenuItemViewModel("Request Ingestion...", IngestVideoCommand)
            {
                IconResourceName = "IngestVideo"
            };
        }
    }

    /// <summary>
    /// The status is read again after the refresh. Only a game still Created asks for confirmation; any
    /// other status goes straight to the asset request.
    /// </summary>
    private async Task DoIngestVideo(SacsGameViewModel? sacsGameViewModel, CancellationToken cancellationToken)
    {
        // Nothing to ingest without a game.
        if (sacsGameViewModel == null) return;

        // Uses the returned instance from here on, because the status may have changed since the
        // list was loaded.
        sacsGameViewModel = await RefreshGame(sacsGameViewModel);

        bool hasNotAccepted =
            sacsGameViewModel.Status == SacsGameStatus.Created
            && !await _dialogService.ConfirmDialogAsync(
                Strings.IngestSacsVideoTitle,
                Strings.IngestSacsVideoMessage);
        if (hasNotAccepted)
            return;

        await DoIngestVideoInternal(sacsGameViewModel, cancellationToken);
    }

    private async Task<GameAsset?> DoIngestVideoInternal(SacsGameViewModel sacsGameViewModel, CancellationToken cancellationToken)
    {
        // The activity is marked Ok only when an asset comes back; otherwise its status is left
        // unset.
        using var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Camera.Ingest);

        // Requests the asset for this one game id and takes the first result, or null when none is
        // returned.
        var gameAsset = (await GetGameAssets([sacsGameViewModel.GameId], cancellationToken)).FirstOrDefault();
        if (gameAsset != null)
        {
            activity?.SetStatus(ActivityStatusCode.Ok);
        }

        return gameAsset;
    }

    private async Task DoCreateEditWithSelectedRecordings(CancellationToken cancellationToken)
    {
        // Snapshots the selection so later selection changes do not alter which games are
        // processed.
        var selectedGames = SelectedItems.ToList();
        if (!selectedGames.Any()) return;

        // Games are refreshed one after another while the busy state is shown.
        await WithBusy(async () =>
        {
            SendStatusUpdate("Refreshing game(s) ...");
            foreach (var selectedGame in selectedGames)
            {
                await RefreshGame(selectedGame);
            }
        });

        // Games still Created after the refresh need ingestion. If the user declines, the whole edit
        // creation stops, not just those games.
        var unscheduledGames = selectedGames.Where(x => x.Status == SacsGameStatus.Created).ToList();
        if (unscheduledGames.Any())
        {
            if (!await _dialogService.ConfirmDialogAsync(
                    Strings.ScheduleSacsIngestionTitle,
                    Strings.ScheduleSacsIngestionMessage
                ))
            {
                return;
            }

            // Requests ingestion for each game still Created before the edit dialog opens.
            await IngestAndRefreshGames(unscheduledGames, cancellationToken);
        }

        // The dialog is prefilled with the create action and placement saved from the last use,
        // and lists each game by AltTitle and StartRecording.
        var viewModel = new CreateEditWithSelectionDialogViewModel(InfrastructureBroker, AppBroker, _scopeAccess,
            selectedGames.Select(x => new SelectableItemViewModel(x, x.AltTitle, x.StartRecording)))
        {
            Title = Strings.CreateEditFromSacsDialogTitle,
            SelectedCreateAction = _scopeAccess.TryGetStoredSelectionAction(_optionsProvider.Current.SacsOptions.CreateEditWithSelectedSacsGamesAction),
            SelectedPlacement = _optionsProvider.Current.SacsOptions.OpenToPlacement
        };
        // A cancelled dialog ends here without saving options or creating anything.
        var resultViewModel = await _dialogService.NavigateToAsync(viewModel);
        if (!resultViewModel.Accepted)
        {
            return;
        }

        // Stores the chosen action and placement and saves them, so the next dialog opens with
        // these values.
        _optionsProvider.Current.Update(x =>
        {
            x.CreateEditWithSelectedSacsGamesAction = resultViewModel.SelectedCreateAction;
            x.OpenToPlacement = resultViewModel.SelectedPlacement;
        });
        await _configuration.SaveSacsOptions();

        // The cast holds because the dialog items were built from SacsGameViewModel instances
        // above; an action other than the two handled throws.
        await CreateEditAndRequestOpen(
            resultViewModel.Files.Select(x => (SacsGameViewModel)x.Item).ToArray(),
            resultViewModel.EditName,
            () => resultViewModel.SelectedCreateAction switch
            {
                CreateEditWithSelectionAction.CreateTimeline => new TeamSourceEditReference(),
                CreateEditWithSelectionAction.CreateCustomEdit => new CustomEditReference(),
                _ => throw new ArgumentOutOfRangeException($"Unhandled {resultViewModel.SelectedCreateAction}")
            },
            resultViewModel.SelectedPlacement,
            cancellationToken);
    }

    /// <summary>
    /// Fetches assets for all games in parallel, builds the edit reference from the factory, fills
    /// in sport, title, source, asset ids and playlist type, then raises OpenEditEvent for the
    /// chosen placement.
    /// </summary>
    private async Task CreateEditAndRequestOpen(
        SacsGameViewModel[] games,
        string name,
        Func<AssetEditReferenceBase> createEditReference,
        PanelPlacement placement,
        CancellationToken token)
    {
        // Task.WhenAll keeps input order, so assetIds follow the order of games.
        var assets = await GetGameAssets(games.Select(x => x.GameId), token);

        var assetIds = assets.Select(a => a.AssetId).ToArray();

        var editReference = createEditReference.Invoke();
        // The edit takes the sport from the current user's default sport.
        editReference.SportId = _userContext.Current.DefaultSport.Id;
        editReference.Title = name;
        editReference.RecordingSource = RecordingSource.Spectrum;
        editReference.AssetIds = assetIds;
        editReference.PlaylistType = new TeamSourceEditPlaylistType(RecordingSource.Spectrum);

        // The filter reference sets AutoPlay to false, so the opened edit does not start playing
        // by itself.
        EventManager.Raise<OpenEditEvent, OpenEditEventArgs>(
            new OpenEditEventArgs(
                editReference,
                new TeamSourceEditFilterReference(name){AutoPlay = false},
                placement,
                true,
                false
                ));
    }

    /// <summary>
    /// Ingests in sequence and checks cancellation after each game, so after a cancel at most the
    /// game in progress completes.
    /// </summary>
    private async Task IngestAndRefreshGames(IEnumerable<SacsGameViewModel> unscheduledGames, CancellationToken cancellationToken)
    {
        foreach (var unscheduledGame in unscheduledGames)
        {
            await DoIngestVideoInternal(unscheduledGame, cancellationToken);

            if (cancellationToken.IsCancellationRequested)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Starts all requests at once; the result array keeps input order, and the task faults if any
    /// request fails.
    /// </summary>
    private async Task<GameAsset[]> GetGameAssets(IEnumerable<long> gameIds, CancellationToken cancellationToken)
    {
        return await Task.WhenAll(gameIds.Select(o =>
            _sacsRepository.GetGameAsset(o, cancellationToken)));
    }

    /// <summary>
    /// What happens depends on the refreshed status. Created offers to request ingestion,
    /// EncodingScheduled shows a message only, and EncodingProcessing or Completed play the live
    /// stream from its start. Failed does nothing, and any other value throws.
    /// </summary>
    private async Task DoPlayGameAsset(SacsGameViewModel? sacsGameViewModel, CancellationToken cancellationToken)
    {
        if (sacsGameViewModel == null) return;

        sacsGameViewModel = await RefreshGame(sacsGameViewModel);

        switch (sacsGameViewModel.Status)
        {
            case SacsGameStatus.Created:
                // The prompt joins the playback message with the scheduling question; ingestion is
                // requested only on confirmation.
                if (await _dialogService.ConfirmDialogAsync(
                        Strings.IngestSacsVideoTitle,
                        Strings.PlaybackSacsVideoMessage + Environment.NewLine + Strings.PlaybackSacsVideoSchedule))
                {
                    await DoIngestVideoInternal(sacsGameViewModel, cancellationToken);
                }

                break;

            case SacsGameStatus.EncodingScheduled:
                await _dialogService.MessageBoxAsync(
                    Strings.IngestSacsVideoTitle,
                    Strings.PlaybackSacsVideoMessage,
                    ["OK"]);
                break;

            case SacsGameStatus.EncodingProcessing:
            case SacsGameStatus.Completed:

                var description = SelectedItem!.AltTitle;
                // The asset lookup is reused here to get the asset id; without an asset nothing is
                // played.
                var gameAsset = await DoIngestVideoInternal(sacsGameViewModel, cancellationToken);
                if (gameAsset == null) return;

                // Loads the asset into the media player as a live stream seeking to its start,
                // tagged with this panel's descriptor.
                EventManager.GetEvent<MediaPlayerLoadContentEvent>()
                    .Publish(new MediaPlayerLoadContentEventArgs(StreamPlaybackMode.Live, true)
                    {
                        Content = new StreamMediaPlaybackSource(new HyperAssetLookup
                            {
                                AssetID = gameAsset.AssetId
                            },
                            description),
                        SeekMode = new SeekToStart(true),
                        PlaylistType = new TeamSourceEditPlaylistType(RecordingSource.Spectrum),
                        Panel = GetDescriptor()
                    });
                break;

            case SacsGameStatus.Failed:
                break;

            default:
                // Any status not listed above is rejected with the numeric enum value.
                throw new InvalidEnumArgumentException(nameof(sacsGameViewModel.Status),
                    (int)sacsGameViewModel.Status, sacsGameViewModel.Status.GetType());
        }
    }

    /// <summary>
    /// SelectedItem is captured and restored around the repository call, so a refresh does not
    /// leave the selection changed. Completed games are not fetched again and are returned as they are.
    /// </summary>
    private async Task<SacsGameViewModel> RefreshGame(SacsGameViewModel sacsGameViewModel)
    {
        var selectedItem = SelectedItem;
        // A Completed game skips the repository call and is returned as the same instance.
        var refreshed = sacsGameViewModel.Status != SacsGameStatus.Completed ? await _sacsRepository.RefreshGame(sacsGameViewModel.GameId) : sacsGameViewModel;
        SelectedItem = selectedItem;

        return refreshed;
    }

    public bool CanShowMenu => MenuItems.Any();

    /// <summary>
    /// The event arguments are not used; any edits refresh reloads the whole list.
    /// </summary>
    private async Task RefreshEditsEventHandler(EditTypeEventArgs arg)
    {
        await Refresh();
    }

    /// <summary>
    /// Reload first, then let the UI re-read permission-dependent state.
    /// </summary>
    public async Task Refresh()
    {
        await ReloadDataWithBusyIndicator();
        OnRefreshCompleted();
    }

    private async Task SacsLoginEventHandler(EventArgs args)
    {
        // Records a login activity marked Ok on success and Error on failure; the exception is
        // rethrown.
        using var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Camera.Login);
        try
        {
            await Refresh();
            activity?.SetStatus(ActivityStatusCode.Ok);
        }
        catch (Exception)
        {
            activity?.SetStatus(ActivityStatusCode.Error);
            throw;
        }
    }

    /// <summary>
    /// Reloads with the current FilterText inside the grid busy indicator.
    /// </summary>
    private Task ReloadDataWithBusyIndicator()
    {
        return GridBusyIndicator.WithBusyIndicatorAsync(ReloadData(FilterText));
    }

    private async Task ReloadData(string filter, CancellationToken cancellationToken = default)
    {
        // Clearing comes before the token check, so an invalid token leaves the list empty rather
        // than stale.
        _sacsRepository.Clear();

        if (_externalTokenStatus != ExternalTokenStatusEnum.Valid) return;

        SendStatusUpdate("Loading Camera games...");
        // Folders load before games, so folder membership exists when games arrive and the filter
        // is applied.
        await LoadFolders();
        await _sacsRepository.LoadSacsGames(_gameOccurrence, _competitionType, filter, cancellationToken);
    }

    private void OnRefreshCompleted()
    {
        // Runs on the UI thread: CanManageEdits is re-announced so its bindings and command states
        // update, and the shared header commands refresh.
        Dispatcher.BeginInvoke(() =>
        {
            this.RaisePropertyChanged(nameof(CanManageEdits));
            PaneHeaderSharedActions.RefreshCommands();
        });
    }

    private async Task LoadFolders()
    {
        // The folder load runs on the dispatcher, and the outer await waits for the inner async
        // work.
        await Dispatcher.InvokeAsync(async () =>
        {
            await FolderService.LoadSacsGamesFolders();
        });
    }

    private void ApplicationLogoutEventHandler(EventArgs obj)
    {
        // Clears the panel on logout with the flag set to true.
        Clear(true);
    }

    protected override void OnSelectedItemsChanged()
    {
        // Selecting items makes this the active panel and updates HasSelection for bindings such
        // as the create-edit command.
        Activate();
        this.RaisePropertyChanged(nameof(HasSelection));
    }

    public override PanelDescriptor GetDescriptor()
    {
        // Always reports the Bottom placement, whatever placement the panel was created with, plus
        // this instance's id and an empty playlist type.
        return new PanelDescriptor(PanelPlacement.Bottom)
        {
            Id = _id,
            PlaylistType = new PlaylistType()
        };
    }

    public override void Activate()
    {
        base.Activate();
        // Tells the app which panel is active and whether it has a selection.
        RaiseActivePanelChangedEvent(HasSelection);
    }

    private async Task DoFilter(string? filter, CancellationToken cancellationToken = default)
    {
        // The filter text is passed straight to LoadSacsGames, together with the command's
        // cancellation token.
        await GridBusyIndicator.WithBusyIndicatorAsync(ReloadData(filter!, cancellationToken));
    }

    internal async Task SelectGameOccurrence(GameOccurrence gameOccurrence)
    {
        try
        {
            // Set before the reload and reset in finally, so a failed reload does not leave
            // filtering blocked.
            IsReloading = true;

            await SetSelectedGameOccurrenceAndReload(gameOccurrence);
        }
        finally
        {
            IsReloading = false;
        }
    }

    private async Task SetSelectedGameOccurrenceAndReload(GameOccurrence gameOccurrence)
    {
        // No reload when the value is unchanged, which also ends the re-entry caused by assigning
        // the option below.
        if (_gameOccurrence == gameOccurrence)
        {
            return;
        }

        _gameOccurrence = gameOccurrence;

        // Keeps the picker in step when this is called directly rather than from the picker.
        SelectedGameOccurrenceOption = GameOccurrenceOptions.First(x => x.GameOccurrence == _gameOccurrence);

        // Upcoming/Live sorts soonest first, Recent sorts newest first; any other occurrence
        // throws.
        bool isStartRecordingAscending = _gameOccurrence switch
        {
            GameOccurrence.UpcomingLive => true,
            GameOccurrence.Recent => false,
            _ => throw new ArgumentOutOfRangeException($"Unhandled {_gameOccurrence}")
        };
        // Removing the sort first discards any column sort the user applied before the new default
        // is set.
        ItemsProxy.RemoveSorting();
        ItemsProxy.UpdateSorting(nameof(SacsGameViewModel.StartRecording), isStartRecordingAscending);
        await ReloadDataWithBusyIndicator();

        // Updates the date column's sort indicators on the UI thread after the reload, matching
        // the sort set above.
        Dispatcher.BeginInvoke(() =>
        {
            DateSortDirection = isStartRecordingAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
            DateDefaultSortDirection = isStartRecordingAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
        });
    }

    internal async Task SelectCompetitionType(CompetitionType competitionType)
    {
        try
        {
            // Same guard as SelectGameOccurrence: reloading is flagged for the duration and
            // cleared even on failure.
            IsReloading = true;

            await SetSelectedCompetitionTypeAndReload(competitionType);
        }
        finally
        {
            IsReloading = false;
        }
    }

    private async Task SetSelectedCompetitionTypeAndReload(CompetitionType competitionType)
    {
        // No reload when the competition type is unchanged.
        if (_competitionType == competitionType)
        {
            return;
        }

        _competitionType = competitionType;

        // Keeps the picker in step when called directly; unlike the occurrence switch, sorting
        // stays as it is.
        SelectedCompetitionTypeOption = CompetitionTypeOptions.First(x => x.CompetitionType == _competitionType);

        await ReloadDataWithBusyIndicator();
    }

    ItemsSelectionData<SacsGameDragDropData> IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>.GetDragData(DragData data)
    {
        // The drag carries only game ids from the current selection, with no source panel
        // descriptor.
        var itemsToDrag = SelectedItems.Select(o => new SacsGameDragDropData(o.GameId)).ToArray();
        return new ItemsSelectionData<SacsGameDragDropData>(itemsToDrag, PanelDescriptor.None)
        {
            ConfirmDropBySource = async () => await ConfirmDropBySource(itemsToDrag)
        };
    }

    /// <summary>
    /// All dragged games are refreshed in parallel while busy is shown. This returns true when none
    /// is Created, or when the user confirms scheduling their ingestion.
    /// </summary>
    private async Task<bool> ConfirmDropBySource(SacsGameDragDropData[] itemsToDrag)
    {
        SacsGameViewModel[]? draggedGames = null;
        await WithBusy(async () =>
        {
            SendStatusUpdate(Strings.StatusUpdateRefreshingStatus);

            draggedGames = await Task.WhenAll(itemsToDrag.Select(x => _sacsRepository.RefreshGame(x.GameId)));
        });

        // The property pattern also skips null entries; with no Created game, no dialog is shown
        // and the drop is allowed.
        var hasNotAccepted = draggedGames!.Where(x => x is { Status: SacsGameStatus.Created })
                                    .ToList().Any()
                             && !await _dialogService.ConfirmDialogAsync(
                                 Strings.ScheduleSacsIngestionTitle,
                                 Strings.ScheduleSacsIngestionMessage);
        return !hasNotAccepted;
    }

    bool IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>.CanInitiateDragging(InitiateDraggingData data)
    {
        // Dragging starts only when at least one game is selected.
        return SelectedItems.Any();
    }

    bool IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>.CanAcceptDrop(ItemsSelectionData<SacsGameDragDropData> draggedData, DropData dropData)
    {
        // This panel is only a drag source; drops onto it are always refused.
        return false;
    }

    Task IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>.AcceptDrop(DropData dropData, ItemsSelectionData<SacsGameDragDropData> draggedItems)
    {
        return Task.CompletedTask;
    }

    protected override void Dispose(bool disposing)
    {
        // Pending timers are released only on the first call with disposing true; the base class
        // is disposed on every call.
        if (!_isDisposed)
        {
            if (disposing)
            {
                _pendingStatesSubscriptions?.Dispose();
                _pendingStatesSubscriptions = null;
            }

            _isDisposed = true;
        }

        base.Dispose(disposing);
    }

    private void RefreshItemsInCurrentFolder()
    {
        // Replaces the proxy's filter with a fresh predicate so every item is tested against the
        // current folder again.
        ItemsProxy.Filter.AddOrUpdate(ItemsProxy, GetFilter());
    }

    private bool IsSacsGameForSelectedFolder(SacsGameViewModel sacsGameViewModel)
    {
        // With no folder or the search folder selected, every game passes.
        if (SacsGamesFolders.SelectedFolder == null || SacsGamesFolders.SelectedFolder.Id == _folderViewModelFactory.SearchFolderId)
        {
            return true;
        }

        // The root folder shows no games.
        if (SacsGamesFolders.SelectedFolder != null && SacsGamesFolders.SelectedFolder.Id == _folderViewModelFactory.RootFolderId)
        {
            return false;
        }

        // For any other folder, membership is decided by the folder service from the folder's
        // model.
        return FolderService.IsGameInFolder(sacsGameViewModel, SacsGamesFolders.SelectedFolder.Model);
    }

    protected override Func<SacsGameViewModel, bool>? GetFilter()
    {
        // Only folder membership decides visibility here; the text filter is applied by the
        // repository load instead.
        return sacsGame =>
        {
            if (!IsSacsGameForSelectedFolder(sacsGame))
                return false;

            return true;
        };
    }

    /// <summary>
    /// Only EncodingScheduled or EncodingProcessing games whose start time has passed (local clock) are refreshed.
    /// Refreshes run one at a time.
    /// </summary>
    private async Task UpdatePendingGames()
    {
        var sacsGameViewModels =
            Items.Where(g => _pendingStates.Contains(g.Status) && g.StartRecording <= DateTime.Now).ToList();

        foreach (var sacsGameViewModel in sacsGameViewModels.Where(g => _pendingStates.Contains(g.Status)))
        {
            await RefreshGame(sacsGameViewModel);
        }
    }

    public override bool Execute(ActionKeys action, HotKey key)
    {
        // This panel handles no hotkeys, so every action is left to others.
        return false;
    }

    /// <summary>The app's info bubbles, shown over the camera login text.</summary>
    public Pelberia.Editor.ViewModel.Dialogs.IInfoBubbleProvider InfoBubbleProvider => AppBroker.InfoBubbleProvider;
}
