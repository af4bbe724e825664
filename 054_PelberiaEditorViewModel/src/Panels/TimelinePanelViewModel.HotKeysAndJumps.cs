/*
 * Handles the timeline panel's keyboard actions, clipboard hooks, deletion, media transitions and
 * jumps to the live end of the stream. Deletion removes clips and tags from the stores and records
 * a snapshot in the clip cutting history, so the same deletion can later be reversed or repeated.
 * Playback changes never drive the player directly: they raise MediaPlayerLoadContentEvent or
 * MediaPlayerUnloadContentEvent, or go through PlayNextClip and PlayPrevClip. Timeline layout
 * stays in step through the _bridge field, which is told about clips that are added, deleted or
 * changed.
 */
using ReactiveUI;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Services.Export;
using Pelberia.Editor.ViewModel.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Reactive.Disposables;

#nullable disable
namespace Pelberia.Editor.ViewModel.Panels;

public sealed partial class TimelinePanelViewModel : TimelineContentViewModelWithClips<TimelineViewModel>, IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>, IDragDropTarget, IShotChartPanel
{
    /// <summary>
    /// Returns a task that completes when every store update has finished; with nothing to delete
    /// the task list is empty and Task.WhenAll completes at once.
    /// </summary>
    private Task InternalDeleteClipsAndTags(IReadOnlyCollection<CustomerClipRowBaseViewModel> clipsToDelete, IReadOnlyCollection<EventTag> tagsToDelete, bool shouldAutoPlay)
    {
        List<Task> storeTasks = new(2);
        if (clipsToDelete.Any())
        {
            SyncJobsRegistry.CancelSyncJobs(clipsToDelete, false, "Media removed from Edit");
            UnregisterTextOverlayAndDisposeClips(clipsToDelete);
            // If the clip being played is deleted in autoplay mode and some clips survive,
            // playback steps forward until it lands on a surviving clip; the loop is capped at
            // Items.Count steps so it cannot run forever.
            if (clipsToDelete.Contains(PlaybackItem) && IsAutoplayClipMode && Items.Count > clipsToDelete.Count)
                for (int index = 0; index < Items.Count && clipsToDelete.Contains(PlaybackItem); ++index)
                    PlayNextClip(false, PlaybackRateBehaviorMode.AdaptToNewContent, true, shouldAutoPlay);
            // Several rows can share one stored clip, so the ids are de-duplicated before the
            // store delete.
            List<string> clipIds = clipsToDelete.Select<CustomerClipRowBaseViewModel, string>(c => c.GetModel().Data.CustomerClip.Id).Distinct<string>().ToList<string>();
            storeTasks.Add(DataAggregator.Clips.Delete((IEnumerable<string>)clipIds));
            foreach (CustomerClipRowBaseViewModel viewModel in (IEnumerable<CustomerClipRowBaseViewModel>)clipsToDelete)
                EventManager.Raise<MediaPlayerUnloadContentEvent, MediaPlayerContentEventArgs>(new MediaPlayerContentEventArgs()
                {
                    Content = viewModel
                });
        }
        if (tagsToDelete.Any())
            storeTasks.Add(DataAggregator.EventTags.Remove((IEnumerable<EventTag>)tagsToDelete));
        // The first callback puts the rows back and adds clones of the non-sport tags; the second
        // callback runs the deletion again without autoplay.
        _clipCuttingHistory.Snapshot(() =>
        {
            if (clipsToDelete.Any())
                AddRows(false, clipsToDelete.ToArray<CustomerClipRowBaseViewModel>());
            if (tagsToDelete.Any())
            {
                // This reassigns the captured parameter, so the second callback, which shares the
                // same closure, later removes the cloned tags that were actually added rather than
                // the original instances.
                tagsToDelete = tagsToDelete.GetNonSportEventTags().Select<EventTag, EventTag>(et => et.CloneEventTag()).ToArray<EventTag>();
                DataAggregator.EventTags.Add((IEnumerable<EventTag>)tagsToDelete);
            }
            RefreshTaggingAnimations(clipsToDelete, true);
        }, () =>
        {
            InternalDeleteClipsAndTags(clipsToDelete, tagsToDelete, false);
            RefreshTaggingAnimations(clipsToDelete, false);
        });
        // Runs straight away for the deletion just made; the calls inside the callbacks only run
        // when the history replays them.
        RefreshTaggingAnimations(clipsToDelete, false);
        return Task.WhenAll((IEnumerable<Task>)storeTasks);
    }

