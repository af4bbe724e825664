/*
 * Keeps a Custom Edit timeline in step with its clip list by holding one dedicated clips row at
 * the top of the rows, with one incident per visible clip, ordered by the clip's Order and laid
 * out in line. The positions and durations found there are copied onto the incidents with the same
 * Id in every other row, and the timeline's durations are recomputed from them. Every clip event
 * (added, changed, deleted, reordered, tags changed) and every arrange ends in
 * SyncClipsRowAndArrangeAligned. Playback navigation walks the clips row in position order and
 * wraps around. The clip subscriptions made for incidents live in one CompositeDisposable that is
 * replaced on each populate.
 */
using System.Collections.Immutable;
using System.Reactive.Linq;
using DynamicData;
using ReactiveUI;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Panels.Timeline;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline;
using LanvaLix.Tagging;
using System.Reactive.Disposables;
using Pelberia.Editor.Infrastructure;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// Timeline bridge for Custom Edit timelines.
/// </summary>
/// <remarks>
/// Similar to ClipsTimelineBridge, but uses a dedicated <see cref="CustomEditClipsRowViewModel"/>
/// that does NOT filter EndTime=0 clips since Custom Edit may have placeholder clips with live updates.
/// </remarks>
public sealed class CustomEditTimelineBridge(
    CustomerEditState editState,
    ITagHierarchyRepository tagHierarchyRepository,
    IDataProvider dataProvider,
    IDataAggregator dataAggregator,
    ITagsInfoProvider tagsInfoProvider) :
    SourceEditTimelineBridgeBase(editState, tagHierarchyRepository, dataProvider, dataAggregator, tagsInfoProvider),
    ITimelineBridgeWithPerspectives
{
    /// <summary>
    /// SyncIds of the non-structural clips in Order, captured when an add holds only groups or
    /// slides; the next OnClipReordered compares against it to decide whether durations must be
    /// updated, then clears it.
    /// </summary>
    private string[]? _nonStructuralOrderBeforeStructuralAdd;
    /// <summary>
    /// Nonzero while a clips-row incident is being created for a group or slide, so the rearrange
    /// fired during creation leaves the timeline durations alone; a counter rather than a flag so
    /// nested creations stay suppressed until the outermost one finishes.
    /// </summary>
    private int _suppressTimelineDurationUpdates;
    /// <summary>
    /// The clip subscriptions of the incidents made since the timeline was last populated. Each
    /// populate follows clearing every row, so it releases them along with those incidents.
    /// </summary>
    private CompositeDisposable _incidentSubscriptions = [];

    /// <summary>
    /// A drag of clips (not of a row) may only land on the clips row; every other kind of drag is
    /// judged by the base class.
    /// </summary>
    public override bool CanAcceptDrop(ClipsSelectionData<CustomerClipRowBaseViewModel> draggedData, DropData dropOverData)
    {
        return draggedData is TimelineSelectionData<CustomerClipRowBaseViewModel> { IsRow: false }
            ? IsCustomEditClipDropTarget(dropOverData)
            : base.CanAcceptDrop(draggedData, dropOverData);
    }

    /// <summary>
    /// True when the item under the pointer is a clips-row incident, or a clip whose incident sits
    /// in the clips row; a null drop yields false through the null-conditional checks.
    /// </summary>
    private bool IsCustomEditClipDropTarget(DropData dropData) =>
        dropData?.DraggedOverItem is CustomerClipIncidentViewModel { GroupRow: CustomEditClipsRowViewModel } ||
        dropData?.DraggedOverItem is CustomerClipRowBaseViewModel clip &&
        GetIncidentForItem(clip) is CustomerClipIncidentViewModel { GroupRow: CustomEditClipsRowViewModel };

    public override bool ShowGameDataInTooltip => true;

    #region ITimelineBridge implementation

    /// <summary>
    /// An incident named in the position info wins; otherwise the first incident in playback order
    /// with nonzero duration whose Position is at or before the position and whose RawLength is
    /// beyond it is used.
    /// </summary>
    public override IPlaybackContent? GetPlaybackContent(PositionInfo positionInfo)
    {
        if (GetItem(positionInfo.Incident) is { } i)
            return i;

        var i1 = GetPlaybackOrderedIncidents()
            .FirstOrDefault(i => i.Duration != 0 && i.Position <= positionInfo.Position && i.RawLength > positionInfo.Position);
        return GetItem(i1);
    }

    //Overriding these so we use the overriden GetAtNextIncident() and GetAtPrevIncident() and not the TimelineBridgeBase ones

    public override CustomerClipRowBaseViewModel? GetAtPrevItem(CustomerClipRowBaseViewModel clip)
    {
        // With an activated row, stepping stays inside that row; otherwise it runs over the whole
        // playback order.
        if (Timeline.ActivatedRow != null)
            return GetAtPrevItemInRow(clip, Timeline.ActivatedRow);

        return GetAtPrevIncident(clip);
    }

    public override CustomerClipRowBaseViewModel? GetAtNextItem(CustomerClipRowBaseViewModel clip)
    {
        if (Timeline.ActivatedRow != null)
            return GetAtNextItemInRow(clip, Timeline.ActivatedRow);

        return GetAtNextIncident(clip);
    }

    protected override CustomerClipRowBaseViewModel? GetAtPrevIncident(CustomerClipRowBaseViewModel clip) =>
        GetAdjacentPlayableItem(GetPlaybackOrderedIncidents(), clip, -1);

    protected override CustomerClipRowBaseViewModel? GetAtNextIncident(CustomerClipRowBaseViewModel clip) =>
        GetAdjacentPlayableItem(GetPlaybackOrderedIncidents(), clip, 1);

    protected override CustomerClipRowBaseViewModel? GetAtPrevItemInRow(CustomerClipRowBaseViewModel clip, RowViewModel row) =>
        GetAdjacentPlayableItem(GetRowIncidentsInPlaybackOrder(row), clip, -1);

    protected override CustomerClipRowBaseViewModel? GetAtNextItemInRow(CustomerClipRowBaseViewModel clip, RowViewModel row) =>
        GetAdjacentPlayableItem(GetRowIncidentsInPlaybackOrder(row), clip, 1);

    /// <summary>
    /// Uses the clips row's incidents when that row exists, else every timeline incident; ties on
    /// Position put the shorter incident first, so zero-length placeholders come before real clips.
    /// </summary>
    private CustomerClipIncidentViewModel[] GetPlaybackOrderedIncidents() =>
        ((Timeline.Rows.OfType<CustomEditClipsRowViewModel>().FirstOrDefault() is { } clips
                ? clips.Incidents.OfType<CustomerClipIncidentViewModel>()
                : Timeline.Incidents.OfType<CustomerClipIncidentViewModel>())
            .OrderBy(i => i.Position).ThenBy(i => i.Duration)).ToArray();

    private static CustomerClipIncidentViewModel[] GetRowIncidentsInPlaybackOrder(RowViewModel row) =>
        row.Incidents.OfType<CustomerClipIncidentViewModel>().OrderBy(i => i.Position).ThenBy(i => i.Duration).ToArray();

    /// <summary>
    /// Finds the clip by SyncId, then steps by offset with wrap-around until it meets a clip that
    /// exists and has nonzero duration. Example with 4 incidents, current 0, offset -1: step 1
    /// gives (0 - 1 + 4) % 4 = 3, the last one. At most Length - 1 steps are tried, so the clip
    /// itself is never returned, and a list of one gives null.
    /// </summary>
    private static CustomerClipRowBaseViewModel? GetAdjacentPlayableItem(
        CustomerClipIncidentViewModel[] incidents, CustomerClipRowBaseViewModel clip, int offset)
    {
        // Skip incidents whose Clip no longer exists (model-drift desync).
        var current = incidents.IndexOf(x => x.Id == clip.SyncId);
        if (current < 0)
            return null;
        // Adding Length keeps the index non-negative because offset * step never goes below
        // -(Length - 1).
        for (var step = 1; step < incidents.Length; step++)
        {
            var candidate = incidents[(current + offset * step + incidents.Length) % incidents.Length].Clip;
            if (candidate != null && candidate.Duration != 0)
                return candidate;
        }

        return null;
    }

    #endregion

    #region ITimelineBridgeWithPerspectives implementation

    /// <summary>
    /// A null result from the base becomes an empty sequence so callers can enumerate it directly.
    /// </summary>
    public override IEnumerable<IExportContent> GetExportContent(bool selectedOnly = false, bool fullMedia = false) =>
        base.GetExportContent(selectedOnly, fullMedia) ?? Enumerable.Empty<IExportContent>();

    /// <summary>
    /// Runs on ArrangeScheduler while the timeline shows loading, with row notifications held until
    /// the whole rebuild or resync is done.
    /// </summary>
    protected override async Task DoArrange(CancellationToken cancellation = default, bool rebuild = true) =>
        await Timeline.LoadingWhileAsync(() =>
            Task.Factory.StartNew(() =>
            {
                using (Timeline.Rows.SuspendNotifications())
                {
                    if (rebuild)
                    {
                        // A rebuild starts from no rows and restores no selection, because the
                        // empty id set is passed to PopulateTimeline.
                        Timeline.Rows.Clear();
                        PopulateTimeline(ImmutableHashSet<string>.Empty);
                    }
                    else
                    {
                        SyncClipsRowAndArrangeAligned();
                    }
                }
            }, CancellationToken.None, TaskCreationOptions.PreferFairness, ArrangeScheduler));

    /// <summary>
    /// Must run after the rows are cleared, since it ends every subscription made for the incidents
    /// of the old rows.
    /// </summary>
    protected override void PopulateTimeline(ImmutableHashSet<string> selectedIncidentIds)
    {
        // Every row was cleared first, so the clip subscriptions of their incidents go with them.
        Disposables.Remove(_incidentSubscriptions);
        _incidentSubscriptions.Dispose();
        // The new set is also tied to Disposables, so disposing the bridge ends the current
        // subscriptions too.
        _incidentSubscriptions = new CompositeDisposable().DisposeWith(Disposables);
        // One snapshot feeds both the hierarchy rows and the clips row, so both see the same clip
        // set.
        var clips = Clips.ToArray();
        // The returned sequence is discarded; ToArray only makes it be enumerated. These rows have
        // to exist before the clips row is synced, because a filtered sync keeps only the clips
        // present in other rows.
        HierarchyAssistant?.AddHierarchyRows(clips, AppliedFilters).ToArray();
        SyncClipsRowAndArrangeAligned(clips);
        HideAndFlagRowsWhenPopulatingTimeline();
        RestoreIncidentSelection(selectedIncidentIds);
        UpdateTeamRowColorsAsync();
    }

    /// <summary>
    /// Like DoArrange, the work runs on ArrangeScheduler behind the loading state.
    /// </summary>
    public override void RefreshTimeline()
    {
        // Async filter: capture the game's FilterVersion now. If it has advanced by the time
        // the Task runs, a newer filter has already started — take the cheap path there too.
        var filterVersion = FilterVersion;
        var refresh = Timeline.LoadingWhileAsync(() =>
            Task.Factory.StartNew(() =>
            {
                // A newer filter started after this call, so this refresh is skipped.
                if (IsSupersededByFilter(filterVersion))
                    return;

                using (Timeline.Rows.SuspendNotifications())
                {
                    base.RefreshTimeline();   // MUST be a non-virtual call
                }
            }, CancellationToken.None, TaskCreationOptions.PreferFairness, ArrangeScheduler));

        // The task is tracked until it finishes, whatever its outcome, since ContinueWith here
        // runs on any completion.
        _inProgressWork.Add(refresh);
        refresh.ContinueWith(_ => _inProgressWork.Remove(refresh));
    }

    /// <summary>
    /// Adds hierarchy rows for the new clips, resyncs the clips row, scrolls to the affected rows
    /// and selects the new incidents.
    /// </summary>
    public override void OnClipsAdded(List<CustomerClipRowBaseViewModel> newItems, bool selectClipsRowIncidents = true)
    {
        var clips = newItems.ToList();
        if (clips.Count == 0)
            return;

        // For an add made only of groups and slides, the current order of the other clips is kept
        // so the following reorder can tell whether anything really moved.
        var structuralClips = clips.All(IsStructuralTimelineItem);
        _nonStructuralOrderBeforeStructuralAdd = structuralClips
            ? GetNonStructuralClipOrder().ToArray()
            : null;

        var addedClipRowIncidents = structuralClips
            ? Array.Empty<CustomerClipIncidentViewModel>()
            : HierarchyAssistant.AddHierarchyRows(clips, AppliedFilters).ToArray();

        // Durations are left alone when every added clip has no positive duration, as with
        // placeholder clips.
        SyncClipsRowAndArrangeAligned(updateTimelineDurations: ShouldUpdateTimelineDurationsOnAdd(clips));
        base.OnClipsAdded(clips, selectClipsRowIncidents);
        // Only hierarchy-row incidents decide where to scroll; clips-row incidents do not.
        Timeline.ScrollToRows([.. addedClipRowIncidents.Select(i => i.GroupRow).Distinct()]);

        // When clips-row selection is requested, the clips-row incidents of the added clips are
        // selected along with the new hierarchy incidents.
        var clipsRowIncidents = selectClipsRowIncidents
            ? GetClipsRowIncidents(clips).Concat(addedClipRowIncidents)
            : addedClipRowIncidents;
        SetSelectedIncidents(clipsRowIncidents);
    }

    /// <summary>
    /// A group or slide change, unless only its text overlay changed, needs the full asynchronous
    /// refresh; any other change only needs the clips row resynced.
    /// </summary>
    public override void OnClipChanged(CustomerClipRowBaseViewModel updatedItem, bool textOverlayChanged = false)
    {
        if (IsStructuralTimelineItem(updatedItem) && !textOverlayChanged)
        {
            RefreshTimeline();
            return;
        }

        SyncClipsRowAndArrangeAligned();
    }

    public override void OnEventTagsChanged(EventTagOperation tagOp)
    {
        base.OnEventTagsChanged(tagOp);
        SyncClipsRowAndArrangeAligned();
    }

    public override void OnClipsDeleted(List<CustomerClipRowBaseViewModel> deletedItems)
    {
        base.OnClipsDeleted(deletedItems);
        SyncClipsRowAndArrangeAligned();
    }

    /// <summary>
    /// Durations are updated unless the reorder follows a group-or-slide add and the other clips
    /// kept their order. Example: snapshot [a, b, c] and order still [a, b, c] means no update; [a,
    /// c, b] means update. The snapshot is cleared so the next reorder always updates.
    /// </summary>
    public override void OnClipReordered(IDictionary<string, uint> order)
    {
        base.OnClipReordered(order);

        var updateTimelineDurations = _nonStructuralOrderBeforeStructuralAdd == null ||
                                      !GetNonStructuralClipOrder().SequenceEqual(_nonStructuralOrderBeforeStructuralAdd);

        SyncClipsRowAndArrangeAligned(updateTimelineDurations: updateTimelineDurations);
        _nonStructuralOrderBeforeStructuralAdd = null;
    }

    /// <summary>
    /// The cast expects the base to return a SourceEditTimelineSelection; a clip selected both in
    /// the clips row and in a misc row appears once thanks to Distinct.
    /// </summary>
    public override IExtendedTimelineSelection GetExtendedSelection()
    {
        var selection = (SourceEditTimelineSelection)base.GetExtendedSelection();

        var clipsRowClips = Timeline.SelectedIncidents.OfType<CustomerClipIncidentViewModel>()
            .Where(i => i.GroupRow is CustomEditClipsRowViewModel)
            .Select(i => i.Clip)
            .Distinct()
            .ToArray();

        selection.MiscRowClips = selection.MiscRowClips.Concat(clipsRowClips).Distinct().ToArray();
        return selection;
    }

    #endregion

    /// <summary>
    /// The clips-row incident is preferred, so the clips row is the element matched to a clip
    /// whenever it holds one.
    /// </summary>
    protected override TimelineItemViewModel GetCorrespondingTimelineElement(CustomerClipRowBaseViewModel clip) =>
        GetClipsRowIncident(clip) ?? base.GetCorrespondingTimelineElement(clip);

    /// <summary>
    /// Position starts at 0 and is set later by the arrange; Duration comes from the clip, null
    /// counting as 0.
    /// </summary>
    internal override CustomerClipIncidentViewModel CreateIncidentViewModel(
        CustomerClipRowBaseViewModel clip, RowViewModel groupRow, EventTag? sourceTag)
    {
        // CreateIncidentViewModel will run synchronously, although nested tasks from the MediaPresenter are not anticipated (after debugging)
        var incident = new TimelineClipIncidentViewModel(Timeline, clip, groupRow, GetToolTipData, sourceTag)
        {
            IsEnabled = (clip.SportsData as IEnabledSportsContent)?.IsEnabled ?? true,
            Duration = Convert.ToDouble(clip.Duration ?? 0),
            Position = 0,
            IsLive = clip is IStreamPlaybackLiveState { IsLive: true },
            IsFlagged = clip.IsFlagged,
            IsUnread = clip.HasUnreadMessages,
            HasMessages = clip.HasMessages
        };

        // Update incident siblings when entering custom edit to present clips row differently
        UpdateIncidentSiblings(clip, incident);

        // While the clip is live its duration keeps changing, so only the live flag is updated;
        // once it stops being live, the duration is taken and the row rearranged.
        clip.PropertyChangedNotificationStream().Where(p => p is nameof(CustomerClipRowBaseViewModel.EndTime) or nameof(IStreamPlaybackLiveState.IsLive))
            .Subscribe(_ =>
            {
                incident.IsLive = clip is IStreamPlaybackLiveState { IsLive: true };
                if (!incident.IsLive)
                {
                    UpdateIncidentDurationAndRearrange(clip);
                }
            })
            .DisposeWith(_incidentSubscriptions);

        // WhenAnyValue emits the current values on subscribe, so this rearranges once during
        // creation as well; that is the reason for the suppression counter around structural
        // creations.
        clip.WhenAnyValue(_ => _.StartTime, _ => _.TrimInTime, _ => _.TrimOutTime)
            .Subscribe(_ =>
            {
                UpdateIncidentDurationAndRearrange(clip);
            })
            .DisposeWith(_incidentSubscriptions);

        clip.WhenAnyValue(_ => _.IsFlagged)
            .Subscribe(_ => incident.IsFlagged = clip.IsFlagged)
            .DisposeWith(_incidentSubscriptions);

        clip.WhenAnyValue(_ => _.HasUnreadMessages)
            .Subscribe(_ => incident.IsUnread = clip.HasUnreadMessages)
            .DisposeWith(_incidentSubscriptions);

        clip.WhenAnyValue(_ => _.HasMessages)
            .Subscribe(_ => incident.HasMessages = clip.HasMessages)
            .DisposeWith(_incidentSubscriptions);

        return incident;
    }

    /// <summary>
    /// Sets the new duration on every incident of the clip in every row, then rearranges; the
    /// timeline durations are skipped while a structural incident is being created.
    /// </summary>
    private void UpdateIncidentDurationAndRearrange(CustomerClipRowBaseViewModel clip)
    {
        foreach (var incident in Timeline.Incidents.OfType<CustomerClipIncidentViewModel>().Where(i => i.Id == clip.SyncId))
            incident.Duration = Convert.ToDouble(clip.Duration ?? 0);

        ArrangeAlignedIncidents(updateTimelineDurations: _suppressTimelineDurationUpdates == 0);
    }

    private void SyncClipsRowAndArrangeAligned(IEnumerable<CustomerClipRowBaseViewModel>? allClips = null, bool updateTimelineDurations = true)
    {
        // There is nothing to sync before a timeline is attached.
        if (Timeline == null)
            return;

        SyncClipsRow(allClips ?? Clips);
        ArrangeAlignedIncidents(updateTimelineDurations);
    }

    /// <summary>
    /// Drops the clips-row incidents of clips that are no longer visible, removes duplicates, adds
    /// incidents for visible clips that lack one, then sorts by Order.
    /// </summary>
    private void SyncClipsRow(IEnumerable<CustomerClipRowBaseViewModel> allClips)
    {
        var clipsRow = GetOrCreateClipsRowAtTop();
        var visibleClips = GetOrderedVisibleClips(allClips).ToArray();
        var visibleIds = visibleClips.Select(c => c.SyncId).ToHashSet();

        foreach (var incident in clipsRow.Incidents.OfType<CustomerClipIncidentViewModel>().Where(i => !visibleIds.Contains(i.Id)).ToArray())
            clipsRow.Incidents.Remove(incident);

        RemoveDuplicateClipRowIncidents(clipsRow);

        var existingIds = clipsRow.Incidents.OfType<CustomerClipIncidentViewModel>().Select(i => i.Id).ToHashSet();
        foreach (var clip in visibleClips.Where(c => !existingIds.Contains(c.SyncId)))
            clipsRow.Incidents.Add(CreateClipsRowIncidentViewModel(clip, clipsRow));

        SortIncidentsByOrder(clipsRow);
    }

    private CustomEditClipsRowViewModel GetOrCreateClipsRowAtTop()
    {
        // Clips row must be first so that TeamRow/EventRow visibility toggles don't move it
        var row = Timeline.Rows.OfType<CustomEditClipsRowViewModel>().FirstOrDefault();
        if (row == null)
        {
            row = new CustomEditClipsRowViewModel();
            // Inserted or moved to index 0 so the clips row is always the first row after a sync.
            Timeline.Rows.Insert(0, row);
        }
        else
        {
            var rowIndex = Timeline.Rows.IndexOf(row);
            if (rowIndex > 0)
                Timeline.Rows.Move(rowIndex, 0);
        }

        return row;
    }

    /// <summary>
    /// Creation is wrapped in the suppression counter only for groups and slides; try/finally makes
    /// sure the counter is restored if creation throws.
    /// </summary>
    private CustomerClipIncidentViewModel CreateClipsRowIncidentViewModel(
        CustomerClipRowBaseViewModel clip,
        RowViewModel clipsRow)
    {
        if (!IsStructuralTimelineItem(clip))
            return CreateIncidentViewModel(clip, clipsRow, null);

        _suppressTimelineDurationUpdates++;
        try
        {
            return CreateIncidentViewModel(clip, clipsRow, null);
        }
        finally
        {
            _suppressTimelineDurationUpdates--;
        }
    }

    /// <summary>
    /// Unfiltered, every clip is shown; filtered, a clip is shown only if some other row holds an
    /// incident with its SyncId, so those rows must already reflect the filter.
    /// </summary>
    private IEnumerable<CustomerClipRowBaseViewModel> GetOrderedVisibleClips(IEnumerable<CustomerClipRowBaseViewModel> allClips)
    {
        if (!AppliedFilters.IsFiltered)
            return allClips.OrderBy(c => c.Order);

        var visibleIds = Timeline.Rows.Where(r => r is not CustomEditClipsRowViewModel)
            .SelectMany(r => r.Incidents.OfType<CustomerClipIncidentViewModel>())
            .Select(i => i.Id).ToHashSet();
        return allClips.Where(c => visibleIds.Contains(c.SyncId)).OrderBy(c => c.Order);
    }

    /// <summary>
    /// Arranges incidents in the CustomEditClipsRowViewModel sequentially based on their Order property,
    /// then syncs the aligned positions and durations back into the original team rows.
    /// </summary>
    private void ArrangeAlignedIncidents(bool updateTimelineDurations = true)
    {
        // Without a clips row, the durations are still updated, whatever the flag says.
        var clipsRow = Timeline.Rows.OfType<CustomEditClipsRowViewModel>().FirstOrDefault();
        if (clipsRow == null)
        {
            UpdateTimelineDurations();  // Fallback: update durations even if no clip row
            return;
        }

        SortIncidentsByOrder(clipsRow);
        RemoveDuplicateClipRowIncidents(clipsRow);
        // Duplicates are removed before the in-line layout so that each clip takes up one slot.
        clipsRow.ArrangeInLine();

        // After the duplicate removal each group holds one incident; First is taken regardless.
        var positionLookup = clipsRow.Incidents.OfType<CustomerClipIncidentViewModel>()
            .GroupBy(i => i.Id)
            .ToDictionary(g => g.Key, g => (g.First().Position, g.First().Duration));

        // Example: a clips-row incident at 12 with duration 4 gives every matching incident in
        // other rows Position 12 and Duration 4.
        foreach (var row in Timeline.Rows.Where(r => r is not CustomEditClipsRowViewModel))
        {
            var rowChanged = false;
            foreach (var incident in row.Incidents.OfType<CustomerClipIncidentViewModel>())
            {
                if (!positionLookup.TryGetValue(incident.Id, out var scalars))
                    continue;

                // Only a position change counts; a duration-only change updates values without
                // notifying the row.
                rowChanged |= Math.Abs(incident.Position - scalars.Position) > double.Epsilon;
                incident.Position = scalars.Position;
                incident.Duration = scalars.Duration;
            }

            if (rowChanged)
                row.NotifyIncidentsArranged();
        }

        // Rebuilt once after all rows have been updated, not per row.
        Timeline.RebuildIncidentsIndex();
        if (updateTimelineDurations)
            UpdateTimelineDurations();
    }

    /// <summary>
    /// Clips with no reachable Order sort as 0, so they come first; OrderBy is stable, so equal
    /// orders keep their current sequence. The list is only reloaded when the order differs.
    /// </summary>
    private static void SortIncidentsByOrder(RowViewModel row)
    {
        var sorted = row.Incidents.OfType<CustomerClipIncidentViewModel>()
            .OrderBy(i => i.Data?.Data?.CustomerClip?.Order ?? 0)
            .ToList();
        if (row.Incidents.SequenceEqual(sorted))
            return;
        row.Incidents.Load(sorted);
    }

    /// <summary>
    /// Keeps the first incident for each Id and removes the rest.
    /// </summary>
    private static void RemoveDuplicateClipRowIncidents(RowViewModel row)
    {
        var duplicates = row.Incidents.OfType<CustomerClipIncidentViewModel>()
            .GroupBy(i => i.Id)
            .SelectMany(g => g.Skip(1))
            .ToArray();
        foreach (var duplicate in duplicates)
            row.Incidents.Remove(duplicate);
    }

    /// <summary>
    /// A null clip is not structural.
    /// </summary>
    private static bool IsStructuralTimelineItem(CustomerClipRowBaseViewModel? clip) =>
        clip?.IsGroup == true || clip?.IsSlide == true;

    private static bool ShouldUpdateTimelineDurationsOnAdd(IEnumerable<CustomerClipRowBaseViewModel> clips) =>
        clips.Any(clip => clip != null && (clip.Duration ?? 0ul) > 0);

    /// <summary>
    /// Returns an empty array when no clips row exists.
    /// </summary>
    private CustomerClipIncidentViewModel[] GetClipsRowIncidents(IEnumerable<CustomerClipRowBaseViewModel> clips)
    {
        var clipIds = clips.Select(c => c.SyncId).ToHashSet();
        var clipsRow = Timeline.Rows.OfType<CustomEditClipsRowViewModel>().FirstOrDefault();
        return clipsRow?.Incidents.OfType<CustomerClipIncidentViewModel>().Where(i => clipIds.Contains(i.Id)).ToArray() ?? [];
    }

    /// <summary>
    /// Gets the CustomerClipIncidentViewModel in the CustomEditClipsRowViewModel for a given clip
    /// </summary>
    private CustomerClipIncidentViewModel? GetClipsRowIncident(CustomerClipRowBaseViewModel clip)
    {
        var clipsRow = Timeline.Rows.OfType<CustomEditClipsRowViewModel>().FirstOrDefault();
        return clipsRow?.Incidents.OfType<CustomerClipIncidentViewModel>()
            .FirstOrDefault(i => i.Id == clip.SyncId);
    }

    /// <summary>
    /// Lazily evaluated, so each enumeration reads the current Clips and Order values.
    /// </summary>
    private IEnumerable<string> GetNonStructuralClipOrder() =>
        Clips
            .Where(c => !IsStructuralTimelineItem(c))
            .OrderBy(c => c.Order)
            .Select(c => c.SyncId);

    /// <summary>
    /// Updates the timeline duration based on the total duration of clips in the CustomEditClipsRowViewModel.
    /// </summary>
    private void UpdateTimelineDurations()
    {
        // The timeline duration is the sum of the clips-row incident durations, e.g. 5 + 3 = 8;
        // with no clips row or an empty one it is 0.
        var clipsRow = Timeline.Rows.OfType<CustomEditClipsRowViewModel>().FirstOrDefault();
        if (clipsRow?.Incidents.Count > 0)
        {
            // Aggregate incident durations directly from the CustomEditClipsRowViewModel
            Timeline.Timing.Duration = clipsRow.Incidents.Sum(i => i.Duration);
        }
        else
        {
            // Fallback if no CustomEditClipsRowViewModel exists
            Timeline.Timing.Duration = 0;
        }

        // TotalDuration counts every clip in AllClips, including the ones the clips row hides,
        // with null durations counted as 0.
        Timeline.Timing.TotalDuration = AllClips.Sum(x => (double)(x.Duration ?? 0));
    }
}
