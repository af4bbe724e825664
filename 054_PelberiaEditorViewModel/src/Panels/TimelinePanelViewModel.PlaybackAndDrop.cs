/*
 * Handles the timeline panel's playback navigation and its drag-and-drop rules. When the media
 * player's content changes, the panel updates the playing-clip indication, the selected interval
 * and the playing clip id. In live preview, or on the first content change of a live game, it also
 * moves the timeline to that interval. Next and previous navigation ask the bridge for
 * neighbouring clips and pass them to PlayItem; in custom edits, wrapping past the end is blocked
 * by comparing Order values. Drops of clips, media assets and SACS games are vetted by the
 * CanAcceptDrop overloads, and accepted asset drops are passed on as a CopyAssetsRequestEvent
 * aimed at the media sources view.
 */
using DragDropActionKind = Pelberia.Client.Controls.Avalonia.DragDrop.DragDropActionKind;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Controls;
using DynamicData;
using Serilog;
using Splat;
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.ShotChart;
using Pelberia.Client.Controls.Skia;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.TextOverlay;
using Pelberia.Client.Controls.TextOverlay.Legacy;
using Pelberia.Client.Data.Extensions;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Controls;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Model.Tagging;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Events;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Panels.Timeline;
using Pelberia.Editor.ViewModel.Services.Sacs;
using Pelberia.Editor.ViewModel.ViewModel;
using Pelberia.Editor.ViewModel.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using Pelberia.Editor.ViewModel.Services.Tagging;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.Panels;

public sealed partial class TimelinePanelViewModel : TimelineContentViewModelWithClips<TimelineViewModel>, IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>, IShotChartPanel
{
    /// <summary>
    /// Collects the requester ids of rows that are tagging clips with tagging still in progress,
    /// and sends them all in a single event.
    /// </summary>
    private void RefreshTaggingAnimations(IEnumerable<CustomerClipRowBaseViewModel> rows, bool startAnimation)
    {
        var requesterIds = rows
            .OfType<ITaggingClip>()
            .Where(x => TaggingCommander.IsTaggingInProgress(x.RequesterId))
            .Select(x => x.RequesterId)
            .ToArray();

        // No event is published when no row has tagging in progress.
        if (requesterIds.Any())
        {
            EventManager.GetEvent<RefreshTaggingAnimationsEvent>().Publish(new RefreshTaggingAnimationsEventArgs
            {
                RequesterIds = requesterIds,
                StartAnimation = startAnimation
            });
        }
    }
    /// <summary>
    /// The indication and the selected interval are refreshed even when playback is paused, because
    /// the method only returns early after those two steps.
    /// </summary>
    protected override void OnMediaPlayerContentChanged(IPlaybackContent? content, CustomerClipRowBaseViewModel? clip, bool isPlaying)
    {
        UpdatePlayingClipIndication(clip);
        if (_bridge != null && content != null)
        {
            _selectedInterval = _bridge.GetIntervalForPlaybackContent(content);
        }

        if (!isPlaying)
        {
            return;
        }

        // Stores the clip's SyncId, or null when there is no clip; IsPlayingCorrectClip later
        // compares this value with PlaybackItem.
        _playingClipId = clip?.SyncId!;

        // Any missing piece means there is nothing to point at, so the playing indication is
        // cleared.
        if (_bridge == null || content == null || clip == null)
        {
            DeactivatePlayingIndication();
            return;
        }

        SyncSelectionWithPlayback(clip, false);

        if (PlaybackItem != clip)
        {
            PlaybackItem = clip;
        }

        _seekingAwarePositionUpdater.UpdatePosition(PlayerState.Position, CurrentPlaybackContent);

        // The first-event flag is cleared only by a call that gets this far, meaning a playing
        // call with a bridge, content and a clip. Later calls jump only while live preview is on.
        var isFirstEventForLiveGame = _isFirstMediaPlayerContentChanged && Edit.GetIsLiveGame();
        _isFirstMediaPlayerContentChanged = false;
        // Moves the timeline only in merged player mode while the active edit is playing and the
        // user is not dragging the playhead. The dispatcher then turns follow mode on in a later
        // turn.
        if (_selectedInterval != null && IsPlayingActiveEdit && _mediaControlState.PlayerMode == StreamPlaybackMode.Merged && (_mediaControlState.IsLivePreview || isFirstEventForLiveGame) &&
            !IsPlayheadDragging)
        {
            Timeline.SetPosition(_selectedInterval.Position);
            Timeline.SkipToTarget();
            Dispatcher.BeginInvoke(() => IsFollowPlayheadActive = true);
        }
    }

