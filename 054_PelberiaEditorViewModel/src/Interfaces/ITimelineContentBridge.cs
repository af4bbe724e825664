using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Data;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using SkiaSharp;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    /// <summary>
    /// Selects how GetDataItems orders the persisted clips; None is the default there.
    /// </summary>
    public enum SortMode
    {
        /// <summary>
        /// Use the sort order of clips (<see cref="Segment.Order"/>).
        /// </summary>
        None,
        /// <summary>
        /// Sort the clips by the time measured from start of the session (<see cref="TaggingTemplateInstanceData.Time"/>.
        /// </summary>
        Order,
        /// <summary>
        /// Sort the clips chronologically (<see cref="IPlaybackTimings.Timestamp"/>.
        /// </summary>
        Chronologically
    };

    /// <summary>
    /// Provides data displayed in <see cref="CustomerClipTimelineViewModel"/> when consolidated to the current edit.
    /// </summary>
    public interface ITimelineContentBridge<TTimelineItem>
        : IDisposable
    {
        /// <summary>
        /// Id of the edit this bridge presents, compared against drag and drop data from other
        /// timelines.
        /// </summary>
        string EditId { get; }

        /// <summary>
        /// Checks whether the dragged clip can be inserted at the current <see cref="DropData.TargetIndex"/> based on the order
        /// and time measured from the start of session a <see cref="CustomerClipRowBaseViewModel"/> rows surrounding the target index.
        /// </summary>
        /// <returns>True if possible.</returns>
        bool CanAcceptDrop(ClipsSelectionData<CustomerClipRowBaseViewModel> draggedData, DropData dropoverData);

        /// <summary>
        /// Scheduler on which Arrange work is queued, so callers can chain follow-up work onto the
        /// same scheduler.
        /// </summary>
        TaskScheduler ArrangeScheduler { get; }

        /// <summary>
        /// Initializes the bridge, called once when switching a view to the data of this bridge.
        /// </summary>
        Task Init<TTimeline>(IEnumerable<CustomerClipRowBaseViewModel> clips, TTimeline timeline) where TTimeline: BaseTimelineViewModel;

        /// <summary>
        /// Arranges timeline clips; makes any needed regrouping etc.
        /// </summary>
        Task Arrange(CancellationToken cancellation = default, bool rebuild = true);

        /// <summary>
        /// Clear all data, basically reset to post <see cref="Init"/> state.
        /// </summary>
        void Clear();

        /// <summary>
        /// Returns data suitable for persistance.
        /// </summary>
        IEnumerable<CustomerClipState> GetDataItems(SortMode sortBy = SortMode.None);

        /// <summary>
        /// Returns content used for exports in cloud, server or file.
        /// </summary>
        IEnumerable<IExportContent> GetExportContent(bool selectedOnly = false, bool fullMedia = false);

        /// <summary>
        /// Applies tag additions or removals on events to the clips shown by this bridge.
        /// </summary>
        void OnEventTagsChanged(EventTagOperation tags);

        /// <summary>
        /// Reacts to a change of the edit itself, asynchronously, for example after the edit state
        /// is reloaded.
        /// </summary>
        Task OnEditChanged(CustomerEditState edit);

        /// <summary>
        /// Handles updates in <see cref="CustomerClipRowBaseViewModel"/> clip.
        /// </summary>
        /// <param name="updatedItem">Updated clip.</param>
        /// <param name="textOverlayChanged">Determines whether event is caused by text overlay change or not.</param>
        void OnClipChanged(CustomerClipRowBaseViewModel updatedItem, bool textOverlayChanged = false);

        /// <summary>
        /// Handles adding of a new item to a collection.
        /// </summary>
        /// <param name="selectClipsRowIncidents">Determines whether drawing of incidents is explictly requested for clips row.</param>
        void OnClipsAdded(List<CustomerClipRowBaseViewModel> newItems, bool selectClipsRowIncidents = true);

        /// <summary>
        /// Handles the end of a cut.
        /// </summary>
        void OnClipCuttingEnded(CustomerClipRowBaseViewModel item);

        /// <summary>
        /// Handles deletion of an item from a collection.
        /// </summary>
        void OnClipsDeleted(List<CustomerClipRowBaseViewModel> deletedItems);

        /// <summary>
        /// Custom edit event tag orders was changed.
        /// </summary>
        void OnClipReordered(IDictionary<string, uint> order);

        /// <summary>
        /// Handles changes in the <see cref="CustomerEditViewModel.SortBy"/> property.
        /// </summary>
        void OnSortingChanged();

        /// <summary>
        /// Returns timeline item that corresponds to given view model.
        /// </summary>
        TTimelineItem GetItem(TimelineItemViewModel timelineItem);

        /// <summary>
        /// Returns the incident drawn for the given clip on the timeline.
        /// </summary>
        IncidentViewModel GetIncidentForItem(CustomerClipRowBaseViewModel clip);

        /// <summary>
        /// Marks the given incident as the active one; GetActivatedItem returns its item
        /// afterwards.
        /// </summary>
        void ActivateIncident(IncidentViewModel incident);

        /// <summary>
        /// Returns the timeline item of the currently activated incident.
        /// </summary>
        TTimelineItem GetActivatedItem();

        /// <summary>
        /// Returns the clips selected in this timeline bridge.
        /// </summary>
        IEnumerable<CustomerClipRowBaseViewModel> GetSelectedItems();
        /// <summary>
        /// Selects the <see cref="TimelineItemViewModel"/> that corresponds to the given <see cref="CustomerClipRowBaseViewModel"/>.
        /// </summary>
        void SetSelectedItems(IEnumerable<CustomerClipRowBaseViewModel> clips);

        /// <summary>
        /// Returns the item placed before the given one in timeline order; the neighbour lookups
        /// are used for stepping through clips.
        /// </summary>
        TTimelineItem GetAtPrevItem(TTimelineItem clip);

        /// <summary>
        /// Returns the item placed after the given one in timeline order.
        /// </summary>
        TTimelineItem GetAtNextItem(TTimelineItem clip);

        /// <summary>
        /// Resolves which playback content lies at the given timeline position.
        /// </summary>
        IPlaybackContent GetPlaybackContent(PositionInfo positionInfo);

        /// <summary>
        /// Returns a read-only snapshot of the current selection, see ITimelineSelection.
        /// </summary>
        ITimelineSelection GetSelection();

        /// <summary>
        /// Returns the interval on the interval line that holds the given playback content.
        /// </summary>
        IntervallineViewModel GetIntervalForPlaybackContent(IPlaybackContent clip);

        /// <summary>
        /// Returns the interval at an absolute timeline position and, through the out value, the
        /// position relative to that interval's start.
        /// </summary>
        IntervallineViewModel GetIntervalAtPosition(double position, out double positionInInterval);

        /// <summary>
        /// Same as GetIntervalAtPosition, using the current playback position.
        /// </summary>
        IntervallineViewModel GetIntervalAtCurrentPosition();

        /// <summary>
        /// Returns the playback content of the interval before the given one, used for stepping
        /// back by interval.
        /// </summary>
        IPlaybackContent GetPreviousPlaybackByInterval(IntervallineViewModel interval);

        /// <summary>
        /// Returns the playback content of the interval after the given one.
        /// </summary>
        IPlaybackContent GetNextPlaybackByInterval(IntervallineViewModel interval);

        /// <summary>
        /// Applies timeline filters, which can change which clips are shown.
        /// </summary>
        void FilterApplied(AppliedTimelineFilters filters);

        /// <summary>
        /// Defines the async work being done (as far as clip timeline is concerned).
        /// Iterate all not-null tasks in case of more than one.
        /// </summary>
        IEnumerable<Task> InProgressWork { get; }

        /// <summary>
        /// Creates a timeline bookmark at the given position.
        /// </summary>
        /// <exception cref="NotSupportedException">If current content does not support adding bookmarks.</exception>
        Task CreateTimelineBookmarkAtPositionAsync(double position);

        /// <summary>
        /// Deletes the given bookmark.
        /// </summary>
        /// <exception cref="NotSupportedException">If current content does not support adding bookmarks.</exception>
        Task DeleteTimelineBookmarkAsync(BookmarkViewModel bookmark);

        /// <summary>
        /// Creates a segment of the given type at the given position.
        /// </summary>
        /// <returns>Segment with created data or null if not permitted</returns>
        /// <exception cref="NotSupportedException">If current content does not support adding segments.</exception>
        Task<Segment> CreateTimelineSegmentAtPositionAsync(SegmentTypeGenericModel segmentType, double position, double? currentViewEndTime);

        /// <summary>
        /// Creates a segment of the given type at the current position.
        /// </summary>
        /// <returns>Segment with created data or null if not permitted</returns>
        /// <exception cref="NotSupportedException">If current content does not support adding segments.</exception>
        Task<Segment> CreateTimelineSegmentAtCurrentPositionAsync(SegmentTypeGenericModel segmentType);

        /// <summary>
        /// Tells whether a segment may be created at the given position; check it before calling
        /// CreateTimelineSegmentAtPositionAsync.
        /// </summary>
        bool CanCreateTimelineSegmentAtPosition(double position);

        /// <summary>
        /// Same check as CanCreateTimelineSegmentAtPosition, at the current playback position.
        /// </summary>
        bool CanCreateTimelineSegmentAtCurrentPosition();

        /// <summary>
        /// Updates a segment's model type, name and colour.
        /// </summary>
        Task EditSegmentAsync(TimelineSegmentViewModel segment, string modelTypeId, string name, SKColor color);

        /// <summary>
        /// Removes the given segment from the timeline.
        /// </summary>
        Task DeleteTimelineSegmentAsync(TimelineSegmentViewModel segment);

        /// <summary>
        /// Every clip known to the bridge, including clips not currently selected.
        /// </summary>
        IEnumerable<CustomerClipRowBaseViewModel> AllClips { get; }
    }
}