    /// <summary>
    /// Returns true when the action was handled. Cases that end in break, such as Delete with
    /// nothing selected, fall through to the F-key and D-key handlers at the bottom, which also
    /// need the panel to be active.
    /// </summary>
    public override bool Execute(ActionKeys action, Pelberia.Client.Skia.Services.HotKey key)
    {
        switch (action)
        {
            case ActionKeys.LastMatchingIncident:
                return IsActivePanel && InvokeAsHandled(() => this.Timeline.FocusNextIncident());
            case ActionKeys.PrevMatchingIncident:
                return IsActivePanel && InvokeAsHandled(() => this.Timeline.FocusPreviousIncident());
            case ActionKeys.NextPlayItem:
                // Skipping clips only applies while this panel is playing; afterwards the timeline
                // focuses the incident for the new PlaybackItem so the view follows playback.
                if (IsPlaybackPanel && IsPlaying)
                    return InvokeAsHandled(() =>
                    {
                        PlayNextClip(true, PlaybackRateBehaviorMode.AdaptToNewContent, true);
                        this.Timeline.FocusIncident(this._bridge.GetIncidentForItem(PlaybackItem));
                    });
                break;
            case ActionKeys.PrevPlayItem:
                if (IsPlaybackPanel && IsPlaying)
                    return InvokeAsHandled(() =>
                    {
                        PlayPrevClip(true, PlaybackRateBehaviorMode.AdaptToNewContent, true);
                        this.Timeline.FocusIncident(this._bridge.GetIncidentForItem(PlaybackItem));
                    });
                break;
            case ActionKeys.Delete:
                if (IsActivePanel && this.HasSelection && this.CanDeleteClips())
                    return ReactiveViewModel.InvokeAsHandled(() => this.DoDeleteClips().Forget(e => Serilog.Log.Error(e, "Delete error")));
                break;
            case ActionKeys.Cut:
            case ActionKeys.Copy:
            case ActionKeys.Paste:
                if (IsActivePanel)
                    return TryHandleClipboardAction(action);
                break;
            case ActionKeys.SelectAll:
                return IsActivePanel && InvokeAsHandled(new Action(SelectAllClips));
            case ActionKeys.AddClipToTheEdit:
                if (IsActivePanel && this.HasSelection)
                    return TryHandleAddClipToEdit();
                break;
            case ActionKeys.AssistanceFlag:
                if (IsActivePanel && this.CanToggleFlagClips())
                    return InvokeAsHandled(() => this.DoToggleFlagClips());
                break;
            case ActionKeys.ClipProperties:
                return IsActivePanel && this.EditAutoTitleCommand.ExecuteIfCan();
            case ActionKeys.ClipMessage:
                return IsActivePanel && this.NewMessageCommand.ExecuteIfCan();
            case ActionKeys.ExportEdit:
                return IsActivePanel && this.ExportEditCommand.ExecuteIfCan();
            // Undo and redo are not limited to the active panel.
            case ActionKeys.ClipCuttingHistoryUndo:
                return this.ClipCuttingHistoryUndoCommand.ExecuteIfCan();
            case ActionKeys.ClipCuttingHistoryRedo:
                return this.ClipCuttingHistoryRedoCommand.ExecuteIfCan();
            case ActionKeys.KeyActionTrimIn:
                return IsActivePanel && this.AddNewSegmentCommand.ExecuteIfCan();
            case ActionKeys.KeyActionTrimOut:
                return IsActivePanel && this.AddNewBookmarkCommand.ExecuteIfCan();
            case ActionKeys.KeyActionCueIn:
                // Cues the focused clip or, failing that, the first clip available for cueing;
                // when neither exists, Reduce(false) reports the key as unhandled.
                if (IsActivePanel && IsPlaybackPanel)
                    return this.GetFocusedClip()
                        .OrElse(() => this.GetClipsForCue().FirstOrDefault())
                        .Map(clipToCue => ReactiveViewModel.InvokeAsHandled(() => this.CueClip(clipToCue, CuePosition.Start)))
                        .Reduce(false);
                break;
            case ActionKeys.KeyActionCueOut:
                // Same as cue-in, but falls back to the last clip and cues to its end.
                if (IsActivePanel && IsPlaybackPanel)
                    return this.GetFocusedClip()
                        .OrElse(() => this.GetClipsForCue().LastOrDefault())
                        .Map(clipToCue => ReactiveViewModel.InvokeAsHandled(() => this.CueClip(clipToCue, CuePosition.End)))
                        .Reduce(false);
                break;
        }
        return IsActivePanel && (this.TryHandleFKey(action) || this.TryHandleDKey(action));
    }