    /// <summary>
    /// Tries at most ItemsProxy.Count candidates, so a bridge that keeps returning clips cannot
    /// loop forever. Each pass asks for the clip after the cursor. A failed PlayItem moves the
    /// cursor on, and the first clip that plays ends the method.
    /// </summary>
    private void PlayNextClip(bool initiatedByUser, PlaybackRateBehaviorMode playbackRateBehaviorMode = PlaybackRateBehaviorMode.AutoRate, bool canCycleThroughItems = false, bool? autoPlay = null)
    {
        if (PlaybackItem == null)
        {
            return;
        }

        var originalPlaybackItem = PlaybackItem;
        var playbackCursor = originalPlaybackItem;
        var synchronizeSelection = MustSyncSelectionWithPlayback();
        // This is true for every edit type except Custom, and also when Edit is null, since null
        // never equals Custom.
        var preventGapPlayback = Edit?.Data.EditType != EditType.Custom;

        for (var i = 0; i < ItemsProxy.Count; i++)
        {
            var item = MoveToPlaybackItem(false, () => _bridge.GetAtNextItem(playbackCursor));

            // Stops when the bridge has nothing more, when it has wrapped back to the starting
            // clip, or when a custom edit would wrap around its Order sequence.
            if (item.Item1 == null ||
                originalPlaybackItem == item.Item1 ||
                IsBlockedCustomEditCycle(item.Item1, originalPlaybackItem, true, canCycleThroughItems))
            {
                break;
            }

            if (synchronizeSelection)
            {
                SyncSelectionWithPlayback(item.Item1, true);
            }

            var duplicateFromPreviousClip = item.Item2;
            if (!PlayItem(duplicateFromPreviousClip, initiatedByUser, playbackRateBehaviorMode, preventGapPlayback, autoPlay ?? true, item.Item1))
            {
                // Outside custom edits, a candidate that starts earlier than the original means
                // the bridge wrapped around, so the search stops.
                if (preventGapPlayback && item.Item1.StartTime < originalPlaybackItem.StartTime)
                {
                    break;
                }

                playbackCursor = item.Item1;
                continue;
            }

            return;
        }

        // Reached when no candidate played. With cycling allowed, the clip after the original is
        // played once more, with gap prevention off, and the result is ignored.
        if (canCycleThroughItems)
        {
            var itemModel = MoveToPlaybackItem(false, () => _bridge.GetAtNextItem(originalPlaybackItem));

            if (itemModel.Item1 == null)
            {
                return;
            }

            if (synchronizeSelection)
            {
                SyncSelectionWithPlayback(itemModel.Item1, true);
            }

            var duplicateFromPreviousClip = itemModel.Item2;

            PlayItem(duplicateFromPreviousClip, true, playbackRateBehaviorMode, false, autoPlay ?? true, itemModel.Item1);
            return;
        }

        // Without cycling, the selection is put back on the clip that was playing when the search
        // began.
        if (synchronizeSelection)
        {
            SyncSelectionWithPlayback(originalPlaybackItem, true);
        }
    }

