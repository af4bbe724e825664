/*
 * Shows a customer edit's clips on a sequencer timeline. Each group clip becomes a row, and each
 * non-group clip becomes an incident in the row of the latest group before it in playlist order.
 * Visible clips placed before any group go to a shared "Ungrouped" row. Build recreates every row
 * from scratch, and DoArrange runs it on a one-at-a-time scheduler. The OnClips* handlers patch
 * rows in place, recompute each touched row's RawDuration, then refresh the timeline through
 * UpdateTimelineDurations. Navigation walks incidents within a row or across rows, stopping at
 * group clips that can play a group slide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;
using DynamicData.Binding;
using ReactiveUI;
using Serilog;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Controls;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using SkiaSharp;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Media.Core;
using Pelberia.Data;
using Pelberia.Editor.Model.Content;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// Every row in Timeline.Rows is treated as a SequencerRowViewModel keyed by a GroupKey, and
/// several direct casts below rely on that.
/// </summary>
public sealed class CustomEditSequencerBridge : BridgeWithClips<TimelineViewModel> {

	/// <summary>
	/// Key and payload of one sequencer row: either the ungrouped placeholder, with no Clip and a
	/// null Order, or a wrapper around a group clip whose TransientId becomes the Id.
	/// </summary>
	internal class GroupKey {
		public GroupKey(Guid id, string title, bool isUngroupedRow) {
			Id = id;
			Title = title;
			IsUngroupedRow = isUngroupedRow;
		}

		public GroupKey(CustomerClipState clip) {
			Id = clip.TransientId;
			Title = clip.Data.CustomerClip.Title;
			Clip = clip;
		}

		public Guid Id { get; }
		public string Title { get; set; }
		/// <summary>
		/// Sum of the row's incident durations, kept current by Build, DoArrange, the clip timing
		/// subscription and the add, delete and reorder handlers; UpdateTimelineDurations takes the
		/// largest one as the timeline duration.
		/// </summary>
		public double RawDuration { get; set; }
		public bool IsUngroupedRow { get; set; }
		public CustomerClipState Clip { get; }
		public int? Order => Clip?.Data.CustomerClip.Order;

		public override int GetHashCode() {
			return Id.GetHashCode();
		}
	}

	private readonly CustomerEdit _edit;
	
	/// <summary>
	/// One instance per bridge, reused whenever an ungrouped row is recreated, so its Id stays
	/// stable for the bridge's lifetime.
	/// </summary>
	private readonly GroupKey UngroupedRow = new(Guid.NewGuid(), "Ungrouped", true);

	/// <summary>
	/// Rescans the rows on every read, so it reflects inserts and removals made earlier in the same
	/// handler.
	/// </summary>
	private bool HasUngroupedRow => Timeline.Rows.OfType<SequencerRowViewModel>().FirstOrDefault(m => m.Data.IsUngroupedRow) != null;

	/// <summary>
	/// Concurrency level 1 makes queued DoArrange tasks run one at a time, so a rebuild never
	/// overlaps another rebuild or duration pass.
	/// </summary>
	private readonly TaskScheduler _arrangeScheduler = new LimitedConcurrencyLevelTaskScheduler(1);

	
	public CustomEditSequencerBridge(
		CustomerEdit edit,
        ITagHierarchyRepository tagHierarchyRepository, 
        ITagsInfoProvider tagsInfoProvider) : base(tagHierarchyRepository, tagsInfoProvider) {
		_edit = edit;
	}

	/// <summary>
	/// Ascending Order gives playlist order; OrderBy is stable, so clips with equal Order keep
	/// their AllClips order.
	/// </summary>
	private IEnumerable<CustomerClipRowBaseViewModel> GetAllItemsInPlaylistOrder() =>
		AllClips.OrderBy(c => c.Order);

	/// <summary>
	/// When Clips is a ListProxy it acts as the filtered view, and only clips it contains get
	/// incidents; any other Clips type shows every clip.
	/// </summary>
	private bool IsClipVisibleInSequencer(CustomerClipRowBaseViewModel clip) {
		// Try to cast to our specific ListProxy type
		if (Clips is ListProxy<CustomerClipRowBaseViewModel> proxy) {
			return proxy.Contains(clip);
		}

		// Default behavior for no filter or unknown type
		return true;
	}

	private bool HasUngroupedClips
		=> ShouldIncludeUngroupedRow();
	
	/// <summary>
	/// An empty edit still gets the ungrouped row. When the first item is not a group, every
	/// visible non-group clip counts, including clips under later groups: for [A hidden, G, B
	/// visible] the result is true because of B.
	/// </summary>
	private bool ShouldIncludeUngroupedRow() {
		var itemsSortedAsDisplayed = GetAllItemsInPlaylistOrder().ToList();
		if (itemsSortedAsDisplayed.Count == 0)
			return true;

		// If the first displayed item IS a group row, there are no ungrouped clips before any groups,
		// so we don't need a placeholder
		if (itemsSortedAsDisplayed[0].IsGroup)
			return false;

		// We have a non-group clip first (or mixed order) - check if any ungrouped clips exist
		return itemsSortedAsDisplayed.Any(clip => !clip.IsGroup && IsClipVisibleInSequencer(clip));
	}


	/// <summary>
	/// Group rows are collected in playlist order, each with the visible clips that follow it. The
	/// ungrouped list is registered first only when ShouldIncludeUngroupedRow allows it.
	/// </summary>
	private void Build() {
		var groupedClips = new Dictionary<GroupKey, List<CustomerClipRowBaseViewModel>>();
		var currentList = new List<CustomerClipRowBaseViewModel>();
		// A load queues its rebuild behind the one before it, so the rows of that rebuild go first.
		Timeline.ClearRows();

		if (ShouldIncludeUngroupedRow()) {
			groupedClips.Add(UngroupedRow, currentList);
		}

		// currentList starts as the ungrouped list; each group clip opens a fresh list, and later
		// visible non-group clips fall into the latest one.
		foreach (var c in GetAllItemsInPlaylistOrder()) {
			var clipState = c.GetModel();

			if (clipState.Data.CustomerClip.IsGroup) {
				currentList = new List<CustomerClipRowBaseViewModel>(30);
				groupedClips.Add(new GroupKey(clipState), currentList);
			}
			else if (IsClipVisibleInSequencer(c)) {
				currentList.Add(c);
			}
		}

		var i = 0;
		foreach (var row in groupedClips) {
			// Incidents are created with no event tag and added in one AddRange. The row total is
			// then summed, and ArrangeInLine lays the incidents end to end.
			var newRow = new SequencerRowViewModel(row.Key) { Title = row.Key.Title };
			Timeline.Rows.Add(newRow);
			var incidents = new List<CustomerClipIncidentViewModel>();
			foreach (var newClip in row.Value) {
				incidents.Add(CreateIncidentViewModel(newClip, newRow, null));
			}

			newRow.Incidents.AddRange(incidents);
			row.Key.RawDuration = newRow.Incidents.Sum(i => i.Duration);
			newRow.ArrangeInLine();
			i++;
		}

		// Timeline duration becomes the longest row, and the edit's flagged row colours are
		// applied at the end of each rebuild.
		UpdateTimelineDurations();
		FlagRowsWhenBuilding();
	}

	public override bool ShowGameDataInTooltip => true;

	/// <summary>
	/// The work is queued on the single-threaded scheduler with CancellationToken.None, so a queued
	/// arrangement always runs. After an optional rebuild, each incident's duration is refreshed
	/// from the item with the same TransientId. Incidents with no matching item keep their old
	/// duration. Then every row is re-summed and re-laid out.
	/// </summary>
	protected override Task DoArrange(CancellationToken cancellation = default, bool rebuild = true) {
		return Task.Factory.StartNew(() => {
				if (rebuild)
					Build();

				var incidents = Timeline.Incidents.OfType<IncidentViewModel<CustomerClipState>>();
				var items = new List<CustomerClipRowBaseViewModel>();

				foreach (var incident in incidents) {
					var item = GetItems().FirstOrDefault(c => c.GetModel().TransientId == incident.Data.TransientId);
					if (item != null) {
						items.Add(item);

						// A clip with a null Duration gets a zero-length incident.
						incident.Duration = Convert.ToDouble(item?.Duration ?? 0UL);
					}
				}

				foreach (var row in Timeline.Rows.OfType<SequencerRowViewModel>())
					row.Data.RawDuration = row.Incidents.Sum(m => m.Duration);

				foreach (var row in Timeline.Rows)
					row.ArrangeInLine();

				UpdateTimelineDurations();
			}, CancellationToken.None,
			TaskCreationOptions.PreferFairness, _arrangeScheduler);
	}

	/// <summary>
	/// Rows are cleared only when a Timeline exists, since base.Clear may run before one is
	/// attached.
	/// </summary>
	public override void Clear() {
		base.Clear();

		if (Timeline == null)
			return;

		Timeline.ClearRows();
	}

	#region "Gets and Sets"

	/// <summary>
	/// Yields in row order: each group row's own clip first, then its incident clips. The ungrouped
	/// row contributes incidents only.
	/// </summary>
	public override IEnumerable<CustomerClipState> GetDataItems(SortMode soryBy = SortMode.None) {
		foreach (var row in Timeline.Rows.OfType<SequencerRowViewModel>()) {
			if (row.Data.Clip != null)
				yield return row.Data.Clip;

			foreach (var incident in row.Incidents.OfType<CustomerClipIncidentViewModel>().Select(i => i.Data)) {
				yield return incident;
			}
		}
	}

	/// <summary>
	/// Maps the activated incident back to its item by SyncId; returns null when nothing is
	/// activated or the incident is not a clip incident.
	/// </summary>
	protected override CustomerClipRowBaseViewModel GetActivatedIncident() {
		if (Timeline.ActivatedIncident is not CustomerClipIncidentViewModel activatedIncident)
			return null;
		return GetItems().FirstOrDefault(c => c.SyncId == activatedIncident.Id);
	}


	/// <summary>
	/// Merges the TransientIds of selected incidents with those of selected group rows, all
	/// compared as strings. Returns an array of matching items, or an empty sequence when nothing
	/// is selected.
	/// </summary>
	public override IEnumerable<CustomerClipRowBaseViewModel> GetSelectedItems() {
		var selectedIds = Timeline.SelectedIncidents.OfType<CustomerClipIncidentViewModel>()
			.Select(i => i.Data.TransientId.ToString())
			.Concat(GetSelectedRowsIds())
			.ToLookup(id => id, id => id);

		return selectedIds.Any()
			? GetItems().Where(c => selectedIds.Contains(c.GetModel().TransientId.ToString())).ToArray()
			: Enumerable.Empty<CustomerClipRowBaseViewModel>();
	}

	/// <summary>
	/// An incident resolves through SyncId; a row resolves to the item whose Id equals its group
	/// clip's Id. Other timeline items give null.
	/// </summary>
	public override CustomerClipRowBaseViewModel GetItem(TimelineItemViewModel item) {
		// Handle clicked incident
		if (item is CustomerClipIncidentViewModel incident) {
			return GetItems().FirstOrDefault(c => c.SyncId == incident.Id);
		}

		// Handle clicked row (not incident)
		if (item is SequencerRowViewModel row) {
			return GetItems().FirstOrDefault(c => c.Id == row.Data?.Clip?.Data?.CustomerClip?.Id);
		}

		return null;
	}

	/// <summary>
	/// Matches on SyncId; the CustomerClipState overload below matches the same incident Id against
	/// the TransientId's string form.
	/// </summary>
	public override IncidentViewModel GetIncidentForItem(CustomerClipRowBaseViewModel clip) {
		if (clip == null)
			return null;

		return Timeline.Incidents
			.OfType<CustomerClipIncidentViewModel>()
			.FirstOrDefault(i => i.Id == clip.SyncId);
	}

	public IncidentViewModel GetIncidentForItem(CustomerClipState clip) {
		if (clip == null)
			return null;

		return Timeline.Incidents
			.OfType<CustomerClipIncidentViewModel>()
			.FirstOrDefault(i => i.Id == clip.TransientId.ToString());
	}

	#endregion

	#region "Update a clip changed"

	/// <summary>
	/// Seeds the incident from the clip, then keeps it in step through four subscriptions held in
	/// Disposables.
	/// </summary>
	internal override CustomerClipIncidentViewModel CreateIncidentViewModel(CustomerClipRowBaseViewModel clip, RowViewModel groupRow, EventTag eventTag) {

		var incident = base.CreateIncidentViewModel(clip, groupRow, eventTag);

		incident.Duration = Convert.ToDouble(clip?.Duration ?? 0);
		incident.IsLive = clip is IStreamPlaybackLiveState { IsLive: true };
		incident.IsFlagged = clip.IsFlagged;
		incident.IsUnread = clip.HasUnreadMessages;
		incident.HasMessages = clip.HasMessages;

		// WhenAnyValue emits at once on subscribe. At that point the incident is not yet in any
		// row in Build or AddClip, so that first pass only sets IsLive and Duration.
		Disposables.Add(clip
			.WhenAnyValue(
				@_ => @_.StartTime, 
				@_ => @_.EndTime, 
				@_ => @_.TrimInTime, 
				@_ => @_.TrimOutTime)
			.Subscribe(a => {
				incident.IsLive = clip is IStreamPlaybackLiveState { IsLive: true };
				var currentDuration = incident.Duration;
				incident.Duration = Convert.ToDouble(clip.Duration ?? 0);

				var row = Timeline.Rows.OfType<SequencerRowViewModel>().FirstOrDefault(gr => gr.Incidents.Contains(incident));
				if (row == null)
					return;
				var tempDuration = row.Data.RawDuration;
				// Applies only the change instead of re-summing: a row at 30 whose incident goes
				// from 5 to 8 becomes 30 - 5 + 8 = 33.
				var currentNewDuration = tempDuration - currentDuration + incident.Duration;
				row.Data.RawDuration = currentNewDuration;

				// Only incidents after this one need shifting, so the last incident in a row skips
				// the re-layout.
				if (row.Incidents.IndexOf(incident) < row.Incidents.Count - 1) {
					row.ArrangeInLine();
				}

				// Recomputes the maximum when this row was the longest or has become longer. For
				// rows of 30 and 20 with a timeline at 30, shrinking the first to 25 gives a new
				// duration of 25.
				if (Timeline.Timing.Duration.NearEquals(tempDuration) ||
				    Timeline.Timing.Duration < currentNewDuration) {
					Timeline.Timing.Duration = Timeline.Rows.OfType<SequencerRowViewModel>().Select(gr => gr.Data.RawDuration)
						.DefaultIfEmpty(0).Max();
				}

				// Passing false leaves the duration just set and refreshes only TotalDuration.
				UpdateTimelineDurations(false);
			}));

		Disposables.Add(clip
			.WhenAnyValue(
				@_ => @_.IsFlagged)
			.Subscribe(a => {
				incident.IsFlagged = clip.IsFlagged;
			}));

		Disposables.Add(clip
			.WhenAnyValue(
				@_ => @_.HasUnreadMessages)
			.Subscribe(a => {
				incident.IsUnread = clip.HasUnreadMessages;
			}));
		Disposables.Add(clip
			.WhenAnyValue(
				@_ => @_.HasMessages)
			.Subscribe(a => {
				incident.HasMessages = clip.HasMessages;
			}));

		return incident;
	}

	#endregion

	#region "Move the current clip"

	/// <summary>
	/// When a row is activated, navigation stays inside that row and wraps within it; otherwise the
	/// base order applies.
	/// </summary>
	public override CustomerClipRowBaseViewModel GetAtPrevItem(CustomerClipRowBaseViewModel clip) {
		if (Timeline.ActivatedRow != null) {
			return GetAtPrevItemInRow(clip, Timeline.ActivatedRow);
		} else {
			return base.GetAtPrevItem(clip);
		}
	}

	public override CustomerClipRowBaseViewModel GetAtNextItem(CustomerClipRowBaseViewModel clip) {
		if (Timeline.ActivatedRow != null) {
			return GetAtNextItemInRow(clip, Timeline.ActivatedRow);
		} else {
			return base.GetAtNextItem(clip);
		}
	}

	/// <summary>
	/// A group clip counts as position 0 of its row. From a row's first incident, the row's
	/// playable group clip comes first. After that comes the previous row with content, wrapping to
	/// the last row, taking its last incident or, if it is empty, its playable group clip.
	/// </summary>
	protected override CustomerClipRowBaseViewModel GetAtPrevIncident(CustomerClipRowBaseViewModel clip) {
		var row = GetRowForClip(clip);
		if (row == null)
			return null;

		var rowIndex = Timeline.Rows.IndexOf(row);
		// A group clip starts at the beginning of its row
		var index = clip.IsGroup ? 0 : row.Incidents.OfType<CustomerClipIncidentViewModel>().IndexOf(i => i.Id == clip.SyncId); 

		if (index == 0) {
			if (!clip.IsGroup) {
				var groupClip = GetRowGroupClip(row);
				if (groupClip != null) return groupClip;
			}

			// The validator wraps -1 to the last row index, so stepping back from the first row
			// reaches the last.
			var possibleRow = ShiftToContentRow(rowIndex, -1, next =>
				next < 0 ? Timeline.Rows.Count() - 1 : next);
			if (rowIndex != possibleRow) {
				row = Timeline.Rows.ElementAt(possibleRow);
				if (row.Incidents.Any())
					index = row.Incidents.Count - 1;
				else {
					var groupClip = GetRowGroupClip(row);
					if (groupClip != null) return groupClip;
				}
			}
		} else {
			index -= !clip.IsGroup ? 1 : 0;
		}

		var incidentViewModel = row.Incidents.ElementAt(index);

		return GetItem(incidentViewModel);
	}

	/// <summary>
	/// A group clip gets index -1, so its successor is its row's first incident. Past the last
	/// incident, or in an empty row, the next content row is chosen (wrapping to row 0), and its
	/// playable group clip comes before its first incident.
	/// </summary>
	protected override CustomerClipRowBaseViewModel GetAtNextIncident(CustomerClipRowBaseViewModel clip) {
		var row = GetRowForClip(clip);
		if (row == null)
			return null;

		var rowIndex = Timeline.Rows.IndexOf(row);
		var index = clip.IsGroup ? -1 : row.Incidents.OfType<CustomerClipIncidentViewModel>().IndexOf(i => i.Id == clip.SyncId);

		if (!row.Incidents.Any() || index >= row.Incidents.Count - 1) {
			var possibleRow = ShiftToContentRow(rowIndex, 1, next =>
				next < Timeline.Rows.Count() ? next : 0);
			if (rowIndex != possibleRow) {
				row = Timeline.Rows.ElementAt(possibleRow);
			}

			index = -1;
			var groupClip = GetRowGroupClip(row);
			if (groupClip != null) return groupClip;
		}

		var incidentViewModel = row.Incidents.ElementAt(index + 1);

		return GetItem(incidentViewModel);
	}

	/// <summary>
	/// Uses a snapshot sorted by Index. For incidents a, b, c with a playable group G: from a the
	/// result is G, and from G it is c. Without G, a wraps to c. A clip not found in the row gives
	/// null.
	/// </summary>
	protected override CustomerClipRowBaseViewModel GetAtPrevItemInRow(CustomerClipRowBaseViewModel clip, RowViewModel row) {
		var sizedIncidents = row.Incidents.ToArraySynced().OrderBy(i => i.Index).ToArray();
		if (clip.IsGroup && sizedIncidents.Any()) {
			return GetItem(sizedIncidents.LastOrDefault());
		}

		var index = sizedIncidents.IndexOf(x => x.Id == clip.SyncId);
		if (index < 0) {
			return null;
		}

		if (index == 0) {
			var groupClip = GetRowGroupClip(row);
			if (groupClip != null) return groupClip;

			return GetItem(sizedIncidents.LastOrDefault());
		}

		return GetItem(sizedIncidents[index - 1]);
	}

	/// <summary>
	/// Mirror of the previous method: from c the result is G, and from G it is a. Without G, c
	/// wraps to a.
	/// </summary>
	protected override CustomerClipRowBaseViewModel GetAtNextItemInRow(CustomerClipRowBaseViewModel clip, RowViewModel row) {
		var sizedIncidents = row.Incidents.ToArraySynced().OrderBy(i => i.Index).ToArray();
		if (clip.IsGroup && sizedIncidents.Any()) {
			return GetItem(sizedIncidents.FirstOrDefault());
		}

		var index = sizedIncidents.IndexOf(x => x.Id == clip.SyncId);
		if (index < 0) {
			return null;
		}

		if (index == sizedIncidents.Length - 1) {
			var groupClip = GetRowGroupClip(row);
			if (groupClip != null) return groupClip;

			return GetItem(sizedIncidents.FirstOrDefault());
		}

		return GetItem(sizedIncidents[index + 1]);
	}

	#endregion

	#region "Events on clip changed"

	/// <summary>
	/// Only group clips need handling here, because they are the rows; non-group changes reach
	/// their incidents through the subscriptions.
	/// </summary>
	public override void OnClipChanged(CustomerClipRowBaseViewModel updatedItem, bool textOverlayChanged = false) {
		CustomerClipState clip = updatedItem.GetModel();

		if (clip.Data.CustomerClip.IsGroup) {
			var row = Timeline.Rows.OfType<SequencerRowViewModel>().FirstOrDefault(r => r.Data.Id == clip.TransientId);
			if (row == null) {
				Log.Warning($"Unable to find group row in the sequencer using clip id {clip.TransientId}");
				return;
			}

			row.Title = clip.Data.CustomerClip.Title;
			UpdateTimelineDurations(false);
		}
	}

	/// <summary>
	/// Expects at least one new item and uses the first one's Order to pick the start row: the last
	/// row whose group Order is below it, with the ungrouped row counting as -1. For rows
	/// [Ungrouped, G(3), H(7)] and an item at 5, the target is G.
	/// </summary>
	public override void OnClipsAdded(List<CustomerClipRowBaseViewModel> newItems, bool selectClipsRowIncidents = true) {
		var lastGroupRow = 0;
		for(var i = 0; i < Timeline.Rows.Count; i++) {
			if ((((SequencerRowViewModel)Timeline.Rows[i]).Data.Clip?.Data.CustomerClip.Order ?? -1) >= newItems[0].Order) 
				break;
			lastGroupRow = i;
		}

		// max starts at the current timing duration and is only raised by the rows finished during
		// the loop.
		var max = Timeline.Timing.Duration;
		foreach (var newItem in newItems) {
			if (newItem.GetModel().Data.CustomerClip.IsGroup) {
				lastGroupRow = AddGroupRow(lastGroupRow, newItem, ref max);
			} else {
				AddClip(lastGroupRow, newItem);
			}
		}

		// The final target row is finished here; earlier targets are finished by AddGroupRow
		// before each new group row is inserted.
		var groupRowViewModel = (SequencerRowViewModel) Timeline.Rows[lastGroupRow];
		groupRowViewModel.ArrangeInLine();
		groupRowViewModel.Data.RawDuration = groupRowViewModel.Incidents.Sum(inc => inc.Duration);
		if (groupRowViewModel.Data.RawDuration > max)
			max = groupRowViewModel.Data.RawDuration;
		if (Timeline.Timing.Duration < max)
			Timeline.Timing.Duration = max;

		// Drops the ungrouped row once no ungrouped clips remain, for example after a new first
		// group took over its incidents.
		if (!HasUngroupedClips) {
			var model = Timeline.Rows.OfType<SequencerRowViewModel>().FirstOrDefault(model => model?.Data.IsUngroupedRow ?? false);
			if(model != null)
				Timeline.Rows.Remove(model);
		}
		UpdateTimelineDurations(false);
	}

	// Group must be adjusted beforehand
	private void AddClip(int grpIndex, CustomerClipRowBaseViewModel newItem) {
		// Inserts before the first incident whose Order is not below the new one: for orders [2,
		// 4, 8] a new 5 gets addIndex 1 and is inserted at 2.
		var groupRow = (SequencerRowViewModel) Timeline.Rows[grpIndex];
		var addIndex = -1;

		for (var i = 0; i < groupRow.Incidents.Count; i++) {
			var incident = groupRow.Incidents[i];
			if (((CustomerClipIncidentViewModel) incident).Data.Data.CustomerClip.Order >= newItem.Order) 
				break;
			addIndex = i;
		}
		
		groupRow.Incidents.Insert(addIndex + 1, CreateIncidentViewModel(newItem, groupRow, null));
	}

	/// <summary>
	/// Falls back to the group row whose group clip has the same Id, so group clips resolve to
	/// their row.
	/// </summary>
	protected override TimelineItemViewModel GetCorrespondingTimelineElement(CustomerClipRowBaseViewModel clip) {
		TimelineItemViewModel element = base.GetCorrespondingTimelineElement(clip);
		if (element == null)
			element = Timeline.Rows.OfType<SequencerRowViewModel>().FirstOrDefault(x => x.Data?.Clip?.Data?.CustomerClip?.Id == clip.Id);
		return element;
	}

	/// <summary>
	/// First finishes the current row's layout and total, folding it into max, then inserts the new
	/// group row after it. An item with Order 1 or less goes at index 0. The new row is scrolled
	/// into view and its index is returned as the next target row.
	/// </summary>
	private int AddGroupRow(int grpIndex, CustomerClipRowBaseViewModel newItem, ref double max) {
		var row = (SequencerRowViewModel) Timeline.Rows[grpIndex];
		
		row.ArrangeInLine();
		row.Data.RawDuration = row.Incidents.Sum(inc => inc.Duration);
		if (row.Data.RawDuration > max)
			max = row.Data.RawDuration;

		var key = new GroupKey(newItem.GetModel());
		if(newItem.Order > 1) grpIndex++; // The new group row goes after the current row
		var groupRow = new SequencerRowViewModel(key) { Title = key.Title };

		// A group inserted at the top takes over the ungrouped row's incidents, and their GroupRow
		// is repointed to it.
		if (HasUngroupedRow && grpIndex == 0) {
			var movedIncidents = Timeline.Rows[0].Incidents.ToListSynced();
			foreach (var ci in movedIncidents.OfType<CustomerClipIncidentViewModel>())
				ci.GroupRow = groupRow;
			groupRow.Incidents.AddRange(movedIncidents);
		}

		Timeline.Rows.Insert(grpIndex, groupRow);
		Timeline.ScrollToRow(grpIndex);
		return grpIndex;
	}

	public override void OnClipsDeleted(List<CustomerClipRowBaseViewModel> deletedItems) {
		// Maps each TransientId to every row holding an incident with that id, so non-group
		// deletions can find their rows without rescanning.
		Dictionary<Guid, List<RowViewModel>> incidentsMap = new();
		Timeline.Rows.SelectMany(r => r.Incidents).OfType<CustomerClipIncidentViewModel>().ToList()
			.ForEach(c => {
			if(incidentsMap.TryGetValue(c.Data.TransientId, out var incidents))
				incidents.Add(c.GroupRow);
			else {
				incidentsMap.Add(c.Data.TransientId, new List<RowViewModel>() { c.GroupRow });
			}
		});
		
		// Items are processed from highest Order to lowest.
		var orderedItems = deletedItems.OrderByDescending(i => i.Order).ToList();
		var idx = 0;
		var rowsToUpdate = new List<SequencerRowViewModel>();
		foreach (var item in orderedItems) {
			if (item.GetModel().Data.CustomerClip.IsGroup) {
				// A group row is found by comparing the item's SyncId with the string form of its
				// key Id.
				idx = Timeline.Rows.OfType<SequencerRowViewModel>().IndexOf(r => item.SyncId == r.Data.Id.ToString());
				if (idx == -1) {// Check for desync
					Log.Warning("Unable to find group for clip " + item.GetModel().Data.CustomerClip.Id);
					continue;
				}
                
				var incidents = Timeline.Rows[idx].Incidents.OfType<CustomerClipIncidentViewModel>().ToArray();
				var prevIdx = idx - 1;
				SequencerRowViewModel prevRow = null;
				// The deleted group's incidents join the row above it. When the group was the
				// first row, a new ungrouped row takes them, but only if it has incidents or no
				// rows remain.
				if (prevIdx >= 0) {
					prevRow = (SequencerRowViewModel) Timeline.Rows[prevIdx];
					Timeline.Rows.RemoveAt(idx);
					idx = prevIdx;
				}
				else {
					Timeline.Rows.RemoveAt(idx);
					if (incidents.Any() || Timeline.Rows.Count == 0) {
						prevRow = new SequencerRowViewModel(UngroupedRow) { Title = UngroupedRow.Title };
						Timeline.Rows.Insert(0, prevRow);
						idx = 0;
					}
				}

				if (prevRow != null) {
					foreach (var ci in incidents) {
						ci.GroupRow = prevRow;
					}

					prevRow.Incidents.AddRange(incidents);
					rowsToUpdate.Add(prevRow);
				}
			} else {
				if (incidentsMap.TryGetValue(item.GetModel().TransientId, out var rows)) {
					RowViewModel trueRow = null;
					// Removes the incident from every row in the map that still holds one with
					// this TransientId, and marks each such row for an update.
					foreach (var row in rows) { // Only a incident with the same transient id should be
						var incCip = row.Incidents.OfType<CustomerClipIncidentViewModel>().FirstOrDefault(c => c.Data.TransientId == item.GetModel().TransientId);
						if (incCip != null) {
							trueRow = row;
							row.Incidents.Remove(incCip);
							rowsToUpdate.Add((SequencerRowViewModel)row);
						}
					}

					if (trueRow != null) {
						// Assumes the ungrouped row sits at index 0, and removes it once emptied
						// as long as another row remains.
						if(trueRow.Incidents.Count == 0 && ((SequencerRowViewModel)trueRow).Data.IsUngroupedRow && Timeline.Rows.Count > 1) // Remove Empty
							Timeline.Rows.RemoveAt(0);
					}
				}
			}
		}

		// Touched rows are laid out and re-summed once at the end, then the full timeline
		// durations follow.
		foreach (var row in rowsToUpdate) {
			row.ArrangeInLine();
			row.Data.RawDuration = row.Incidents.Sum(inc => inc.Duration);
		}

		UpdateTimelineDurations();
	}

	/// <summary>
	/// Group rows are moved first: each one goes to its position in the ordered group list, shifted
	/// by one when the ungrouped row exists. The ungrouped row is inserted beforehand when
	/// ungrouped clips now exist.
	/// </summary>
	public override void OnClipReordered(IDictionary<string, uint> order) {
		var showUngroupedClips = HasUngroupedRow;
		if(!HasUngroupedRow && HasUngroupedClips) {
			showUngroupedClips = true;
			Timeline.Rows.Insert(0, new SequencerRowViewModel(UngroupedRow) { Title = UngroupedRow.Title });
		}
		
		var groups = GetItems(SortMode.Order)
			.Where(c => c.IsGroup)
			.Select(g => g.GetModel())
			.ToList();

		var rows = Timeline.Rows.OfType<SequencerRowViewModel>()
			.Where(r => r.Data.Clip != null)
			.ToList();

		foreach (var row in rows) {
			var fromIndex = Timeline.Rows.IndexOf(row);
			var toIndex = groups.IndexOf(row.Data.Clip) + (showUngroupedClips ? 1 : 0);

			if (fromIndex != toIndex) {
				Timeline.Rows.Move(fromIndex, toIndex);
			}
		}

		var possibleRows = Timeline.Rows.OfType<SequencerRowViewModel>()
			.Where(r => r.Data.Clip != null)
			.OrderBy(r => r.Data.Order).ToList();

		var updateRows = new List<SequencerRowViewModel>();
		// Each non-group clip belongs to the last group with a lower Order, or to the first row
		// when no group precedes it. Clips without an incident are skipped.
		foreach (var clip in GetItems(SortMode.Order).Where(c => !c.IsGroup).Select(g => g.GetModel()).ToList()) {
			
			// Find group
			var possibleGroupRow = possibleRows.LastOrDefault(r => 
					           r.Data.Order < clip.Data.CustomerClip.Order) 
			                       ?? Timeline.Rows.OfType<SequencerRowViewModel>().First();
			
			var incident = GetIncidentForItem(clip);
			var rawCurrentRow = Timeline.Rows.OfType<SequencerRowViewModel>().FirstOrDefault(r => r.Incidents.Contains(incident));
			if (rawCurrentRow != null) {
				if (rawCurrentRow != possibleGroupRow) {
					// For a group at Order 4 and a clip at 7, the index is 7 - 5 = 2, capped at
					// the row's count. The ungrouped row has a null Order, which makes the offset
					// 1.
					var newIndex = clip.Data.CustomerClip.Order - (possibleGroupRow.Data.Order + 1 ?? 1);
                    rawCurrentRow.Incidents.Remove(incident);
					possibleGroupRow.Incidents.Insert(Math.Min(newIndex, possibleGroupRow.Incidents.Count), incident);
					var cipIncident = incident as CustomerClipIncidentViewModel;
					if(cipIncident != null) cipIncident.GroupRow = possibleGroupRow;
					updateRows.AddRange(new[] { rawCurrentRow, possibleGroupRow });
				}
				else // All incidents are inside the same group so, reorder incidents
				{
					var currentIndex = rawCurrentRow.Incidents.IndexOf(incident);
					// Within the same row, a group at Order 4 and a clip at 7 give 3, capped at
					// the last index before the move.
					var orderIndex = clip.Data.CustomerClip.Order - (possibleGroupRow.Data.Order ?? 1);
					if (currentIndex != orderIndex) {
						orderIndex = Math.Min(orderIndex, rawCurrentRow.Incidents.Count - 1);
						rawCurrentRow.Incidents.Move(currentIndex, orderIndex);
						updateRows.Add(rawCurrentRow);
					}
				}
			}
		}
		 
		// Removes row 0 once the ungrouped row has no ungrouped clips left to show.
		if (HasUngroupedRow && !HasUngroupedClips)
			Timeline.Rows.RemoveAt(0);
		
		foreach (var r in updateRows.Distinct()) {
			r.ArrangeInLine();
			r.Data.RawDuration = r.Incidents.Sum(inc => inc.Duration);
		}

		UpdateTimelineDurations();
	}

	#endregion

	#region "Update Timeline"

	/// <summary>
	/// Duration is the longest row total, or 0 with no rows: rows of 30 and 45 give 45.
	/// TotalDuration always sums every clip's duration, whatever the rows or filter hold.
	/// </summary>
	private void UpdateTimelineDurations(bool updateMaxRowDuration = true) {
		if(updateMaxRowDuration) {
			Timeline.Timing.Duration = Timeline.Rows.OfType<SequencerRowViewModel>().Select(gr => gr.Data.RawDuration)
				.DefaultIfEmpty(0).Max();
		}

		Timeline.Timing.TotalDuration = AllClips.Sum(x => (double)(x.Duration ?? 0UL));
	}

	/// <summary>
	/// Steps by offset at most once per row, wrapping through validate, and stops at a row with
	/// incidents or a playable group slide. It returns rowIndex unchanged when no row has incidents
	/// at all.
	/// </summary>
	private int ShiftToContentRow(int rowIndex, int offset, Func<int, int> validate) {
		if (Timeline.Rows.Where(r => r.Incidents.Any()).Count() == 0) // If doesn't  contain items we care
			return rowIndex;

		for (int i = 0; i < Timeline.Rows.Count(); i++) {
			rowIndex += offset;
			rowIndex = validate.Invoke(rowIndex);

			var row = Timeline.Rows.ElementAt(rowIndex) as SequencerRowViewModel;
			if (row.Incidents.Any() || row.Data.Clip?.CanPlayGroupSlide() == true)
				break;
		}

		return rowIndex;
	}

	/// <summary>
	/// Only selected rows with a group clip count, so a selected ungrouped row adds nothing.
	/// </summary>
	private IEnumerable<string> GetSelectedRowsIds() =>
		Timeline.Rows.Where(row => row.IsSelected).Cast<SequencerRowViewModel>().Where(row => row?.Data.Clip != null).Select(row => row.Data.Clip.TransientId.ToString());

	#endregion

	/// <summary>
	/// Matches the row whose own group clip is this clip, or the row holding the clip's incident.
	/// </summary>
	public RowViewModel GetRowForClip(CustomerClipRowBaseViewModel clip) {
		return Timeline.Rows.OfType<SequencerRowViewModel>()
			.FirstOrDefault(r => r.Data.Clip?.TransientId == clip.GetModel().TransientId
			                     || r.Incidents.OfType<CustomerClipIncidentViewModel>().Any(i => i.Id == clip.SyncId));
	}

	/// <summary>
	/// Generally the double click clip, if the clip is EditGroup it must propagate this to main
	/// </summary>
	internal CustomerClipRowBaseViewModel GetPlayableGroupClip(RowViewModel row) {
		// Non-sequencer rows and the ungrouped row give null.
		if (row is not SequencerRowViewModel seqRow || seqRow.Data.IsUngroupedRow)
			return null;

		return GetRowGroupClip(seqRow);
	}

	/// <summary>
	/// Verify the group slide needs to be played
	/// </summary>
	private CustomerClipRowBaseViewModel GetRowGroupClip(RowViewModel row) {
		// Finds the item whose SyncId equals the row key's Id, and returns it only when its model
		// can play a group slide.
		var clip = GetItems().FirstOrDefault(c => c.SyncId == (row as SequencerRowViewModel).Data.Id.ToString());
		if (clip == null || !clip.GetModel().CanPlayGroupSlide())
			return null;
		return clip;
	}


	private void FlagRowsWhenBuilding() {
		// The colours come from the edit model and are applied to the rows just built.
		var flaggedRows = _edit.GetSequencerFlaggedRowColors();
		Timeline.FlagRows(flaggedRows);
	}
}
