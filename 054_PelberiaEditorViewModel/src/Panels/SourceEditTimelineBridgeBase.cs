namespace Pelberia.Editor.ViewModel.Panels;

using System.Collections.Immutable;
using Serilog;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using Pelberia.Editor.Data.Model;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels.Timeline;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Timeline;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using Pelberia.Editor.ViewModel.Model;
using TagHierarchy = Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy.TagHierarchy;
using ILogger = Serilog.ILogger;

public abstract class SourceEditTimelineBridgeBase : BridgeWithClips<TimelineViewModel>, IRefreshableTimelineContentBridge
{
    private readonly Dictionary<CustomerClipRowBaseViewModel, List<TimelineClipIncidentViewModel>> _synergyClipIncidents = new();

    /// <summary>
    /// Gets the filters that are currently applied to timeline content.
    /// </summary>
    protected AppliedTimelineFilters AppliedFilters { get; private set; } = AppliedTimelineFilters.Empty;

    private TimelineSourceEditPerspectiveBase? _selectedRowPerspective;
    private int _filterVersion;

    /// <summary>
    /// Protected methods shall only be called when a row perspective is selected.
    /// </summary>
    public TimelineSourceEditPerspectiveBase? SelectedRowPerspective
    {
        get => _selectedRowPerspective;
        set
        {
            // Perspectives are compared by title only, so a new instance with the same title is
            // ignored, and null to null is a no-op too.
            if (_selectedRowPerspective?.Title == value?.Title) return;
            var oldValue = _selectedRowPerspective;
            _selectedRowPerspective = value;
            // The handler dereferences the new perspective, so it is only called for a non-null value.
            if (value is not null) OnSelectedRowPerspectiveChanged(oldValue, value);
        }
    }

    private ILogger? _logger;

    /// <summary>
    /// Volatile read, because the version is bumped with Interlocked in FilterApplied while
    /// population work may check it from another thread.
    /// </summary>
    protected int FilterVersion => Volatile.Read(ref _filterVersion);

    /// <summary>
    /// Population work captures FilterVersion when it starts and stops once a newer filter has been
    /// applied, e.g. captured 3 while the current version is 4.
    /// </summary>
    protected bool IsSupersededByFilter(int filterVersion) => filterVersion != FilterVersion;

    /// <summary>
    /// Gets or sets the application state.
    /// </summary>
    protected CustomerEditState EditState { get; set; }

    protected IDataProvider? DataProvider { get; }

    protected IDataAggregator? DataAggregator { get; }
    private ILogger Logger => _logger ??= Log.ForContext(GetType());

    /// <summary>
    /// Gets the edit
    /// </summary>
    protected CustomerEdit? Edit => EditState.Data;

    /// <summary>
    /// Gets or sets the currently selected game.
    /// </summary>
    protected GameRef? Game { get; set; }

    public override bool ShowGameDataInTooltip => false;

    internal HierarchyTimelineBridgeAssistantBase? HierarchyAssistant { get; set; }

    protected SourceEditTimelineBridgeBase(CustomerEditState editState, ITagHierarchyRepository tagHierarchyRepository, IDataProvider? dataProvider, IDataAggregator? dataAggregator, ITagsInfoProvider? tagsInfoProvider)
        : base(tagHierarchyRepository, tagsInfoProvider)
    {
        EditState = editState ?? throw new ArgumentNullException(nameof(editState));
        DataProvider = dataProvider;
        DataAggregator = dataAggregator;
    }

    public override bool CanAcceptDrop(ClipsSelectionData<CustomerClipRowBaseViewModel> draggedData, DropData dropOverData)
    {
        if (draggedData is not TimelineSelectionData<CustomerClipRowBaseViewModel> selectionData
            || dropOverData.DraggedOverItem is not RowViewModel targetRow
            || selectionData.TimelineRows.IsEmpty())
        {
            return false;
        }

        // Dropping a selection onto one of its own rows is rejected.
        if (selectionData.TimelineRows.Contains(targetRow))
        {
            return false;
        }

        // Every dragged row must pass; one disallowed row rejects the whole drop.
        return selectionData.TimelineRows.All(r => GetIsDropAllowed(r, targetRow, dropOverData));
    }