    /// <summary>
    /// Unlike PlayNextClip, this makes one attempt with no retry loop, so a previous clip that
    /// fails to play leaves the playback where it is.
    /// </summary>
    private void PlayPrevClip(bool initiatedByUser, PlaybackRateBehaviorMode playbackRateBehaviorMode = PlaybackRateBehaviorMode.AutoRate, bool canCycleThroughItems = false, bool? autoPlay = null)
    {
        if (PlaybackItem == null)
        {
            return;
        }

        var prevItem = Bridge.GetAtPrevItem(PlaybackItem);

        if (prevItem == null)
        {
            return;
        }

        if (IsBlockedCustomEditCycle(prevItem, PlaybackItem, false, canCycleThroughItems))
        {
            return;
        }

        // Outside custom edits and without cycling, a previous clip that starts later than the
        // current one means the bridge wrapped, so the call stops.
        if (!canCycleThroughItems && Edit?.Data.EditType != EditType.Custom &&
            prevItem.StartTime > PlaybackItem.StartTime)
        {
            return;
        }

        var item = MoveToPlaybackItem(false, () => prevItem, true);

        PlayItem(item.Item2, initiatedByUser, playbackRateBehaviorMode, false, autoPlay ?? true, item.Item1);
    }

    /// <summary>
    /// Applies only to custom edits with cycling off. For example, with current Order 3, going
    /// forward to a candidate with Order 1 is blocked, and going backward to Order 4 is blocked.
    /// </summary>
    private bool IsBlockedCustomEditCycle(CustomerClipRowBaseViewModel? candidate, CustomerClipRowBaseViewModel current, bool isForward, bool canCycleThroughItems)
    {
        if (canCycleThroughItems || Edit?.Data.EditType != EditType.Custom || candidate == null || current == null)
        {
            return false;
        }

        return isForward ? candidate.Order < current.Order : candidate.Order > current.Order;
    }
    /// <summary>
    /// Takes the ids found in newOrder but not in prevOrder, ignoring the dictionary values, and
    /// returns the matching Items in their existing order.
    /// </summary>
    private List<CustomerClipRowBaseViewModel> FindAdded(
        IDictionary<string, uint> prevOrder,
        IDictionary<string, uint> newOrder)
    {
        var prevIds = new HashSet<string>(prevOrder.Keys);
        var newIds = new HashSet<string>(newOrder.Keys);

        newIds.ExceptWith(prevIds);

        return Items
            .Where(d => newIds.Contains(d.GetModel().Data.CustomerClip.Id))
            .ToList();
    }
    /// <summary>
    /// Does nothing during live preview, without a selected row perspective, or when the player
    /// already has media.
    /// </summary>
    public void TryAutoPlay()
    {
        if (_mediaControlState.IsLivePreview ||
            Perspectives?.SelectedRowPerspective == null ||
            PlayerState.HasMedia)
        {
            return;
        }

        // In a custom edit this takes the clip with the lowest Order. Otherwise it takes the
        // earliest-starting clip whose tags match the perspective's selector.
        var item = IsCustomEditLoaded
              ? Items.OrderBy(c => c.Order).FirstOrDefault()
              : Items.Where(c => c.Tags.Any(Perspectives.SelectedRowPerspective.TagsSelector))
                     .OrderBy(c => c.GetPlaybackStartTime()).FirstOrDefault();

        // A live game always jumps to live, whichever item was found. Otherwise the item is used
        // only for custom edits, or for source full-game edits that have incidents. In every other
        // case the first interval is used, which may be null.
        if (Edit.GetIsLiveGame())
        {
            JumpToLive();
        }
        else if (item is not null && (IsCustomEditLoaded || (Timeline.Incidents.Any() && IsSynergySourceEditFullGameFromTeamSite())))
        {
            JumpToItem(item, false);
        }
        else
        {
            JumpToInterval(Timeline.IntervalsLine.FirstOrDefault());
        }
    }
    /// <summary>
    /// An unknown id is ignored. With autoplay the clip is jumped to and played; without it the
    /// clip is only cued at its start.
    /// </summary>
    public void PlayItemById(string clipId, bool autoplay)
    {
        var item = Items.FirstOrDefault(x => x.Id == clipId);

        if (item is null) return;

        if (autoplay)
        {
            JumpToItem(item, requestPlay: true);
        }
        else
        {
            CueClip(item, CuePosition.Start);
        }
    }
    /// <summary>
    /// HasFlag with a combined mask needs both CustomerSource and Source to be set, not just one of
    /// them.
    /// </summary>
    private bool IsSynergySourceEditFullGameFromTeamSite() =>
        Edit.Data.EditType == EditType.PelberiaSourceEdit && PlaylistType.OpeningModes.HasFlag(PlaylistOpeningModes.CustomerSource | PlaylistOpeningModes.Source);