    /// <summary>
    /// Clears every selected row and incident, then selects only the enabled clip incidents, so
    /// disabled clips and other incident kinds stay unselected.
    /// </summary>
    private void SelectAllClips()
    {
        // Iterates a copy, since clearing IsSelected may change the selected collections.
        this.Timeline.SelectedRows.ToList<RowViewModel>().ForEach(row => row.IsSelected = false);
        this.Timeline.SelectedIncidents.ToList<IncidentViewModel>().ForEach(incident => incident.IsSelected = false);
        foreach (CustomerClipIncidentViewModel incidentViewModel in this.Timeline.Incidents.OfType<CustomerClipIncidentViewModel>().Where<CustomerClipIncidentViewModel>(incident => incident.IsEnabled))
            incidentViewModel.IsSelected = true;
    }

    public override bool ShowsClipboardInContextMenus => true;

    protected override bool CanCopyClips() => Bridge != null && this.Bridge.GetSelectedItems().Any<CustomerClipRowBaseViewModel>();

    protected override bool CanPasteClips() => this.IsCustomEditLoaded && base.CanPasteClips();

    protected override bool CanDuplicateClips() => this.IsCustomEditLoaded && this.CanEdit && this.CanCopyClips();

    /// <summary>
    /// With no bridge this returns an empty array, never null; otherwise the selection is ordered
    /// by its place on the timeline using the edit's media sources.
    /// </summary>
    protected override CustomerClipRowBaseViewModel[] GetSelectedRowsInOrder() => (this.Bridge == null ? null : OrderingHelper.OrderByTimeline(this.Bridge.GetSelectedItems(), this.Edit.Data.MediaSources).ToArray<CustomerClipRowBaseViewModel>()) ?? Array.Empty<CustomerClipRowBaseViewModel>();

    /// <summary>
    /// Pastes after the last selected item that ItemsProxy shows. Example: selections at indexes 2
    /// and 5 give After(5); with no selection, or none visible (IndexOf is -1), the result is -1
    /// and the paste goes after all items.
    /// </summary>
    protected override InsertPosition GetPasteInsertPosition()
    {
        int lastSelectedIndex = this.GetSelectedItems().Select<CustomerClipRowBaseViewModel, int>(item => this.ItemsProxy.IndexOf(item)).DefaultIfEmpty<int>(-1).Max();
        return lastSelectedIndex >= 0 ? InsertPosition.After(lastSelectedIndex) : InsertPosition.AfterAll;
    }

    protected override Task OnClipCopiesInsertedAsync(IReadOnlyList<CustomerClipRowBaseViewModel> rows)
    {
        ITimelineContentBridge<CustomerClipRowBaseViewModel> bridge = this._bridge;
        if (bridge != null)
            bridge.OnClipsAdded(rows.ToList<CustomerClipRowBaseViewModel>());
        return Task.CompletedTask;
    }

    /// <summary>
    /// Clips per tag are only gathered when timeline rows are selected; otherwise that argument is
    /// null.
    /// </summary>
    protected override ClipsSelectionData<TData> CreateSelectionData<TData>(
      IEnumerable<CustomerClipRowBaseViewModel> items)
    {
        bool hasRows = this.Timeline.SelectedRows.Any<RowViewModel>();
        return new TimelineSelectionData<TData>(items.OfType<TData>().ToArray<TData>(), this.GetDescriptor(), hasRows, this.Timeline.SelectedRows.ToArray<RowViewModel>(), hasRows ? this.GetSelectionClipsPerTag<TData>() : null, this.GetSelectionRows(), null);
    }

    protected override IExportCollector GetExportCollector() => new TimelineExportCollector<CustomerClipRowBaseViewModel>(this._bridge, this.Edit.CanExportVideoSegments(true));

