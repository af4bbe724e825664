/*
 * Drives the timeline panel for a loaded edit: it turns selection, drops and timeline events into
 * edits, filter changes and saved row state, and closes open manual capture events on unload.
 * InitSubscriptions connects the timeline's row-visibility, flag-colour and position events, the
 * clip-cutting history event and changes of perspective or edit to saving the edit and re-applying
 * the main, tag-owner and segment filters. The auto-title command checks the current selection
 * against group, slide, clip and multi-item rules and reports the rows it changed back to the
 * bridge. Insert-position helpers map the selection onto ItemsProxy indices by row or sync id.
 * Unload closes open-ended capture timings at the player position before the base unload runs.
 */
#region

using System.Collections.Immutable;
using System.Reactive.Linq;
using System.Windows.Input;
using DynamicData.Kernel;
using ReactiveUI;
using Serilog;
using Splat;
using Pelberia.Client;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.History;
using Pelberia.Controls.ViewModels;
using Pelberia.Data;
using Pelberia.Data.Utils;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Services.Content;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.ViewModel.Events;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Panels.Rows.Filters;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Services.Sacs;
using Pelberia.Editor.ViewModel.Services.SearchPanelFilters;
using Pelberia.Editor.ViewModel.Timeline;
using Pelberia.Editor.ViewModel.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;
using LanvaLix.Assets;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using System.Reactive.Disposables;

#endregion

namespace Pelberia.Editor.ViewModel.Panels;

