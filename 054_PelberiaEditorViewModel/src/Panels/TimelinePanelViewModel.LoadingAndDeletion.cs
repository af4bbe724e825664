/*
 * Loads the timeline panel's clips and rebuilds its bridge, keeps playback and selection in step,
 * and deletes clips and tags. LoadContent cancels pending sync jobs and disposes the old rows. It
 * then repopulates rows with collection notifications suspended, creates or clears the bridge,
 * arranges it and reschedules sync jobs in the background. Playback moves go through
 * MoveToPlaybackItem, which syncs selection, replays an item that is already playing and activates
 * the incident that holds the item. Deletion takes the bridge's extended selection, adds
 * referenced clips that would keep no visible tag, asks for confirmation when clips are involved,
 * then deletes and updates clip order.
 */
using System.Collections.Concurrent;
using Avalonia.Input;
using DynamicData;
using DynamicData.Binding;
using DynamicData.Kernel;
using ReactiveUI;
using Serilog;
using Splat;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Sync;
using Pelberia.Controls.ViewModels;
using Pelberia.Data;
using Pelberia.Editor;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Model.Tagging;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels.Rows;
using Pelberia.Editor.ViewModel.Panels.Rows.Filters;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.SearchPanelFilters;
using Pelberia.Editor.ViewModel.Timeline;
using Pelberia.Editor.ViewModel.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using IMediaSource = Pelberia.Editor.Model.Interfaces.IMediaSource;

namespace Pelberia.Editor.ViewModel.Panels;

public sealed partial class TimelinePanelViewModel : TimelineContentViewModelWithClips<TimelineViewModel>, IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>, IShotChartPanel
{
    /// <summary>
    /// Derived on every read from whether the timeline has an activated row; no separate flag is
    /// stored.
    /// </summary>
    public bool RowMode => Timeline.ActivatedRow != null;

    protected override void OnSelectionChanged()
    {
        base.OnSelectionChanged();
        // Queued on the dispatcher, so the flag command's can-execute state is refreshed after
        // this handler returns rather than inline.
        Dispatcher.BeginInvoke(() => this.InvalidateCommand(ToggleFlagClipsCommand));
        // Assumes the bridge already exists; the selected items are published together with this
        // panel's descriptor and whether it is the active panel.
        var selected = Bridge!.GetSelectedItems().ToArray<IPlaybackContent>();
        EventManager.Raise<SelectedContentChangedEvent, SelectedContentChangedEventArgs>(new SelectedContentChangedEventArgs
        {
            Content = selected,
            Panel = GetDescriptor(),
            IsActivePanel = IsActivePanel
        });
    }

    protected override void OnEventTagsChanged(EventTagOperation tag)
    {
        base.OnEventTagsChanged(tag);
        // Before the first load there is no bridge, so it is skipped; the tag order update still
        // runs.
        _bridge?.OnEventTagsChanged(tag);
        TryUpdateTagOrderForNonHierarchicalEdit();
    }

    public override async Task AcceptDrop(DropData dropData, ItemsSelectionData<CustomerClipRowBaseViewModel> data)
    {
        // Drops that arrive before LoadContent has created the bridge are ignored.
        if (_bridge == null)
            return;

        await HandleDropAsync(dropData, data);
    }

    public async Task InitViewModel(CustomerEditState edit, EditFilterReference? editFilterRef, IEnumerable<CustomerClipState>? clips = null, CancellationToken cancellation = default)
    {
        await Init(edit, clips, cancellation, editFilterRef);
    }