    private void ClipCuttingHistoryEventHandler(HistoryEventArgs args)
    {
        // Marks the history event handled only when the matching undo or redo command reports that
        // it ran.
        if ((args.Undo ? ClipCuttingHistoryUndoCommand : ClipCuttingHistoryRedoCommand).ExecuteIfCan())
        {
            args.Handled = true;
        }
    }

    /// <summary>
    /// The order of checks matters. Incident drops in custom edits are accepted from any source
    /// panel, while every other clip drop must be a timeline selection from this same panel before
    /// the base rules apply.
    /// </summary>
    public override bool CanAcceptDrop(ItemsSelectionData<CustomerClipRowBaseViewModel> data, DropData dropData)
    {
        if (!CanEdit)
        {
            return false;
        }

        if (data is not ClipsSelectionData<CustomerClipRowBaseViewModel> selectionData)
        {
            return false;
        }

        if (CanAcceptCustomEditIncidentDrop(selectionData, dropData))
        {
            // Holding Alt turns the drop into a move.
            if (selectionData.ModifierKeys.HasFlag(ModifierKeys.Alt))
            {
                dropData.PreferredDragDropActionKind = DragDropActionKind.Move;
            }

            return true;
        }

        if (data is not TimelineSelectionData<CustomerClipRowBaseViewModel>)
        {
            return false;
        }

        if (selectionData.SourcePanel.Id != GetDescriptor().Id)
        {
            return false;
        }

        return base.CanAcceptDrop(data, dropData);
    }

    /// <summary>
    /// Accepts a custom-edit drop only when there are dragged clips, there is a valid incident
    /// target and the edit has an Id.
    /// </summary>
    private bool CanAcceptCustomEditIncidentDrop(ClipsSelectionData<CustomerClipRowBaseViewModel> selectionData, DropData dropData)
    {
        var draggedOverClip = dropData?.GetDraggedOverClip();

        if (Edit.Data.EditType != EditType.Custom ||
            selectionData == null ||
            selectionData.Clips == null ||
            selectionData.Clips.Length == 0 ||
            !IsCustomEditIncidentDropTarget(dropData))
        {
            return false;
        }
        var draggedClips = selectionData.Clips.Select(clip => clip.GetModel()).ToArray();
        var samePanel = GetDescriptor().Equals(selectionData.SourcePanel);

        // Alt sets Move before the self-drop test below, so an Alt-drag onto one of the dragged
        // clips in the same panel is allowed.
        if (selectionData.ModifierKeys.HasFlag(ModifierKeys.Alt))
        {
            dropData.PreferredDragDropActionKind = DragDropActionKind.Move;
        }

        // Dropping clips onto one of themselves in the same panel is rejected unless the action is
        // a move.
        if (samePanel &&
            draggedClips.Contains(draggedOverClip) &&
            dropData.PreferredDragDropActionKind != DragDropActionKind.Move)
        {
            return false;
        }

        return Edit.Data.Id != null;
    }

    /// <summary>
    /// On an empty timeline, only a non-group drop onto the custom edit clips row counts. Otherwise
    /// the target must be a clip row, or an incident whose group row is the custom edit clips row.
    /// </summary>
    private bool IsCustomEditIncidentDropTarget(DropData dropData)
    {
        if (Items.Count == 0)
        {
            return dropData?.DropAsGroup == false &&
                   dropData.DraggedOverItem is CustomEditClipsRowViewModel;
        }

        return dropData?.DraggedOverItem is CustomerClipRowBaseViewModel ||
               dropData?.DraggedOverItem is CustomerClipIncidentViewModel incident &&
               incident.GroupRow is CustomEditClipsRowViewModel;
    }