public sealed partial class TimelinePanelViewModel
    : TimelineContentViewModelWithClips<TimelineViewModel>
    , IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>
    , IShotChartPanel
{
    /// <summary>
    /// Keys into _timelineBridgeFilters; MainTagFilter and TagOwnerFilterModel cast whatever entry
    /// sits under these keys, so the collection must hold a TeamSourceEditFilterViewModel and a
    /// TagOwnerFilterViewModel under them or the casts throw.
    /// </summary>
    internal const string MainTagFilterPropertyName = "Timeline_Main";
    internal const string TagOwnerFilterPropertyName = "Timeline_TagOwner";

    private readonly IMediaControlStateProvider _mediaControlState;
    private readonly ISacsRepository _sacsRepository;
    private readonly ISchedulerProvider _schedulerProvider;
    private readonly ITimelineSourceEditPerspectivesProvider _timelinePerspectivesProvider;
    private readonly ILiveVideoService _liveVideoService;
    private readonly ISportsContentContext _sportsContentContext;
    private readonly SeekingAwarePositionUpdater _seekingAwarePositionUpdater;

    private string? _playingClipId;
    /// <summary>
    /// Set to true only while the InitSubscriptions handlers update several filters in a row, and
    /// reset to false right after each batch.
    /// </summary>
    private bool _suspendFiltering;
    /// <summary>
    /// Null until assigned; Bridge hands it out with the null-forgiving operator, while Unload and
    /// OnSelectedItemsChanged test the field itself so they still work before a bridge exists.
    /// </summary>
    private ITimelineContentBridge<CustomerClipRowBaseViewModel>? _bridge;
    private IntervallineViewModel? _selectedInterval;
    private IDictionary<string, uint>? _lastOrder;
    private uint _leagueId;
    private bool _isFirstMediaPlayerContentChanged;
    private readonly MultilevelHistory _clipCuttingHistory;
    private readonly ITagsInfoProvider _tagsInfoProvider;
    /// <summary>
    /// Must be assigned before MainTagFilter, TagOwnerFilterModel or
    /// IsTimelineBridgeFilteringActive are read, including by the perspective subscription in
    /// InitSubscriptions.
    /// </summary>
    private FilterViewModelCollection _timelineBridgeFilters = null!;
    private int _clipRowMetadataGeneration;

    public override ITimelineContentBridge<CustomerClipRowBaseViewModel> Bridge => _bridge!;

    public override PresentationViewType ViewType => PresentationViewType.Timeline;

    /// <summary>
    /// Only non-group drops can be filtered. With DropAsGroup false and no edit loaded the result
    /// is true; with a CoverageTimeline edit it is false; with any other edit type, or null edit
    /// data, it is true. Group drops always give false.
    /// </summary>
    protected override bool ShouldFilterDraggedGroups(DropData dropData)
    {
        if (dropData.DropAsGroup == false)
        {
            CustomerEditState? edit = Edit;

            if (edit is null)
            {
                return true;
            }

            var filterEnabled = edit.Data?.EditType is EditType.CoverageTimeline;
            return !filterEnabled;
        }

        return false;
    }

    public IDelegateCommand AddNewSegmentCommand { get; }
    public ICommand AddNewBookmarkCommand { get; }

    /// <summary>
    /// Computed from Edit and PlaylistType, so OnPropertyChanged raises a change for it whenever
    /// either of those changes.
    /// </summary>
    public override bool CanEdit =>
        Edit is not null
        && PlaylistType.CanEdit;

    public bool IsCustomEditLoaded =>
        Edit?.Data?.EditType is EditType.CoverageTimeline;

    public TimelineContentFilterViewModel TagOwnerFilter { get; private set; } = null!;

    public ISearchPanelFilterColumnProvider SearchPanelFilterColumnProvider { get; private set; } = null!;

    internal TeamSourceEditFilterViewModel MainTagFilter
        => (TeamSourceEditFilterViewModel)_timelineBridgeFilters[MainTagFilterPropertyName];

    private TagOwnerFilterViewModel TagOwnerFilterModel
        => (TagOwnerFilterViewModel)_timelineBridgeFilters[TagOwnerFilterPropertyName];

    /// <summary>
    /// True when any of the main tag, tag owner or segment filters is active; reading it can create
    /// the segment filter through GetOrCreateSegmentFilter.
    /// </summary>
    public bool IsTimelineBridgeFilteringActive
        => MainTagFilter.IsFilterApplied
           || TagOwnerFilter.IsFiltered
           || GetOrCreateSegmentFilter().IsFilterApplied;

    private bool _hasCustomPerspectives;
    public bool HasCustomPerspectives
    {
        get => _hasCustomPerspectives;
        private set => this.RaiseAndSetIfChanged(ref _hasCustomPerspectives, value);
    }

    private TimelinePerspectivesViewModel _perspectives;
    public TimelinePerspectivesViewModel Perspectives
    {
        get => _perspectives;
        set => this.RaiseAndSetIfChanged(ref _perspectives, value);
    }

    public ICommand ClipCuttingHistoryUndoCommand { get; }
    public ICommand ClipCuttingHistoryRedoCommand { get; }

    public IDelegateCommand EditAutoTitleCommand { get; }

    public LocalLayoutOptionsViewModel LayoutOptions { get; }

    public ShotChartViewModel ShotChart { get; }

    protected override void InitSubscriptions()
    {
        base.InitSubscriptions();

        // Position changes made by dragging are skipped, so tagging operations in progress are
        // only told to finish when the position jumps, not while the user scrubs.
        Timeline.PositionedChanged += info =>
        {
            if (!info.WasDragging)
            {
                EventManager.GetEvent<FinishTaggingOperationsInProgress>()
                    .Publish(EventArgs.Empty);
            }
        };

        // Only visibility changes are saved: events whose IsHidden is null, which are
        // collapse-only changes, are dropped before SaveHiddenRows runs.
        Disposables.Add(Observable
            .FromEvent<RowCollapsedOrHiddenChangedEventArgs>(
                handler => Timeline.RowCollapsedOrHiddenChanged += handler,
                handler => Timeline.RowCollapsedOrHiddenChanged -= handler)
            .Where(args => args.IsHidden is not null)
            .SubscribeAsync(SaveHiddenRows));

        Disposables.Add(Observable
            .FromEvent(
                handler => Timeline.FlaggedRowColorsChanged += handler,
                handler => Timeline.FlaggedRowColorsChanged -= handler)
            .SubscribeAsync(SaveFlaggedRowColors));

        Disposables.Add(EventManager.GetEvent<ClipCuttingHistoryEvent>()
            .Subscribe(ClipCuttingHistoryEventHandler));

        // On every perspective change, both filters take the perspective's tag selector and owner
        // flag, refresh their values and apply, with _suspendFiltering held true across the whole
        // batch.
        Disposables.Add(
            this.WhenAnyValue(x => x.Perspectives.SelectedRowPerspective)
                .Subscribe(perspective =>
                {
                    _suspendFiltering = true;
                    AdjustMainFilterAccordingToSelectedPerspective(MainTagFilter, perspective);
                    AdjustTagOwnerFilterAccordingToSelectedPerspective(
                        TagOwnerFilter.SpecificFilterViewModel,
                        perspective
                    );
                    MainTagFilter.UpdateValues();
                    MainTagFilter.Apply();
                    TagOwnerFilter.SpecificFilterViewModel.UpdateValues();
                    TagOwnerFilter.SpecificFilterViewModel.Apply();
                    _suspendFiltering = false;
                })
        );

        // When TrySetEdit returns false the segment filter is left alone. Otherwise its values are
        // refreshed with filtering suspended, and FilterApplied runs once afterwards, only if the
        // segment filter is active.
        this.WhenAnyValue(x => x.Edit)
            .Subscribe(edit =>
            {
                if (!SegmentFilterColumnSupport.TrySetEdit(Filters, edit))
                {
                    return;
                }

                _suspendFiltering = true;
                GetOrCreateSegmentFilter().UpdateValues();
                _suspendFiltering = false;

                if (GetOrCreateSegmentFilter().IsFilterApplied)
                {
                    FilterApplied();
                }
            })
            .DisposeWith(Disposables);
    }

    /// <summary>
    /// The command is enabled only when the panel is not loading, is editable, and at least one of
    /// the four selection rules used by DoEditAutoTitle matches.
    /// </summary>
    private bool CanEditAutoTitle()
    {
        return IsLoading == false && CanEdit
                                  && (CanEditGroup().HasValue
                                      || CanEditSlide().HasValue
                                      || CanEditClip().HasValue
                                      || CanEditMultipleItems().HasValue);
    }

    /// <summary>
    /// Matches only when the item from SelectSingleOrDefault is a SlideRowViewModel whose IsGroup
    /// is set.
    /// </summary>
    private Optional<SlideRowViewModel> CanEditGroup()
    {
        CustomerClipRowBaseViewModel? selectedItem = Bridge.GetSelectedItems().SelectSingleOrDefault();

        if (selectedItem is SlideRowViewModel group && selectedItem.IsGroup)
            return group;

        return default;
    }

    /// <summary>
    /// Also accepts group slides, which is why the group rule is listed ahead of this one in
    /// DoEditAutoTitle.
    /// </summary>
    private Optional<SlideRowViewModel> CanEditSlide()
    {
        if (Bridge.GetSelectedItems().SelectSingleOrDefault() is SlideRowViewModel slide)
            return slide;

        return default;
    }

    /// <summary>
    /// Matches a single selected row whose content type is Local, Url or YouTube; any other content
    /// type gives an empty Optional.
    /// </summary>
    private Optional<CustomerClipRowBaseViewModel> CanEditClip()
    {
        if (Bridge.GetSelectedItems().SelectSingleOrDefault() is
            {
                ContentType: MediaContentType.Local or MediaContentType.Url or MediaContentType.YouTube
            } clip)
            return clip;

        return default;
    }

    /// <summary>
    /// One selected item gives an empty Optional here, so a single selection has to be handled by
    /// one of the other three rules.
    /// </summary>
    private Optional<CustomerClipRowBaseViewModel[]> CanEditMultipleItems()
    {
        CustomerClipRowBaseViewModel[] selectedItems = Bridge.GetSelectedItems().ToArray();

        return selectedItems.Length > 1 ? selectedItems : default;
    }

    /// <summary>
    /// The rules are listed group, slide, clip, then multiple items. Each row returned is reported
    /// to the bridge through OnClipChanged with false, and a null result is treated as no rows.
    /// </summary>
    private async Task DoEditAutoTitle()
    {
        AutoTitleEditor autoTitleEditor
            = new AutoTitleEditor(ShowAutoTitleDialog, EventManager);

        IEnumerable<CustomerClipRowBaseViewModel> rows
            = await AutoTitleEditor.TryExecuteFirstMatchingRule(
                [
                    new AutoTitleEditingRule<SlideRowViewModel>(
                        CanEditGroup,
                        autoTitleEditor.EditGroup
                    ),
                    new AutoTitleEditingRule<SlideRowViewModel>(
                        CanEditSlide,
                        autoTitleEditor.EditSlide
                    ),
                    new AutoTitleEditingRule<CustomerClipRowBaseViewModel>(
                        CanEditClip,
                        autoTitleEditor.EditClip
                    ),
                    new AutoTitleEditingRule<CustomerClipRowBaseViewModel[]>(
                        CanEditMultipleItems,
                        autoTitleEditor.EditMultipleItems
                    ),
                ]
            );

        foreach (CustomerClipRowBaseViewModel row in rows ?? [])
        {
            Bridge.OnClipChanged(row, false);
        }
    }

    /// <summary>
    /// Hidden row ids are stored under the selected perspective's title, or null when there is
    /// none, and the edit is written back only when SetHiddenRows reports a change.
    /// </summary>
    private async Task SaveHiddenRows()
    {
        if (Edit.SetHiddenRows(Perspectives.SelectedRowPerspective?.Title, Timeline.GetHiddenRowIds()))
        {
            await DataAggregator.Edits.Update(new[] { Edit });
        }
    }

    /// <summary>
    /// Works like SaveHiddenRows, but for flagged row colours: persistence runs only when
    /// SetTimelineFlaggedRowColors returns true.
    /// </summary>
    private async Task SaveFlaggedRowColors()
    {
        if (Edit.SetTimelineFlaggedRowColors(Perspectives.SelectedRowPerspective?.Title, Timeline.GetFlaggedRowColors()))
        {
            await DataAggregator.Edits.Update(new[] { Edit });
        }
    }

    /// <summary>
    /// Does nothing unless the filter is an EventTagFilterViewModel and a perspective is selected;
    /// in that case the perspective's inclusion test becomes the filter's tag selector.
    /// </summary>
    private static void AdjustMainFilterAccordingToSelectedPerspective(
        PropertyFilterViewModel filter,
        TimelineSourceEditPerspectiveBase? selectedPerspective)
    {
        if (filter is EventTagFilterViewModel mainFilter && selectedPerspective is not null)
        {
            mainFilter.TagsSelector = selectedPerspective.GetIsTagIncludedInFilters;
        }
    }

    /// <summary>
    /// Does nothing unless the filter is a TagOwnerFilterViewModel and a perspective is selected;
    /// in that case the perspective's owner flag is copied onto the filter.
    /// </summary>
    private static void AdjustTagOwnerFilterAccordingToSelectedPerspective(
        PropertyFilterViewModel filter,
        TimelineSourceEditPerspectiveBase? selectedPerspective)
    {
        if (filter is TagOwnerFilterViewModel tagOwnerFilter && selectedPerspective is not null)
        {
            tagOwnerFilter.IsSynergyTagsOwnerEnabled = selectedPerspective.IsPelberiaTagsOwnerEnabled;
        }
    }

    protected override void OnPropertyChanged(string propertyName)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName is nameof(Edit) or nameof(PlaylistType))
        {
            this.RaisePropertyChanged(nameof(CanEdit));
        }

        if (propertyName is nameof(Edit))
        {
            this.RaisePropertyChanged(nameof(IsCustomEditLoaded));
        }
    }

    /// <summary>
    /// The loading flag is mirrored to the timeline when one exists. When loading ends, the
    /// playing-clip indication refresh is queued on the dispatcher instead of running inline.
    /// </summary>
    protected override void OnIsLoadingChanged(bool newValue)
    {
        base.OnIsLoadingChanged(newValue);

        if (Timeline is not null)
        {
            Timeline.IsLoading = newValue;
        }

        if (newValue == false)
        {
            Dispatcher.BeginInvoke(async () =>
            {
                await RefreshCurrentPlayingClipIndication();
            });
        }
    }

    /// <summary>
    /// Commands whose CanExecute depends on CanEdit are re-evaluated so their enabled state follows
    /// the new value.
    /// </summary>
    protected override void OnCanEditChanged()
    {
        base.OnCanEditChanged();

        this.InvalidateCommands(EditAutoTitleCommand, ToggleFlagClipsCommand);
        DeleteClipsCommand.Invalidate();
    }

    /// <summary>
    /// Uses the earliest selected row by list position. With no usable selection the slide goes
    /// after the last row: with 5 rows that is After(4), and with an empty list it is After(-1).
    /// </summary>
    protected override InsertPosition GetIndexForNewSlide()
    {
        CustomerClipRowBaseViewModel? first = GetSelectedItemsForInsert().FirstOrDefault();

        if (first is not null)
        {
            var rowIndex = GetInsertItemIndex(first);
            return GetInsertPositionForIndex(rowIndex);
        }

        return InsertPosition.After(ItemsProxy.Count - 1);
    }

    /// <summary>
    /// Uses the same logic as GetIndexForNewSlide, except that it checks the recomputed index for
    /// -1 before using it.
    /// </summary>
    protected override InsertPosition GetIndexForNewGroupSlide()
    {
        CustomerClipRowBaseViewModel? first = GetSelectedItemsForInsert().FirstOrDefault();

        if (first is not null)
        {
            int rowIndex = GetInsertItemIndex(first);

            if (rowIndex != -1)
            {
                return GetInsertPositionForIndex(rowIndex);
            }
        }

        return InsertPosition.After(ItemsProxy.Count - 1);
    }

    /// <summary>
    /// Removes duplicates by SyncId, or by the row itself when SyncId is null, drops rows that
    /// cannot be located, and sorts by position. For example, selected rows at indices 7 and 2,
    /// plus a copy sharing the sync id of index 2, give [row at 2, row at 7].
    /// </summary>
    private CustomerClipRowBaseViewModel[] GetSelectedItemsForInsert()
    {
        return Bridge.GetSelectedItems()
            .DistinctBy(item => item.SyncId ?? (object)item)
            .Select(item => new { Item = item, Index = GetInsertItemIndex(item) })
            .Where(item => item.Index != -1)
            .OrderBy(item => item.Index)
            .Select(item => item.Item)
            .ToArray();
    }

    /// <summary>
    /// A direct reference match is tried first; otherwise the first row with the same SyncId is
    /// used, and -1 means neither was found.
    /// </summary>
    private int GetInsertItemIndex(CustomerClipRowBaseViewModel selected)
    {
        var rowIndex = ItemsProxy.IndexOf(selected);

        if (rowIndex != -1)
        {
            return rowIndex;
        }

        // Related packs is one to many.
        // The same clip might appear many times in the list with different IDs
        // so find the first item which has the same sync id.
        return ItemsProxy.IndexOf(item => item.SyncId == selected.SyncId);
    }

    /// <summary>
    /// Picks the group or plain text-slide caption from IsGroup and opens the auto-title dialog
    /// with its last argument set to true.
    /// </summary>
    protected override Task<Optional<AutoTitleEditResult>> AddTextSlideInternal(
        AutoTitleEditParam autoTitleParam)
    {
        var slideType = autoTitleParam.IsGroup ? Strings.AddGroupTextSlide : Strings.AddTextSlide;

        return ShowAutoTitleDialog(autoTitleParam, slideType, true);
    }

    /// <summary>
    /// Clip-row metadata callbacks are invalidated first, then capture events are closed before
    /// base.Unload runs.
    /// </summary>
    public override async Task Unload()
    {
        InvalidateClipRowMetadataCallbacks();

        if (_bridge is not null)
        {
            // Update the stop time of user's manual capture events to end of recorded video
            double drawingPositionInMillis = PlayerState.AbsolutePosition;

            // Get all local capture events with open end time
            (LocalCaptureEvent Event, EventTiming?)[] drawings = _bridge.GetDataItems(SortMode.None)
                .Where(item => item.Data.CustomerEvent?.VideoSource is HyperAsset)
                .Select(item => (item.Data.CustomerEvent,
                    ((HyperAsset)item.Data.CustomerEvent.VideoSource!).EventTimings.FirstOrDefault(HasOpenEndTime)))
                .ToArray();

            List<Task> updateDrawingTasks = [];

            foreach (var (drawing, timing) in drawings)
            {
                if (timing is null)
                {
                    continue;
                }

                // Set event timing's time properties
                timing.EndTime = TimeSpan.FromMilliseconds(drawingPositionInMillis);

                // Get overlapping events
                string[] overlappingEvents = GetOverlappingInstanceEvents(drawing)
                    .Select(ev => ev.Id)
                    .ToArray();

                // The updates run in parallel and all of them are awaited before sync jobs are
                // cancelled.
                updateDrawingTasks.Add(UpdateManualEventsWithRelatedInstanceEvents(overlappingEvents, drawing));
            }

            await Task.WhenAll(updateDrawingTasks);

            // Stop sync jobs
            Task.Run(() => SyncJobsRegistry.CancelSyncJobs(GetItemsToSync(), false, "Edit unloaded"))
                .Forget(ex => Log.Warning(ex, "Failed to cancel sync jobs for edit unload"));
        }

        await base.Unload();
    }

    /// <summary>
    /// Only Single-duration timings can be open. A null EndTime, or an EndTime of zero, counts as
    /// open; a Single timing ending at 00:00:10 is closed, and every other duration type returns
    /// false.
    /// </summary>
    private static bool HasOpenEndTime(EventTiming? timing)
    {
        if (timing is null) return false;
        if (timing.DurationType != EventTimingDurationType.Single) return false;
        if (timing.EndTime is null) return true;
        if (timing.EndTime is TimeSpan time) return time == TimeSpan.Zero;

        return false;
    }

    /// <summary>
    /// SelectedItems is rebuilt to hold just the current SelectedItem, or nothing when it is null.
    /// </summary>
    protected override void OnSelectedItemChanged()
    {
        base.OnSelectedItemChanged();

        // Update selected items
        SelectedItems.Clear();

        if (SelectedItem is not null)
        {
            SelectedItems.Add(SelectedItem);
        }
    }

    /// <summary>
    /// The active-panel event is raised only when it is not suppressed and this panel is the
    /// playback or active panel; the selection is then pushed to the bridge whenever one exists.
    /// </summary>
    protected override void OnSelectedItemsChanged()
    {
        base.OnSelectedItemsChanged();

        if (!SuppressActivePanelChangedEvent.IsSuppressed && (IsPlaybackPanel || IsActivePanel))
        {
            RaiseActivePanelChangedEvent(HasSelection);
        }

        _bridge?.SetSelectedItems(SelectedItems);
    }
}