    private ISyncableContent[] GetItemsToSync()
    {
        // Compilation edits export full media and every other edit type does not; with no bridge
        // the result is an empty array.
        var source = Bridge?.GetExportContent(false, fullMedia: Edit.Data.EditType == EditType.Compilation);
        var items = source?.OfType<ISyncableContent>().ToArray() ?? [];

        var rows = items.OfType<CustomerClipRowBaseViewModel>().ToArray();
        // Clip rows are ordered by timeline position against the edit's media sources. Only when
        // there are none are items ordered by segment start, and in that case items that are not
        // segment sources are dropped. For example, segments starting at 30s and 10s come back as
        // 10s, 30s.
        if (rows.Any())
            return [.. OrderingHelper.OrderByTimeline(rows, Edit.Data.MediaSources)];

        return [.. items.OfType<ISegmentSource>().OrderBy(s => s.SegmentStartTime).OfType<ISyncableContent>()];
    }

    public override async Task LoadContent(IEnumerable<CustomerClipState>? clips = null, CancellationToken cancellation = default)
    {
        // A transient playlist only loads when clips are passed in explicitly; with null it keeps
        // its current content.
        if (PlaylistType.IsTransient && clips == null)
            return;

        InvalidateClipRowMetadataCallbacks();
        // IsLoading is set through the dispatcher, and the finally block clears it the same way
        // even on an exception or cancellation.
        Dispatcher.BeginInvoke(() => IsLoading = true);
        try
        {
            // Runs before the old rows are disposed, so the sync jobs cancelled here belong to the
            // previous content still in the bridge.
            SyncJobsRegistry.CancelSyncJobs(GetItemsToSync(), false, nameof(LoadContent));

            // dispose previous items
            UnregisterTextOverlayAndDisposeClips(Items);

            clips = await GetClipsOrDefault(clips, cancellation);

            LoadPlaylistColumnsForSearchPanel(GetConfigurationDataFromClips(clips));

            SegmentFilterColumnSupport.TrySetEdit(Filters, Edit);

            // Takes the league of the first clip whose game has one; it is 0 when no clip carries
            // a league.
            _leagueId = clips.FirstOrDefault(c => c.Data?.CustomerClip?.Game?.League is not null)?.Data.CustomerClip.Game.League?.Iid ?? 0;
            IEnumerable<CustomerClipRowBaseViewModel> overlayClips;
            // Rows are populated and their metadata refreshed while notifications are suspended,
            // so subscribers do not react to each row as the collection is rebuilt.
            using (ItemsProxy.SuspendNotifications())
            {
                // populate overlay clips
                overlayClips = PopulateClips(Edit, clips);
                RefreshClipRowMetadataAfterPopulate();
            }
            RegisterTextOverlays(overlayClips);
            RefreshClipMessageStats();
            _sportsContentContext.Setup(Edit, clips);

            // Snapshot of each clip's order keyed by Id; clips with an empty Id are left out, and
            // duplicate Ids would make ToDictionary throw.
            _lastOrder = Items.Select(c => c.GetModel().Data.CustomerClip)
                .Where(c => !string.IsNullOrEmpty(c.Id))
                .ToDictionary(c => c.Id, c => (uint)c.Order);

            // The bridge is created once, on the first load, and the segment command is
            // re-evaluated now that it exists. Later loads clear and re-initialise the same
            // bridge.
            if (_bridge == null)
            {
                _bridge = await TimelineAbstractFactory.Create<CustomerClipRowBaseViewModel>(Edit, ViewType);
                AddNewSegmentCommand.RaiseCanExecuteChanged();
            }
            else
                _bridge.Clear();
            await _bridge.Init<TimelineViewModel>(ItemsProxy, Timeline);

            // Perspectives are rebuilt on each load from the new items and bridge, after Init and
            // before Arrange.
            if (HasCustomPerspectives)
            {
                var perspectives = new TimelinePerspectivesViewModel(Edit.Data.EditType.Value, Items, Configuration, _bridge as ITimelineBridgeWithPerspectives, _timelinePerspectivesProvider, DataAggregator, DataProvider);
                _subscriptions.Add(perspectives);
                await perspectives.Init(Edit);
                Perspectives = perspectives;
            }

            await _bridge.Arrange(cancellation);

            await RefreshCurrentPlayingClipIndication();

            NotifyTimelineBridgeIfFiltersActive();
            // Scheduling is not awaited and runs on the thread pool; the token only stops it from
            // starting if cancellation has already been requested.
            _ = Task.Run(() => SyncJobsRegistry.ScheduleSyncJobs(GetItemsToSync()), cancellation);
        }
        finally
        {
            Dispatcher.BeginInvoke(() => IsLoading = false);
        }
    }

