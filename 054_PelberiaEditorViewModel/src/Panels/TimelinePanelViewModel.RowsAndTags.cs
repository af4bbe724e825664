/*
 * Keeps the timeline panel's rows in step with clip and tag changes to the edit it shows. Add,
 * remove and reorder operations broadcast for clips are mirrored into ItemsSourceList and passed
 * on to the bridge. Newly created content rows are built, given copies of their event tags,
 * inserted and saved. Instance events are linked to the manual duration events whose span contains
 * them. Adding rows and appending tags record undo/redo pairs in the clip cutting history, and the
 * edit's tag order is refreshed after adds, removes and tag additions unless the edit has custom
 * perspectives.
 */
using Avalonia;
using Avalonia.Media;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Primitives;
using Pelberia.Client.Media.Sync;
using Pelberia.Client.Security;
using Pelberia.Data;
using Pelberia.Data.Utils;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Tagging;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.ViewModel.Events;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;
using Pelberia.Editor.ViewModel.Model;
using LanvaLix;
using LanvaLix.Assets;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using DynamicData;
using Pelberia.Editor.Model.Content.Interfaces;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;


namespace Pelberia.Editor.ViewModel.Panels;

public sealed partial class TimelinePanelViewModel : TimelineContentViewModelWithClips<TimelineViewModel>, IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>, IShotChartPanel
{
    /// <summary>
    /// Add and Reorder act only when the operation's EditId is this edit. Remove matches rows by id
    /// alone, so ids from another edit simply match nothing here. Update and any other action
    /// return with no change.
    /// </summary>
    protected override void OnClipArrangementChanged(CustomerClipOperation clipOperation)
    {
        switch (clipOperation.Action)
        {
            case CustomerClipOperation.OperationState.Add:

                if (clipOperation.EditId == EditId)
                {
                    // Clips whose asset is not present, and clips already drawn (a paste on this
                    // view inserts its own rows), are skipped. If none remain, nothing is added and
                    // no media is loaded.
                    List<CustomerClipRowBaseViewModel> newItems = clipOperation.Clips.Where(clip => ContainsAsset(clip) && Items.All(row => row.Id != clip.Data.CustomerClip.Id))
                        .Select(clip => RowFactory.Create((CustomerClipState)clip.Clone(false), Edit)).ToList();

                    if (!newItems.Any())
                    {
                        return;
                    }

                    // Tag info is filled before the rows enter the source list. The bridge is told
                    // and text overlays are registered only after group parents are refreshed.
                    FillTagsInfo(newItems);
                    ItemsSourceList.AddRange(newItems);
                    RefreshGroupParentsIfNeeded();
                    _bridge?.OnClipsAdded(newItems, true);
                    RegisterTextOverlays(newItems);
                    // One sync request is made per new row, and scheduling runs on the thread pool
                    // without being awaited, so the handler returns before scheduling finishes.
                    Task.Run(() => SyncJobsRegistry.ScheduleSyncJobs(newItems.Select(CreateMediaSyncRequest)));
                }

                break;

            case CustomerClipOperation.OperationState.Remove:
                // A removal naming no row shown here does nothing at all, including no tag-order
                // update.
                List<CustomerClipRowBaseViewModel> outRows = Items.Where(item => clipOperation.ClipIds.Contains(item.Id)).ToList();

                if (outRows.Any())
                {
                    ItemsSourceList.RemoveMany(outRows);
                    RefreshTaggingAnimations(outRows, false);
                    _bridge?.OnClipsDeleted(outRows);
                    TryUpdateTagOrderForNonHierarchicalEdit();
                }

                break;

            case CustomerClipOperation.OperationState.Reorder:
                if (clipOperation.EditId == EditId)
                {
                    // Rows with a null or empty clip id keep their old order. A row whose id is
                    // missing from the map also keeps its order and logs a warning. Example: Order
                    // {a:0, b:1} with rows a, b, c gives a=0 and b=1, leaves c unchanged and logs
                    // one warning. The uint is cast to int.
                    foreach (CustomerClipRowBaseViewModel item in Items)
                    {
                        string rowId = item.GetModel().Data.CustomerClip.Id;

                        if (!string.IsNullOrEmpty(rowId))
                        {
                            if (clipOperation.Order.TryGetValue(rowId, out uint newOrder))
                            {
                                item.Order = (int) newOrder;
                            }
                            else
                            {
                                Logger.Warning("Clip with id = {ClipId} not found when reorder operation is processed", rowId);
                            }
                        }
                    }

                    // The bridge gets the whole map only after every row's Order is set, and each
                    // row raises its order change after that.
                    _bridge?.OnClipReordered(clipOperation.Order);
                    Items.ForEach(item => item.RaiseOrderChanged());
                    RefreshGroupParentsIfNeeded();
                }

                break;

            case CustomerClipOperation.OperationState.Update:
            default:
                return;
        }
    }

