/*
 * Abstract base for content panels whose clips appear on a timeline. It keeps a `Timeline` view
 * model in step with the panel's active state and with playhead dragging. Selection, ordered data
 * and change notices go through the abstract `Bridge`. Drops from the view are turned into
 * `DropData` by `GetViewModelDropData` and checked by `CanAcceptDrop`. Reorder, copy and
 * move-to-group paths then rebuild the ordered list, renumber `Order` from 1, tell the bridge, and
 * save the Id-to-Order map through `DataAggregator.Clips.Reorder`. The shared state is `Edit`,
 * `Items`/`ItemsSourceList` and the `Order` values on clip models, which several paths rewrite in
 * place.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using ReactiveUI;
using Serilog;
using Pelberia.Client;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Media;
using Pelberia.Client.Security;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Telemetry;
using Pelberia.Data;
using Pelberia.Editor.Data;
using Pelberia.Editor.Data.Model;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Content;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;
using Pelberia.Editor.ViewModel.Telemetry;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;
using DropPosition = Pelberia.Client.Controls.Avalonia.DragDrop.DropPosition;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// Generic over the timeline view model and the bridge item type. Of its three drag targets, the
/// asset-media and file-name ones return no drag data here, and asset-media drops are refused
/// unless a subclass overrides them.
/// </summary>
public abstract class TimelineContentViewModelBase<TTimeline, TTimelineItem> : ContentPanelBaseViewModel,
    IDragDropTarget<ItemsSelectionData<CustomerClipRowBaseViewModel>>,
    IDragDropTarget<ItemsSelectionData<AssetMediaSyncViewModel>>,
    IDragDropTarget<FileNamesListData>,
    ITimelineDragDropBridge 
    where TTimeline : BaseTimelineViewModel
{
    /// <summary>
    /// Backing field for `Timeline`. Every change goes through `RaiseAndSetIfChanged`, so the
    /// `WhenAnyValue` subscriptions in the constructor react to each new timeline.
    /// </summary>
    private TTimeline _timeline;

    #region Overridables

    /// <summary>
    /// Source of selection, ordered data items and change notices for the timeline. Several members
    /// call it with `?.` and carry on without it, while others dereference it directly.
    /// </summary>
    public abstract ITimelineContentBridge<TTimelineItem> Bridge { get; }
    public abstract Task LoadContent(IEnumerable<CustomerClipState>? clips = null, CancellationToken cancellation = default);

    #endregion

    public abstract ItemsSelectionData<CustomerClipRowBaseViewModel> GetDragData(DragData data);

    /// <summary>
    /// True between the current timeline's `PlayheadDragStarted` and `PlayheadDragCompleted`
    /// events. Only the constructor's subscriptions set it.
    /// </summary>
    protected bool IsPlayheadDragging { get; private set; }

    public ITimelineContentBridgeFactory TimelineAbstractFactory { get; }

    public TTimeline Timeline
    {
        get => _timeline;
        protected set => this.RaiseAndSetIfChanged(ref _timeline!, value);
    }

    /// <summary>
    /// False while no timeline is set. Otherwise true when at least one row or at least one
    /// incident is selected.
    /// </summary>
    public override bool HasSelection =>
        this.Timeline != null &&
        (this.Timeline.SelectedRows.Any() ||
        this.Timeline.SelectedIncidents.Any());

    public override bool AreSelectedClipsFlagged => this.Timeline.AreSelectedIncidentsFlagged;

    /// <summary>
    /// Exposes the panel's own `EditId` through the drag-drop bridge interface.
    /// </summary>
    string ITimelineDragDropBridge.EditId => EditId;

    protected ICondensePlaybackHandlerNoContent CondensePlayback { get; }

    /// <summary>
    /// Holds the constructor's subscriptions and is disposed in `Dispose(true)`.
    /// </summary>
    protected readonly CompositeDisposable _subscriptions = [];

    protected TimelineContentViewModelBase(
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
        ITimelineContentBridgeFactory timelineAbstractFactory,
        ICondensePlaybackHandlerNoContent condensePlayback,
        IAutoTitleService autoTitleService,
        IJobProgressManager jobProgressManager,
        IMessagingService messagingService)
        : base(playlistType, placement, appBroker,
        infrastructureBroker, dataBroker, contextBroker, syncJobsRegistry, sportsContentAdapterFactory, busy,
        rowFactory, playerState, mediaPlayerCurrentItem, schedulerProvider, contentHelper, liveCaptureStateService,
        bulkTextOverlayService, textOverlayCanvasSaver,
        autoSavedEditRegistry, taggingCommander, editRelatedDataHelper,
        statsReportingService, fileSystemHelper,
        autoTitleService,
        jobProgressManager,
        messagingService)
    {
        this.TimelineAbstractFactory = timelineAbstractFactory;
        CondensePlayback = condensePlayback;

        // Each time a non-null timeline is assigned, the panel's current active flag is copied
        // into it, so a replacement timeline does not start with a stale value.
        this.WhenAnyValue(x => x.Timeline)
            .Where(t => t != null)
            .Subscribe(_ => { SyncTimelineIsActivePanel(); })
            .DisposeWith(_subscriptions);

        // `Observable.If` without an else branch gives an empty sequence while `Timeline` is null.
        // `Switch` drops the subscription to the previous timeline's event whenever a new timeline
        // arrives, so only the current timeline's drags are seen.
        this.WhenAnyValue(x => x.Timeline)
            .Select(t => Observable.If(() => t != null, Observable.FromEvent(
                h => t!.PlayheadDragStarted += h,
                h => t!.PlayheadDragStarted -= h)))
            .Switch()
            .Subscribe(_ =>
            {
                IsPlayheadDragging = true;
                // Starts a stateful pause under the key "TicklineDrag". The completion handler
                // below ends it with the same key, so the two must stay paired.
                EventManager.Raise<MediaPlayerActionEvent, MediaPlayerActionEventArgs>(MediaPlayerActionEvent.EnterStatefulPause("TicklineDrag"));
            })
            .DisposeWith(_subscriptions);

        this.WhenAnyValue(x => x.Timeline)
            .Select(t => Observable.If(() => t != null, Observable.FromEvent(
                h => t!.PlayheadDragCompleted += h,
                h => t!.PlayheadDragCompleted -= h)))
            .Switch()
            .Subscribe(_ =>
            {
                IsPlayheadDragging = false;
                EventManager.Raise<MediaPlayerActionEvent, MediaPlayerActionEventArgs>(MediaPlayerActionEvent.ExitStatefulPause("TicklineDrag"));
            })
            .DisposeWith(_subscriptions);

        // Panel activation changes are moved to the main thread before they touch
        // `Timeline.IsActivePanel`.
        Observable
            .FromEventPattern<PanelPlacementChangedEventArgs>(
                h => PanelManager.ActivePanelChanged += h,
                h => PanelManager.ActivePanelChanged -= h)
            .ObserveOnMainThread(SchedulerProvider)
            .Subscribe(_ =>
            {
                SyncTimelineIsActivePanel();
            })
            .DisposeWith(_subscriptions);
    }

    /// <summary>
    /// Does nothing while no timeline exists. It is called both when a timeline is assigned and
    /// when the active panel changes.
    /// </summary>
    private void SyncTimelineIsActivePanel()
    {
        if (this.Timeline == null)
        {
            return;
        }

        this.Timeline.IsActivePanel = this.IsActivePanel;
    }


    #region Selection

    public override IEnumerable<CustomerClipRowBaseViewModel> GetSelectedItems()
    {
        // Returns an empty sequence when there is no bridge or the bridge returns null.
        return this.Bridge?.GetSelectedItems() ?? [];
    }

    /// <summary>
    /// When the list is cleared but the panel stays open, the bridge is first told that every
    /// current item was deleted. The `[.. Items]` spread copies the items into a new collection
    /// before `base.Clear` empties them.
    /// </summary>
    public override void Clear(bool isClosing = true)
    {
        if (!isClosing)
        {
            Bridge?.OnClipsDeleted([.. Items]);
        }

        base.Clear(isClosing);
    }

    #endregion

    #region Drag and Drop

    ItemsSelectionData<AssetMediaSyncViewModel>? IDragDropTarget<ItemsSelectionData<AssetMediaSyncViewModel>>.GetDragData(DragData data)
    {
        return null;
    }

    FileNamesListData? IDragDropTarget<FileNamesListData>.GetDragData(DragData data)
    {
        return null;
    }

    /// <summary>
    /// The local named `selectedItems` holds the bridge itself. Dragging starts only when the
    /// bridge exists and has at least one selected item, and the `data` argument is not read.
    /// </summary>
    public bool CanInitiateDragging(InitiateDraggingData data)
    {
        var selectedItems = this.Bridge;
        return selectedItems != null && selectedItems.GetSelectedItems().Any();
    }

    public virtual bool CanAcceptDrop(
        ItemsSelectionData<AssetMediaSyncViewModel> draggedData,
        DropData? dropData = null)
    {
        return false;
    }

    public virtual Task AcceptDrop(DropData dropData, ItemsSelectionData<AssetMediaSyncViewModel> draggedItems)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds view-model drop data from the timeline view's drop data, or returns null for null
    /// input. Skia drop positions map one-to-one, and any other value becomes `Undefined`.
    /// </summary>
    public DropData? GetViewModelDropData(TimelineDropData? viewData)
    {
        if (viewData == null)
        {
            return null;
        }

        DropPosition dropPosition = viewData.DropPosition switch
        {
            Pelberia.Client.Skia.Interfaces.DropPosition.Before => DropPosition.Before,
            Pelberia.Client.Skia.Interfaces.DropPosition.After => DropPosition.After,
            Pelberia.Client.Skia.Interfaces.DropPosition.Inside => DropPosition.Inside,
            _ => DropPosition.Undefined
        };
        object? draggedItem = null;
        // A hovered `TimelineItemViewModel` is resolved through the bridge to its underlying item.
        // If that lookup gives null, or the hovered object is of another type, the raw view object
        // is used as the dragged-over item.
        if (viewData.CurrentDraggedOverItem is TimelineItemViewModel timelineItem)
        {
            draggedItem = this.Bridge.GetItem(timelineItem);
        }

        draggedItem ??= viewData.CurrentDraggedOverItem;

        return new DropData(dropPosition, viewData.DropInGroupsArea, draggedItem);
    }

    /// <summary>
    /// `Edit` is assigned before `base.Init` is awaited. The active-panel event is then raised with
    /// the current selection, and the `Edit` property change and command invalidation are sent
    /// through the `Dispatcher`.
    /// </summary>
    protected override async Task Init(CustomerEditState edit)
    {
        Edit = edit;
        await base.Init(edit);

        RaiseActivePanelChangedEvent(HasSelection);

        await Dispatcher.InvokeAsync(() =>
        {
            this.RaisePropertyChanged(nameof(Edit));
            InvalidateEditCommands();
        });
    }

    /// <summary>
    /// Overridden by panels to invalidate their commands when the edit context changes.
    /// </summary>
    protected virtual void InvalidateEditCommands()
    {
    }

    /// <summary>
    /// Decides clip drops in order. Refuse when the panel can't edit, when the data isn't a
    /// `ClipsSelectionData` with at least one clip, or when nothing is hovered. A drop into the
    /// same edit from a different panel is accepted outright. A same-panel reorder is refused when
    /// it lands on a dragged item, leaves nothing else, or leaves another row with a dragged clip's
    /// Id. Every other case is left to the bridge.
    /// </summary>
    public override bool CanAcceptDrop(ItemsSelectionData<CustomerClipRowBaseViewModel> data, DropData? dropData)
    {
        if (!this.CanEdit)
        {
            return false;
        }

        bool isAudioOrAssetDrag = data is not ClipsSelectionData<CustomerClipRowBaseViewModel> clipsData
                                  || clipsData.Clips?.Any() != true;

        if (isAudioOrAssetDrag)
        {
            return false;
        }

        if (dropData?.DraggedOverItem == null)
        {
            return false;
        }

        // The checks above ensure `data` is a `ClipsSelectionData` with a non-empty `Clips`, so
        // this cast and `Clips[0]` below hold.
        var clipsSelectionData = (ClipsSelectionData<CustomerClipRowBaseViewModel>)data;

        // Holding Ctrl sets the preferred action to Move. Without Ctrl the preferred action is
        // left as it was.
        if (data.ModifierKeys.HasFlag(ModifierKeys.Ctrl))
        {
            dropData.PreferredDragDropActionKind = DragDropActionKind.Move;
        }

        // The edit Ids are compared ignoring case against the first dragged clip only. When
        // `Edit.Data.Id` is null, the whole same-edit block is skipped and the bridge decides.
        if (Edit.Data.Id != null && Edit.Data.Id.Equals(clipsSelectionData.Clips[0].EditId, StringComparison.OrdinalIgnoreCase))
        {
            // both instances of list are on different panel we cannot reorder clips that way
            if (!GetDescriptor().Equals(data.SourcePanel))
            {
                // if just inserting, return true
                return true;
            }

            // else inserting and reordering in the same list

            // if dropped onto dragged item, do nothing
            var draggedOverClip = dropData.GetDraggedOverClip();

            var draggedItems = clipsSelectionData.Clips.Select(d => d.GetModel()).ToArray();
            if (draggedItems.Contains(draggedOverClip))
            {
                return false;
            }

            // Every ordered data item except the dragged models, compared by equality.
            var otherItems = this.Bridge.GetDataItems(SortMode.Order).Except(draggedItems).ToList();

            var draggedIds = draggedItems.Select(vm => vm.Data.CustomerClip.Id).ToList();
            // Block dropping when dragging single, empty, multiple or a group into a dragged group.
            if (!otherItems.Any() || otherItems.Any(item => draggedIds.Contains(item.Data?.CustomerClip?.Id)))
            {
                return false;
            }
        }

        return Bridge.CanAcceptDrop(clipsSelectionData, dropData);
    }

    /// <summary>
    /// Flagging needs a timeline, an editable panel and at least one selected incident.
    /// </summary>
    public override bool CanToggleFlagClips()
    {
        if (this.Timeline == null)
        {
            return false;
        }

        return this.CanEdit && this.Timeline.SelectedIncidents.Any();
    }

    /// <summary>
    /// Uses the same rule as flagging: a timeline, edit rights and at least one selected incident.
    /// </summary>
    protected override bool CanAddTextOverlay()
    {
        if (this.Timeline == null)
        {
            return false;
        }

        return this.CanEdit && this.Timeline.SelectedIncidents.Any();
    }

    /// <summary>
    /// Allow single item or a group to be dropped into the middle of a group.
    /// Only allow dropping between groups.
    /// </summary>
    protected virtual bool ShouldFilterDraggedGroups(DropData dropData)
    {
        // Returns true, meaning group rows are removed from the dragged set in `Reorder`, whenever
        // the drop is not a group drop.
        return !dropData.DropAsGroup;
    }

    /// <summary>
    /// Moves the dragged rows to the hovered position and saves the new order. Dragged rows are
    /// de-duplicated and sorted, and group rows are dropped unless `ShouldFilterDraggedGroups` says
    /// to keep them. The move is abandoned if it lands on a dragged item, leaves no other items,
    /// shares a clip Id with a remaining item, or targets a missing item without an After position.
    /// Otherwise the whole list is renumbered and sent to `DataAggregator.Clips.Reorder`.
    /// </summary>
    protected virtual async Task Reorder(DropData dropData, CustomerClipRowBaseViewModel[] draggedItems)
    {
        if (dropData?.DraggedOverItem == null)
        {
            return;
        }

        // Keeps one row per clip Id, ignoring case, taking the one with the lowest `Order`. For
        // example, two rows for clip "x" with orders 5 and 2 leave only the order-2 row, and the
        // survivors are sorted by `Order`.
        draggedItems = draggedItems?
                             .Where(item => item?.GetModel()?.Data?.CustomerClip?.Id != null) // Filter out nulls
                             .GroupBy(item => item.GetModel().Data.CustomerClip.Id, StringComparer.OrdinalIgnoreCase) // Group by CustomerClip.Id
                             .Select(group => group.OrderBy(item => item.Order).First()) // Select the item with the lowest order
                             .OrderBy(item => item.Order) // Ensure the final collection is sorted by order
                             .ToArray()
                       ?? [];

        var draggedModels = draggedItems.Select(d => d.GetModel()).ToArray();

        if (ShouldFilterDraggedGroups(dropData))
        {
            draggedModels = draggedModels
                .Where(item => item.Data?.CustomerClip?.IsGroup != true)
                .ToArray();
        }

        var draggedOverClip = dropData.GetDraggedOverClip();
        if (draggedModels.Contains(draggedOverClip))
        {
            return;
        }

        var otherItems = this.Bridge.GetDataItems(SortMode.Order).Except(draggedModels).ToList();

        var draggedIds = draggedModels.Select(vm => vm.Data.CustomerClip.Id).ToList();
        if (!otherItems.Any() || otherItems.Any(item => draggedIds.Contains(item.Data?.CustomerClip?.Id)))
        {
            return;
        }

        // A target absent from the remaining items gives -1. That is passed on only when the drop
        // position is After, and every other position stops here.
        var dropIndex = otherItems.IndexOf(draggedOverClip);
        if (dropIndex < 0 && dropData.DropPosition != DropPosition.After)
        {
            return;
        }

        var insertAt = GetAfterItemInsertIndex(dropData, dropIndex, otherItems);
        otherItems.InsertRange(insertAt.EffectivePosition, draggedModels);

        // Renumbers the entire combined list from 1 with no gaps. For example, a result of A, C,
        // D, B gets orders 1, 2, 3 and 4.
        for (var i = 0; i < otherItems.Count; i++)
        {
            otherItems[i].Data.CustomerClip.Order = i + 1;
        }

        // Items with a null or empty clip Id get a new `Order` in memory but are left out of the
        // saved map.
        var data = otherItems
            .Where(c => !string.IsNullOrEmpty(c.Data.CustomerClip?.Id))
            .ToDictionary(c => c.Data.CustomerClip.Id, c => (uint)c.Data.CustomerClip.Order);

        await DataAggregator.Clips.Reorder(Edit.Data.Id, data).ConfigureAwait(false);
    }

    
    /// <summary>
    /// Inserts clones of the given rows at the hovered position. It returns early with no hovered
    /// item or no rows. A missing target in a non-empty list aborts, while an empty list inserts at
    /// index 0.
    /// </summary>
    protected async Task CopyClips(DropData dropData, IEnumerable<CustomerClipRowBaseViewModel> clips)
    {
        var data = clips?.ToArray() ?? [];
        if (dropData?.DraggedOverItem == null || data.Length == 0)
        {
            return;
        }

        var models = data.Select(c => c.GetModel()).ToArray();
        var draggedOverClip = dropData.GetDraggedOverClip();

        var items = this.Bridge.GetDataItems(SortMode.Order).ToList();
        var dropIndex = items.IndexOf(draggedOverClip);
        if (dropIndex < 0)
        {
            if (items.Any()) 
            {
                return;
            }
            dropIndex = 0;
        }

        // Every copy goes through `CloneForCustomEditAndApplyStartLateAsPermanentTrim`, the same
        // transform the other copy paths use.
        var copies = data.Select(CloneForCustomEditAndApplyStartLateAsPermanentTrim).ToArray();
        var insertAt = GetAfterItemInsertIndex(dropData, dropIndex, items);
        var effectiveIndex = insertAt.GetEffectivePosition(items.Count);

        // Captured before the renumbering loop below rewrites `Order` on the existing clip models.
        var orderBeforeInsert = GetCurrentOrder();

        items.InsertRange(effectiveIndex, copies.Select(row => row.GetModel()));
        for (var i = 0; i < items.Count; i++)
        {
            items[i].Data.CustomerClip.Order = i + 1;
        }

        await AddCopiedRowsWithKnownOrder(copies, items, orderBeforeInsert);
    }

    #endregion

    /// <summary>
    /// Raises the active-panel event with the current selection only when this panel is the
    /// playback panel or the active one.
    /// </summary>
    protected virtual void OnSelectionChanged()
    {
        if (IsPlaybackPanel || this.IsActivePanel)
        {
            RaiseActivePanelChangedEvent(HasSelection); 
        }
    }

    /// <summary>
    /// Selection follows playback only while the active edit is playing, syncing is enabled,
    /// exactly one item is selected, and that item equals `PlaybackItem`.
    /// </summary>
    protected override bool MustSyncSelectionWithPlayback()
    {
        var selectedItems = this.Bridge.GetSelectedItems().ToArray();

        return IsPlayingActiveEdit
               && CanSyncSelectionWithPlayback
               && selectedItems.Length == 1
               && selectedItems.FirstOrDefault() == PlaybackItem;
    }

    #region Copying

    /// <summary>
    /// Copies dropped clips into this panel. A missing target appends at the end for a group drop
    /// and aborts for a non-group drop into a non-empty list. For an empty list the -1 index is
    /// passed on, and `GetAfterItemInsertIndex` turns it into `Before(0)` when `ItemsProxy` is
    /// empty.
    /// </summary>
    protected async Task CopyRows(DropData dropData, ClipsSelectionData<CustomerClipRowBaseViewModel> data, AutoTitleEditResult groupInfo)
    {
        var items = this.Bridge.GetDataItems(SortMode.Order).ToList();
        var dropIndex = GetDraggedOverItemIndex(dropData, items);
        if (dropIndex < 0)
        {
            if (dropData.DropAsGroup)
            {
                // When dropping a group, insert at the end if no dragged over item found.
                dropIndex = items.Count;
            }
            else if (items.Any())
            {
                return;
            }
        }

        var insertAt = GetAfterItemInsertIndex(dropData, dropIndex, items);

        var hasGroups = dropData.DropAsGroup;
        var hasTags = data.ClipsPerTag?.Any() == true;

        // A group drop with per-tag clips keeps the tag or row groups. A group drop without tags
        // wraps the clips in one group. A non-group drop clones the clips as they are.
        CustomerClipRowBaseViewModel[] clipsCreated = hasGroups
            ? hasTags ? CopyClipsWithGroups(data, groupInfo) : CopyClipsWithSingleGroup(data, groupInfo)
            : CopyClipsWithoutGroup(data);

        await AddCopiedRowsWithPanelAlert(insertAt, clipsCreated);
    }

    /// <summary>
    /// Adds clips at the end of the group chosen by `rowIndex`. For example, with `Items` already
    /// in Order sequence as c, G1, a, G2, b, the group positions are 1 and 3, and 0 is prepended
    /// because the first item is not a group. Then rowIndex 1 inserts `Before(3)`, at the end of
    /// G1's clips, and rowIndex 2 inserts `After(4)`. A `rowIndex` past the last entry does
    /// nothing.
    /// </summary>
    protected Task AppendClipsToGroupByRowIndex(int rowIndex, CustomerClipRowBaseViewModel[] clips)
    {
        // groups may be hidden: use raw indices from top-level groups only (to exclude subgroups in tags), fall back to flat list when no groups exist
        var itemsToScan = Items.OrderBy(x => x.Order).Select((item, index) => (item.IsGroup, index)).Where(x => x.IsGroup).Select(x => x.index).ToList();
        // An empty list or a leading ungrouped clip gets a pseudo-group at index 0, so `rowIndex`
        // 0 addresses the clips before the first real group.
        if (!Items.Any() || !Items[0].IsGroup)
            itemsToScan.Insert(0, 0);

        if (rowIndex >= itemsToScan.Count)
            return Task.CompletedTask;

        InsertPosition insert = itemsToScan.Count > rowIndex + 1
            ? InsertPosition.Before(itemsToScan[rowIndex + 1])
            : InsertPosition.After(Items.Count - 1);
        return AddCopiedRowsWithPanelAlert(insert, clips);
    }

    /// <summary>
    /// Wraps `AddRows` in a telemetry activity tagged with the edit Id, row count and concrete
    /// panel type. The Ok status is set only after `AddRows` completes, and the `using` disposes
    /// the activity either way.
    /// </summary>
    private async Task AddCopiedRowsWithPanelAlert(InsertPosition insertAt, CustomerClipRowBaseViewModel[] clips)
    {
        using Activity telemetryActivity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Edit.CopyClips);
        telemetryActivity?.SetTag(Keys.Properties.EditId, Edit.Data.Id);
        telemetryActivity?.SetTag(Keys.Properties.ItemsCount, clips.Length);
        telemetryActivity?.SetTag(Keys.Properties.Description, this.GetType().Name);

        RequestPanelAlert();
        await AddRows(insertAt, false, clips);

        telemetryActivity?.SetStatus(ActivityStatusCode.Ok);
    }

    /// <summary>
    /// Does the same telemetry wrapping and panel alert as `AddCopiedRowsWithPanelAlert`, but for
    /// rows whose `Order` was already set by the caller.
    /// </summary>
    protected virtual async Task AddCopiedRowsWithKnownOrder(CustomerClipRowBaseViewModel[] clips, List<CustomerClipState> orderedItems, IDictionary<string, uint> orderBeforeInsert = null)
    {
        using Activity telemetryActivity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Edit.CopyClips);
        telemetryActivity?.SetTag(Keys.Properties.EditId, Edit.Data.Id);
        telemetryActivity?.SetTag(Keys.Properties.ItemsCount, clips.Length);
        telemetryActivity?.SetTag(Keys.Properties.Description, this.GetType().Name);

        RequestPanelAlert();
        await AddRowsWithKnownOrder(clips, orderedItems, orderBeforeInsert);

        telemetryActivity?.SetStatus(ActivityStatusCode.Ok);
    }

    /// <summary>
    /// Unlike `AddRows`, it computes no insert order and shifts nothing, so the caller must already
    /// have renumbered `orderedItems` with the new rows included, as `CopyClips` does. Rows are
    /// stamped with the edit reference, added, shown and turned into models. Then the full
    /// Id-to-Order map goes to the bridge and to storage.
    /// </summary>
    protected virtual async Task AddRowsWithKnownOrder(CustomerClipRowBaseViewModel[] rows, List<CustomerClipState>? orderedItems, IDictionary<string, uint>? orderBeforeInsert = null)
    {
        InitializeRows(rows);

        foreach (var row in rows)
        {
            row.GetModel().Data.CustomerClip.Edit = new DocumentRef
            {
                Id = Edit.Data.Id,
                Iid = Edit.Data.Iid,
            };
            SetDefaultDurationWhenManualTagIsStillRunning(row);
        }

        ItemsSourceList.AddRange(rows);

        Bridge?.OnClipsAdded(rows.ToList(), true);
        this.RaiseScrollIntoView(rows[^1]);
        this.RaiseAnimateNewItems(rows);

        await CreateNewModels(rows, orderBeforeInsert);

        // Built from `orderedItems`, which holds the new rows' models as well, so saving this map
        // also fixes the copies' positions.
        var data = orderedItems
            .Where(c => !string.IsNullOrEmpty(c.Data.CustomerClip?.Id))
            .ToDictionary(c => c.Data.CustomerClip.Id, c => (uint)c.Data.CustomerClip.Order);

        Bridge?.OnClipReordered(data);

        await DataAggregator.Clips.Reorder(Edit.Data.Id, data).ConfigureAwait(false);

        NotifyNewRowsObservable(rows);
    }

    /// <summary>
    /// Returns the hovered clip's index in `items`, or -1 when it is absent. An ungrouped-row
    /// target always gives 0.
    /// </summary>
    private int GetDraggedOverItemIndex(DropData dropData, List<CustomerClipState> items)
    {
        if (dropData.DraggedOverItem is SequencerRowViewModel { Data.IsUngroupedRow: true } )
        {
            // Parent group of ungrouped rows is also ungrouped row. Use 0 as orderAt.
            // Assuming we are always dropping from the panel where ungrouped row is the first one.
            return 0;
        }

        return items.IndexOf(dropData.GetDraggedOverClip());
    }

    /// <summary>
    /// Turns a target index into an insert position. An empty `ItemsProxy` always gives
    /// `Before(0)`. After with a group drop gives Before the next group found from `insertIndex +
    /// 1`, or After the last item if none is found. After without a group drop gives
    /// `After(insertIndex)`. Before, Inside and Undefined all give `Before(insertIndex)`.
    /// </summary>
    private InsertPosition GetAfterItemInsertIndex(DropData dropData, int insertIndex, List<CustomerClipState> items)
    {
        // Very special case when timeline is empty, but there is an ungrouped row
        if (ItemsProxy.Count == 0)
        {
            return InsertPosition.Before(0);
        }

        if (dropData.DropPosition == DropPosition.After)
        {
            if (dropData.DropAsGroup)
            {
                // If we are dropping a group after current row, we need to find the next group index.
                var nextIndex = items.FindNextGroupIndex(insertIndex + 1);
                return nextIndex.HasValue
                    ? InsertPosition.Before(nextIndex.Value)
                    : InsertPosition.After(items.Count - 1);
            }

            return InsertPosition.After(insertIndex);
        }
        else
        {
            return InsertPosition.Before(insertIndex);
        }
    }

    /// <summary>
    /// Clones the row for a custom edit, then applies its start-late trim as permanent using the
    /// source row's `EditId` and `CondensePlayback`.
    /// </summary>
    protected CustomerClipRowBaseViewModel CloneForCustomEditAndApplyStartLateAsPermanentTrim(CustomerClipRowBaseViewModel row)
    {
        return row.CloneForCustomEdit().ApplyStartLateAsPermanentTrim(row.EditId, CondensePlayback);
    }

    /// <summary>
    /// Transient edits use the same clone-and-trim state as copied rows.
    /// </summary>
    protected override CustomerClipState GetClipStateForTransientEdit(CustomerClipRowBaseViewModel row)
    {
        return CloneForCustomEditAndApplyStartLateAsPermanentTrim(row).GetModel();
    }

    private CustomerClipRowBaseViewModel[] CopyClipsWithoutGroup(ClipsSelectionData<CustomerClipRowBaseViewModel> data)
    {
        return data.Clips.Select(CloneForCustomEditAndApplyStartLateAsPermanentTrim).ToArray();
    }

    /// <summary>
    /// Adds a new group row from `groupInfo` or the default title only when the first clip is not a
    /// group. When it is a group, that cloned group heads the copied rows.
    /// </summary>
    private CustomerClipRowBaseViewModel[] CopyClipsWithSingleGroup(ClipsSelectionData<CustomerClipRowBaseViewModel> data, AutoTitleEditResult groupInfo)
    {
        var clips = data.Clips;
        var items = new List<CustomerClipRowBaseViewModel>();
        if (clips.First().IsGroup == false)
        {
            items.Add(CreateNewGroupFromInfoOrDefault(groupInfo, data.DefaultTitle));
        }

        items.AddRange(clips.Select(CloneForCustomEditAndApplyStartLateAsPermanentTrim));

        return items.ToArray();
    }

    private CustomerClipRowBaseViewModel[] CopyClipsWithGroups(ClipsSelectionData<CustomerClipRowBaseViewModel> data, AutoTitleEditResult groupInfo)
    {
        return data is TimelineSelectionData<CustomerClipRowBaseViewModel> timelineSelectionData
            ? CopyClipsWithGroupsMatchingSelectedTimelineRows(timelineSelectionData)
            : CopyTaggedClips(data, groupInfo);
    }

    /// <summary>
    /// For each selected timeline row, emits a new group titled with the row's title followed by
    /// clones of its clip incidents. Other incident types are skipped, and a clip on two rows is
    /// copied under both.
    /// </summary>
    private CustomerClipRowBaseViewModel[] CopyClipsWithGroupsMatchingSelectedTimelineRows(TimelineSelectionData<CustomerClipRowBaseViewModel> timelineSelectionData)
    {
        var items = new List<CustomerClipRowBaseViewModel>();

        // When copying on timeline, we want to create groups that are matching
        // selected rows, while keeping their original group/structure.
        foreach (RowViewModel timelineRow in timelineSelectionData.TimelineRows)
        {
            items.Add(CreateNewGroup(timelineRow.Title));
            items.AddRange(timelineRow.Incidents.OfType<TimelineClipIncidentViewModel>().Select(x => CloneForCustomEditAndApplyStartLateAsPermanentTrim(x.Clip)));
        }

        return items.ToArray();
    }

    /// <summary>
    /// Builds copies from per-tag selections. A tag that is itself a selected row becomes a new
    /// group named after the tag, followed by its clips. Clips of other tags are collected once
    /// each as ungrouped. For example, T1 selected with a and b, plus T2 not selected with b and c,
    /// gives group T1, a and b, then a new default group holding c.
    /// </summary>
    protected CustomerClipRowBaseViewModel[] CopyTaggedClips(ClipsSelectionData<CustomerClipRowBaseViewModel> data, AutoTitleEditResult groupInfo)
    {
        var items = new List<CustomerClipRowBaseViewModel>();
        var tagItemsToCopy = new List<CustomerClipRowBaseViewModel>();
        var ungroupedItems = new List<CustomerClipRowBaseViewModel>();

        // Find clips where single event tag (line) is selected - we want to copy them with the tag name
        foreach (var sourceTag in data.ClipsPerTag)
        {
            var clipsForTag = sourceTag.Value.OfType<CustomerClipRowBaseViewModel>();
            if (clipsForTag.Any() == false)
            {
                continue;
            }

            // If the dragged tag is one of selected rows.
            if (data.Rows.Any(rowTag => EventTagComparer.Instance.Equals(sourceTag.Key, rowTag)))
            {
                tagItemsToCopy.Add(CreateNewGroup(sourceTag.Key.Text));
                tagItemsToCopy.AddRange(clipsForTag);
                continue;
            }

            // Not a match - means tags are selected as a group, copy first items without prefix
            foreach (var clipForTag in clipsForTag)
            {
                if (ungroupedItems.Any(c => c.HasTheSameClip(clipForTag)) == false)
                {
                    ungroupedItems.Add(clipForTag);
                }
            }
        }

        // Selected clips that sit under no tag are counted here. When the tag lists and the
        // selection differ in size, the leftover clips join the ungrouped set.
        var selectedItems = data?.Clips?.OfType<CustomerClipRowBaseViewModel>().ToList();

        // Clips sometimes share more than single tag. To not duplicate it, comparison is done by count.
        var flatList = data.ClipsPerTag.SelectMany(tc => tc.Value.OfType<CustomerClipRowBaseViewModel>()).Distinct().ToList();
        if (flatList.Count != selectedItems.Count())
        {
            // Should not end up here. Just in case something changes in the future.
            // Or if something went very bad and swirlies ended by themselves in groups.
            ungroupedItems.AddRange(selectedItems.Except(flatList).Select(CloneForCustomEditAndApplyStartLateAsPermanentTrim));
        }

        // Leave only the items that needs to be copied under the prefix.
        ungroupedItems = ungroupedItems.Except(tagItemsToCopy).ToList();

        items = tagItemsToCopy.Select(CloneForCustomEditAndApplyStartLateAsPermanentTrim).ToList();

        if (ungroupedItems.Any())
        {
            items.Add(CreateNewGroupFromInfoOrDefault(groupInfo, data.DefaultTitle));
            items.AddRange(ungroupedItems.Select(CloneForCustomEditAndApplyStartLateAsPermanentTrim));
        }

        return items.ToArray();
    }


    /// <summary>
    /// Returns null when the bridge has no selection or no tag map. Otherwise each tag keeps only
    /// the items of type `TData`, possibly as an empty array.
    /// </summary>
    protected override IDictionary<EventTag, TData[]> GetSelectionClipsPerTag<TData>()
    {
        var rowsPerClips = this.Bridge.GetSelection()?.GetClipsPerTag();
        if (rowsPerClips == null)
        {
            return null;
        }

        return rowsPerClips.ToDictionary(models => models.Key, models => models.Value.OfType<TData>().ToArray());
    }

    /// <summary>
    /// Returns null when there is no selection or it has no rows.
    /// </summary>
    protected override IEnumerable<EventTag> GetSelectionRows()
    {
        var selection = this.Bridge.GetSelection();
        return selection?.Rows?.ToArray();
    }
    #endregion

    /// <summary>
    /// Ignores a null item. Otherwise it tells the bridge the clip changed, with the same `true`
    /// flag used for added clips.
    /// </summary>
    protected override void OnTextOverlayChangedInternal(CustomerClipRowBaseViewModel item, TextOverlayState textOverlay)
    {
        if (item == null)
        {
            return;
        }
        Bridge?.OnClipChanged(item, true);
    }

    /// <summary>
    /// Inserts rows at `index` and shifts later items. For example, with existing orders 1 to 4 and
    /// a computed order of 3, two new rows get 3 and 4, and the old 3 and 4 become 5 and 6. The
    /// shift runs over `Items` before the new rows are added to `ItemsSourceList`. The pre-insert
    /// order snapshot is passed to `CreateNewModels`.
    /// </summary>
    public override async Task AddRows(InsertPosition index, bool select, params CustomerClipRowBaseViewModel[] rows)
    {
        if (rows == null || !rows.Any())
        {
            return;
        }

        InitializeRows(rows);

        var orderBeforeInsert = GetCurrentOrder();

        // The starting order is worked out from `ItemsProxy` and the insert position, before any
        // existing order is shifted.
        var order = OrderingHelper.GetOrderAtInsertPosition(ItemsProxy, index);

        for (var i = 0; i < rows.Length; i++)
        {
            CustomerClipRowBaseViewModel t = rows[i];
            t.Order = order + i;

            SetDefaultDurationWhenManualTagIsStillRunning(t);

            t.GetModel().Data.CustomerClip.Edit = new DocumentRef
            {
                Id = Edit.Data.Id,
                Iid = Edit.Data.Iid,
            };
        }

        // create new order
        foreach (var item in Items.Where(item => item.Order >= order).ToList())
        {
            item.Order += rows.Count();
        }

        ItemsSourceList.AddRange(rows);

        await UpdateBridgeAfterRowsAdded(rows);

        this.RaiseScrollIntoView(rows.Last(), select);
        this.RaiseAnimateNewItems(rows);

        await CreateNewModels(rows, orderBeforeInsert);

        NotifyNewRowsObservable(rows);
    }

    /// <summary>
    /// Hook for subclasses that need to notify the bridge differently. By default it calls
    /// `OnClipsAdded` at once.
    /// </summary>
    protected virtual Task UpdateBridgeAfterRowsAdded(CustomerClipRowBaseViewModel[] rows)
    {
        Bridge?.OnClipsAdded(rows.ToList(), true);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Creates a group at the drop position, adds it, and tells the bridge before `MoveRowsToGroup`
    /// runs, because that method looks the group up among the bridge's data items. The new order is
    /// then sent to the bridge and, after the model is created, saved.
    /// </summary>
    protected async Task MoveToNewGroup(DropData dropData, CustomerClipRowBaseViewModel[] rowsToMove, AutoTitleEditResult groupInfo)
    {
        if (rowsToMove == null || !rowsToMove.Any())
        {
            return;
        }

        var (insertAt, _) = GetInsertPositionAndIndex(dropData);

        var group = CreateNewGroupAtPosition(groupInfo, insertAt);
        var newRow = new CustomerClipRowBaseViewModel[] { group };

        ItemsSourceList.AddRange(newRow);

        Bridge.OnClipsAdded(newRow.ToList(), true);

        MoveRowsToGroup(rowsToMove, group);

        Bridge.OnClipReordered(GetCurrentOrder());

        this.RaiseScrollIntoView(newRow.Last());
        this.RaiseAnimateNewItems(newRow);

        await CreateNewModels(newRow, null);
        await DataAggregator.Clips.Reorder(Edit.Data.Id, GetCurrentOrder()).ConfigureAwait(false);
        NotifyNewRowsObservable(newRow);
    }

    /// <summary>
    /// A missing target becomes `items.Count`, so the position falls at the end. The effective
    /// index is measured against `ItemsProxy.Count`.
    /// </summary>
    private (InsertPosition insertAt, int insertIndex) GetInsertPositionAndIndex(DropData dropData)
    {
        var items = this.Bridge.GetDataItems(SortMode.Order).ToList();
        var draggedOverIndex = GetDraggedOverItemIndex(dropData, items);
        if (draggedOverIndex < 0)
        {
            draggedOverIndex = items.Count;
        }
        var insertAt = GetAfterItemInsertIndex(dropData, draggedOverIndex, items);
        var insertIndex = insertAt.GetEffectivePosition(ItemsProxy.Count);
        return (insertAt, insertIndex);
    }

    /// <summary>
    /// The default title is "Group". `ShiftOrdersFrom` runs before the group takes the computed
    /// order, so existing rows move out of its slot.
    /// </summary>
    private CustomerClipRowBaseViewModel CreateNewGroupAtPosition(AutoTitleEditResult groupInfo, InsertPosition insertAt)
    {
        var group = CreateNewGroupFromInfoOrDefault(groupInfo, "Group");
        SportsContentAdapterFactory.GetDefault().Process(group.GetModel());

        var order = OrderingHelper.GetOrderAtInsertPosition(ItemsProxy, insertAt);
        ShiftOrdersFrom(order);
        group.Order = order;

        group.GetModel().Data.CustomerClip.Edit = new DocumentRef
        {
            Id = Edit.Data.Id,
            Iid = Edit.Data.Iid
        };

        return group;
    }

    /// <summary>
    /// Takes the data items sorted by `Order`, removes the moved models, reinserts them right after
    /// the group, and renumbers from 1. For example, G1, a, NewG, b with a moved gives G1, NewG, a,
    /// b, ordered 1 to 4. If the group is not found, `IndexOf` gives -1 and the rows go to the
    /// front.
    /// </summary>
    private void MoveRowsToGroup(
        IEnumerable<CustomerClipRowBaseViewModel> rows,
        CustomerClipRowBaseViewModel group)
    {
        var modelsToMove = rows.Select(d => d.GetModel()).ToArray();
        var allItems = this.Bridge.GetDataItems(SortMode.Order)
            .OrderBy(item => item.Data.CustomerClip.Order)
            .Except(modelsToMove)
            .ToList();
        int groupIndex = allItems.IndexOf(group.GetModel());
        allItems.InsertRange(groupIndex + 1, modelsToMove);

        foreach (var (item, index) in allItems.Select((item, index) => (item, index)))
        {
            item.Data.CustomerClip.Order = index + 1;
        }
    }

    #region Populate

    /// <summary>
    /// Replaces the whole source list in one `Edit` batch, ordered by `Order`. Each clip is first
    /// run through the default content adapter when one exists. `Edit` runs its delegate
    /// synchronously, so the returned list is complete.
    /// </summary>
    protected IEnumerable<CustomerClipRowBaseViewModel> PopulateClips(CustomerEditState edit, IEnumerable<CustomerClipState> clips)
    {
        List<CustomerClipRowBaseViewModel> clipsCreated = new();
        var contentAdapter = SportsContentAdapterFactory?.GetDefault();
        ItemsSourceList.Edit(list =>
        {
            list.Clear();
            // Fill the list
            foreach (var item in clips.OrderBy(p => p.Data.CustomerClip.Order))
            {
                contentAdapter?.Process(item);

                var value = RowFactory.Create(item, edit).SetIsWatchedPercentSupported(IsOwnedByCurrentUser);
                list.Add(value);
                clipsCreated.Add(value);
            }
        });

        return clipsCreated;
    }

    #endregion

    /// <summary>
    /// Raises the active-panel event, then loads the given or current playback item, returning
    /// false when there is none. A negative playback rate under `PassThroughSelectionMatch`, or
    /// `EnforceReverseSelectionMatch`, seeks to the clip's end. Every other mode seeks to its
    /// start.
    /// </summary>
    protected bool PlayItem(bool keepVideoSource = false, bool initiatedByUser = false, PlaybackRateBehaviorMode playbackRateBehaviorMode = PlaybackRateBehaviorMode.Default, bool allowSeekToMiddle = false, bool requestPlay = true, CustomerClipRowBaseViewModel playbackItem = null)
    {
        RaiseActivePanelChangedEvent(HasSelection);
        playbackItem ??= PlaybackItem;
        if (playbackItem == null)
        {
            return false;
        }

        SeekMode seekMode = playbackRateBehaviorMode switch
        {
            PlaybackRateBehaviorMode.PassThroughSelectionMatch => PlayerState.PlaybackRate < 0 ? new SeekToEnd(requestPlay) : new SeekToStart(requestPlay),
            PlaybackRateBehaviorMode.Default => new SeekToStart(requestPlay),
            PlaybackRateBehaviorMode.EnforceReverseSelectionMatch => new SeekToEnd(requestPlay),
            _ => new SeekToStart(requestPlay),
        };

        // Extra check when another context's video is playing - allow seeking on continuous clip jump
        if (allowSeekToMiddle && keepVideoSource && !initiatedByUser && seekMode is SeekToStart)
        {
            var clipOffset = PlayerState.AbsolutePosition - playbackItem.GetPlaybackStartTime();
            if (clipOffset > 0)
            {
                if (clipOffset < playbackItem.Duration)
                {
                    seekMode = new SeekToTime(seekMode.RequestPlay, clipOffset, false);
                }
                else
                {
                    return false;
                }
            }
        }

        this.PlaybackItem = playbackItem;
        EventManager.Raise<MediaPlayerLoadContentEvent, MediaPlayerLoadContentEventArgs>(new MediaPlayerLoadContentEventArgs(StreamPlaybackMode.Default, initiatedByUser)
        {
            Content = playbackItem,
            SeekMode = seekMode,
            EditType = Edit?.Data.EditType,
            Panel = GetDescriptor(),
            PlaylistType = PlaylistType,
            KeepVideoSource = keepVideoSource,
            CanSeekOutbound = IsAutoplayClipMode,
            AutoPlay = requestPlay,
            PlaybackRateBehaviorMode = playbackRateBehaviorMode
        });

        // After the load event, a critical sync job is scheduled for the item.
        SyncJobsRegistry.ScheduleSyncJob(new MediaSyncRequest(playbackItem, SyncJobPriority.Critical));

        return true;
    }

    /// <summary>
    /// For items with playback timings, maps a player position into timeline coordinates, clamped
    /// at the item's start. For example, a range start of 2, a playback start of 5 and a position
    /// of 4 give max(0, 1) = 1, added to `incident.Position`.
    /// </summary>
    protected double GetPlaystatePosition(IncidentViewModel incident, double position)
    {
        if (incident is IPlaybackTimings range)
        {
            var pos = Math.Max(0, range.GetPlaybackRangeStartTime() + position - range.GetPlaybackStartTime());
            return incident.Position + pos;
        }

        return incident.Position + position;
    }

    /// <summary>
    /// The base is disposed first, then the bridge, the timeline and the subscriptions.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            Bridge?.Dispose();
            this.Timeline?.Dispose();
            _subscriptions.Dispose();
        }
    }

    /// <summary>
    /// Keeps the captured position within the incident. A position before a non-zero start snaps to
    /// the start. A position past a non-zero end becomes `incident.RawLength`. For example,
    /// Position 10, Duration 5 and a computed 20 give `RawLength`.
    /// </summary>
    protected double GetPositionForIncident(IncidentViewModel incident)
    {
        var clipStart = incident.Position;
        var clipEnd = clipStart + incident.Duration;
        var playbackPosition = GetPlaystatePosition(incident, PlayerState.Position);
        if (clipStart != 0
            && playbackPosition < clipStart) // On multi select - I can capture wrong time, causing massive jump.
        {
            playbackPosition = incident.Position;
        }
        else if (clipEnd != 0 && playbackPosition > clipEnd) // On Multi select, I can capture wrong time, causing massive jump.
        {
            playbackPosition = incident.RawLength;
        }

        return playbackPosition;
    }

    /// <summary>
    /// Clears the playing clip and the activated row. `ActivatedRow` is only assigned when it is
    /// currently set.
    /// </summary>
    protected void DeactivatePlayingIndication()
    {
        this.Timeline?.SetPlayingClip(null);

        if (this.Timeline?.ActivatedRow != null)
        {
            this.Timeline.ActivatedRow = null;
        }
    }

    /// <summary>
    /// Try to update the ply indication of the given clip
    /// </summary>
    /// <param name="clip">Can also be null in case you want to reset the selection playing indication</param>
    protected void UpdatePlayingClipIndication(CustomerClipRowBaseViewModel clip)
    {
        // Marks the clip by its `SyncId`. A null clip passes null and clears the mark.
        this.Timeline?.SetPlayingClip(clip?.SyncId);
    }
}