    private void PlayActivatedItem()
    {
        CanSyncSelectionWithPlayback = true;
        // When the activated item can be replayed, a replay is published and nothing else happens.
        var (playbackItem, isTheSameSource, replayed) = MoveToPlaybackItem(true, () => _bridge!.GetActivatedItem(), true);
        if (replayed)
            return;

        PlayItem(isTheSameSource, true, PlaybackRateBehaviorMode.RestoreLastRealtimeRate, false, true, playbackItem);
    }

    /// <summary>
    /// The timeline closes a clip opened by tagging with its own clipping handler, which also
    /// tells the bridge that cutting has ended.
    /// </summary>
    protected override Task OnCompleteTagClipping(ComleteTagClippingEventArgs args) => CompleteClippingEvent(args);

    private void FilterApplied()
    {
        // While _suspendFiltering is set, filter changes are not forwarded to the bridge.
        if (_suspendFiltering)
            return;

        var flaggedFilter = MainTagFilter?.SaveFilter() ?? FilterModel.Empty;
        // The flagged-clips selection is stripped from the main filter before it is passed on;
        // selections [TagA, "_FlaggedClips_"] become [TagA].
        var mainFilter = flaggedFilter with
        {
            Selections = [.. flaggedFilter.Selections.Where(v => v.Value?.ToString() != "_FlaggedClips_")]
        };
        var tagOwnerFilter = TagOwnerFilter.SpecificFilterViewModel?.SaveFilter() ?? FilterModel.Empty;
        var segmentFilter = GetOrCreateSegmentFilter()?.SaveFilter() ?? FilterModel.Empty;
        // All three filters are sent together, each one FilterModel.Empty when its source is
        // missing.
        _bridge?.FilterApplied(new AppliedTimelineFilters(mainFilter, tagOwnerFilter, segmentFilter));
    }

    private Task UpdateManualEventsWithRelatedInstanceEvents(string[] instanceEvents, LocalCaptureEvent manualEvent)
    {
        var needsUpdating = false;
        foreach (var instanceEvent in instanceEvents)
        {
            // Only ids not already present are appended, and the list is created on first need;
            // repeated ids in the input are added once, and the store is updated only if something
            // was added.
            if (manualEvent.InstanceEventIds?.Contains(instanceEvent) != true)
            {
                manualEvent.InstanceEventIds ??= [];
                manualEvent.InstanceEventIds.Add(instanceEvent);
                needsUpdating = true;
            }
        }

        return needsUpdating ? DataAggregator.LocalCaptureEvents.Update(manualEvent) : Task.CompletedTask;
    }

    private (CustomerClipRowBaseViewModel? playbackItem, bool isTheSameSource, bool replayed) MoveToPlaybackItem(bool checkForReplay, Func<CustomerClipRowBaseViewModel?> playbackItemSource, bool syncSelection = true)
    {
        // Read before the playback item changes, so the comparison at the end reflects a switch
        // between sources.
        var previousMediaSource = PlaybackItem?.GetMediaSource();

        var playbackItem = playbackItemSource();
        if (syncSelection)
            SyncSelectionWithPlayback(playbackItem, false);

        // A replay returns isTheSameSource as true without comparing sources.
        if (checkForReplay && CanReplay(playbackItem))
        {
            EventManager.GetEvent<MediaPlayerActionEvent>().Publish(MediaPlayerActionEvent.Replay(requestPlay: true));
            return (playbackItem, true, true);
        }

        // The containing incident is activated only when the new item differs by SyncId from the
        // bridge's activated item; when it is the same item or null, activation is cleared.
        if (playbackItem != null && _bridge!.GetActivatedItem()?.SyncId != playbackItem.SyncId)
        {
            var containingIncident = _bridge.GetIncidentForItem(playbackItem);
            Timeline.SetIncidentActivatedWithoutNotification(containingIncident);
        }
        else
            Timeline.SetIncidentActivatedWithoutNotification(null);

        var currentMediaSource = playbackItem?.GetMediaSource();
        var isTheSameSource = AreTheSameSources(previousMediaSource, currentMediaSource);

        return (playbackItem, isTheSameSource, false);
    }