    /// <summary>
    /// Whether the clip plays from one of the assets this edit holds. A custom edit's clips come from
    /// any asset (its timeline lays them end to end), so it takes every clip.
    /// </summary>
    private bool ContainsAsset(CustomerClipState clip) =>
        Edit.Data.EditType == EditType.Custom ||
        clip.Data?.CustomerClip?.MediaSources?.Any(source =>
            Edit.Data.MediaSources?.Any(editSource => editSource.MediaIdentifier == source.MediaIdentifier) == true) == true;

    public override ItemsSelectionData<CustomerClipRowBaseViewModel> GetDragData(DragData data)
    {
        // Selected items are sorted by their place on the timeline of the edit's media sources.
        CustomerClipRowBaseViewModel[] dragData = Bridge.GetSelectedItems().OrderByTimeline(Edit.Data.MediaSources).ToArray();

        // Manual edits also carry the timeline's selected rows, with the flag false and an empty
        // array when none are selected. Every other edit type uses the generic selection data.
        if (Edit.Data.EditType == EditType.ManualEdit)
        {
            RowViewModel[] selectedRows = Timeline?.SelectedRows.ToArray() ?? [];
            bool hasSelectedRows = selectedRows.Length != 0;
            return new TimelineSelectionData<CustomerClipRowBaseViewModel>(
                dragData, GetDescriptor(), hasSelectedRows, hasSelectedRows ? selectedRows : [], null, null, null);
        }

        return CreateSelectionData<CustomerClipRowBaseViewModel>(dragData);
    }

    protected override async Task CreateContentRowEventHandler(CreateContentRowEventArgs args)
    {
        // Nothing is created when the playlist type cannot be edited.
        if (!PlaylistType.CanEdit)
        {
            return;
        }

        List<Task> tasks = [];
        List<Pelberia.Editor.Model.Content.Interfaces.IPlaybackContent> addedRows = [];

        foreach (CreatedContentRow row in args.Rows)
        {
            // Rows aimed at another panel are skipped; a null Panel counts as another panel.
            if (!(row.Panel?.Equals(GetDescriptor()) ?? false))
            {
                continue;
            }

            CustomerClipRowBaseViewModel viewModelRow = RowFactory.Create(Edit.Data.Id, row).SetIsWatchedPercentSupported(IsOwnedByCurrentUser);
            addedRows.Add(viewModelRow);
            // The starting order is the current row count. Example: with 5 rows shown, the new row
            // gets order 5.
            viewModelRow.Order = Items.Count;
            List<EventTag> eventTags = [];

            foreach (EventTag tag in row.Tags ?? [])
            {
                // Each tag is cloned via JSON, added to the row's model and pointed at the row's
                // event, at a new game ref carrying only the id, and at the current user as owner.
                // The tags in row.Tags themselves are not changed.
                EventTag eventTag = tag.CloneJson();
                viewModelRow.GetModel().Data.Tags.Add(eventTag);
                eventTag.Event = viewModelRow.EventRef;
                eventTag.Game = viewModelRow.GameRef == null ? null : new GameRef {Id = viewModelRow.GameRef.Id};
                eventTag.Owner = User.Current.ToRefModel().ToOwnerRef();
                eventTags.Add(eventTag);
            }

            _sportsContentContext.Enrich(viewModelRow.GetModel());
            // The insert, tag-save and manual-event tasks are not awaited here. They are all
            // awaited together at the end, after the template is recorded and the selection event
            // is raised.
            tasks.Add(AddRows(GetInsertPositionForNewTaggedClip(viewModelRow), true, viewModelRow));

            if (eventTags.Any())
            {
                tasks.Add(DataAggregator.EventTags.Add(eventTags));
            }

            // An instance event is linked to every duration event whose span contains its instance
            // time.
            if (row.DurationType == EventTimingDurationType.InstanceEvent)
            {
                tasks.AddRange([..UpdateFinishedManualEvents(row.CustomerEvent)]);
            }

            TryUpdateTagOrderForNonHierarchicalEdit();
        }

        // The logged count is args.Rows.Length, which includes rows skipped for belonging to
        // another panel.
        Logger.Information("{RowsLength} Row(s) created in {TimelinePanelViewModelName}", args.Rows.Length, nameof(TimelinePanelViewModel));

        // The template and the selection change happen only when at least one row was built for
        // this panel.
        if (addedRows.Count > 0)
        {
            await Edit.AddUsedTemplate(args.UsedTemplateId, DataAggregator);
            EventManager.Raise<SelectedContentChangedEvent, SelectedContentChangedEventArgs>(new SelectedContentChangedEventArgs {Content = addedRows.ToArray(), Panel = GetDescriptor(), IsActivePanel = true});
        }

        await Task.WhenAll(tasks);
    }