    private bool GetIsDropAllowed(RowViewModel draggedRow, RowViewModel targetRow, DropData dropOverData)
    {
        if (draggedRow is not ITimelineRowWithParent draggedRowWithParent || targetRow is not ITimelineRowWithParent targetRowWithParent)
        {
            return false;
        }

        // rows on the same level under the same parent can be reordered
        if (draggedRow.Level == targetRow.Level && ReferenceEquals(draggedRowWithParent.Parent, targetRowWithParent.Parent))
        {
            return true;
        }

        // Otherwise the only allowed move is into the dragged row's own parent, with the drop
        // position inside it.
        return ReferenceEquals(draggedRowWithParent.Parent, targetRow) && dropOverData.DropPosition == DropPosition.Inside;
    }

    public override async Task Init<T>(IEnumerable<CustomerClipRowBaseViewModel> clips, T timeline)
    {
        await base.Init(clips, timeline);

        Game = Clips
            .Where(c => c.GameRef is not null)
            .Select(c => c.GameRef).FirstOrDefault();
    }

    /// <summary>
    /// This method is the overload of <see cref="IBridge.Clear"/>, and
    /// it is called when the underlying collection of all the clips is cleared.
    /// </summary>
    public override void Clear()
    {
        base.Clear();

        if (Timeline is null) return;

        Timeline.ClearRows();
        Timeline.IntervalsLine.Clear();
        Timeline.GameClockLine.Clear();
        Timeline.ScoreLine = Enumerable.Empty<ScoreViewModel>().ToList().AsReadOnly();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Disposables.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <inheritdoc />
    public override void OnClipsAdded(List<CustomerClipRowBaseViewModel> newItems, bool selectClipsRowIncidents = true)
    {
        base.OnClipsAdded(newItems, selectClipsRowIncidents);

        UpdateTeamRowColorsAsync();
    }

    /// <summary>
    /// This method is the overload of <see cref="IBridge.OnClipsDeleted"/>, and it is called when
    /// the specified source edit clips are removed from the underlying list of clips.
    /// </summary>
    public override void OnClipsDeleted(List<CustomerClipRowBaseViewModel> deletedItems)
    {
        // short-circuit
        if (!deletedItems.Any()) return;

        // A synced copy is enumerated, because RemoveClips removes rows from Timeline.Rows while
        // iterating.
        var rows = Timeline.Rows.ToListSynced();

        RemoveClips(rows, deletedItems);
    }

    /// <summary>
    /// Removes the specified deleted clips from the specified rows.
    /// Makes sure that empty rows are removed as well.
    /// </summary>
    /// <param name="rows">The rows.</param>
    /// <param name="itemsToRemove">The items to remove.</param>
    private void RemoveClips(IList<RowViewModel> rows, IEnumerable<CustomerClipRowBaseViewModel> itemsToRemove)
    {
        if (rows.Count == 0) return;

        foreach (var deletedClip in itemsToRemove)
            foreach (var row in rows)
            {
                // find incident belonging to the deleted clip
                var incident = row.Incidents.OfType<CustomerClipIncidentViewModel>()
                    .FirstOrDefault(i => i.Data.Data.CustomerClip.Id == deletedClip.Id);
                if (incident is not null)
                {
                    row.Incidents.Remove(incident);
                    HierarchyAssistant?.OnIncidentRemoved(incident, deletedClip);
                }
            }

        // remove empty rows
        foreach (var row in rows.Where(row => !row.Incidents.Any()))
            Timeline.Rows.Remove(row);
    }

    public override CustomerClipRowBaseViewModel GetItem(TimelineItemViewModel incident)
        => (incident as CustomerClipIncidentViewModel)?.Clip;

    public override IncidentViewModel GetIncidentForItem(CustomerClipRowBaseViewModel clip)
    {
        var incidentInActiveRow = Timeline.ActivatedRow?.Incidents.OfType<CustomerClipIncidentViewModel>()
            .FirstOrDefault(i => i.Id == clip.SyncId);
        if (incidentInActiveRow is not null)
        {
            return incidentInActiveRow;
        }

        var incidentsGroup = Timeline.Incidents.OfType<CustomerClipIncidentViewModel>()
            .Where(i => i.Id == clip.SyncId);

        // Preference order for a clip shown in several rows: activated incident, then selected,
        // then any.
        return incidentsGroup.FirstOrDefault(i => i.IsActivated) ??
               incidentsGroup.FirstOrDefault(i => i.IsSelected) ?? incidentsGroup.FirstOrDefault();
    }

    protected override CustomerClipRowBaseViewModel GetActivatedIncident()
    {
        return Timeline.ActivatedIncident is not CustomerClipIncidentViewModel incident ? null : AllClips.FirstOrDefault(c => c.SyncId == incident.Id);
    }

    /// <summary>
    /// Gets the source edit rows related to the currently selected incidents.
    /// </summary>
    /// <returns>Multiple selected clips.</returns>
    public override IEnumerable<CustomerClipRowBaseViewModel> GetSelectedItems()
    {
        // Incidents with the same id in several rows collapse to one id, so each clip is returned
        // once.
        var incidentIds = Timeline.SelectedIncidents.OfType<CustomerClipIncidentViewModel>().Select(i => i.Id).ToHashSet();

        // clips per tags: Get clips for all selected incidents
        return incidentIds.Any() 
            ? AllClips.Where(c => incidentIds.Contains(c.SyncId)).ToArray() 
            : Array.Empty<CustomerClipRowBaseViewModel>();
    }

    public override ITimelineSelection GetSelection()
    {
        var (clipPerTag, rows) = GetSelectionContents();

        return new SourceEditTimelineSelection(clipPerTag, rows, TagHierarchy);
    }

    protected (Dictionary<EventTag, List<CustomerClipRowBaseViewModel>>, IEnumerable<EventTag>) GetSelectionContents()
    {
        var clipPerTag = GetClipPerTags(Timeline.SelectedIncidents.OfType<CustomerClipIncidentViewModel>());

        // Aggregation rows are left out, and rows whose referral tags are equal count once.
        var rows = Timeline.SelectedRows.OfType<IRowViewModel>()
            .Where(r => r is not IAggregationRow)
            .Select(r => r.Referral)
            .Distinct(EventTagComparer.Instance);

        return (clipPerTag, rows);
    }

    private Dictionary<EventTag, List<CustomerClipRowBaseViewModel>> GetClipPerTags(
        IEnumerable<CustomerClipIncidentViewModel> incidents)
    {
        var clipPerTag = new Dictionary<EventTag, List<CustomerClipRowBaseViewModel>>();
        foreach (var incident in incidents)
        {
            // clips per tags: One incident can belong to multiple tags and has one clip
            var clips = new List<CustomerClipRowBaseViewModel> { GetItem(incident) };

            // Every tag of the incident maps to the same list instance, so a later AddRange on one
            // tag's list shows under all its tags. A later incident with the same tag gets a new list
            // holding the earlier clips and its own.
            foreach (var tag in incident.GetTags())
                clipPerTag[tag] = clipPerTag.TryGetValue(tag, out var existing) ? existing.Concat(clips).ToList() : clips;
        }

        return clipPerTag;
    }

    public virtual IExtendedTimelineSelection GetExtendedSelection()
        => GetExtendedSelection<SourceEditTimelineSelection>();

    protected IExtendedTimelineSelection GetExtendedSelection<TSelection>()
        where TSelection : SourceEditTimelineSelection
    {
        var (clipPerTag, rows) = GetSelectionContents();

        var selection = (TSelection)Activator.CreateInstance(typeof(TSelection), clipPerTag, rows, TagHierarchy)!;

        if (HierarchyAssistant is not null)
        {
            // Tags of the referenced clips that are already selection keys, sport-event tags or
            // tags without a node id are left out before looking for child tags.
            var tagDescriptors = selection.ReferencedClips.Select(c => c.GetModel()).SelectMany(c => c.Data.Tags)
                .Where(t => t is not SportEventTag && !string.IsNullOrEmpty(t.NodeId))
                .Except(selection.Tags, EventTagComparer.Instance)
                .Distinct(EventTagComparer.Instance)
                .Select(t => HierarchyAssistant.GetTagDescriptor(t))
                .ToArray();
            var childTags = selection.Tags.Select(t => HierarchyAssistant.GetTagDescriptor(t)).ToList()
                .FindChildTagsInHierarchy(tagDescriptors, TagHierarchy)
                .Select(t => t.Event).Distinct(EventTagComparer.Instance).ToArray();
            foreach (var tag in childTags)
            {
                // Add throws if the tag is already a key; the Except against selection.Tags above
                // keeps these child tags out of the existing keys.
                selection.ClipsPerTag.Add(tag, selection.ReferencedClips.Where(c => Enumerable.Contains(c.GetModel().Data.Tags, tag, EventTagComparer.Instance)).ToList());
            }

            // clips per rows
            // if an incident belongs to a group row, but also its parent team/player, etc. rows are included in selection, group rows shall disregard,
            // since all all of its incidents are selected already by their parent row
            // Example:
            //  - Home Team
            //      - Assisted ||| INCIDENT SELECTED |||
            // in above case Assisted row have to be removed from selection
            var groupRows = Timeline.SelectedIncidents.OfType<CustomerClipIncidentViewModel>()
                .Where(ci => ci.GroupRow is IRowWithChildrenInSelection)
                .SelectMany(ci => Timeline.GetAllHierarchyChildRows(ci.GroupRow)
                    .Select(hr => hr.Incidents.OfType<CustomerClipIncidentViewModel>().FirstOrDefault(i => i.Clip == ci.Clip)))
                    .Where(i => i != null);

            var clips = GetClipPerTags(groupRows);

            // merge clip collections
            var tagComparer = new DistinctTagComparer(TagHierarchy);
            foreach (var item in clips)
            {
                // Tags are matched through the hierarchy-aware comparer, not key equality, so a
                // group-row tag equal to a selected tag merges into that tag's list instead of
                // adding a second key.
                var tag = selection.ClipsPerTag.Keys.FirstOrDefault(t => tagComparer.Equals(t, item.Key));
                if (tag is null)
                {
                    selection.ClipsPerTag.Add(item.Key, item.Value);
                    continue;
                }
                // Appends to a list that may be shared by several tags (see GetClipPerTags), so
                // every tag pointing at it receives these clips.
                selection.ClipsPerTag[tag].AddRange(item.Value);
            }
        }

        // untagged row incidents
        selection.UntaggedRowClips = Timeline.SelectedIncidents.OfType<CustomerClipIncidentViewModel>()
            .Where(i => i.GroupRow is UntaggedRowViewModel)
            .Select(GetItem).Distinct()
            .ToArray();

        // clips of incidents tagged with sport events
        selection.PelberiaClips = Timeline.SelectedIncidents.OfType<CustomerClipIncidentViewModel>()
            .Where(i => i.GetTags().OfType<SportEventTag>().Any())
            .Select(i => i.Clip).Distinct()
            .ToArray();

        return selection;
    }

    protected void UpdateIncidentSiblings(CustomerClipRowBaseViewModel clip,
        TimelineClipIncidentViewModel incident)
    {
        if (!clip.GetModel().IsPelberiaClip) return;
        if (!_synergyClipIncidents.ContainsKey(clip))
            _synergyClipIncidents.Add(clip, new List<TimelineClipIncidentViewModel>());

        _synergyClipIncidents[clip].Add(incident);

        // All incidents of one synergy clip share one list instance, so each incident sees
        // siblings added later as well.
        incident.SiblingPelberiaIncidents = _synergyClipIncidents[clip];
    }

    /// <summary>
    /// Gets the clip that is located earlier in the game than the specified clip. If there are more such clips, nearest to the specified clip is returned.
    /// If the activated row is a source edit perspective row, only this row is considered, otherwise all clips are considered.
    /// </summary>
    /// <param name="clip">The reference clip.</param>
    /// <returns>The previous clip.</returns>
    public override CustomerClipRowBaseViewModel GetAtPrevItem(CustomerClipRowBaseViewModel clip)
        => Timeline.ActivatedRow != null ? GetAtPrevItemInRow(clip, Timeline.ActivatedRow) : base.GetAtPrevItem(clip);
    
    /// <summary>
    /// Gets the clip that is located later in the game than the specified clip. If there are more such clips, nearest to the specified clip is returned.
    /// If the activated row is a source edit perspective row, only this row is considered, otherwise all clips are considered.
    /// </summary>
    /// <param name="clip">The reference clip.</param>
    /// <returns>The next clip.</returns>
    public override CustomerClipRowBaseViewModel GetAtNextItem(CustomerClipRowBaseViewModel clip)
        => Timeline.ActivatedRow != null ? GetAtNextItemInRow(clip, Timeline.ActivatedRow) : base.GetAtNextItem(clip);

    protected override CustomerClipRowBaseViewModel GetAtPrevIncident(CustomerClipRowBaseViewModel clip)
    {
        var items = GetSortedClips();
        // Sorted by position, then duration; Distinct keeps a clip's first, earliest position when
        // it shows in several rows.
        var index = items.IndexOf(clip);
        if (index == -1)
            return null;
        return items[(index + items.Length - 1) % items.Length];
    }

    protected override CustomerClipRowBaseViewModel GetAtNextIncident(CustomerClipRowBaseViewModel clip)
    {
        var items = GetSortedClips();
        var index = items.IndexOf(clip);
        // Wraps around: with 5 clips, the next after index 4 is (4 + 1) % 5 = 0, the first clip.
        if (index == -1)
            return null;
        return items[(index + 1) % items.Length];
    }

    private CustomerClipRowBaseViewModel[] GetSortedClips()
        => Timeline.Incidents.OfType<CustomerClipIncidentViewModel>()
            .Where(i => i.IsEnabled)
            .OrderBy(x => x.Position).ThenBy(x => x.Duration)
            .Select(x => x.Clip)
            .Distinct()
            .ToArray();

    private void OnSelectedRowPerspectiveChanged(TimelineSourceEditPerspectiveBase? oldValue, TimelineSourceEditPerspectiveBase newValue)
    {
        HierarchyAssistant?.StoreCollapsedRowIds();

        HierarchyAssistant = newValue.GetHierarchyAssistant(CreateIncidentViewModel);

        // A timeline refresh runs only when switching from an earlier perspective; the first
        // assignment just initializes the assistant. The continuation runs whether Init succeeded
        // or failed.
        var initWithRefreshTask = HierarchyAssistant.Init(Timeline, Game, Edit, newValue).ContinueWith(_ =>
        {
            if (oldValue != null)
            {
                RefreshTimeline();
            }
        });

        // The task is tracked until it finishes, then removed by its own continuation.
        _inProgressWork.Add(initWithRefreshTask);
        initWithRefreshTask.ContinueWith(_ => _inProgressWork.Remove(initWithRefreshTask));
    }

    protected Task UpdateTeamRowColorsAsync()
    {
        var tasks = new List<Task>();
        foreach (var row in Timeline.Rows.OfType<TeamTagDefinitionRowViewModel>())
        {
            if (Game is not null && row.SuggestedColor is null)
            {
                var tag = row.Data;
                // A team is matched to a row by comparing its full name with the tag text; the
                // away team wins if both match.
                if (Game.AwayTeam?.FullName == tag.Text || Game.HomeTeam?.FullName == tag.Text)
                {
                    var team = Game.AwayTeam?.FullName == tag.Text ? Game.AwayTeam : Game.HomeTeam;
                    if (team is not null && !string.IsNullOrEmpty(team.Id))
                    {
                        // by default, team color is e.g. T1234567, but overridden value from EditorClip extended data may override this value
                        if (ExtendedDataKeys.TryGetTeamColor(Edit, team.Id, out var slaveColor))
                        {
                            if (slaveColor is not null)
                            {
                                row.SetSuggestedFlaggedColor(slaveColor);
                            }
                        }
                        // if the value is not present in extended data, then it is requested from the service
                        else
                        {
                            tasks.Add(UpdateTeamRowColorAsync(row, team.Id, team.Name));
                        }
                    }
                }
            }
        }

        return  Task.WhenAll(tasks);
    }

    private async Task UpdateTeamRowColorAsync(TeamTagDefinitionRowViewModel row, string teamId, string teamName)
    {
        try
        {
            // The team lookup gives up after 15 seconds; a timeout ends in the catch below and is
            // only logged.
            using var timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(15));
            var color = (await DataProvider!.Common.GetTeam(teamId, timeoutCts.Token))?.Color;
            if (color is not null)
            {
                row.SetSuggestedFlaggedColor(color);
            }

            // The result is stored even when null, so a team without a color is not requested
            // again.
            ExtendedDataKeys.SetTeamColor(Edit, teamId, color);

            // The edit write is done inside this scope so that storing the color is not tracked as
            // a user change to the edit.
            using (global::Pelberia.Editor.ViewModel.Services.TempEditAutoSaving.SystemWriteScope.SuppressEditWriteTracking())
            {
                await DataAggregator!.Edits.Update(new[] { EditState });
            }
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "Unable to load color for team {teamName} {teamId}", teamName, teamId);
        }
    }

    /// <summary>
    /// Returns interval line at given position. If not found returns null.
    /// </summary>
    /// <param name="position">Position in milliseconds.</param>
    /// <param name="positionInInterval">The position in interval.</param>
    public override IntervallineViewModel GetIntervalAtPosition(double position, out double positionInInterval)
    {
        positionInInterval = 0;
        // Both bounds are inclusive, and the first matching interval wins when intervals touch.
        var interval = Timeline.IntervalsLine.FirstOrDefault(i => i.Position <= position && position <= i.RawLength);
        if (interval != null)
        {
            // E.g. position 125000 in an interval starting at 120000 gives 5000 ms into the
            // interval.
            positionInInterval = position - interval.Position;
        }

        return interval;
    }

    /// <summary>
    /// Returns interval line at current position. If not found returns null.
    /// </summary>
    public override IntervallineViewModel GetIntervalAtCurrentPosition()
    {
        return GetIntervalAtPosition(Timeline.Timing.Position, out _);
    }

    /// <summary>
    /// Called when any tags are added or removed.
    /// </summary>
    public override void OnEventTagsChanged(EventTagOperation tagOp)
    {
        // You can potentially change all tags in one operation so we need to process them all
        var rowsToRemove = new List<RowViewModel>();
        var targetRows = new List<RowViewModel>();

        // Tags are grouped per event, so every clip is processed once even when several of its
        // tags change in one operation.
        foreach (var tags in tagOp.Tags.GroupBy(t => t.Event, GenericDataModelComparer.Instance))
        {
            var clip = AllClips.FirstOrDefault(c => GenericDataModelComparer.Instance.Equals(c.EventRef, tags.Key));
            if (clip is not null)
            {
                // clone added rows to match the same collapsed hierarchy as all other rows of the same type
                var allTimelineRowsOfSameType = Timeline.Rows.SelectMany(r => r.Incidents).OfType<CustomerClipIncidentViewModel>()
                    .Where(i => i.GroupRow is not IWholeClipSelectionRow && GenericDataModelComparer.Instance.Equals(i.Data.Data.CustomerClip.Event, tags.Key))
                    .ToArray();

                var targets = HierarchyAssistant.AddHierarchyRows(new[] { clip }, AppliedFilters).ToArray();

                // Only group rows that gained a new incident are scrolled to afterwards.
                targetRows.AddRange(targets.Except(allTimelineRowsOfSameType).Select(k => k.GroupRow).Distinct());

                foreach (var incident in allTimelineRowsOfSameType.Except(targets))
                {
                    // Incidents the hierarchy no longer produces are removed; their rows are
                    // checked for emptiness after the loop.
                    incident.GroupRow!.Incidents.Remove(incident);
                    HierarchyAssistant.OnIncidentRemoved(incident, clip);
                    rowsToRemove.Add(incident.GroupRow);
                }

                foreach (var incident in targets.Except(allTimelineRowsOfSameType))
                {
                    // clips of this related row have to be selected, in order to be correctly hidden/shown once the tag visibility is changed
                    incident.IsSelected = true;
                }
            }
        }

        // Distinct, because one row can lose several incidents in the same operation.
        foreach (RowViewModel row in rowsToRemove.Distinct().Where(r => !r.Incidents.Any()))
            Timeline.Rows.Remove(row);

        if (tagOp.Action == EventTagOperation.OperationState.Added && targetRows.Any())
        {
            Timeline.ScrollToRows(targetRows);
        }
    }

    /// <summary>
    /// Called when new filters are applied.
    /// </summary>
    public override void FilterApplied(AppliedTimelineFilters filters)
    {
        AppliedFilters = filters;

        // The hierarchy assistant takes the filters per call (AddHierarchyRows(clips, AppliedFilters)),
        // so the repopulation below applies them.
        // increase version of used filters in order to repopulate only items with used filters.
        Interlocked.Increment(ref _filterVersion);

        // timeline has to be repopulated, clips can be seen
        // (respecting cases when new clip was added while filters are applied)
        // on this timeline perspective either with this or another set of filters
        RefreshTimeline();
    }

    public virtual void RefreshTimeline()
    {
        HierarchyAssistant?.StoreCollapsedRowIds();
        // Selected incident ids are captured before rows are cleared, so PopulateTimeline can
        // reselect them by id; collapsed state is stored first for the same reason.
        var ids = Timeline.Incidents.Where(x => x.IsSelected).Select(x => x.Id).ToImmutableHashSet();
        ClearTimelineRows();
        PopulateTimeline(ids);
    }

    protected void ClearTimelineRows()
    {
        Timeline.Rows.Clear();
        // Sibling lists belong to incidents of the cleared rows; without clearing, repopulation
        // would add duplicate incidents to the old lists.
        _synergyClipIncidents.Clear();

        Timeline.SegmentsLine.Clear();
    }


    protected abstract void PopulateTimeline(ImmutableHashSet<string> selectedIncidentIds);

    protected void HideAndFlagRowsWhenPopulatingTimeline()
    {
        var rowsToHide = ExtendedDataKeys.GetHiddenRows(Edit, SelectedRowPerspective?.Title);

        Timeline.HideRows(rowsToHide, true, false);

        var rowsToFlag = ExtendedDataKeys.GetTimelineFlaggedRowColors(Edit, SelectedRowPerspective?.Title);
        Timeline.FlagRows(rowsToFlag);
    }

    protected void RestoreIncidentSelection(ImmutableHashSet<string> previouslySelectedIncidentIds)
    {
        if (previouslySelectedIncidentIds.IsEmpty)
        {
            return;
        }

        var incidentsToSelect = Timeline.Incidents.Where(x => previouslySelectedIncidentIds.Contains(x.Id));
        foreach (var incident in incidentsToSelect)
        {
            incident.IsSelected = true;
        }
    }

    /// <summary>
    /// Gets the header string for displayed incident.
    /// </summary>
    /// <param name="gamePeriodsCount">The number of periods of the game.</param>
    /// <param name="gameQuarter">The game quarter.</param>
    /// <returns>The header string.</returns>
    protected string GetHeaderString(int gamePeriodsCount, uint? gameQuarter)
    {
        // Periods past the regular count are overtime: with 4 periods, quarter 5 gives "OT1". With
        // 2 periods it's halves, "H1"/"H2", otherwise quarters, "Q3". A null quarter skips the
        // overtime branch and prints an empty number, e.g. "Q".
        if (gameQuarter > gamePeriodsCount)
        {
            gameQuarter -= (uint)gamePeriodsCount;
            return $"OT{gameQuarter}";
        }

        return gamePeriodsCount == 2
            ? $"H{gameQuarter}"
            : $"Q{gameQuarter}";
    }

    /// <summary>
    /// Gets the periods count of the game the best we can.
    /// </summary>
    /// <param name="clips">The clips sharing the same game.</param>
    /// <param name="dataProvider">The data provider.</param>
    /// <returns>The game periods count.</returns>
    protected async Task<int> GetGamePeriodsCount(IEnumerable<CustomerClipState> clips, IDataProvider dataProvider)
    {
        const int defaultResult = 4;

        // choose a clip sharing the same game  
        var clip = clips.FirstOrDefault(c => c.Data?.CustomerClip?.Game?.League is not null);

        var league = clip?.Data?.CustomerClip?.Game.League;
        if (league is null)
        {
            return defaultResult;
        }

        // League Iid 5 falls back to 2 periods (halves) when the league settings give no period
        // information.
        var defaultResult1 = league.Iid == 5 
            ? 2 // let's use halves
            : defaultResult;

        League? l = default;
        // Without a league id, the league is looked up in the full list by Iid; otherwise it is
        // fetched by id.
        if (string.IsNullOrEmpty(league.Id) && league.Iid > 0)
        {
            l = (await dataProvider.Common.GetLeagues().ConfigureAwait(false)).FirstOrDefault(l=>league.Iid==l.Iid);
        }
        else
        {
            l = await dataProvider.Common.GetLeague(league.Id).ConfigureAwait(false);    
        }
        
        var periodInformations = l?.Settings?.perinf;
        if (periodInformations is not { Count: > 0 })
        {
            return defaultResult1;
        }

        var perinf = periodInformations.First();
        // The first period entry's value serves as the fallback whenever no season-specific entry
        // applies.
        defaultResult1 = perinf.numperrp;
        if (periodInformations.Count == 1)
        {
            return defaultResult1;
        }

        // the number of periods may differ per season
        var season = clip.Data?.CustomerClip?.Game.Season;
        if (season is null)
        {
            return defaultResult1;
        }

        // try to find a period information with a matching season Id
        var periodInformation = periodInformations.SingleOrDefault(p => p.season == season.Iid);

        return periodInformation?.numperrp ?? defaultResult1;
    }

    public class SourceEditTimelineSelection : IExtendedTimelineSelection
    {
        #region Properties

        /// <inheritdoc/>
        public virtual bool IsEmpty => !(ClipsPerTag?.Any() == true || MiscRowClips?.Any() == true || UntaggedRowClips?.Any() == true || PelberiaClips?.Any() == true);

        /// <inheritdoc/>
        public IEnumerable<CustomerClipRowBaseViewModel> Clips => ReferencedClips.Where(c => c.GetModel().Data.Tags.All(t =>  (ClipsPerTag.TryGetValue(t, out var relatedClips) && relatedClips?.Contains(c)==true) || _hiddenTagDefinitionIds.Contains(t.NodeId)));

        /// <summary>
        /// Gets all clips per tag
        /// </summary>
        public Dictionary<EventTag, List<CustomerClipRowBaseViewModel>> ClipsPerTag { get; private set; }

        /// <summary>
        /// Gets all rows
        /// </summary>
        public IEnumerable<EventTag> Rows { get; private set; }

        /// <inheritdoc/>
        public IEnumerable<EventTag> Tags => ClipsPerTag.Keys;

        /// <inheritdoc/>
        public IEnumerable<CustomerClipRowBaseViewModel> ReferencedClips => ClipsPerTag.SelectMany(c => c.Value).Distinct();

        /// <summary>
        /// Gets clips belonging to the rows without event
        /// </summary>
        public IEnumerable<CustomerClipRowBaseViewModel> MiscRowClips { get; set; }

        /// <summary>
        /// Gets clips of the untagged row
        /// </summary>
        public IEnumerable<CustomerClipRowBaseViewModel> UntaggedRowClips { get; set; }

        /// <summary>
        /// Gets clips of incidents tagged with sport events
        /// </summary>
        public CustomerClipRowBaseViewModel[] PelberiaClips { get; set; } = new CustomerClipRowBaseViewModel[0];
        
        private readonly IEnumerable<TagHierarchy>? _allTagHierarchies;
        private HashSet<string> _hiddenTagDefinitionIds;
        #endregion

        public SourceEditTimelineSelection(Dictionary<EventTag, List<CustomerClipRowBaseViewModel>> clipsPerTag,
            IEnumerable<EventTag> rows,
            IEnumerable<TagHierarchy>? allTagHierarchies)
        {
            ClipsPerTag = clipsPerTag;
            Rows = rows;
            _allTagHierarchies = allTagHierarchies;
            // Ids of tag definitions not shown in the timeline; tags of these definitions never
            // keep a clip out of Clips.
            _hiddenTagDefinitionIds = new HashSet<string>(_allTagHierarchies?.Flatten().Where(td=>!td.VisibleInTimeline).Select(td => td.Id) ?? Enumerable.Empty<string>());
            MiscRowClips = new List<CustomerClipRowBaseViewModel>();
            UntaggedRowClips = new List<CustomerClipRowBaseViewModel>();
        }

        public IDictionary<EventTag, CustomerClipRowBaseViewModel[]> GetClipsPerTag()
        {
            var dict = new Dictionary<EventTag, CustomerClipRowBaseViewModel[]>();
            if (ClipsPerTag is not null)
            {
                foreach (var (tag, clipss) in ClipsPerTag)
                {
                    // Tags whose clip list is null are skipped instead of copied.
                    if (clipss is null) continue;
                    // if a clip have multiple tags, add all of them into the map
                    dict.Add(tag, clipss.ToArray());
                }
            }

            return dict;
        }

        public virtual IEnumerable<EventTag> GetDeletableTags()
        {
            if (!ClipsPerTag.Any())
            {
                return Enumerable.Empty<EventTag>();
            }

            // Throws when the selection was built without tag hierarchies, as _allTagHierarchies
            // is nullable.
            var tagHierarchies = _allTagHierarchies.ToList();
            var comparer = new DistinctTagComparer(tagHierarchies);
            var tagsToRemove = new List<EventTag>();

            // All tags rows that are not included in selection, should have their respective tags removed as well, since they're displayed.
            // They would keep being displayed, if their ancestors were configured hidden, or their visibility would stay, when only some of their incidents were deleted
            foreach (var (tag, clipss) in ClipsPerTag)
            {
                var allTagsFromClipsOfTag = clipss.SelectMany(c=>c.GetModel().Data.Tags).ToList();

                tagsToRemove.AddRange(allTagsFromClipsOfTag.Where(t => comparer.Equals(t, tag)));
                // Related tags whose definitions are hidden in the timeline are removed as well,
                // so the rows showing them go away with the selected tag.
                tagsToRemove.AddRange(tag.GetRelatedTagsForRemove(allTagsFromClipsOfTag, tagHierarchies, tagDef => tagDef?.VisibleInTimeline == false));
            }

            // only tags that are being removed
            return tagsToRemove.Distinct().ToArray();
        }
    }
}
