/*
 * Drives the playlist panel of one edit: it loads the edit's clips and slides into a sorted,
 * filterable row list, plays them, and keeps that list in step with outside changes to clip
 * arrangement, tags and permissions. Loading goes through LoadPlaylist, which rebuilds the rows,
 * schedules media sync jobs, renumbers timeline-ordered edits and then merges user-tag category
 * columns into the grid's column set. Playback follows one PlaybackItem: row activation, deletions
 * and media-transition events all route through PlayItem, which raises the player load event.
 * Sorting, shuffle and grouping share ItemsProxy, and several commands (save order, paste,
 * duplicate, drag reorder) are only allowed when that proxy is in its default Order-ascending
 * state.
 */
#nullable enable

using DynamicData;
using DynamicData.Binding;
using DynamicData.Kernel;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Serilog;
using Pelberia.Client;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.ShotChart.Enums;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Helper;
using Pelberia.Client.Media;
using Pelberia.Client.Reporting;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Telemetry;
using Pelberia.Controls;
using Pelberia.Data;
using Pelberia.Data.Utils;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Infrastructure.Utilities;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Content;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Tagging;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Configuration;
using Pelberia.Editor.Services.Content;
using Pelberia.Editor.Services.HotKeys;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using Pelberia.Editor.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Playlist;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.HotKeys;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.Editor.ViewModel.Services.SearchPanelFilters;
using Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;
using Pelberia.Editor.ViewModel.Telemetry;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;
using Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters;
using Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Bridges;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.Panels;