    private List<Task> UpdateFinishedManualEvents(LocalCaptureEvent instanceEvent)
    {
        List<Task> updateTasks = [];

        // Each overlapping duration event gets this instance's id appended, with the list created
        // first if null, and an update is saved for each.
        foreach (LocalCaptureEvent manualEvent in GetOverlappingDurationEvents(instanceEvent).ToArray())
        {
            manualEvent.InstanceEventIds ??= [];
            manualEvent.InstanceEventIds.Add(instanceEvent.Id);
            updateTasks.Add(DataAggregator.LocalCaptureEvents.Update(manualEvent));
        }

        return updateTasks;
    }

    /// <summary>
    /// The result comes from the bridge's items on the same asset that have any timing whose
    /// instance time lies between the start and end of the manual event's first completed duration
    /// timing. It has no ToArray, so the query runs again each time the result is enumerated.
    /// </summary>
    private IEnumerable<LocalCaptureEvent> GetOverlappingInstanceEvents(LocalCaptureEvent manualCaptureEvent)
    {
        if (manualCaptureEvent.VideoSource is not HyperAsset asset)
        {
            return [];
        }

        EventTiming? manualEvent = asset.EventTimings.FirstOrDefault(et => et.IsCompletedDurationEvent());

        if (manualEvent == null)
        {
            return [];
        }

        return _bridge.GetDataItems(SortMode.None)
                      .Select(item => (item, asset: item.Data?.CustomerEvent?.VideoSource as HyperAsset))
                      .Where(x => x.asset != null
                                  && x.asset.Asset.AssetId == asset.Asset.AssetId
                                  && x.asset.EventTimings is not null
                                  && x.asset.EventTimings.Any(timing => timing.InstanceTime.Between(manualEvent.StartTime, manualEvent.EndTime)))
                      .Select(x => x.item.Data.CustomerEvent);
    }

    private IEnumerable<LocalCaptureEvent> GetOverlappingDurationEvents(LocalCaptureEvent instanceEvent)
    {
        if (instanceEvent.VideoSource is not HyperAsset asset)
        {
            return [];
        }

        // The first instance-type timing gives the time. With no such timing the result is empty.
        TimeSpan? instanceTime = asset.EventTimings.FirstOrDefault(timing => timing.DurationType == EventTimingDurationType.InstanceEvent)?.InstanceTime;

        if (instanceTime == null)
        {
            return [];
        }

        // Candidates share the asset id and have a timing in the instance event's category. Each
        // is kept when the instance time lies between the start and end of its first completed
        // duration timing. Example: an instance at 00:12 against a duration of 00:10–00:20 is
        // kept.
        return _bridge.GetDataItems(SortMode.None)
                      .Select(item => (item, asset: item.Data?.CustomerEvent?.VideoSource as HyperAsset))
                      .Where(x => x.asset?.Asset.AssetId == asset.Asset.AssetId && x.asset.EventTimings?.Any(timing => timing.CategoryId == instanceEvent.CategoryId) == true)
                      .Select(x => new { Event = x.item.Data.CustomerEvent, Timing = x.asset.EventTimings.FirstOrDefault(et => et.IsCompletedDurationEvent()) })
                      .Where(ev => instanceTime.Between(ev.Timing?.StartTime, ev.Timing?.EndTime))
                      .Select(ev => ev.Event)
                      .ToArray();
    }

    protected override async Task AddTagEventHandler(TagActionEventArgs args)
    {
        await base.AddTagEventHandler(args);
        // The tag order is refreshed only after the base handler has finished.
        TryUpdateTagOrderForNonHierarchicalEdit();
    }

    protected override void OnTagsAppendedToClip(List<EventTagClipTuple> tagsAddedToClips)
    {
        // Only the history is recorded here, because the tags are already on the clips. Undo
        // removes each tag by tuple.Tag.Id. Redo replaces tuple.Tag with a clone before re-adding
        // it, so a later Undo works on that clone.
        _clipCuttingHistory.Snapshot(Undo, Redo);
        return;

        void Undo()
        {
            foreach (EventTagClipTuple tuple in tagsAddedToClips)
            {
                ((ITaggableContent)tuple.Clip).RemoveTagById(tuple.Tag.Id);
            }

            DataAggregator.EventTags.Remove(tagsAddedToClips.Select(i => i.Tag).ToArray());
        }

        void Redo()
        {
            foreach (EventTagClipTuple tuple in tagsAddedToClips)
            {
                tuple.Tag = tuple.Tag.CloneEventTag();
                ((ITaggableContent)tuple.Clip).AddTag(tuple.Tag);
            }

            DataAggregator.EventTags.Add(tagsAddedToClips.Select(i => i.Tag).ToArray());
        }
    }