    /// <summary>
    /// With no media sources yet, any non-empty asset drop is accepted. Otherwise at least one
    /// asset must be new: dragging A and B onto an edit that already holds A gives true, while
    /// dragging A alone gives false.
    /// </summary>
    public override bool CanAcceptDrop(ItemsSelectionData<AssetMediaSyncViewModel> draggedData, DropData? dropData = null)
    {
        if (!CanEdit || draggedData.IsEmpty)
        {
            return false;
        }

        if (Edit.Data.MediaSources is null || !Edit.Data.MediaSources.Any())
        {
            return true;
        }

        var incomingAssetIds = draggedData.Items.Select(x => x.Id).ToArray();
        var existingMediaIds = Edit.Data.MediaSources.Select(x => x.MediaIdentifier).ToArray();
        return incomingAssetIds.Except(existingMediaIds).Any();
    }

    public override Task AcceptDrop(DropData dropData, ItemsSelectionData<AssetMediaSyncViewModel> draggedItems)
    {
        // Every dragged asset is sent, including ones already present, and is appended after all
        // existing media sources.
        if (draggedItems is null || !draggedItems.Items.Any())
        {
            return Task.CompletedTask;
        }

        var assets = draggedItems.Items.Select(x => new HyperAssetLookup { AssetID = x.Id });
        EventManager.Raise<CopyAssetsRequestEvent, CopyAssetsRequestEventArgs>(new CopyAssetsRequestEventArgs(assets, GetDescriptor().ForViewType(PresentationViewType.MediaSources), InsertPosition.AfterAll));
        return Task.CompletedTask;
    }

    /// <summary>
    /// File-name drops are never accepted on the timeline.
    /// </summary>
    public override bool CanAcceptDrop(FileNamesListData draggedData, DropData dropData)
    {
        return false;
    }

    ItemsSelectionData<SacsGameDragDropData>? IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>.GetDragData(DragData data)
    {
        // This target never builds SACS drag data itself; it only receives it.
        return null;
    }

    /// <summary>
    /// Any non-empty SACS selection is accepted while editing; duplicates are checked later, in
    /// AcceptDrop.
    /// </summary>
    bool IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>.CanAcceptDrop(ItemsSelectionData<SacsGameDragDropData> draggedData, DropData dropData)
    {
        if (!CanEdit || draggedData.IsEmpty)
        {
            return false;
        }

        return true;
    }

    async Task IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>.AcceptDrop(DropData dropData, ItemsSelectionData<SacsGameDragDropData> draggedItems)
    {
        if (draggedItems is null || !draggedItems.Items.Any())
        {
            return;
        }

        Log.Information("SACS games dropped on Timeline");

        // Looks up all game assets at once; if any lookup faults, the awaited WhenAll faults and
        // nothing is raised.
        var gameAssets = await Task.WhenAll(draggedItems.Items.Select(o => _sacsRepository.GetGameAsset(o.GameId)));
        var assets = gameAssets.Select(x => new HyperAssetLookup { AssetID = x.AssetId });
        // The lookups are turned into an array once, so the duplicate check and the raised event
        // use the same objects.
        var latestAssets = assets as HyperAssetLookup[] ?? assets.ToArray();
        var assetIDsToAdd = latestAssets.Select(o => o.AssetID).ToArray();

        // The drop is skipped only when every asset is already a media source. If even one is new,
        // the whole list is sent, including the duplicates.
        if (Edit.Data.MediaSources is not null && !assetIDsToAdd.Except(Edit.Data.MediaSources.Select(x => x.MediaIdentifier).ToArray()).Any())
        {
            return;
        }

        EventManager.Raise<CopyAssetsRequestEvent, CopyAssetsRequestEventArgs>(new CopyAssetsRequestEventArgs(latestAssets, GetDescriptor().ForViewType(PresentationViewType.MediaSources), InsertPosition.AfterAll));
    }

    /// <summary>
    /// Returns true when the id recorded at the last playing content change matches the current
    /// PlaybackItem; it is also true when both are null.
    /// </summary>
    private bool IsPlayingCorrectClip()
    {
        return _playingClipId == PlaybackItem?.SyncId;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The timeline is disposed only on explicit disposal, before the base class cleans up.
            Timeline.Dispose();
        }

        base.Dispose(disposing);
    }
}
