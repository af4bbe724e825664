/*
 * Handles drops on the timeline panel. Clip drops are either reordered inside the same panel or
 * copied into this panel's edit. Row drops move the dragged rows, with their hierarchy children,
 * to a new place, then store the new order and update the edit. Copied clips are bound to this
 * edit, saved and loaded through CopyClipsAsync. Small helpers schedule media sync, match
 * HyperAsset primary-duration timings against a manual event, and find the next playable row.
 */
using DragDropActionKind = Pelberia.Client.Controls.Avalonia.DragDrop.DragDropActionKind;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Splat;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using DynamicData;
using DynamicData.Binding;
using Avalonia.Collections;
using Avalonia.Layout;
using SkiaSharp;

using Pelberia.Data;
using Pelberia.Client;
using Pelberia.Media;
using LanvaLix.Assets;
using LanvaLix.Editor;
using Pelberia.Vid.Sdk.Model;
using Pelberia.Client.Controls.ShotChart;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Controls.Skia;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Sync;
using Pelberia.Client.Media.Services;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Controls.Avalonia.DragDrop;

using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.SourceManager;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm;
using Pelberia.Editor.Model;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Reporting;
using Pelberia.Editor.ViewModel.ViewModel.Media;
using Pelberia.Editor.ViewModel.Media;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.ViewModel.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.Interfaces;


namespace Pelberia.Editor.ViewModel.Panels
{
    /// <summary>
    /// Manages the panel of Clips in each Edit
    /// </summary>
    public sealed partial class TimelinePanelViewModel : TimelineContentViewModelWithClips<TimelineViewModel>, IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>, IShotChartPanel
    {
        #region Addition