    /// <summary>
    /// Transitions from other content are ignored, unless the event names no originating content.
    /// </summary>
    private void OnMediaTransition(MediaTransitionEventArgs args)
    {
        if (!IsPlaybackPanel)
            return;
        if (PlaybackItem?.Id != args.OriginatingPlaybackContentId && !string.IsNullOrEmpty(args.OriginatingPlaybackContentId))
            return;
        StreamPlaybackMode? mediaPlayerMode = args.MediaPlayerMode;
        StreamPlaybackMode streamPlaybackMode = StreamPlaybackMode.Clip;
        // A null player mode counts as not Clip, so only an explicit Clip mode takes this branch.
        if (mediaPlayerMode.GetValueOrDefault() == streamPlaybackMode && mediaPlayerMode.HasValue)
        {
            // The selected interval wins over the interval at the current position; moving forward
            // seeks the next content to its start, moving back seeks the previous content to its
            // end.
            IntervallineViewModel inter = this._selectedInterval ?? this._bridge.GetIntervalAtCurrentPosition();
            if (inter == null)
                return;
            IPlaybackContent content = args.IsForward ? this._bridge.GetNextPlaybackByInterval(inter) : this._bridge.GetPreviousPlaybackByInterval(inter);
            if (content == null)
                return;
            SeekMode seekMode;
            if (args.IsForward)
                seekMode = new SeekToStart(true);
            else
                seekMode = new SeekToEnd(true);
            MediaPlayerLoadContentEventArgs loadArgs = new(StreamPlaybackMode.Clip, false)
            {
                Content = content,
                Panel = this.GetDescriptor(),
                EditType = this.Edit?.Data.EditType,
                PlaylistType = this.PlaylistType,
                SeekMode = seekMode
            };
            EventManager.Raise<MediaPlayerLoadContentEvent, MediaPlayerLoadContentEventArgs>(loadArgs);
        }
        else if (this.IsAutoplayClipMode)
        {
            // In autoplay mode, a transition only advances playback in row mode or while playing;
            // the new clip is focused only when the move came from the media reaching its end.
            if (!this.RowMode && !this.IsPlaying)
                return;
            bool doFocusForPlay = args.MediaTransitionOrigin == MediaTransitionOrigin.MediaEnded;
            if (args.IsForward)
                PlayNextClip(false, PlaybackRateBehaviorMode.ForceRestore, doFocusForPlay);
            else
                PlayPrevClip(false, PlaybackRateBehaviorMode.ForceRestore, doFocusForPlay);
        }
        else
            RaiseEventToSetMediaPlayerDefaultForwardRate();
    }

    private void OnJumpToLiveVideoHead(JumpToLiveVideoHeadEventArgs args)
    {
        // A null EditId targets every panel; otherwise only the panel showing that edit responds.
        if (args.EditId != null && args.EditId != this.EditId)
            return;
        this.JumpToLive();
    }

    /// <summary>
    /// Jumps to the interval with the greatest position. An interval whose Duration is still 0
    /// cannot be seeked near its end, so the jump waits for the first non-zero Duration change and
    /// then drops its subscription; DisposeWith also frees the subscription with the panel if that
    /// change never comes.
    /// </summary>
    private void JumpToLive()
    {
        IntervallineViewModel interval = this.Timeline.IntervalsLine.OrderByDescending<IntervallineViewModel, double>(i => i.Position).FirstOrDefault<IntervallineViewModel>();
        if (interval == null)
            return;
        if (interval.Duration != 0.0)
        {
            this.JumpToInterval(interval);
        }
        else
        {
            IDisposable eventSubscription = null;
            eventSubscription = interval.ObservePropertyChanged().Where<EventPattern<PropertyChangedEventArgs>>(e => e.EventArgs.PropertyName == nameof(IntervallineViewModel.Duration) && ((IntervallineViewModel)e.Sender).Duration != 0.0).Subscribe<EventPattern<PropertyChangedEventArgs>>(_ =>
            {
                this.JumpToInterval(interval);
                eventSubscription.Dispose();
            }).DisposeWith(this._subscriptions);
        }
    }

    private void JumpToInterval(
      IntervallineViewModel interval,
      bool seekToEnd = true,
      bool requestPlay = true)
    {
        if (interval == null)
            return;
        // With seekToEnd the seek lands JumpToLiveVideoBeforeEnd before the interval's end, e.g.
        // Duration minus that constant; otherwise it starts at 0.
        double seekTime = seekToEnd ? interval.Duration - Pelberia.Editor.Model.Constants.Playback.JumpToLiveVideoBeforeEnd : 0.0;
        // Content is looked up at position 0 within the interval; the requested offset is applied
        // by SeekToTime instead.
        IPlaybackContent playbackContent = this._bridge.GetPlaybackContent(new PositionInfo(0.0, false, null, interval, false));
        MediaPlayerLoadContentEventArgs args = new(StreamPlaybackMode.Clip, false)
        {
            Content = playbackContent,
            Panel = this.GetDescriptor(),
            EditType = this.Edit?.Data.EditType,
            PlaylistType = this.PlaylistType,
            SeekMode = new SeekToTime(requestPlay, seekTime, false),
            AutoPlay = new bool?(requestPlay)
        };
        EventManager.Raise<MediaPlayerLoadContentEvent, MediaPlayerLoadContentEventArgs>(args);
    }