    private bool CanReplay(CustomerClipRowBaseViewModel? playbackItem)
    {
        // Replay needs the item to be the current PlaybackItem in a playback panel, and the
        // current playback content must resolve to the same clip. Stream clips qualify only in
        // Simple mode.
        if (playbackItem == null || playbackItem != PlaybackItem || !IsPlaybackPanel)
            return false;

        if (GetPlaybackClip(CurrentPlaybackContent) != playbackItem)
            return false;

        return playbackItem is not StreamClipRowViewModel streamClip
            || streamClip.MediaMode == StreamPlaybackMode.Simple;
    }

    /// <summary>
    /// Two null sources count as the same, and exactly one null counts as different.
    /// </summary>
    private static bool AreTheSameSources(IMediaSource? a, IMediaSource? b)
    {
        if (a == null && b == null)
            return true;
        if (a == null || b == null)
            return false;

        return a.Equals(b);
    }

    protected override void InvalidateEditCommands()
    {
        base.InvalidateEditCommands();
        this.InvalidateCommands(CreateCustomerEditCommand, ToggleFlagClipsCommand);

        DeleteClipsCommand.Invalidate();
    }

    public override bool CanDeleteClips()
    {
        // Deletion needs edit rights on both panel and playlist, a selected incident and a
        // non-empty extended selection. Bridges that are not SourceEditTimelineBridgeBase never
        // allow it.
        if (!CanEdit || !PlaylistType.CanEdit || Timeline == null || !Timeline.SelectedIncidents.Any())
            return false;

        var selection = (_bridge as SourceEditTimelineBridgeBase)?.GetExtendedSelection();
        return selection is { IsEmpty: false };
    }

    protected override IEnumerable<CustomerClipState> GetClipsForSaveAsCustomEdit()
    {
        return _bridge.GetDataItems();
    }

    protected override Task DoDeleteClips()
    {
        var selection = (_bridge as SourceEditTimelineBridgeBase)?.GetExtendedSelection();
        if (selection is null or { IsEmpty: true})
            return Task.CompletedTask;

        // Union drops duplicates when one clip appears in several row categories.
        List<CustomerClipRowBaseViewModel> clipsSelectedForDelete = [.. selection.Clips.Union(selection.MiscRowClips).Union(selection.UntaggedRowClips).Union(selection.PelberiaClips)];

        // So each clip can be on one or more timeline rows, others are a cross reference to a clip that is on another row.
        // it has been requested to delete clips on rows and any non visible but referenced clips, as such this works as the user expects.
        var tagsSelectedForDelete = selection.GetDeletableTags();

        // Referenced clips are passed separately; they are deleted only if
        // GetAdditionalClipsToDelete finds they would keep no visible tag.
        return DeleteClips(clipsSelectedForDelete, [.. tagsSelectedForDelete], [.. selection.ReferencedClips]);
    }

    protected override Task DeleteClips(IReadOnlyCollection<CustomerClipRowBaseViewModel> clipsToDelete)
    {
        // No tags and no referenced clips are passed, so no additional clips can be added.
        return DeleteClips(clipsToDelete, [], []);
    }