        /// <summary>
        /// Picks one of three paths for a drop: reorder clips, copy clips, or move timeline rows.
        /// Any other drop does nothing.
        /// </summary>
        private async Task HandleDropAsync(DropData dropData, ItemsSelectionData<CustomerClipRowBaseViewModel> data)
        {
            // Nothing happens unless both the panel and the playlist type allow editing and both
            // arguments are present.
            if (!CanEdit || !PlaylistType.CanEdit || dropData == null || data == null)
            {
                return;
            }

            // In a custom edit, holding Shift turns the drop into a copy, which changes which
            // branch below is taken.
            if (IsCustomEditLoaded && data is ClipsSelectionData<CustomerClipRowBaseViewModel> clipData
                && clipData.ModifierKeys.HasFlag(ModifierKeys.Shift))
            {
                dropData.PreferredDragDropActionKind = DragDropActionKind.Copy;
            }

            if (data is ClipsSelectionData<CustomerClipRowBaseViewModel> dataForClips && CanAcceptCustomEditIncidentDrop(dataForClips, dropData))
            {
                // A non-copy drop of timeline clips that came from this same panel is a move
                // within the timeline, so it is reordered instead of duplicated.
                if (dropData.PreferredDragDropActionKind != DragDropActionKind.Copy && GetDescriptor().Equals(data.SourcePanel)
                    && data is TimelineSelectionData<CustomerClipRowBaseViewModel>)
                {
                    // Sorting by Order keeps the dragged clips in their existing relative order
                    // after the reorder.
                    CustomerClipRowBaseViewModel[] orderedVisibleClips = dataForClips.Clips.OrderBy(row => row.Order).ToArray();
                    // A fresh DropData keeps the position, target item and action kind of the
                    // original drop.
                    var reorderDropData = new DropData(dropData.DropPosition, false, dropData.DraggedOverItem)
                    {
                        PreferredDragDropActionKind = dropData.PreferredDragDropActionKind
                    };

                    await Reorder(reorderDropData, orderedVisibleClips);
                    return;
                }

                // Clips from another panel, or any copy drop, are copied into this edit.
                await CopyClips(dropData, dataForClips.Clips);
                return;
            }
            else if (data is ClipsSelectionData<CustomerClipRowBaseViewModel> rowData && rowData.Clips?.Length != 0 && rowData.IsRow && dropData.DropAsGroup)
            {
                // If it's an actual row (i.e. rows were dragged) reorder the timeline accordingly
                var timelineData = data as TimelineSelectionData<CustomerClipRowBaseViewModel>;
                // The `!= false` test also rejects a null timelineData. Rows dragged from a
                // different edit (compared by id, ignoring case) are not accepted.
                if (timelineData?.TimelineRows.IsEmpty() != false || !Edit.Data.Id.Equals(timelineData.Clips[0].EditId, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                // The target must be a row. Dropping onto a dragged row or onto any of its
                // descendants would place a row inside itself, so those drops are ignored.
                var targetTimelineRow = dropData.DraggedOverItem as RowViewModel;
                // Dropping onto one of the dragged rows or their child rows is ignored, and so is a
                // drop whose target is not a row.
                if (targetTimelineRow == null || timelineData.TimelineRows.Contains(targetTimelineRow) || timelineData.TimelineRows.IsEmpty()
                    || timelineData.TimelineRows.Any(row => Timeline.GetAllHierarchyChildRows(row).Contains(targetTimelineRow)))
                {
                    return;
                }

                // Copying rows is only offered in a custom edit. Otherwise a row drop is a move.
                if (IsCustomEditLoaded && dropData.PreferredDragDropActionKind == DragDropActionKind.Copy)
                {
                    await CopyRows(dropData, timelineData, null);
                    return;
                }

                // Each dragged row is taken out with all of its hierarchy children and deselected.
                // dragRows holds each parent followed by its children, so the subtree is
                // reinserted as one block.
                List<RowViewModel> dragRows = new List<RowViewModel>();
                foreach (RowViewModel row in timelineData.TimelineRows)
                {
                    List<RowViewModel> childRows = Timeline.GetAllHierarchyChildRows(row);

                    row.IsSelected = false;
                    Timeline.Rows.Remove(row);
                    foreach (RowViewModel child in childRows)
                    {
                        child.IsSelected = false;
                        Timeline.Rows.Remove(child);
                    }
                    dragRows.Add(row);
                    dragRows.AddRange(childRows);
                }

                // The index is read after the removal, so it points into the list without the
                // dragged rows.
                int targetIndex = Timeline.Rows.IndexOf(targetTimelineRow);
                // A drop After a row that is the parent of the first dragged row puts the rows
                // right after that parent, as its first children. Any other target puts them after
                // the target's last descendant, so the target's subtree is not split. For example,
                // with a target at index 0 whose last child row is at index 2, the rows go in at
                // index 3.
                if (dropData.DropPosition == DropPosition.After)
                {
                    if (timelineData.TimelineRows.OfType<ITimelineRowWithParent>().First().Parent == targetTimelineRow)
                        targetIndex++;
                    else
                        targetIndex = Timeline.GetIndexOfLastChildRow(targetTimelineRow) + 1;
                }

                Timeline.Rows.InsertRange(dragRows, targetIndex);

                // With custom perspectives, the order is stored per row perspective. The order
                // saved is that of the siblings under the first dragged row's parent, or of the
                // root rows when that row has no parent.
                if (HasCustomPerspectives)
                {
                    var parentRowTitle = timelineData.TimelineRows.OfType<ITimelineRowWithParent>().First().Parent;
                    IEnumerable<string> rowIds = null;
                    if (parentRowTitle != null)
                    {
                        rowIds = Timeline.GetDirectChildRows(parentRowTitle).Select(p => p.Identity);
                    }
                    else
                    {
                        rowIds = Timeline.GetRootRows().Select(p => p.Identity);
                    }

                    Edit.Data.SetTimelineRowsOrder(Perspectives.SelectedRowPerspective.Title, parentRowTitle?.Identity, rowIds);
                }
                else
                {
                    TryUpdateTagOrderForNonHierarchicalEdit();
                }

                // Listeners are told about the move only after the rows have been reinserted and
                // the order recorded.
                Timeline.RaiseRowsMoved();

                // The edit is saved so the new row order persists.
                await DataAggregator.Edits.Update(new[] { Edit });
            }
        }

        /// <summary>
        /// The edit is saved first, and only then are the clips copied into it. The continuation
        /// after the first await may not run on the original context.
        /// </summary>
        private async Task UpdateEditAndCopyClipsAsync(
            CustomerEditState edit, IEnumerable<CustomerClipState> clips,
            CancellationToken cancellation, EditFilterReference editFilterRef)
        {
            await DataAggregator.Edits.Update(new[] { edit }).ConfigureAwait(false);
            await CopyClipsAsync(clips, cancellation, editFilterRef);
        }

        /// <summary>
        /// Binds the clips to this panel's edit, saves them (local capture events first, overlays
        /// last, as the panel's own save does) and loads them into the timeline.
        /// </summary>
        private async Task CopyClipsAsync(IEnumerable<CustomerClipState> clips, CancellationToken cancellation, EditFilterReference editFilterRef)
        {
            // The clips are materialised once, so the same instances that get re-pointed are the
            // ones saved and loaded.
            var copies = clips.ToArray();
            foreach (var clip in copies)
            {
                // Every copy is re-pointed at this panel's edit before anything is saved.
                clip.Data.CustomerClip.Edit = new LanvaLix.DocumentRef(Edit.Data.Id);
            }
            // Cancellation is checked once, before any save. After that the saves are not
            // cancelled, and only the final load receives the token.
            cancellation.ThrowIfCancellationRequested();
            await SaveClonedLocalCaptureEvents(copies).ConfigureAwait(false);
            await DataAggregator.Clips.Create(copies).ConfigureAwait(false);
            await SaveClipsOverlay(copies).ConfigureAwait(false);
            await LoadContent(copies, cancellation);
        }
        #endregion

        #region Sync

        /// <summary>
        /// One sync request is built for each new row, and the jobs that the registry schedules are
        /// returned.
        /// </summary>
        private Pelberia.Client.Media.MediaSyncJob[] SyncMedia(List<CustomerClipRowBaseViewModel> newItems) =>
            SyncJobsRegistry.ScheduleSyncJobs(newItems.Select(CreateMediaSyncRequest));

        #endregion

        #region Event Timings
        /// <summary>
        /// True when ev does not list instanceEvent's id among its instance events. A null list
        /// counts as not deleted.
        /// </summary>
        private bool InstanceNotDeleted(LocalCaptureEvent instanceEvent, LocalCaptureEvent ev)
        {
            return ev.InstanceEventIds?.Contains(instanceEvent.Id) != true;
        }

        /// <summary>
        /// Finds HyperAssets that have a PrimaryDuration Event containing the given manualEvent
        /// </summary>
        /// <returns>List of CustomerClipState and HyperAssets containing the given timings for a HyperAsset</returns>
        /// <summary>
        /// Each clip of the timeline with the HyperAsset its capture event plays from; clips whose
        /// event has no HyperAsset source get null.
        /// </summary>
        private IEnumerable<(CustomerClipState, HyperAsset?)> GetHyperAssetWithClipStates() =>
            _bridge.GetDataItems(SortMode.None)
                   .Select(item => (item, item.Data?.CustomerEvent?.VideoSource as HyperAsset));

        /// <summary>
        /// Keeps the clips whose HyperAsset has the same asset id as `asset` and has a
        /// PrimaryDuration timing whose InstanceTime falls between the manual event's start and end
        /// times. For example, a manual event from 10 to 20 matches a clip whose primary timing has
        /// InstanceTime 15. Clips without a HyperAsset never match.
        /// </summary>
        private List<(CustomerClipState, HyperAsset?)> FindMatchingHyperAssetPrimaryDurationsFor(HyperAsset asset, EventTiming manualEvent)
        {
            return GetHyperAssetWithClipStates()
                .Where(x =>
                {
                    // A null EventTimings list makes the comparison false, so that clip is left
                    // out.
                    if (x.Item2 is { } hyperAsset
                     && hyperAsset.Asset.AssetId == asset.Asset.AssetId)
                        return hyperAsset.EventTimings?.Any(timing =>
                                timing is { DurationType: EventTimingDurationType.PrimaryDuration } &&
                                timing.InstanceTime.Between(manualEvent.StartTime, manualEvent.EndTime)) == true;

                    return false;
                })
                .ToList();
        }
        #endregion

        #region Next Item
        /// <summary>
        /// Gets the next row that can be played.
        /// </summary>
        /// <returns>The first row after the current one.</returns>
        private CustomerClipRowBaseViewModel GetNextRow(CustomerClipRowBaseViewModel originalPlaybackItem)
        {
            // The bridge decides which item comes after the given one.
            return _bridge.GetAtNextItem(originalPlaybackItem);
        }
        #endregion
    }
}