public partial class PlaylistPanelViewModel : ContentPanelBaseViewModel, IAppActionTarget, IContextMenuProviderAsync,
    IContextMenuDataContextProvider, IGridColumnsContextMenuProvider, IShotChartPanel, IDragDropTarget<ItemsSelectionData<CustomerClipRowBaseViewModel>>, IDragDropTarget,
    IDragDropTarget<FileNamesListData>, IContextDependentGridColumnPositionPersistence, IContextDependentGridColumnVisibilityPersistence
{
    public IFilterOptionsProvider FilterOptionsProvider { get; }

    public override PresentationViewType ViewType => PresentationViewType.Playlist;

    /// <summary>
    /// True for every edit type other than a custom edit, and also true while Edit is null, because
    /// the null-propagated type then differs from CustomEdit.
    /// </summary>
    public bool IsPlaylistLimited => Edit?.Data.EditType != EditType.CustomEdit;
    public bool ShowCreateCustomerEditCommand => string.IsNullOrEmpty(EditId);
    public bool ShowDeleteRowsCommand => CanEdit;
    public bool ShowAddTitleSlideCommand => !IsPlaylistLimited && CanEdit;
    public bool ShowSendEditCommands => !string.IsNullOrEmpty(EditId);
    /// <summary>
    /// The save-order action only makes sense when the visible sort differs from the stored Order,
    /// so it is hidden while HasDefaultOrder holds.
    /// </summary>
    public bool ShowSaveOrderCommand => !IsPlaylistLimited && CanEdit && !HasDefaultOrder();

    public ICommand AddGroupBeforeCommand { get; }
    public ICommand AddGroupAfterCommand { get; }

    [Reactive]
    public partial double VerticalScrollValue { get; set; }

    [Reactive]
    public partial bool IsEditing { get; set; }
    [Reactive]
    public partial bool IsShuffleActive { get; set; }
    [Reactive]
    public partial bool IsGroupingEnabled { get; set; }

    public IDelegateCommand AddToDestinationCommand { get; set; }

    public ICommand RowActivatedCommand { get; set; }

    public ICommand BeginningEditCommand { get; set; }

    public ICommand CellEditEndedCommand { get; set; }

    public IDelegateCommand SaveOrderCommand { get; set; }

    public ICommand ToggleGroupingCommand { get; set; }

    public IDelegateCommand ToggleShuffleCommand { get; }
    public ICommand EditAutoTitleCommand { get; set; }
    public bool CacheOnly { get; set; }

    public ShotChartViewModel ShotChart { get; }
    /// <summary>The app's info bubbles, shown next to the shot chart expander.</summary>
    public Pelberia.Editor.ViewModel.Dialogs.IInfoBubbleProvider InfoBubbleProvider => AppBroker.InfoBubbleProvider;
    public LocalLayoutOptionsViewModel LayoutOptions { get; }

    /// <summary>
    /// Column layout defined by the edit type config; category columns
    /// appended at runtime are not part of this list.
    /// </summary>
    private List<BasePlaylistViewColumn> BasePlaylistColumns { get; set; } = [];

    private readonly List<PlaylistUserTagCategoryViewColumn> _materializedCategoryColumns = [];

    public PlaylistPanelViewModel(
        PlaylistType playlistType,
        PanelPlacement placement,
        AppBroker appBroker,
        InfrastructureBroker infrastructureBroker,
        DataBroker dataBroker,
        ContextBroker contextBroker,
        ISyncJobsRegistry syncJobsRegistry,
        ISportsContentAdapterFactory sportsContentAdapterFactory,
        BusyDispatcher busy,
        IPlaylistRowFactory rowFactory,
        IMediaPlayerStateProvider playerState,
        IMediaPlayerCurrentItemService mediaPlayerCurrentItem,
        ISchedulerProvider schedulerProvider,
        IContentHelper contentHelper,
        ILiveCaptureStateService liveCaptureStateService,
        IBulkTextOverlayService bulkTextOverlayService,
        ITextOverlayCanvasSaver textOverlayCanvasSaver,
        IAutoSavedEditRegistry autoSavedEditRegistry,
        ITaggingCommander taggingCommander,
        IEditRelatedDataHelper editRelatedDataHelper,
        IStatsReportingService statsReportingService,
        IFileSystemHelper fileSystemHelper,
        IMediaControlStateProvider controlState,
        ITagsInfoProvider tagsConverter,
        IClipRowTagsContextMenuViewModelProvider clipContextMenuVMProvider,
        ICondensePlaybackHandlerNoContent condensePlayback,
        IHyperManagerService assetLocator,
        ShotChartViewModel shotChart,
        IShotChartAdapterFactory shotChartAdapterFactory,
        IAutoTitleService autoTitleService,
        IJobProgressManager jobProgressManager,
        IFnHotKeyManager fnHotKeyManager,
        IMessagingService messagingService,
        ISearchPanelFilterPresetRepository searchPanelFilterPresetRepository,
        IFilterOptionsProviderFactory filterOptionsProviderFactory) :
        base(playlistType, placement, appBroker, infrastructureBroker, dataBroker, contextBroker, syncJobsRegistry, sportsContentAdapterFactory, busy, rowFactory,
            playerState, mediaPlayerCurrentItem, schedulerProvider, contentHelper, liveCaptureStateService, bulkTextOverlayService, textOverlayCanvasSaver, autoSavedEditRegistry, taggingCommander, editRelatedDataHelper, statsReportingService, fileSystemHelper, autoTitleService, jobProgressManager, messagingService)
    {
        _tagsConverter = tagsConverter ?? throw new ArgumentNullException(nameof(tagsConverter));
        _clipContextMenuVMProvider = clipContextMenuVMProvider ?? throw new ArgumentNullException(nameof(clipContextMenuVMProvider));
        // The shuffler works on ItemsProxy itself, so turning shuffle on or off changes the sort
        // of the same view the grid shows.
        _itemsShuffler = new ListShuffler<CustomerClipRowBaseViewModel>(ItemsProxy);
        _condensePlayback = condensePlayback ?? throw new ArgumentNullException(nameof(condensePlayback));
        _fnHotKeyManager = fnHotKeyManager;
        _container = infrastructureBroker.Container;
        // The coordinator is resolved from the container rather than injected, and construction
        // fails at once if it is missing, because all column merging and persistence below depends
        // on it.
        _userTagCategoryColumnCoordinator = _container.GetService<PlaylistUserTagCategoryColumnCoordinator>()
                                             ?? throw new InvalidOperationException($"{nameof(PlaylistUserTagCategoryColumnCoordinator)} is not registered.");

        // Commands
        RowActivatedCommand = MvvmManager.CreateCommand(DoRowActivated);
        BeginningEditCommand = MvvmManager.CreateCommand(DoBeginningEditCommand);
        CellEditEndedCommand = MvvmManager.CreateCommand(DoCellEditEndedCommand);

        // Availability follows the media control state; the subscription below re-evaluates the
        // command each time CanAddToDestination changes, since a delegate command does not observe
        // that property by itself.
        AddToDestinationCommand = MvvmManager.CreateCommand(DoAddToDestination, () => controlState.CanAddToDestination);

        controlState.WhenAnyValue(_ => _.CanAddToDestination).Subscribe(_ => this.InvalidateCommand(AddToDestinationCommand)).DisposeWith(Disposables);

        // Saving order is tied to ShowSaveOrderCommand, so the sorting-changed handler in
        // InitSubscriptions must invalidate this command whenever the sort changes.
        SaveOrderCommand = MvvmManager.CreateCommand(async () => await DoSaveOrder(), () => ShowSaveOrderCommand);

        ToggleShuffleCommand = MvvmManager.CreateCommand(DoToggleIsShuffleActive, () => CanEdit);
        ToggleGroupingCommand = MvvmManager.CreateCommand(() => DoToggleIsGroupingEnabled());

        LayoutOptions = new LocalLayoutOptionsViewModel
        {
            PaneWidth = new CommonGridLength(300, false),
            IsPaneExpanded = false
        };

        ShotChart = shotChart;
        ShotChart.Mode = ShotChartMode.Playlist;
        ShotChart.Sport = contextBroker.UserContext.Current.DefaultSport.ToShotChartSport();
        // The bridge is owned only through Disposables; no field keeps it, so it lives exactly as
        // long as this panel's subscriptions.
        new PlaylistShotChartBridge(this, shotChart, shotChartAdapterFactory).DisposeWith(Disposables);

        // Add group command availability conditions
        var hasValidGroupSelectionObservable = this.WhenAnyValue(
            o => o.ShowAddTitleSlideCommand,
            o => o.SelectedItems.Count,
            (b, i) => (b, i)).Select(o => o.b && o.i == 1);

        AddGroupAfterCommand = ReactiveCommand.CreateFromTask(DoCreateGroupAfter, hasValidGroupSelectionObservable).DisposeWith(Disposables);
        AddGroupBeforeCommand = ReactiveCommand.CreateFromTask(DoCreateGroupBefore, hasValidGroupSelectionObservable).DisposeWith(Disposables);

        // Auto-title editing needs edit rights and at least one selected row; results are observed
        // on the main thread because the command's can-execute state feeds UI bindings.
        var observableCommandCanExecute = this.WhenAnyValue(
            o => o.CanEdit,
            o => o.SelectedItems.Count,
            (b, i) => (b, i)).Select(o => o is { b: true, i: > 0 }).ObserveOnMainThread(InfrastructureBroker.SchedulerProvider);

        EditAutoTitleCommand = ReactiveCommand.CreateFromTask(DoEditAutoTitle, observableCommandCanExecute).DisposeWith(Disposables);

        FilterOptionsProvider = filterOptionsProviderFactory.ForView(PresentationViewType.Playlist);
        InitSearchPanel(searchPanelFilterPresetRepository);
    }

    /// <summary>
    /// Registers event-bus handlers and sets the default Order-ascending sort; data-changing
    /// handlers run on a background thread while media transitions run on the UI thread because
    /// they drive selection and playback.
    /// </summary>
    protected override void InitSubscriptions()
    {
        base.InitSubscriptions();
        Disposables.Add(EventManager.GetEvent<ApplicationPermissionsChangedEvent>().Subscribe(OnApplicationLicenseChanged));
        Disposables.Add(EventManager.GetEvent<CreateContentRowEvent>().SubscribeAsync(CreateContentRowEventHandler, ThreadOption.BackgroundThread));
        Disposables.Add(EventManager.GetEvent<CopyContentRowsEvent>().SubscribeAsync(CopyContentRowsEventHandler, ThreadOption.BackgroundThread));
        Disposables.Add(EventManager.GetEvent<RemoveTagEvent>().SubscribeAsync(RemoveTagEventHandler, ThreadOption.BackgroundThread));
        Disposables.Add(EventManager.GetEvent<ClearTagsEvent>().SubscribeAsync(ClearTagsEventHandler, ThreadOption.BackgroundThread));
        Disposables.Add(EventManager.GetEvent<MediaTransitionEvent>().Subscribe(OnMediaTransition, ThreadOption.UIThread));
        // Establishes Order ascending as the baseline sort that HasDefaultOrder and
        // IsOrderedByOrderOnly compare against.
        ItemsProxy.UpdateSorting(nameof(CustomerClipRowBaseViewModel.Order), true);

        Disposables.Add(Observable.FromEventPattern<EventHandler, EventArgs>(h => ItemsProxy.SortingChanged += h, h => ItemsProxy.SortingChanged -= h)
            .Subscribe(_ =>
            {
                // A sort made only of ShuffleOrder comes from the shuffler itself and is ignored;
                // any other non-empty sort (for example the user clicking a column header)
                // switches shuffle off and re-evaluates the save-order action.
                var s = ItemsProxy.GetSortDescription();
                if (!s.Any() || s.All(s => s.PropertyName == nameof(CustomerClipRowBaseViewModel.ShuffleOrder)))
                {
                    return;
                }

                IsShuffleActive = false;
                this.RaisePropertyChanged(nameof(ShowSaveOrderCommand));
                this.InvalidateCommand(SaveOrderCommand);
            }));
    }

    /// <summary>
    /// Initializes the panel for its current Edit, restores the grouping flag, pushes visibility
    /// properties to the UI, then loads rows; post-load subscriptions are only set up after
    /// LoadPlaylist finishes, and cancellation is checked only at the very end.
    /// </summary>
    public async Task Init(IEnumerable<CustomerClipState>? clips = default, EditFilterReference? editFilterRef = null, bool isBackgroundInitialization = false, CancellationToken cancellation = default)
    {
        await base.Init(Edit);
        RaiseActivePanelChangedEvent(HasSelection);

        if (IsGroupingFeatureEnabledFlag)
        {
            // The stored grouping preference is only read when the grouping feature flag is on;
            // otherwise IsGroupingEnabled keeps its current value.
            IsGroupingEnabled = Edit.GetIsPlaylistGroupingEnabled();
        }

        // When grouping is on, GroupOrder becomes the priority sort ahead of the normal sort;
        // passing null removes that priority key.
        ItemsProxy.UpdatePrioritySorting<CustomerClipRowBaseViewModel>(IsGroupingEnabled ? nameof(CustomerClipRowBaseViewModel.GroupOrder) : null);

        // Property notifications are posted to the UI dispatcher because Init may run on a
        // background initialization path.
        Dispatcher.BeginInvoke(() =>
        {
            this.RaisePropertyChanged([
                   nameof(ShowCreateCustomerEditCommand),
                   nameof(ShowDeleteRowsCommand),
                   nameof(ShowAddTitleSlideCommand),
                   nameof(ShowSendEditCommands),
                   nameof(ToggleShuffleCommand),
                   nameof(CanEdit),
                   nameof(IsPlaylistLimited)
               ]);

            this.InvalidateCommand(CreateCustomerEditCommand);
        });

        await LoadPlaylist(clips, editFilterRef?.ClipId, false, isBackgroundInitialization, cancellation);
        InitSubscriptionsAfterLoad();
        cancellation.ThrowIfCancellationRequested();
    }

    private void DoAddToDestination()
    {
        AppActionService.Execute(ActionKeys.AddClipToProject, HotKey.None);
    }

    public override bool CanDeleteClips()
    {
        return CanEdit && SelectedItems.Count > 0;
    }

    /// <summary>
    /// Playback state is read before the confirmation dialog, so the decision to keep playing
    /// reflects the state before the user was prompted; without edit rights or rows the dialog is
    /// never shown and nothing is deleted.
    /// </summary>
    protected override async Task DeleteClips(IReadOnlyCollection<CustomerClipRowBaseViewModel> clipsToDelete)
    {
        var shouldAutoPlay = PlayerState.IsPlayingAndNotPausedByUser();
        var shouldDelete = CanEdit && clipsToDelete.Any();
        if (shouldDelete)
        {
            shouldDelete = await DialogService.ConfirmDialogAsync(Strings.DeletePossessionsConfirmTitle, Strings.DeletePossessionsConfirmMessage);
        }

        if (shouldDelete)
        {
            await InternalDeleteAndReorderClips(clipsToDelete, shouldAutoPlay);
        }
    }

    /// <summary>
    /// Moves playback off a deleted row when needed, cancels sync jobs and text overlays, removes
    /// the rows in one batched list edit, then deletes them in storage and renumbers the remaining
    /// clips.
    /// </summary>
    private async Task InternalDeleteAndReorderClips(IReadOnlyCollection<CustomerClipRowBaseViewModel> rows, bool shouldAutoPlay)
    {
        var deletedRowsIds = rows.Select(r => r.Id);
        // The next index is computed on the list before removal; see TryGetNextIndex for how it
        // falls back to the row before the block.
        var nextIndex = TryGetNextIndex(rows);

        // Playback only jumps to a neighbour when the deleted rows include the current playback
        // item, autoplay clip mode is on, and a valid neighbour index exists.
        if (rows.Contains(PlaybackItem)
            && IsAutoplayClipMode
            && nextIndex >= 0
            && nextIndex < ItemsProxy.Count)
        {
            OnPlaybackSelection(ItemsProxy[nextIndex], forceSelection: true, autoPlay: shouldAutoPlay);
        }

        // Must be done before rows are deleted, since we utilise ids of their edit properties
        SyncJobsRegistry.CancelSyncJobs(rows, reason: "Media removed from Edit");
        UnregisterTextOverlayAndDisposeClips(rows);

        // Each removed row also raises an unload event so the media player drops content that no
        // longer belongs to the playlist.
        ItemsSourceList.Edit(list =>
        {
            foreach (var row in rows)
            {
                list.Remove(row);
                EventManager.Raise<MediaPlayerUnloadContentEvent, MediaPlayerContentEventArgs>(new MediaPlayerContentEventArgs
                {
                    Content = row
                });
            };
        });

        // After ConfigureAwait(false) the rest of this method may continue off the UI thread.
        await DataAggregator.Clips.Delete(deletedRowsIds).ConfigureAwait(false);
        await UpdateClipsOrder().ConfigureAwait(false);
    }

    #region Commands handling

    /// <summary>
    /// Plays the first selected row from its start; checkForReplay is true only for a non-negative
    /// playback rate, so rewinding playback never triggers a replay request.
    /// </summary>
    private void DoRowActivated()
    {
        CanSyncSelectionWithPlayback = true;
        var item = SelectedItems.FirstOrDefault();
        PlayItem(PlayerState.PlaybackRate >= 0, item, PlaybackRateBehaviorMode.ResetToNormal, new SeekToStart(true), initiatedByUser: true);
    }

    private void DoBeginningEditCommand()
    {
        EventManager.Raise<ContentEditModeChangedEvent, ContentEditModeChangedEventArgs>(new ContentEditModeChangedEventArgs(false));
    }

    private void DoCellEditEndedCommand()
    {
        EventManager.Raise<ContentEditModeChangedEvent, ContentEditModeChangedEventArgs>(new ContentEditModeChangedEventArgs(true));
    }

    /// <summary>
    /// Persists the current visible order as the clips' Order values first, then resets the view to
    /// sort by Order ascending so it shows the saved order as the new default.
    /// </summary>
    private async Task DoSaveOrder()
    {
        await UpdateClipsOrder();
        ItemsProxy.RemoveSorting();
        ItemsProxy.UpdateSorting(propertyName: nameof(CustomerClipRowBaseViewModel.Order), ascending: true);
        ItemsProxy.BuildList();
    }

    /// <summary>
    /// Turning shuffle on adds shuffle ordering to the proxy and turning it off removes it; the
    /// playback item is scrolled into view afterwards because its position usually changes.
    /// </summary>
    private void DoToggleIsShuffleActive()
    {
        IsShuffleActive = !IsShuffleActive;

        if (IsShuffleActive)
        {
            _itemsShuffler.AddShuffleOrder();
        }
        else
        {
            _itemsShuffler.RemoveShuffleOrder();
        }

        RaiseScrollIntoView(PlaybackItem);
    }

    public bool IsGroupingFeatureEnabledFlag { get; set; }

    /// <summary>
    /// Does nothing while the grouping feature flag is off. forceValue sets the state directly
    /// (AddRowInternal uses true when a group row appears); null toggles it.
    /// </summary>
    private void DoToggleIsGroupingEnabled(bool? forceValue = null)
    {
        if (!IsGroupingFeatureEnabledFlag)
        {
            return;
        }

        IsGroupingEnabled = forceValue ?? !IsGroupingEnabled;
        ItemsProxy.UpdatePrioritySorting<CustomerClipRowBaseViewModel>(IsGroupingEnabled ? nameof(CustomerClipRowBaseViewModel.GroupOrder) : null);
        ItemsProxy.BuildList();

        // Persistence
        Edit.SetIsPlaylistGroupingEnabled(IsGroupingEnabled, DataAggregator)
            .Forget(e => Log.Error(e, "SetIsPlaylistGroupingEnabled error"));
    }

    private async Task DoCreateGroupBefore()
    {
        await AddGroup(GetSelectedItemIndexBefore());
    }

    private async Task DoCreateGroupAfter()
    {
        await AddGroup(GetSelectedItemIndexAfter());
    }

    #endregion

    #region Flag/Unflag

    /// <summary>
    /// False when nothing is selected, otherwise true only when every selected row is flagged.
    /// </summary>
    public override bool AreSelectedClipsFlagged
    {
        get
        {
            if (SelectedItems.Any())
            {
                return SelectedItems.All(i => i.IsFlagged);
            }

            return false;
        }
    }

    /// <summary>
    /// When all selected rows already have the requested flag state there is nothing to change and
    /// an empty set is returned; an empty selection also yields empty, because All on no items is
    /// true.
    /// </summary>
    protected override IEnumerable<CustomerClipRowBaseViewModel> GetClipsToToggleFlag(bool newState)
    {
        var items = SelectedItems.ToList();

        if (items.All(i => i.IsFlagged == newState))
        {
            return [];
        }

        return items;
    }

    public override bool CanToggleFlagClips()
    {
        return CanEdit && SelectedItems.Any();
    }

    protected override IEnumerable<CustomerClipRowBaseViewModel> GetClipsForMarkAsUnwatched()
    {
        return SelectedItems;
    }

    protected override IEnumerable<CustomerClipRowBaseViewModel> GetClipsToAddTextOverlay()
    {
        // Slides are excluded, so text overlays are only added to media rows.
        return SelectedItems.Where(x => !x.IsSlide);
    }

    protected override bool CanAddTextOverlay() => CanEdit && GetClipsToAddTextOverlay().Any();

    #endregion Flag/Unflag

    protected override IEnumerable<CustomerClipRowBaseViewModel> GetClipsForCue()
    {
        return SelectedItems;
    }

    #region loading

    /// <summary>
    /// Rebuilds all rows from the given clips or from storage; a transient playlist without
    /// explicit clips is left untouched. IsLoading is raised and always cleared through the
    /// dispatcher, including when loading throws or is cancelled.
    /// </summary>
    protected async Task LoadPlaylist(IEnumerable<CustomerClipState>? clips = null, string? filterClipId = null, bool refreshOnly = false, bool isBackgroundInitialization = false, CancellationToken cancellation = default)
    {
        if (PlaylistType.IsTransient && clips == null)
        {
            return;
        }

        Dispatcher.BeginInvoke(() =>
        {
            IsLoading = true;
        });

        try
        {
            ConfigureSegmentFilter();

            clips = await GetClipsOrDefault(clips, cancellation);

            // Maintain existing set of custom fields for the views
            if (_configurationData == null)
            {
                _configurationData = GetConfigurationDataFromClips(clips);
            }

            if (!refreshOnly)
            {
                LoadViews(_configurationData);
            }

            var contentAdapter = SportsContentAdapterFactory.GetDefault();

            // The clear-and-refill happens inside one suppressed, batched edit so the grid sees a
            // single change rather than one per clip.
            using (ItemsProxy.SuspendNotifications())
            {
                ItemsSourceList.Edit(list =>
                {
                    // Sync jobs, text overlays and cache-state subscriptions of the old rows are
                    // released before the list is cleared, since the old rows are dropped from the
                    // list.
                    SyncJobsRegistry.CancelSyncJobs(list, reason: "Refresh");
                    UnregisterTextOverlayAndDisposeClips(list);
                    _mediaSyncStateSubscriptions.Clear();
                    list.Clear();
                    // Rows are inserted in stored Order so the source list starts in playlist
                    // order even before the view sorts it.
                    foreach (var clip in clips.OrderBy(p => p.Data.CustomerClip.Order))
                    {
                        contentAdapter.Process(clip);
                        var item = RowFactory.Create(clip, Edit).SetIsWatchedPercentSupported(IsOwnedByCurrentUser);
                        FillTagsInfo(item);
                        void OnMediaSyncStateChanged(MediaSyncJobState _)
                        {
                            // Runs whenever one row's sync state changes; caching counts as
                            // complete only once the job of every row has stopped.
                            if (Items.All(x => x.MediaSyncState.IsJobStopped()))
                            {
                                NotifyCachingComplete();
                            }
                        }

                        // Sync-state tracking is only needed in cache-only mode, where the panel
                        // reports when every clip has been cached.
                        if (CacheOnly)
                        {
                            _mediaSyncStateSubscriptions.Add(item.WhenAnyValue(x => x.MediaSyncState).Subscribe(OnMediaSyncStateChanged));
                        }

                        list.Add(item);
                    }
                });
            }

            // run sync in a different thread and do not await it here
            Task.Run(() => SyncJobsRegistry.ScheduleSyncJobs(Items.Select(CreateMediaSyncRequest)), cancellation)
            .Forget();

            // With no rows no sync-state change will ever fire, so cache-only mode reports
            // completion right away.
            if (CacheOnly && Items.Any() == false)
            {
                NotifyCachingComplete();
            }

            TryReorderItemsByTimeline();
            UpdateTotalDuration();
            RefreshGroupParents();
            RegisterTextOverlays(Items);
            RefreshClipMessageStats();

            // Renumbers and stores clip order after the rows and any timeline reordering are in
            // place; the category column sync then runs on whatever thread the await resumes on.
            await UpdateClipsOrder(false, true).ConfigureAwait(false);

            // Keep user-tag category columns in sync with the tags of the loaded clips.
            SyncUserTagCategoryColumnsFromData();
        }
        finally
        {
            Dispatcher.BeginInvoke(() =>
            {
                IsLoading = false;
            });
        }
    }

    /// <summary>
    /// Planned edits can have ranges that are not chronological (e.g. drawn at the end even if they are played chronologically), 
    /// this method re-orders the items for such Planned edits to match the order in which they are played.
    /// </summary>
    private bool TryReorderItemsByTimeline()
    {
        // The reorder assigns 1-based Order values in timeline sequence, e.g. three items played
        // as B, A, C get Order 1, 2, 3 respectively; the caller decides whether the view must be
        // rebuilt.
        if (Edit.Data.EditType.UsesTimelineChronologicalPlaylistOrder())
        {
            var orderedItems = OrderingHelper.OrderByTimeline(Items, Edit.Data.MediaSources).ToList();
            Dispatcher.Invoke(() =>
            {
                using (ItemsProxy.SuspendNotifications())
                {
                    for (var i = 0; i < orderedItems.Count; i++)
                    {
                        orderedItems[i].Order = i + 1;
                    }
                }
            });

            return true;
        }

        return false;
    }

    /// <summary>
    /// Sends the cached status and panel alert at most once per panel, guarded by _cachedInfoSent,
    /// and only in cache-only mode.
    /// </summary>
    private void NotifyCachingComplete()
    {
        if (!_cachedInfoSent && CacheOnly)
        {
            SendStatusUpdate($"Cached - {EditTitle} (from {Edit.Data.Creator?.Name})");
            var isSelectedDynamicPane = (DependencyResolver.Get<MainWindowViewModel>().GetPanelGroup(Placement).SelectedPanel as DynamicPaneViewModel)?.EditId == EditId;
            // The pane already selected in its panel group drops its alert; any other pane keeps
            // it until it is activated.
            RequestPanelAlert(isSelectedDynamicPane ? AlertMode.FadeOut : AlertMode.MaintainUntilCancelled);
            _cachedInfoSent = true;
        }
    }

    #endregion

    #region Gridview columns handling

    /// <summary>
    /// Null by default; it is passed to the coordinator as the context key for pinned positions and
    /// persisted visibility.
    /// </summary>
    public virtual string? ContextIdentifier => null;

    /// <summary>
    /// Standard columns keep their positions through the grid's own persistence; category columns
    /// are pinned through the coordinator instead, as NotifyColumnReordered shows.
    /// </summary>
    public bool ShouldPersistColumnPosition(string columnHeader) => IsStandardPlaylistColumnHeader(columnHeader);

    /// <summary>
    /// Only category columns are pinned here; a reorder of a standard column returns early because
    /// ShouldPersistColumnPosition already covers it.
    /// </summary>
    public void NotifyColumnReordered(string columnHeader, int displayIndex)
    {
        if (IsStandardPlaylistColumnHeader(columnHeader))
        {
            return;
        }

        _userTagCategoryColumnCoordinator.PinCategoryColumnPosition(Placement, ContextIdentifier, columnHeader, displayIndex);
    }

    public bool TryGetPinnedCategoryColumnDisplayIndex(string columnHeader, out int displayIndex) =>
        _userTagCategoryColumnCoordinator.TryGetPinnedCategoryColumnDisplayIndex(Placement, ContextIdentifier, columnHeader, out displayIndex);

    /// <summary>
    /// Reloads <see cref="BasePlaylistColumns"/> from PlaylistViews and rebuilds the effective column list.
    /// Category columns are NOT added by default - users can optionally unhide data categories via
    /// the View &gt; Unhide columns context menu.
    /// </summary>
    private void LoadViews(IDictionary<string, string>? sportsData = null)
    {
        // The view is chosen by user, edit type and the captured sports configuration data.
        var view = PlaylistViewsProvider.GetView(User, Edit.Data.EditType, sportsData);
        BasePlaylistColumns = view.Columns.ToList();

        // Any previously materialized category columns are discarded, so a reload starts again
        // from the base columns plus what the merge restores.
        _materializedCategoryColumns.Clear();
        var allColumns = MergePlaylistColumns(applyPersistedVisibility: true);

        AssignColumnIndicators(allColumns);
        Views.Clear();
        Views.Add(PlaylistView.Create(view.Name, allColumns));
        PlaylistColumns = allColumns;
        RefreshUserTagCategoryColumnState();
    }

    /// <summary>
    /// Rebuilds the column set after a category column was added or new categories appeared,
    /// swapping only the first view in place and persisting the resulting visibility.
    /// </summary>
    private void ApplyPlaylistColumns(bool applyPersistedVisibility)
    {
        var allColumns = MergePlaylistColumns(applyPersistedVisibility);

        // Recreates flat column models from config on every rebuild; text overlay indicators are rehydrated here.
        AssignColumnIndicators(allColumns);

        if (Views.Count > 0)
        {
            Views[0] = PlaylistView.Create(Views[0].Name, allColumns);
        }

        PlaylistColumns = allColumns;
        RefreshUserTagCategoryColumnState();
        PersistPlaylistGridColumnVisibility();
    }

    /// <summary>
    /// Collects the distinct user-tag categories present in the loaded rows, lets the coordinator
    /// merge them with the base and materialized columns, and records which category columns
    /// survived the merge.
    /// </summary>
    private List<BasePlaylistViewColumn> MergePlaylistColumns(bool applyPersistedVisibility)
    {
        var categories = UserTagPlaylistTagsHelper.GetDistinctCategoriesInClips(Items, _tagsConverter);
        var columns = _userTagCategoryColumnCoordinator.MergeColumns(
            BasePlaylistColumns,
            Placement,
            ContextIdentifier,
            _materializedCategoryColumns,
            categories,
            applyPersistedVisibility);

        _materializedCategoryColumns.Clear();
        _materializedCategoryColumns.AddRange(columns.OfType<PlaylistUserTagCategoryViewColumn>());

        // Each merge also makes sure bulk text overlays know about every current category.
        EditBulkTextOverlaysProvider?.EnsureUserTagCategories(categories);

        return columns;
    }

    /// <summary>
    /// An existing column is toggled in place and persisted; a repeat with the same value is a
    /// no-op. An unknown header only leads to a new category column when it is being shown and is
    /// not a standard column.
    /// </summary>
    public void SetColumnVisibility(string header, bool isVisible)
    {
        var column = PlaylistColumns?.FirstOrDefault(x => x.Header == header);
        if (column != null)
        {
            if (column.IsVisible == isVisible)
            {
                return;
            }

            column.IsVisible = isVisible;
            RefreshUserTagCategoryColumnState();
            PersistPlaylistGridColumnVisibility();
            return;
        }

        if (isVisible && !IsStandardPlaylistColumnHeader(header))
        {
            EnsureCategoryColumnVisibility(header, true);
        }
    }

    private void PersistPlaylistGridColumnVisibility()
    {
        if (PlaylistColumns == null)
        {
            return;
        }

        _userTagCategoryColumnCoordinator.PersistPlaylistColumnVisibility(Placement, ContextIdentifier, PlaylistColumns);
    }

    /// <summary>
    /// Null or empty headers are ignored. Hiding a category that has no column is a no-op, while
    /// showing one creates the column, marks it visible and rebuilds the column set.
    /// </summary>
    public void EnsureCategoryColumnVisibility(string header, bool isVisible)
    {
        if (string.IsNullOrEmpty(header))
        {
            return;
        }

        if (PlaylistUserTagCategoryColumnCoordinator.TryGetCategoryColumn(PlaylistColumns ?? [], header, out var categoryColumn))
        {
            if (categoryColumn!.IsVisible == isVisible)
            {
                return;
            }

            categoryColumn.IsVisible = isVisible;
            RefreshUserTagCategoryColumnState();
            PersistPlaylistGridColumnVisibility();
            return;
        }

        if (!isVisible)
        {
            return;
        }

        categoryColumn = _userTagCategoryColumnCoordinator.CreateCategoryColumn(header);
        _materializedCategoryColumns.Add(categoryColumn);
        categoryColumn.IsVisible = true;

        ApplyPlaylistColumns(applyPersistedVisibility: false);
    }

    /// <summary>
    /// Header comparison ignores case under the current culture, so "Score" and "score" count as
    /// the same standard column.
    /// </summary>
    protected bool IsStandardPlaylistColumnHeader(string header) => BasePlaylistColumns.Any(c => string.Equals(c.Header, header, StringComparison.CurrentCultureIgnoreCase));

    protected void RefreshUserTagCategoryColumnState()
    {
        // Only visible category columns should drive TagInfo cells.
        var visibleCategories = PlaylistUserTagCategoryColumnCoordinator.GetVisibleCategoryColumnHeaders(PlaylistColumns ?? []);
        FillTagsInfo(visibleCategories, Items.ToArray());
    }

    /// <summary>
    /// Compares the categories found in the rows with the existing category column headers
    /// (case-insensitively); if every category already has a column only the tag cells are
    /// refreshed, otherwise the whole column set is rebuilt. With no categories at all only the
    /// refresh runs.
    /// </summary>
    private void SyncUserTagCategoryColumnsFromData()
    {
        var categories = UserTagPlaylistTagsHelper.GetDistinctCategoriesInClips(Items, _tagsConverter);

        var existingCategoryHeaders = PlaylistColumns?
            .Where(c => PlaylistUserTagCategoryColumnIds.IsUserTagCategoryColumnId(c.Id))
            .Select(c => c.Header)
            .ToHashSet(StringComparer.CurrentCultureIgnoreCase) ?? [];

        if (categories.All(existingCategoryHeaders.Contains))
        {
            RefreshUserTagCategoryColumnState();
            return;
        }

        ApplyPlaylistColumns(applyPersistedVisibility: true);
    }

    /// <summary>
    /// Links each column to the bulk text overlay configuration with the same column id; columns
    /// without one are left unchanged and a warning is logged.
    /// </summary>
    private void AssignColumnIndicators(IEnumerable<BasePlaylistViewColumn> viewColumns)
    {
        foreach (var column in viewColumns)
        {
            var btoConfiguration = EditBulkTextOverlaysProvider?.GetConfigurations().FirstOrDefault(x => x.ColumnId == column.Id);
            if (btoConfiguration is not null)
            {
                column.Indicator = btoConfiguration;
            }
            else
            {
                Logger?.Warning("Cannot find BulkTextOverlay config for {Column}", column?.Header);
            }
        }
    }

    #endregion Gridview columns handling

    public override void OnApplicationLicenseChanged(EventArgs args)
    {
        base.OnApplicationLicenseChanged(args);
        this.InvalidateCommands(AddTitleSlideCommand, AddTitleSlideFromFileCommand);
    }

    /// <summary>
    /// Edit rights affect the visibility of several actions and the availability of flag, shuffle,
    /// save-order, clipboard and delete commands, so all of them are refreshed together.
    /// </summary>
    protected override void OnCanEditChanged()
    {
        base.OnCanEditChanged();
        this.RaisePropertyChanged(nameof(ShowCreateCustomerEditCommand),
            nameof(ShowDeleteRowsCommand), nameof(ShowAddTitleSlideCommand), nameof(ShowSendEditCommands), nameof(CanEdit), nameof(IsPlaylistLimited));
        this.InvalidateCommands(new IDelegateCommand[] { ToggleFlagClipsCommand });
        this.InvalidateCommands(new IDelegateCommand[] { ToggleShuffleCommand, SaveOrderCommand });
        this.InvalidateCommands(CopyClipsCommand, PasteClipsCommand, DuplicateClipsCommand);
        DeleteClipsCommand.Invalidate();
    }

    #region Media handling

    /// <summary>
    /// A clip handed to a transient edit is cloned for a custom edit and its start-late offset is
    /// baked in as a permanent trim before the model is taken.
    /// </summary>
    protected override CustomerClipState GetClipStateForTransientEdit(CustomerClipRowBaseViewModel row)
    {
        return row.CloneForCustomEdit()
            .ApplyStartLateAsPermanentTrim(row.EditId, _condensePlayback)
            .GetModel();
    }

    #endregion

    #region EventBus event handlers

    /// <summary>
    /// Runs on a background thread. Only a copy whose destination descriptor equals this panel and
    /// whose playlist type allows editing is accepted; a dirty text overlay is saved before the
    /// rows are cloned.
    /// </summary>
    private async Task CopyContentRowsEventHandler(CopyContentRowsEventArgs args)
    {
        if (args.Destination == null || !args.Destination.Equals(GetDescriptor()))
        {
            return;
        }

        if (!PlaylistType.CanEdit)
        {
            return;
        }

        await TextOverlayCanvasSaver.SaveTextOverlayIfDirty(true, true);

        // Non-row items in the selection are skipped, and each copied row gets the same
        // clone-and-trim treatment as GetClipStateForTransientEdit.
        var rows = args.Selection?.Clips?
            .OfType<CustomerClipRowBaseViewModel>()
            .Select(row => row.CloneForCustomEdit().ApplyStartLateAsPermanentTrim(row.EditId, _condensePlayback))
            .ToArray() ?? [];

        if (rows.Length == 0)
        {
            return;
        }

        await AddCopiedRowsWithPanelAlert(args, rows);
    }

    /// <summary>
    /// Adds the clips/slides copied from another panel and notifies the user.
    /// </summary>
    private async Task AddCopiedRowsWithPanelAlert(CopyContentRowsEventArgs args, CustomerClipRowBaseViewModel[] rows)
    {
        using var activity = OpenTelemetryClient.Instance.StartActivity(Telemetry.Keys.Activities.Edit.CopyClips);
        activity?.SetTag(Telemetry.Keys.Properties.EditId, Edit.Data.Id);
        activity?.SetTag(Telemetry.Keys.Properties.ItemsCount, rows.Length);
        activity?.SetTag(Telemetry.Keys.Properties.Description, GetType().Name);

        // The panel alert is raised in both branches below; only the activation behaviour differs.
        RequestPanelAlert();

        // If panel is inbound, add rows with activation and can leave the function
        // else start updating the destination edit silently, update selection and save panel alert.
        if (args.ActivateDestinationPanel)
        {
            await AddRows(args.InsertAt, false, [.. rows]);
        }
        else
        {
            // Inside the suppression scope OnSelectedItemChanged does not raise the active-panel
            // event, so adding rows to a background panel does not pull focus to it.
            using (SuppressActivePanelChangedEvent.GetScope())
            {
                await AddRows(args.InsertAt, false, [.. rows]);
            }
        }

        // The status message is prefixed with the edit's function hotkey in parentheses plus a
        // space, or with nothing when no hotkey is assigned.
        var fnKey = _fnHotKeyManager.GetHotKey(EditId);
        var fnKeyPrefix = fnKey != ActionKeys.None ? $"({fnKey}) " : string.Empty;
        SendStatusUpdate($"Added to {fnKeyPrefix}{Edit.Data.Title}");

        activity?.SetStatus(ActivityStatusCode.Ok);
    }

    /// <summary>
    /// Returns the index after the last given row, or the one before the first row when that falls
    /// off the end; for 10 items and rows at 3 and 4 it returns 5, for rows at 8 and 9 it returns
    /// 7. No rows, or all rows, gives -1.
    /// </summary>
    private int TryGetNextIndex(IReadOnlyCollection<CustomerClipRowBaseViewModel> currentRows)
    {
        if (currentRows.Count == 0 || Items.Count == currentRows.Count)
        {
            return -1;
        }

        var index = currentRows.Max(r => ItemsProxy.IndexOf(r)) + 1;
        if (index >= Items.Count)
        {
            index = currentRows.Min(r => ItemsProxy.IndexOf(r)) - 1;
        }

        return index;
    }

    /// <summary>
    /// Pasting and duplicating insert by Order, so they also need an unlimited playlist and the
    /// default Order-ascending view.
    /// </summary>
    protected override bool CanPasteClips()
    {
        return base.CanPasteClips() && !IsPlaylistLimited && HasDefaultOrder();
    }

    protected override bool CanDuplicateClips()
    {
        return base.CanDuplicateClips() && !IsPlaylistLimited && HasDefaultOrder();
    }

    /// <summary>
    /// Only the playback panel reacts, and only to transitions raised by its current playback item;
    /// otherwise the event belongs to another panel.
    /// </summary>
    private void OnMediaTransition(MediaTransitionEventArgs args)
    {
        if (!IsPlaybackPanel)
        {
            return;
        }

        if (!(PlaybackItem?.Id == args.OriginatingPlaybackContentId))
        {
            return;
        }

        // In autoplay clip mode the transition moves to a neighbouring clip; otherwise the player
        // is just set back to its default forward rate.
        if (IsAutoplayClipMode)
        {
            OnMediaTransitionClipToClipMode(args, PlaybackRateBehaviorMode.Default);
        }
        else
        {
            RaiseEventToSetMediaPlayerDefaultForwardRate();
        }
    }

    /// <summary>
    /// Picks the neighbouring clip in the transition's direction and then, depending on the
    /// behaviour mode, seeks into it, cues its start paused, or cues its start playing. Nothing
    /// happens when no neighbour exists.
    /// </summary>
    private void OnMediaTransitionClipToClipMode(MediaTransitionEventArgs args, PlaybackRateBehaviorMode playbackRateBehaviorMode)
    {
        var isForward = args.IsForward;

        // Used while walking past further clips; it always applies the watched filter, unlike the
        // first step which applies it only for WithWatchedFilter transitions.
        CustomerClipRowBaseViewModel? getNextItem(CustomerClipRowBaseViewModel l) => isForward ? GetNextItem(l, true) : GetPreviousItem(l, true);

        var itemToPlay = PlaybackItem ?? SelectedItems.FirstOrDefault();
        var withWatchedFilter = args.MediaTransitionOrigin == MediaTransitionOrigin.WithWatchedFilter;
        CustomerClipRowBaseViewModel? nextItem = isForward ? GetNextItem(itemToPlay, withWatchedFilter) : GetPreviousItem(itemToPlay, withWatchedFilter);
        if (nextItem == null)
        {
            return;
        }

        ulong durationFromPreviousClip;

        switch (args.MediaTransitionBehaviorMode)
        {
            case MediaTransitionBehaviorMode.MoveByComputingRemainingSeekTime:
                // Подсчитывается пропускаемое время,
                if (isForward)
                {
                    durationFromPreviousClip = (ulong)Math.Abs(args.SeekTimeIntoNextClip.TotalMilliseconds);
                    // Skips whole clips that the remaining seek time covers. Example: 7000 ms with
                    // next durations 3000 and 5000 leaves 4000 ms in the second clip. A null
                    // Duration makes the comparison false and stops the walk.
                    while (nextItem != null && durationFromPreviousClip > nextItem.Duration)
                    {
                        durationFromPreviousClip -= nextItem.Duration!.Value;
                        nextItem = getNextItem(nextItem);
                    }
                }
                else
                {
                    // Backward walks skip clips the same way; getNextItem already walks backward
                    // for this direction.
                    durationFromPreviousClip = (ulong)Math.Abs(args.SeekTimeIntoNextClip.TotalMilliseconds);
                    while (nextItem != null && durationFromPreviousClip > nextItem.Duration)
                    {
                        durationFromPreviousClip -= nextItem.Duration!.Value;
                        nextItem = getNextItem(nextItem);
                    }
                }

                if (nextItem == null)
                {
                    return;
                }

                // Forward seeks land the remainder after the clip start; backward seeks count back
                // from the clip end, so in the example above a 5000 ms clip is entered at 1000 ms.
                ulong? clipPosition = isForward ? durationFromPreviousClip : nextItem.Duration - durationFromPreviousClip;

                PlayItem(checkForReplay: false, nextItem, playbackRateBehaviorMode, new SeekToTime(true, clipPosition!.Value, false));
                break;
            case MediaTransitionBehaviorMode.CueStartOfNextClipAndPause:
                PlayItem(checkForReplay: false, nextItem, PlaybackRateBehaviorMode.Default, new SeekToStart(false), autoPlay: false);
                break;
            case MediaTransitionBehaviorMode.CueStartOfNextClipAndPlay:
                PlayItem(checkForReplay: false, nextItem, PlaybackRateBehaviorMode.Default, new SeekToStart(true));
                break;
            default:
                throw new InvalidOperationException($"Unknown {args.MediaTransitionBehaviorMode}");
        }
    }

    /// <summary>
    /// Hides the base PlayItem. Selection, PlaybackItem and row activity are updated before the
    /// replay check, so a replay keeps the new item selected even though no load event is raised.
    /// </summary>
    protected new void PlayItem(bool checkForReplay, CustomerClipRowBaseViewModel item, PlaybackRateBehaviorMode playbackRateBehaviorMode, SeekMode seekMode, bool initiatedByUser = false, bool? autoPlay = null)
    {
        SyncSelectionWithPlayback(item);
        PlaybackItem = item;
        DeactivateAllItems(exceptItem: item);

        if (checkForReplay && RequestReplayIfPossible(initiatedByUser))
        {
            return;
        }

        // A null item reaches this point from DoRowActivated with no selection; then no load
        // event, scroll or sync job happens.
        if (PlaybackItem != null)
        {
            Logger.Debug("PlayItem #{Order}", PlaybackItem?.Order);

            EventManager.Raise<MediaPlayerLoadContentEvent, MediaPlayerLoadContentEventArgs>(new MediaPlayerLoadContentEventArgs(StreamPlaybackMode.SingleAsset, initiatedByUser)
            {
                Content = PlaybackItem,
                EditType = Edit?.Data.EditType,
                Panel = GetDescriptor(),
                PlaylistType = PlaylistType,
                SeekMode = seekMode,
                CanSeekOutbound = IsAutoplayClipMode,
                PlaybackRateBehaviorMode = playbackRateBehaviorMode,
                AutoPlay = autoPlay
            });
            Dispatcher.BeginInvoke(() =>
            {
                RaiseScrollIntoView(PlaybackItem!);
            });
            // The item being played also gets a low-priority sync job.
            SyncJobsRegistry.ScheduleSyncJob(
                new MediaSyncRequest(PlaybackItem, SyncJobPriority.Low));
        }
    }

    #endregion

    protected override Task<Optional<AutoTitleEditResult>> AddTextSlideInternal(AutoTitleEditParam autoTitleParam)
    {
        // Group slides use a distinct dialog title from plain text slides.
        var windowTitle = autoTitleParam.IsGroup ? Strings.AddGroupTextSlide : Strings.AddTextSlide;

        // false allows leave AutoTitle dialog opened,
        return ShowAutoTitleDialog(autoTitleParam, windowTitle, true);
    }

    #region HotKeys/Keyboard bindings Handling

    /// <summary>
    /// Arms are tried in order and the first match wins; Next/Previous clip only apply while
    /// playing in the playback panel, and an unmatched action in the active panel still falls
    /// through to the F-key and D-key handlers. False means the panel did not handle the action.
    /// </summary>
    public override bool Execute(ActionKeys action, HotKey key)
    {
        return action switch
        {
            ActionKeys.NextClip when IsPlaybackPanel && IsPlaying => InvokeAsHandled(() => PlayNext(true)),
            ActionKeys.PreviousClip when IsPlaybackPanel && IsPlaying => InvokeAsHandled(() => PlayPrevious(true)),
            ActionKeys.DeleteClips when IsActivePanel && CanEdit && HasSelection => InvokeAsHandled(() => DoDeleteClips().Forget(e => Log.Error(e, "Delete error"))),
            ActionKeys.AddSlide when IsActivePanel && CanEdit && CanUseTitleSlides => InvokeAsHandled(() => DoAddTextSlide().Forget(e => Log.Error(e, "Add title error"))),
            ActionKeys.AddClipToProject when IsActivePanel && HasSelection => TryHandleAddClipToEdit(),
            ActionKeys.FlagClips when IsActivePanel && CanToggleFlagClips() => InvokeAsHandled(() => DoToggleFlagClips().Forget(e => Log.Error(e, "Flag clips error"))),
            ActionKeys.EditAutoTitle when IsActivePanel => EditAutoTitleCommand.ExecuteIfCan(),
            ActionKeys.NewMessage when IsActivePanel => NewMessageCommand.ExecuteIfCan(),
            ActionKeys.MediaExport when IsActivePanel => ExportEditCommand.ExecuteIfCan(),
            ActionKeys.Copy or ActionKeys.Paste or ActionKeys.Duplicate when IsActivePanel => TryHandleClipboardAction(action),
            _ when IsActivePanel => TryHandleFKey(action) || TryHandleDKey(action),
            _ => false
        };
    }

    #endregion HotKeys/Keyboard bindings Handling

    /// <summary>
    /// When the base rejects the change nothing more is done; otherwise segment info is refreshed
    /// and edit-dependent actions are re-evaluated on the UI thread.
    /// </summary>
    protected override bool OnEditChanged(CustomerEditState? model)
    {
        if (!base.OnEditChanged(model))
        {
            return false;
        }

        RefreshSegmentColumnData();

        Dispatcher.BeginInvoke(() =>
        {
            this.RaisePropertyChanged(nameof(ShowSendEditCommands), nameof(ShowCreateCustomerEditCommand));
            this.InvalidateCommands(CreateCustomerEditCommand);
        });
        return true;
    }

    protected override void OnSelectedItemChanged()
    {
        base.OnSelectedItemChanged();

        Dispatcher.BeginInvoke(() =>
        {
            this.InvalidateCommands([
                AddTitleSlideCommand,
                AddTitleSlideFromFileCommand,
                AddGroupTitleSlideCommand,
                AddGroupSlideFromFileCommand,
                ToggleFlagClipsCommand,
                MarkAsUnwatchedCommand
            ]);

            DeleteClipsCommand?.Invalidate();
            this.InvalidateCommands(CopyClipsCommand, PasteClipsCommand, DuplicateClipsCommand);
            this.RaisePropertyChanged(nameof(AreSelectedClipsFlagged));
        });

        // Skipped while SuppressActivePanelChangedEvent is active, which
        // AddCopiedRowsWithPanelAlert uses for silent additions.
        if (!SuppressActivePanelChangedEvent.IsSuppressed && (IsPlaybackPanel || IsActivePanel))
        {
            RaiseActivePanelChangedEvent(HasSelection);
        }
    }

    /// <summary>
    /// Gets called when the selected items in the grid view are changed (e.g. mouse or keyboard selection) or when grid is loaded/re-loaded.
    /// </summary>
    protected override void OnSelectedItemsChanged()
    {
        base.OnSelectedItemsChanged();

        Dispatcher.BeginInvoke(() =>
        {
            this.InvalidateCommands([
                AddTitleSlideCommand,
                AddTitleSlideFromFileCommand,
                AddGroupTitleSlideCommand,
                AddGroupSlideFromFileCommand,
                ToggleFlagClipsCommand,
                MarkAsUnwatchedCommand
            ]);

            DeleteClipsCommand.Invalidate();
            this.InvalidateCommands(CopyClipsCommand, PasteClipsCommand, DuplicateClipsCommand);
            this.RaisePropertyChanged(nameof(AreSelectedClipsFlagged));
        });
    }

    /// <summary>
    /// The base call settles selection first; playback then uses PlaybackItem rather than the
    /// argument, and a null autoPlay is treated as starting playback.
    /// </summary>
    protected override void OnPlaybackSelection(CustomerClipRowBaseViewModel item, bool initiatedByUser = false, bool forceSelection = false, bool? autoPlay = null)
    {
        base.OnPlaybackSelection(item, initiatedByUser, forceSelection, autoPlay);
        var playAutomatically = autoPlay ?? true;
        PlayItem(false, PlaybackItem, PlaybackRateBehaviorMode.ResetToNormal, new SeekToStart(playAutomatically), initiatedByUser, autoPlay);
    }

    /// <summary>
    /// Deactivates all items except the one specified via the parameter.
    /// </summary>
    private void DeactivateAllItems(CustomerClipRowBaseViewModel? exceptItem = null)
    {
        // The query is materialized before switching to the UI thread so it is evaluated once on
        // the calling thread; the excepted item keeps its active state.
        IEnumerable<CustomerClipRowBaseViewModel> deactivateItems = Items.Where(i => i.IsActive);
        if (exceptItem != null)
        {
            deactivateItems = deactivateItems.Except([exceptItem]);
        }

        deactivateItems = deactivateItems.ToList();

        Dispatcher.Invoke(() =>
        {
            deactivateItems.ForEach(x => x.IsActive = false);
        });
    }

    /// <summary>
    /// Keeps row activity in line with the player: the changed clip becomes the playback item if
    /// needed, and while playing every other row is deactivated.
    /// </summary>
    protected override void OnMediaPlayerContentChanged(IPlaybackContent content, CustomerClipRowBaseViewModel? clip, bool isPlaying)
    {
        if (clip != null && clip.IsActive != isPlaying)
        {
            if (PlaybackItem != clip)
            {
                PlaybackItem = clip;
            }

            Dispatcher.Invoke(() =>
            {
                clip.IsActive = isPlaying;
            });
        }

        if (isPlaying)
        {
            DeactivateAllItems(exceptItem: clip);
        }
    }

    /// <summary>
    /// Any clip change can alter total duration and flag state; a change to a group row also
    /// recomputes group parents.
    /// </summary>
    protected override void ApplyClipChanges(CustomerClipRowBaseViewModel existingRow, CustomerClipState? changedClip)
    {
        base.ApplyClipChanges(existingRow, changedClip);
        UpdateTotalDuration();
        this.RaisePropertyChanged(nameof(AreSelectedClipsFlagged));
        existingRow.FillSegmentInfo(Edit);

        if (changedClip?.Data?.CustomerClip?.IsGroup == true)
        {
            RefreshGroupParents();
        }
    }

    /// <summary>
    /// New tags may introduce new category columns, and the changed row is re-checked against the
    /// current filter on the UI thread.
    /// </summary>
    protected override void OnClipEventTagsChanged(ITaggableContent taggableContent)
    {
        base.OnClipEventTagsChanged(taggableContent);

        if (taggableContent is CustomerClipRowBaseViewModel)
        {
            SyncUserTagCategoryColumnsFromData();
        }

        Dispatcher.BeginInvoke(() =>
        {
            ItemsProxy.CheckItemForFiltering(taggableContent as CustomerClipRowBaseViewModel);
        });
    }

    /// <summary>
    /// Adding a group row forces grouping on (when the feature flag allows it) so the group shows
    /// as a group right away.
    /// </summary>
    protected override void AddRowInternal(CustomerClipRowBaseViewModel row)
    {
        FillTagsInfo(row);

        if (row.IsGroup)
        {
            DoToggleIsGroupingEnabled(forceValue: true);
        }
    }

    /// <summary>
    /// Fills tag cells only for the visible category columns, plus segment info from the current
    /// edit.
    /// </summary>
    private void FillTagsInfo(IReadOnlyCollection<string> visibleUserTagCategories, params CustomerClipRowBaseViewModel[] clips)
    {
        foreach (var item in clips)
        {
            item.FillTagInfo(_tagsConverter, visibleUserTagCategories);
            item.FillSegmentInfo(Edit);
        }
    }

    /// <summary>
    /// With no category list, rows get base tag info only; RefreshUserTagCategoryColumnState later
    /// supplies the visible categories.
    /// </summary>
    private void FillTagsInfo(params CustomerClipRowBaseViewModel[] clips) => FillTagsInfo([], clips);

    /// <summary>
    /// Applies the current edit to the segment filter.
    /// </summary>
    protected void ConfigureSegmentFilter()
    {
        SegmentFilterColumnSupport.TrySetEdit(Filters, Edit);
    }

    /// <summary>
    /// Resyncs the segment filter's owning edit and re-applies segment info on every row.
    /// </summary>
    private void RefreshSegmentColumnData()
    {
        // If the segment filter cannot take the edit, the rows' segment info is left as it is.
        if (!SegmentFilterColumnSupport.TrySetEdit(Filters, Edit))
        {
            return;
        }

        foreach (var item in Items)
        {
            item.FillSegmentInfo(Edit);
        }
    }

    /// <summary>
    /// Applies clip additions, removals and reorders that were made elsewhere. Add and Order ignore
    /// other edits; Remove matches by clip id only. Group parents are recomputed after every case
    /// that does not return early.
    /// </summary>
    protected override void OnClipArrangementChanged(CustomerClipOperation clipOperation)
    {
        switch (clipOperation.Action)
        {
            case CustomerClipOperation.OperationState.Add:
                if (clipOperation.EditId != EditId)
                {
                    return;
                }
                // Clips already present (by model equality) are skipped, and the rest are cloned
                // so the rows do not share state with the operation's clips.
                var newItems = clipOperation.Clips
                    .Where(c => Items.Any(r => r.GetModel().Equals(c)) == false)
                    .Select(clip => RowFactory.Create((CustomerClipState)clip.Clone(false), Edit).SetIsWatchedPercentSupported(IsOwnedByCurrentUser))
                    .ToArray();

                if (newItems.Any())
                {
                    FillTagsInfo(newItems);

                    ItemsSourceList.AddRange(newItems);
                    if (TryReorderItemsByTimeline())
                    {
                        ItemsProxy.BuildList();
                    }

                    // In limited playlists the newest of the added rows is scrolled into view.
                    if (IsPlaylistLimited)
                    {
                        RaiseScrollIntoView(newItems.Last());
                    }

                    RegisterTextOverlays(newItems);
                    Task.Run(() => SyncJobsRegistry.ScheduleSyncJobs(newItems.Select(CreateMediaSyncRequest)));
                }
                UpdateTotalDuration();
                break;
            case CustomerClipOperation.OperationState.Remove:
                var itemsToDelete = Items.Where(row => clipOperation.ClipIds.Contains(row.GetModel().Data.CustomerClip.Id)).ToList();
                if (itemsToDelete.Any())
                {
                    ItemsSourceList.RemoveMany(itemsToDelete);
                }
                TryReorderItemsByTimeline();
                UpdateTotalDuration();
                break;
            case CustomerClipOperation.OperationState.Order:
                if (clipOperation.EditId != EditId)
                {
                    return;
                }

                // Shouldn't be the case, since this is only called from a single panel context match.
                if (Items.Count != clipOperation.Order.Count)
                {
                    return;
                }

                foreach (var item in Items)
                {
                    if (clipOperation.Order.TryGetValue(item.GetModel().Data.CustomerClip.Id, out var o))
                    {
                        item.Order = (int)o;
                    }
                    else
                    {
                        Logger.Warning("Clip with id = " + item.GetModel().Data.CustomerClip.Id + " not found when reorder operation is processed");
                    }
                }

                // Check CustomerClipRowBaseViewModel.Order and clip position in Items list
                // sometimes they might not be equal
                if ((ItemsProxy.HasSort == false || ItemsProxy.HasPrioritySorting) && Items.Any(i => i.Order != DynamicData.ListEx.IndexOf(Items, i) + 1))
                {
                    ItemsProxy.BuildList();
                }

                // Every row announces its order change, including rows whose value did not change.
                Items.ForEach(item => item.RaiseOrderChanged());
                break;
        }

        RefreshGroupParents();
    }

    /// <summary>
    /// AssignGroupParents reports whether anything changed; the view is only rebuilt when that
    /// happened and grouping is on, since only then does the sort depend on group membership.
    /// </summary>
    protected override void RefreshGroupParents()
    {
        if (AssignGroupParents() && IsGroupingEnabled)
        {
            // Force re-sorting
            ItemsProxy.BuildList();
        }
    }

    /// <summary>
    /// Removes each tag from every listed row that has it, then stores all removals in one call; a
    /// tag is listed once per row it was removed from, so it can occur more than once.
    /// </summary>
    public async Task RemoveTagEventHandler(TagActionEventArgs args)
    {
        if (args?.Tags == null)
        {
            return;
        }

        List<EventTag> removedTags = [];
        foreach (var tag in args.Tags)
        {
            foreach (var item in Items.OfType<ITaggableContent>().Where(c => args.TaggableContentIds.Contains(c.TagId) && c.HasTagInstance(tag)))
            {
                item.RemoveTagInstance(tag);
                removedTags.Add(tag);
            }
        }

        if (removedTags.Any())
        {
            await DataAggregator.EventTags.Remove(removedTags);
        }
    }

    /// <summary>
    /// Only rows among the given ids that carry at least one non-sport tag are cleared and saved,
    /// one storage call per row with that row's non-sport tags.
    /// </summary>
    public async Task ClearTagsEventHandler(TaggableContentListingEventArgs args)
    {
        if (args?.TaggableContentIds == null)
        {
            return;
        }

        var taggables = Items.OfType<ITaggableContent>().Where(row => args.TaggableContentIds.Contains(row.TagId)).ToArray();
        foreach (var taggableContent in taggables)
        {
            var eventTags = taggableContent.Tags.Where(t => t is not SportEventTag).ToArray();
            if (eventTags.Any())
            {
                taggableContent.ClearTags();
                await DataAggregator.EventTags.Clear([taggableContent.EventRef], eventTags);
            }
        }
    }

    private readonly IClipRowTagsContextMenuViewModelProvider _clipContextMenuVMProvider;

    #region Context menu
    /// <summary>
    /// Data context of the tag submenu built by GetMenuItems; it stays set until the next menu with
    /// taggable rows replaces it.
    /// </summary>
    private object? _contextMenuDataContext;
    object? IContextMenuDataContextProvider.GetDataContext() => _contextMenuDataContext;

    private readonly ITagsInfoProvider _tagsConverter;
    /// <summary>
    /// Captured on the first LoadPlaylist and reused for later view loads so custom fields stay the
    /// same.
    /// </summary>
    private IDictionary<string, string>? _configurationData;
    private readonly ListShuffler<CustomerClipRowBaseViewModel> _itemsShuffler;
    private readonly ICondensePlaybackHandlerNoContent _condensePlayback;
    private readonly IFnHotKeyManager _fnHotKeyManager;
    /// <summary>
    /// Holds the tag submenu view model of the last built menu, disposed when the next menu is
    /// built or when the panel is disposed.
    /// </summary>
    private CompositeDisposable? _disposablesForContextMenu = null;
    private readonly IDependencyInjectionContainer _container;
    private readonly PlaylistUserTagCategoryColumnCoordinator _userTagCategoryColumnCoordinator;
    /// <summary>
    /// Makes the cache-complete notice one-shot for the panel's lifetime.
    /// </summary>
    private bool _cachedInfoSent;
    /// <summary>
    /// Sync-state subscriptions for cache-only mode; cleared on each reload and disposed with the
    /// panel.
    /// </summary>
    private readonly CompositeDisposable _mediaSyncStateSubscriptions = new();

    /// <summary>
    /// Builds the row context menu from the current selection; entries appear only when their
    /// action is available, and redundant splitters are removed at the end.
    /// </summary>
    public async Task<IEnumerable<ContextMenuItemViewModel>> GetMenuItems()
    {
        var result = new List<ContextMenuItemViewModel>();

        if (EditAutoTitleCommand.CanExecute(null))
        {
            result.Add(new ContextMenuItemViewModel("Edit...", EditAutoTitleCommand, hotKey: AppActionService?.TryGetHotkeyForAppAction(ActionKeys.EditAutoTitle)) { IconResourceName = "Edit" });
        }

        if (SelectedItems.Count == 1)
        {
            result.Add(new ContextMenuItemViewModel("New message...", NewMessageCommand, hotKey: AppActionService?.TryGetHotkeyForAppAction(ActionKeys.NewMessage)) { IconResourceName = "ChatNew" });
        }

        result.Add(ContextMenuItemViewModel.Splitter);

        result.AddRange(GetClipboardMenuItems());

        result.Add(ContextMenuItemViewModel.Splitter);
        var items = SelectedItems.Where(i => i is ITaggableContent).ToArray();
        if (items.Length != 0)
        {
            // The previous tag submenu is disposed before a new one is built, so only one is alive
            // at a time.
            _disposablesForContextMenu?.Dispose();
            _disposablesForContextMenu = [];
            var tagsVM = await _clipContextMenuVMProvider.GetContextMenu(this, items, includeUserTagsInTitle: false);
            _disposablesForContextMenu.Add(tagsVM);
            // The provider's result is cast to the hierarchy view model to read its root user-tag
            // items.
            var tagsCollection = ((ClipHierarchyContextMenuViewModel)tagsVM).RootUserTagsMenuItems;
            result.AddRange(tagsCollection);
            _contextMenuDataContext = tagsVM;
        }

        if (CanToggleFlagClips())
        {
            result.Add(new ContextMenuItemViewModel("Flag Clip", ToggleFlagClipsCommand, hotKey: AppActionService?.TryGetHotkeyForAppAction(ActionKeys.FlagClips)));
        }

        if (CanMarkAsUnwatched())
        {
            result.Add(new ContextMenuItemViewModel("Mark as Unwatched", MarkAsUnwatchedCommand));
        }

        result.Add(ContextMenuItemViewModel.Splitter);

        result.Add(new ContextMenuItemViewModel("Cue Start", CueCommand, CuePosition.Start, hotKey: AppActionService?.TryGetHotkeyForAppAction(ActionKeys.CueStart)));
        result.Add(new ContextMenuItemViewModel("Cue End", CueCommand, CuePosition.End, hotKey: AppActionService?.TryGetHotkeyForAppAction(ActionKeys.CueEnd)));

        // The Insert Group parent is enabled when either child can run; both children share the
        // one-row condition built in the constructor.
        if (ShowAddTitleSlideCommand && CanEdit)
        {
            result.Add(new ContextMenuItemViewModel("Insert Group",
                null, children:
                [
                    new ContextMenuItemViewModel("Before...", AddGroupBeforeCommand),
                        new ContextMenuItemViewModel("After...", AddGroupAfterCommand)
                ],
                isEnabled: AddGroupBeforeCommand.CanExecute(null) || AddGroupAfterCommand.CanExecute(null)));
        }

        result.Add(new ContextMenuItemViewModel(Strings.AddClipToEdit, AddToDestinationCommand, hotKey: AppActionService?.TryGetHotkeyForAppAction(ActionKeys.AddClipToProject)));

        result.Add(ContextMenuItemViewModel.Splitter);

        if (CanExportEdit)
        {
            result.Add(new ContextMenuItemViewModel(Pelberia.Editor.ViewModel.Resources.Strings.ExportMenu, ExportEditCommand, hotKey: AppActionService?.TryGetHotkeyForAppAction(ActionKeys.MediaExport)));
        }

        result.Add(ContextMenuItemViewModel.Splitter);
        if (CanDeleteClips())
        {
            result.Add(new ContextMenuItemViewModel("Delete", DeleteClipsCommand, hotKey: AppActionService?.TryGetHotkeyForAppAction(ActionKeys.DeleteClips)) { IconResourceName = "TrashBin" });
        }

        ContextMenuItemViewModel.RemoveRedundantSplitters(result);
        return result;
    }

    /// <summary>
    /// The menu opens only when at least one row is selected.
    /// </summary>
    public Task<bool> GetCanShowMenu()
    {
        if (!SelectedItems.Any())
        {
            return Task.FromResult(false);
        }

        return Task.FromResult(true);
    }

    /// <summary>
    /// Saving may create new columns on the edit, so the views are reloaded afterwards.
    /// </summary>
    public override async Task DoSaveEdit()
    {
        await base.DoSaveEdit();

        // Pull the newly created columns from the edit
        LoadViews(_configurationData);
    }

    #region Drag/Drop

    /// <summary>
    /// Indexes in list drag data refer to ItemsProxy, so they address rows in displayed order; with
    /// no data the current selection is used, and any other data type throws.
    /// </summary>
    public ItemsSelectionData<CustomerClipRowBaseViewModel> GetDragData(DragData? data = null)
    {
        if (data is ItemsListDragData itemsDragData)
        {
            var items = itemsDragData.Indexes.Select(index => ItemsProxy[index]);
            return this.CreateSelectionData<CustomerClipRowBaseViewModel>(items);
        }

        if (data is null)
        {
            return this.CreateSelectionData<CustomerClipRowBaseViewModel>(SelectedItems);
        }

        throw new ArgumentException($"Drag data has to be {typeof(ItemsListDragData)}");
    }

    /// <summary>
    /// This panel provides no file-name data as a drag source.
    /// </summary>
    FileNamesListData? IDragDropTarget<FileNamesListData>.GetDragData(DragData? data)
    {
        return null;
    }

    public bool CanInitiateDragging(InitiateDraggingData data)
    {
        return SelectedItems.Any();
    }

    /// <summary>
    /// True only for a single ascending sort on Order; for example Order descending, or Order plus
    /// a second column, gives false.
    /// </summary>
    private bool IsOrderedByOrderOnly()
    {
        var columns = ItemsProxy.GetSortedProperties().ToArray();
        return columns.Length == 1 && columns[0].PropertyName == nameof(CustomerClipRowBaseViewModel.Order) && columns[0].IsAscending;
    }

    private bool HasDefaultOrder()
    {
        return ItemsProxy.HasSort == false || IsOrderedByOrderOnly();
    }

    /// <summary>
    /// Rejects empty data, limited playlists and missing edit rights. Alt requests a copy. Rows of
    /// this edit from another panel are always accepted; from this same panel they are only
    /// accepted under the Order-only sort, because the drop then reorders rows.
    /// </summary>
    public override bool CanAcceptDrop(ItemsSelectionData<CustomerClipRowBaseViewModel>? draggedData, DropData? dropData)
    {
        if (draggedData is null || draggedData.IsEmpty)
        {
            return false;
        }

        if (IsPlaylistLimited || CanEdit == false)
        {
            return false;
        }

        if (dropData is not null && draggedData.ModifierKeys == ModifierKeys.Alt)
        {
            dropData.PreferredDragDropActionKind = DragDropActionKind.Copy;
        }

        var isDragFromTheCurrentPlaylist = Edit.Data.Id.Equals(draggedData.Items.First().EditId, StringComparison.OrdinalIgnoreCase);
        if (isDragFromTheCurrentPlaylist && GetDescriptor().Equals(draggedData.SourcePanel) == false)
        {
            return true;
        }

        if (isDragFromTheCurrentPlaylist && ItemsProxy.HasSort)
        {
            if (IsOrderedByOrderOnly())
            {
                return true;
            }

            return false;
        }

        return true;
    }

    public override async Task AcceptDrop(DropData? dropData, ItemsSelectionData<CustomerClipRowBaseViewModel>? data)
    {
        var items = data?.Items;
        if (dropData is null || items is null || items.Any() == false)
        {
            return;
        }

        // The drop index is worked out against the current item count so a drop past the last row
        // lands at the end.
        var insertPosition = ItemsProxy.GetDropIndex(dropData, Items.Count);
        // A non-copy drop of this edit's rows within this panel is a move: new Order values are
        // set around the insert position, rows are moved, groups refreshed and the order saved.
        // Everything else becomes a copy request.
        if (Edit.Data.Id.Equals(items[0].EditId, StringComparison.OrdinalIgnoreCase) && GetDescriptor().Equals(data!.SourcePanel))
        {
            if (dropData.PreferredDragDropActionKind != DragDropActionKind.Copy)
            {
                OrderingHelper.SetNewItemsOrder(Items, items, ItemsProxy.GetOrderAtInsertPosition(insertPosition));
                ItemsProxy.Move(data.Items, insertPosition.EffectivePosition);

                RefreshGroupParents();
                await UpdateClipsOrder();
                NotifyNewRowsObservable(data.Items);
                return;
            }
        }

        CopyContentRowsRequest(this.CreateSelectionData(items), GetDescriptor(), activateDestinationPanel: true, insertPosition);
    }

    #endregion

    /// <summary>
    /// Builds the column header menu: overlay-text toggle, export, hide, and an unhide submenu
    /// listing hidden columns and categories that can be shown.
    /// </summary>
    public IEnumerable<ContextMenuItemViewModel> GetMenuItemsForColumn(string columnHeader)
    {
        var result = new List<ContextMenuItemViewModel>();
        var columnForHeader = PlaylistColumns?.FirstOrDefault(c => string.Equals(c.Header, columnHeader, StringComparison.CurrentCultureIgnoreCase));

        // The bulk overlay configuration is matched by column id first, then by exact header, then
        // by a header the column title starts with.
        var btoConfiguration = (columnForHeader is null ? null : EditBulkTextOverlaysProvider?.GetConfigurations().FirstOrDefault(x => x.ColumnId == columnForHeader.Id))
                               ?? EditBulkTextOverlaysProvider?.GetConfigurations().FirstOrDefault(x => x.Header == columnHeader)
                               ?? EditBulkTextOverlaysProvider?.GetConfigurations().FirstOrDefault(x => columnHeader?.StartsWith(x.Header) ?? false);

        if (btoConfiguration is not null)
        {
            var visibilityToggleCommand = MvvmManager.CreateCommand(() => { btoConfiguration.IsVisible = !btoConfiguration.IsVisible; }, () => CanColumnTextOverlay);
            result.Add(new ContextMenuItemViewModel("Overlay Text", visibilityToggleCommand) { IsCheckable = true, IsChecked = btoConfiguration.IsVisible });
        }
        else
        {
            Logger?.Warning("Cannot find BulkTextOverlay config for {ColumnHeader}", columnHeader);
        }

        if (CanExportEdit)
        {
            result.Add(new ContextMenuItemViewModel(Pelberia.Editor.ViewModel.Resources.Strings.ExportMenu, ExportEditCommand));
        }

        var column = PlaylistColumns?.FirstOrDefault(c => c.Header == columnHeader);
        if (column != null)
        {
            result.Add(new ContextMenuItemViewModel("Hide column", MvvmManager.CreateCommand(() =>
            {
                column.IsVisible = !column.IsVisible;
                RefreshUserTagCategoryColumnState();
                PersistPlaylistGridColumnVisibility();
            }))
            {
                // The Order column cannot be hidden, and it is also left out of the unhide list.
                IsEnabled = column.Id != "Order",
            });

            var hiddenColumns = PlaylistColumns!.Where(c => c.IsVisible == false && c.Id != "Order").ToList();
            var hiddenHeaders = hiddenColumns.Select(c => c.Header).ToHashSet(StringComparer.CurrentCultureIgnoreCase);
            // Categories already listed among the hidden columns are dropped here so each name
            // appears only once in the unhide submenu.
            var categoryUnhideEntries = _userTagCategoryColumnCoordinator
                .GetCategoriesAvailableToUnhide(Items, PlaylistColumns!)
                .Where(category => !hiddenHeaders.Contains(category))
                .Select(category => new ContextMenuItemViewModel(category, MvvmManager.CreateCommand(() =>
                {
                    EnsureCategoryColumnVisibility(category, isVisible: true);
                })));

            var unhideChildren = hiddenColumns
                .Select(c => new ContextMenuItemViewModel(c.Header, MvvmManager.CreateCommand(() =>
                {
                    c.IsVisible = true;
                    RefreshUserTagCategoryColumnState();
                    PersistPlaylistGridColumnVisibility();
                })))
                .Concat(categoryUnhideEntries)
                .ToList();
            result.Add(new ContextMenuItemViewModel("Unhide columns", null, children: unhideChildren)
            {
                IsEnabled = unhideChildren.Count > 0,
            });
        }

        return result;
    }

    #region Column handling

    /// <summary>
    /// Rules are checked in order and the first match runs; the group rule comes before the slide
    /// rule because a group slide is also a SlideRowViewModel.
    /// </summary>
    private async Task DoEditAutoTitle()
    {
        var autoTitleEditor = new AutoTitleEditor(ShowAutoTitleDialog, EventManager);
        await AutoTitleEditor.TryExecuteFirstMatchingRule(new AutoTitleEditingRule[]
        {
            new AutoTitleEditingRule<SlideRowViewModel>(CanEditGroup, autoTitleEditor.EditGroup),
            new AutoTitleEditingRule<SlideRowViewModel>(CanEditSlide, autoTitleEditor.EditSlide),
            new AutoTitleEditingRule<CustomerClipRowBaseViewModel>(CanEditClip, autoTitleEditor.EditClip),
            new AutoTitleEditingRule<CustomerClipRowBaseViewModel[]>(CanEditMultipleItems, autoTitleEditor.EditMultipleItems)
        });
    }

    private Optional<SlideRowViewModel> CanEditGroup()
    {
        var items = SelectedItems.SelectSingleOrDefault();
        if (items is SlideRowViewModel { IsGroup: true } slideRow)
        {
            return slideRow;
        }
        return default;
    }

    private Optional<SlideRowViewModel> CanEditSlide()
    {
        var items = SelectedItems.SelectSingleOrDefault();
        if (items is SlideRowViewModel slideRow)
        {
            return slideRow;
        }
        return default;
    }

    /// <summary>
    /// Only single rows of segmented media, media or stream clip content type match; other content
    /// types fall through to later rules.
    /// </summary>
    private Optional<CustomerClipRowBaseViewModel> CanEditClip()
    {
        var items = SelectedItems.SelectSingleOrDefault();
        // Only a single selected media row (segmented media, a media file or a stream clip) counts as an
        // editable clip.
        if (items is not null and { ContentType: MediaContentType.SegmentMedia or MediaContentType.Media or MediaContentType.StreamClip })
        {
            return items;
        }
        return default;
    }

    /// <summary>
    /// Matches only when more than one row is selected.
    /// </summary>
    private Optional<CustomerClipRowBaseViewModel[]> CanEditMultipleItems()
    {
        var items = SelectedItems.ToArray();
        if (items.Length > 1)
        {
            return items;
        }
        return default;
    }

    #endregion

    #region Dispose
    private bool _disposed = false;

    /// <summary>
    /// Runs once; managed subscriptions are released only when disposing, and the base disposal
    /// runs in both cases.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (_disposed == false)
        {
            if (disposing)
            {
                _disposablesForContextMenu?.Dispose();
                _disposablesForContextMenu = null;
                _mediaSyncStateSubscriptions.Dispose();
            }

            _disposed = true;
            base.Dispose(disposing);
        }
    }

    #endregion
    #endregion
}