    private void DoAddNewSegment()
    {
        // Checked before the dialog so no segment type is requested when the current position
        // cannot hold a segment.
        var canCreateSegmentAtCurrentPosition = _bridge!.CanCreateTimelineSegmentAtCurrentPosition();
        if (!canCreateSegmentAtCurrentPosition)
        {
            DialogService.MessageBox("Add Segment", "You can't create a segment that is shorter than 1 second!");
            return;
        }

        DialogService.NavigateTo<SelectTimelineSegmentDialogViewModel>(true, dialog =>
        {
            if (dialog.Accepted)
            {
                var segmentType = dialog.GetSingleResult();
                if (segmentType != null)
                {
                    // Not awaited; any failure is only logged.
                    _bridge!.CreateTimelineSegmentAtCurrentPositionAsync(segmentType).Forget(e => Log.Error(e, "Add segment error"));
                }
            }
        });
    }

    private async Task DoAddNewBookmarkAsync()
    {
        await _bridge!.CreateTimelineBookmarkAtPositionAsync(Timeline.Timing.Position);
    }

    private async Task DeleteClips(IReadOnlyCollection<CustomerClipRowBaseViewModel> clipsToDelete, IReadOnlyCollection<EventTag> tagsToDelete, IReadOnlyCollection<CustomerClipRowBaseViewModel> referencedClips)
    {
        if (!CanEdit)
            return;

        // When unchecking a tag in a tag hierarchy, it removes clips from that tag and all below it
        // This is to ensure that any currently referenced clips that share the other tags are also deleted
        var additionalClips = GetAdditionalClipsToDelete(clipsToDelete, tagsToDelete, referencedClips);
        if (additionalClips.Count != 0)
        {
            // Union keeps the original clips first and appends the additional ones without
            // duplicates.
            clipsToDelete = clipsToDelete.Union(additionalClips).ToList();
        }

        // True whenever any clips are to be deleted, and only then is confirmation asked; tag-only
        // deletions go ahead without a dialog.
        var previewIsPlaying = clipsToDelete.Count != 0;
        // Captured before the dialog and the deletion, so autoplay is decided by the state before
        // anything was removed.
        var shouldAutoPlay = PlayerState.IsPlayingAndNotPausedByUser();

        var confirmDialogCompleted = !previewIsPlaying || await DialogService.ConfirmDialogAsync(Strings.DeletePossessionsConfirmTitle, Strings.DeletePossessionsConfirmMessage);
        if (confirmDialogCompleted)
        {
            await InternalDeleteClipsAndTags(clipsToDelete, tagsToDelete, shouldAutoPlay);
            // Clip order is updated only when clips were actually deleted.
            if (clipsToDelete.Count != 0)
                await UpdateClipsOrder(false, false, clipsToDelete);
        }
    }

    private List<CustomerClipRowBaseViewModel> GetAdditionalClipsToDelete(IReadOnlyCollection<CustomerClipRowBaseViewModel> clipsToDelete, IReadOnlyCollection<EventTag> tagsToDelete, IReadOnlyCollection<CustomerClipRowBaseViewModel> referencedClips)
    {
        var additionalClips = new List<CustomerClipRowBaseViewModel>();
        var tagBridge = _bridge as SourceEditTimelineBridgeBase;
        if (tagBridge?.HierarchyAssistant.GetTagSelectorForCurrentPerspectiveWithoutFilter() is { } tagSelector)
        {
            // Only referenced clips not already being deleted are checked, and nothing is added
            // when no tag selector is available. For a clip tagged [A, B] with A deleted, B
            // remains; the clip is added if B is excluded for the current perspective, and it is
            // also added when no tags remain.
            var notDeletedClips = referencedClips.Except(clipsToDelete).ToList();
            foreach (var clip in notDeletedClips)
            {
                List<EventTag> remainingTags = [.. clip.Tags.Except(tagsToDelete)];
                if (remainingTags.Any())
                {
                    if (remainingTags.All(t => !tagSelector.GetIsTagIncluded(t)))
                        additionalClips.Add(clip);
                }
                else
                    additionalClips.Add(clip);
            }
        }

        return additionalClips;
    }
}