    private void AppendMediaToEditHandler(AppendMediaToEditEventArgs args)
    {
        // Events for other edits are ignored, and with AutoPlay false nothing happens.
        if (Edit.Data.Id != args.EditId)
        {
            return;
        }

        if (args.AutoPlay)
        {
            // The player loads the asset by id from the start, with live preview and autoplay on.
            EventManager.GetEvent<MediaPlayerLoadContentEvent>().Publish(new MediaPlayerLoadContentEventArgs(StreamPlaybackMode.FromStart, false)
            {
                Content = new StreamMediaPlaybackSource(new HyperAssetLookup {AssetID = args.AssetId}, args.AssetTitle),
                Panel = GetDescriptor(),
                EditType = Edit.Data.EditType,
                PlaylistType = PlaylistType,
                AutoPlay = true,
                StartWithLivePreview = true
            });
        }
    }

    private void TryUpdateTagOrderForNonHierarchicalEdit()
    {
        // Edits with custom perspectives keep their tag order, and a null Edit is also left alone.
        if (HasCustomPerspectives)
        {
            return;
        }
        CustomerEditState? edit = Edit;

        if (edit == null)
        {
            return;
        }
        edit.SetTagOrder(GetTagOrder());
    }

    public override async Task AddRows(InsertPosition index, bool select, params CustomerClipRowBaseViewModel[] rows)
    {
        InitializeRows(rows);
        // The order is captured before AddRowsWithUpdatingOrder shifts the rows, so
        // CreateNewModels receives the order from before the insert.
        IDictionary<string, uint> currentOrder = GetCurrentOrder();
        AddRowsWithUpdatingOrder(index, rows);
        RefreshGroupParentsIfNeeded();
        _bridge.OnClipsAdded(rows.ToList(), true);
        await CreateNewModels(rows, currentOrder);

        // Undo deletes these rows through InternalDeleteClipsAndTags with an empty second list and
        // stops their tagging animations. Redo calls AddRows again at the same position without
        // selecting, and does not await it.
        _clipCuttingHistory.Snapshot(Undo, Redo);
        return;

        void Undo()
        {
            InternalDeleteClipsAndTags(rows, [], false);
            RefreshTaggingAnimations(rows, false);
        }

        void Redo()
        {
            AddRows(index, false, rows);
            RefreshTaggingAnimations(rows, true);
        }
    }

    protected override async Task AddRowsWithKnownOrder(CustomerClipRowBaseViewModel[] rows, List<CustomerClipState> orderedItems, IDictionary<string, uint> orderBeforeInsert = null)
    {
        InitializeRows(rows);

        // Each row's clip is pointed at this edit by Id and Iid, and gets a default duration when
        // a manual tag is still running.
        foreach (CustomerClipRowBaseViewModel row in rows)
        {
            row.GetModel().Data.CustomerClip.Edit = new DocumentRef {Id = Edit.Data.Id, Iid = Edit.Data.Iid};
            SetDefaultDurationWhenManualTagIsStillRunning(row);
        }

        // The rows are appended as they are; their positions come from orderedItems afterwards.
        ItemsSourceList.AddRange(rows);
        _bridge.OnClipsAdded(rows.ToList(), true);
        await CreateNewModels(rows, orderBeforeInsert);
        // Clips without an id are left out of the map. Example: orderedItems x(order 0), one
        // without id, y(order 2) gives {x:0, y:2}. The bridge is updated first, then the order is
        // saved; because of ConfigureAwait(false), the history snapshot may run on a thread-pool
        // thread.
        Dictionary<string, uint> newOrder = orderedItems.Where(c => !string.IsNullOrEmpty(c.Data.CustomerClip?.Id)).ToDictionary(c => c.Data.CustomerClip.Id, c => (uint) c.Data.CustomerClip.Order);
        _bridge.OnClipReordered(newOrder);
        await DataAggregator.Clips.Reorder(Edit.Data.Id, newOrder).ConfigureAwait(false);

        _clipCuttingHistory.Snapshot(Undo, Redo);
        return;

        void Redo()
        {
            AddRowsWithKnownOrder(rows, orderedItems, orderBeforeInsert);
            RefreshTaggingAnimations(rows, true);
        }

        void Undo()
        {
            InternalDeleteClipsAndTags(rows, [], false);
            RefreshTaggingAnimations(rows, false);
        }
    }
}