    private void JumpToItem(CustomerClipRowBaseViewModel item, bool requestPlay)
    {
        (CustomerClipRowBaseViewModel, bool, bool) playbackItem = MoveToPlaybackItem(false, () => item, true);
        // The tuple from MoveToPlaybackItem is passed on unchanged: Item2 is the first argument of
        // PlayItem and Item1 is the item to play.
        PlayItem(playbackItem.Item2, true, PlaybackRateBehaviorMode.AdaptToNewContent, false, requestPlay, playbackItem.Item1);
    }

    protected override bool OnEditChanged(CustomerEditState model)
    {
        // When the base class rejects the change, segment columns and the bridge are left as they
        // were.
        if (!base.OnEditChanged(model))
            return false;
        this.RefreshSegmentColumnData(true);
        // The bridge applies the edit's media changes and lays its segments and bookmarks out
        // again (TeamSourceEditTimelineBridgeBase.OnEditChanged); the timeline shows the edit's
        // markers through those bookmarks.
        _ = this._bridge?.OnEditChanged(model);
        return true;
    }

    protected override void ApplyClipChanges(
      CustomerClipRowBaseViewModel existingRow,
      CustomerClipState changedClip)
    {
        // These three values are read before base.ApplyClipChanges, so they compare the row's
        // model before the update with the incoming state.
        bool tagCountChanged = existingRow.GetModel().Data.Tags.Count != changedClip.Data.Tags.Count;
        bool placementChanged = TimelinePanelViewModel.HasTimelinePlacementChanged(existingRow, changedClip);
        bool wasVisible = this.ItemsProxy.Contains(existingRow);
        // A change in tag count removes the row from the bridge here and adds it back after the
        // update, so the bridge lays the row out again from its new tags.
        if (tagCountChanged)
        {
            List<CustomerClipRowBaseViewModel> clips = new()
            {
                existingRow
            };
            this._bridge.OnClipsDeleted(clips);
        }
        base.ApplyClipChanges(existingRow, changedClip);
        this.FillTagsInfo(new[] { existingRow });
        if (changedClip.Data?.CustomerClip?.IsGroup ?? false)
            this.RefreshGroupParentsIfNeeded();
        if (tagCountChanged)
        {
            List<CustomerClipRowBaseViewModel> clips = new()
            {
                existingRow
            };
            this._bridge.OnClipsAdded(clips);
        }
        // The bridge is told about the change whenever tags or timing moved; changes to other
        // fields skip this step.
        if (tagCountChanged || placementChanged)
        {
            this._bridge.OnClipChanged(existingRow);
        }
        // wasVisible lets filtering compare the row's visibility before and after the change.
        this.RefreshTimelineFilteringForRow(existingRow, wasVisible);
    }

    /// <summary>
    /// True when any of the four timing values or the group duration differ; e.g. a changed TrimIn
    /// alone returns true, while a change that leaves all five values alone returns false.
    /// </summary>
    private static bool HasTimelinePlacementChanged(
      CustomerClipRowBaseViewModel existingRow,
      CustomerClipState changedClip)
    {
        CustomerClip customerClip1 = existingRow.GetModel().Data.CustomerClip;
        CustomerClip customerClip2 = changedClip.Data.CustomerClip;
        return customerClip1.Timings.StartIn != customerClip2.Timings.StartIn || customerClip1.Timings.StartOut != customerClip2.Timings.StartOut || customerClip1.Timings.TrimIn != customerClip2.Timings.TrimIn || customerClip1.Timings.TrimOut != customerClip2.Timings.TrimOut || customerClip1.GroupDuration != customerClip2.GroupDuration;
    }

    /// <summary>
    /// Joins row titles in display order with commas, e.g. rows "A" and "B" give "A,B".
    /// </summary>
    private string GetTagOrder() => string.Join(",", this.Timeline.Rows.Select<RowViewModel, string>(row => row.Title));
}
