/*
 * Keeps the timeline's playhead in step with the media player, turns timeline positions into
 * player load requests, and keeps per-row tag, segment and filter state current. Filter
 * collections forward their FilterApplied events to FilterApplied() unless _suspendFiltering is
 * set, which bulk metadata refreshes set around their work. Work that must touch rows from another
 * thread goes through RunOnUiThreadForCurrentLoad, and bumping _clipRowMetadataGeneration cancels
 * any such work still queued. LoadContentAtPosition maps a timeline position to content, an
 * incident and a seek offset, then raises one MediaPlayerLoadContentEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.Validation.Helpers;
using Serilog;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.ShotChart;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Reporting;
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Model.Tagging;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Panels.Rows;
using Pelberia.Editor.ViewModel.Panels.Rows.Filters;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.SearchPanelFilters;
using Pelberia.Editor.ViewModel.ViewModel;
using Pelberia.Editor.ViewModel.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline;
using LanvaLix;
using LanvaLix.Assets;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using PelberiaCustomerClip = Pelberia.Data.CustomerClipState;
using PelberiaVideoSource = LanvaLix.Assets.VideoSource;
#nullable disable

namespace Pelberia.Editor.ViewModel.Panels
{
    public sealed partial class TimelinePanelViewModel : TimelineContentViewModelWithClips<TimelineViewModel>, IShotChartPanel, IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>
    {
        /// <summary>
        /// Moves the playhead to the player's position. In Continuous mode it uses the incident
        /// mapped to the playing item, but only when IsPlayingCorrectClip holds. In SelectedSegment
        /// mode it maps the player's absolute position through the selected interval. Other modes
        /// leave the position alone. The early return for a wrong clip also skips the
        /// follow-playhead scroll below.
        /// </summary>
        private void InternalUpdatePosition()
        {
            switch (_mediaControlState.PlayerMode)
            {
                case StreamPlaybackMode.Continuous:
                    if (PlaybackItem is not null)
                    {
                        if (!IsPlayingCorrectClip())
                        {
                            return;
                        }

                        var incident = _bridge.GetIncidentForItem(PlaybackItem);

                        if (incident is not null)
                        {
                            Timeline.SetPosition(GetPositionForIncident(incident));
                        }
                    }

                    break;
                case StreamPlaybackMode.SelectedSegment:
                    if (_selectedInterval is not null)
                    {
                        Timeline.SetPosition(_selectedInterval.GetTimelinePosition(PlayerState.AbsolutePosition));
                    }

                    break;
            }

            // The auto-scroll is held off while the user drags the playhead, so the view does not
            // shift under the pointer.
            if (IsFollowPlayheadActive && !IsPlayheadDragging)
            {
                Timeline.SkipToTarget();
            }
        }

        /// <summary>
        /// Only the current value of the content stream is read. _selectedInterval is set only
        /// while the active edit is playing; otherwise it keeps its previous value rather than
        /// being cleared.
        /// </summary>
        private async Task LoadSelectedInterval()
        {
            var contents = await MediaPlayerCurrentItem.MediaPlayerContent.FirstOrDefaultAsync();
            if (IsPlayingActiveEdit && contents.IsPlaying)
                _selectedInterval = _bridge.GetIntervalForPlaybackContent(contents.Content);
        }

        protected override IEnumerable<CustomerClipRowBaseViewModel> GetClipsForMarkAsUnwatched()
        {
            // No rows from this panel are offered for mark-as-unwatched.
            return Enumerable.Empty<CustomerClipRowBaseViewModel>();
        }

        protected override void OnPlaybackSelection(CustomerClipRowBaseViewModel item, bool initiatedByUser = false,
            bool forceSelection = false, bool? autoPlay = null)
        {
            // Autoplay defaults to true when the caller passes null. initiatedByUser and
            // forceSelection have no effect here.
            JumpToItem(item, autoPlay ?? true);
        }

        private SegmentFilterViewModel GetOrCreateSegmentFilter()
        {
            return SegmentFilterColumnSupport.GetOrCreateSegmentFilter(Filters)!;
        }

        private void InitTimelineSearchPanel(IFilterOptionsProvider filterOptionsProvider,
            ISearchPanelFilterPresetRepository searchPanelFilterPresetRepository,
            IFilterPopupService filterPopupService)
        {
            InitSearchPanel(searchPanelFilterPresetRepository);
            // The column provider gets lambdas, so the columns and Edit are read each time it
            // needs them, not captured now.
            SearchPanelFilterColumnProvider = new PlaylistViewSearchPanelFilterColumnProvider(
                () => GetSearchPanelColumns(_tagsInfoProvider), Filters, filterOptionsProvider, () => Edit);
            RefreshTimelineWhenApplied(Filters);

            // The timeline bridge's own filters (the main tag filter and the tag owner filter
            // behind its filter button) run over the same rows as the search panel.
            _timelineBridgeFilters = new FilterViewModelCollection(Filters.Collection);
            _timelineBridgeFilters.AddOrGetProperty<TeamSourceEditFilterViewModel>(MainTagFilterPropertyName, filterOptionsProvider);
            // The filter is always available (Observable.Return(true)) and calls FilterApplied
            // when it changes.
            TagOwnerFilter = new TimelineContentFilterViewModel(filterPopupService, Observable.Return(true), FilterApplied);
            TagOwnerFilter.BuildFilter(_timelineBridgeFilters.AddOrGetProperty<TagOwnerFilterViewModel>(TagOwnerFilterPropertyName, filterOptionsProvider));
            // Both collections now forward their events, so a change in either one refreshes the
            // timeline.
            RefreshTimelineWhenApplied(_timelineBridgeFilters);
        }

        private void LoadPlaylistColumnsForSearchPanel(IDictionary<string, string> configurationData)
        {
            // Needs Edit to be loaded, because the view is chosen by the user, the edit type and
            // the configuration data.
            PlaylistColumns = PlaylistViewsProvider.GetView(User, Edit.Data.EditType, configurationData).Columns;
        }

        protected override void ApplySearchText()
        {
            // The base class applies the text first, so FilterApplied sees the new filter state.
            base.ApplySearchText();
            if (!_suspendFiltering)
            {
                FilterApplied();
            }
        }

        private void RefreshTimelineWhenApplied(FilterViewModelCollection filters)
        {
            // The subscription lives in Disposables and ends with the panel. Events that arrive
            // while filtering is suspended are dropped, not replayed later.
            Disposables.Add(Observable.FromEventPattern(h => filters.FilterApplied += h, h => filters.FilterApplied -= h)
                .Where(_ => !_suspendFiltering)
                .Subscribe(_ => FilterApplied()));
        }

        private void InvalidateClipRowMetadataCallbacks()
        {
            // Any action queued by RunOnUiThreadForCurrentLoad before this increment sees a
            // different generation and skips itself.
            _clipRowMetadataGeneration++;
        }

        private void RefreshClipRowMetadataAfterPopulate()
        {
            // Without the flag, each filter event raised by the steps below would trigger its own
            // FilterApplied. The finally block clears it even when a step throws. The segment
            // refresh also passes notifyTimelineBridge: false, so nothing queued by it notifies
            // later either.
            _suspendFiltering = true;
            try
            {
                FillTagsInfo(Items);
                EnsureBulkTextOverlayUserTagCategoryColumns(Items, _tagsInfoProvider);
                RefreshGroupParentsIfNeeded();
                RefreshSegmentColumnData(notifyTimelineBridge: false);
            }
            finally
            {
                _suspendFiltering = false;
            }
        }

        private void RefreshGroupParentsIfNeeded()
        {
            // The group-parent pass is skipped unless a custom edit is loaded or at least one row
            // is a group.
            if (IsCustomEditLoaded || Items.Any(i => i.IsGroup))
            {
                RefreshGroupParents();
            }
        }

        private void FillTagsInfo(IEnumerable<CustomerClipRowBaseViewModel> clips)
        {
            // Each clip is given tag info from the provider and segment info from the current
            // Edit.
            foreach (var clip in clips)
            {
                clip.FillTagInfo(_tagsInfoProvider);
                clip.FillSegmentInfo(Edit);
            }
        }

        private void RefreshSegmentColumnData(bool notifyTimelineBridge = true)
        {
            // When TrySetEdit reports failure, nothing is refreshed: filter values are not updated
            // and rows are not rechecked.
            if (!SegmentFilterColumnSupport.TrySetEdit(Filters, Edit))
            {
                return;
            }

            GetOrCreateSegmentFilter().UpdateValues();
            // The row recheck runs on the UI thread and is dropped if a new load has invalidated
            // callbacks in the meantime.
            RunOnUiThreadForCurrentLoad(() =>
            {
                foreach (var row in Items)
                {
                    ItemsProxy.CheckItemForFiltering(row);
                }

                if (notifyTimelineBridge)
                {
                    NotifyTimelineBridgeIfFiltersActive();
                }
            });
        }

        private void RunOnUiThreadForCurrentLoad(Action action)
        {
            // The generation is captured at call time. On the UI thread the action runs at once
            // and the check is not needed. Otherwise it is queued. For example, if generation 3 is
            // captured and InvalidateClipRowMetadataCallbacks moves it to 4 before the dispatcher
            // runs, the action is skipped.
            var generation = _clipRowMetadataGeneration;
            if (Dispatcher.CheckAccess())
            {
                action();
                return;
            }

            Dispatcher.BeginInvoke(() =>
            {
                if (generation != _clipRowMetadataGeneration)
                {
                    return;
                }

                action();
            });
        }

        /// <summary>
        /// The caller must capture wasVisible before the row changed. The timeline is refreshed
        /// only when visibility actually flips, for example when a row that was visible is now
        /// filtered out.
        /// </summary>
        private void RefreshTimelineFilteringForRow(CustomerClipRowBaseViewModel row, bool wasVisible)
        {
            ItemsProxy.CheckItemForFiltering(row);
            if (wasVisible != ItemsProxy.Contains(row))
            {
                FilterApplied();
            }
        }

        private void NotifyTimelineBridgeIfFiltersActive()
        {
            if (_suspendFiltering)
            {
                return;
            }

            // FilterApplied is called only when some filter could hide rows: bridge filtering, a
            // column filter, or non-blank search text.
            if (IsTimelineBridgeFilteringActive || HasActiveColumnFilters || !string.IsNullOrWhiteSpace(FilterText))
            {
                FilterApplied();
            }
        }

        protected override void RefreshGroupParents()
        {
            AssignGroupParents();
        }

        protected override void AddRowInternal(CustomerClipRowBaseViewModel row)
        {
            // Only tag and segment info are filled here. Filtering for the new row is not
            // rechecked.
            FillTagsInfo(new[] { row });
        }

        protected override void OnClipEventTagsChanged(ITaggableContent taggableContent)
        {
            base.OnClipEventTagsChanged(taggableContent);

            // Only clip rows get their tag info and overlay columns refreshed; other content gets
            // just the base handling.
            if (taggableContent is CustomerClipRowBaseViewModel row)
            {
                FillTagsInfo(new[] { row });
                EnsureBulkTextOverlayUserTagCategoryColumns(new[] { row }, _tagsInfoProvider);
            }

            // While loading, the recheck is skipped and left to the post-populate refresh.
            if (IsLoading)
            {
                return;
            }

            RunOnUiThreadForCurrentLoad(() => { ItemsProxy.CheckItemForFiltering(taggableContent as CustomerClipRowBaseViewModel); });
        }

        private bool GetIsPlayingActiveEdit()
        {
            return IsPlayingActiveEdit;
        }

        private bool CanTimelineHaveSegments()
        {
            return Timeline.CanHaveSegments;
        }

        private bool CanTimelineHaveBookmarks()
        {
            return Timeline.CanHaveBookmarks;
        }

        private void OnIncidentActivated(object sender, BaseTimelineViewModel.IncidentActivatedEventArgs args)
        {
            PlayActivatedItem();
        }

        private void ActivateFirstIncidentOfActivatedRow()
        {
            // Picks the earliest incident by Position, or null when the row has none.
            var firstIncident = Timeline.ActivatedRow.Incidents.OrderBy(i => i.Position).FirstOrDefault();
            Timeline.ActivatedIncident = firstIncident;
            SelectOnlyPlayingIncidentWithSelectionSynchronization();
        }

        private void OnTimelineSelectionChanged()
        {
            DisableSelectionSyncIfSelectionMovedAwayFromPlayback();
            // Command invalidation is deferred to a later dispatcher pass.
            Dispatcher.BeginInvoke(() => { DeleteClipsCommand.Invalidate(); });
        }

        /// <summary>
        /// Turns a clicked or scrubbed timeline position into a load request. Playlist edits always
        /// use Continuous for both choosing sources and loading. Other edits choose sources by the
        /// current player mode but always load as SelectedSegment. If the current and new sources
        /// match, KeepVideoSource is set.
        /// </summary>
        private void LoadContentAtPosition(PositionInfo info)
        {
            var content = _bridge.GetPlaybackContent(info);
            if (content is null)
            {
                return;
            }

            var clipRow = content as CustomerClipRowBaseViewModel;
            // For clip rows the bridge's incident is preferred, with info.Incident as the
            // fallback. Non-row content uses info.Incident directly.
            var incident = clipRow is null ? info.Incident : _bridge.GetIncidentForItem(clipRow) ?? info.Incident;
            // The playing-clip marker is cleared when the content is not a clip row.
            Timeline.SetPlayingClip(clipRow is not null ? incident?.Id : null);

            IMediaSource currentSource = null;
            IMediaSource newSource = null;
            var isPlaylistEdit = Edit is not null && Edit.Data.EditType == EditType.Playlist;
            var playerMode = isPlaylistEdit ? StreamPlaybackMode.Continuous : _mediaControlState.PlayerMode;
            var loadMode = isPlaylistEdit ? StreamPlaybackMode.Continuous : StreamPlaybackMode.SelectedSegment;

            switch (playerMode)
            {
                case StreamPlaybackMode.Continuous:
                    if (content.ContentType == MediaContentType.Resource)
                    {
                        currentSource = PlaybackItem?.GetMediaSource();
                        newSource = (content as IResourceContent)?.GetMediaSource();
                    }
                    else
                    {
                        currentSource = PlaybackItem?.GetMediaSource();
                        newSource = (content as CustomerClipRowBaseViewModel)?.GetMediaSource();
                    }

                    break;
                case StreamPlaybackMode.SelectedSegment:
                    // The current source is looked up from the selected interval at position 0.
                    currentSource = _bridge.GetPlaybackContent(new PositionInfo(0d, false, null, _selectedInterval, false)) as IMediaSource;
                    newSource = content as IMediaSource;
                    break;
            }

            double? startPosition = info.Interval is null ? incident?.Position : info.Interval.Position;
            // With no start position nothing is loaded, although the playing-clip marker above has
            // already been set.
            if (!startPosition.HasValue)
            {
                return;
            }

            // The seek offset is relative to the start of the content. For example, an interval at
            // 120 and info.Position 125.5 gives an offset of 5.5.
            var offset = info.Position - startPosition.Value;
            var keepVideoSource = AreTheSameSources(currentSource, newSource);
            // Playback continues only if the player was already playing and the user is not
            // scrubbing.
            var continuePlaying = PlayerState.IsPlaying && !info.IsScrubbing;

            EventManager.Raise<MediaPlayerLoadContentEvent, MediaPlayerLoadContentEventArgs>(
                new MediaPlayerLoadContentEventArgs(loadMode, true)
                {
                    Content = content,
                    SeekMode = new SeekToTime(continuePlaying, offset, info.IsScrubbing),
                    EditType = Edit?.Data.EditType,
                    AutoPlay = continuePlaying,
                    Panel = GetDescriptor(),
                    PlaylistType = PlaylistType,
                    KeepVideoSource = keepVideoSource
                });
        }

        private void OnTimelineScrolled(ScrollEventArgs args)
        {
            // Any scroll turns off follow-playhead. The change is deferred to the dispatcher.
            if (IsFollowPlayheadActive)
            {
                Dispatcher.BeginInvoke(() => { IsFollowPlayheadActive = false; });
            }
        }

        private bool CanUpdatePosition(double position)
        {
            // The position argument is ignored; updates are allowed only while the active edit is
            // playing.
            return IsPlayingActiveEdit;
        }

        private void UpdatePositionFromPlayer(double position)
        {
            // The argument is ignored; PlayerState.Position is passed on instead.
            _seekingAwarePositionUpdater.UpdatePosition(PlayerState.Position, CurrentPlaybackContent);
        }

        private bool HasEdit(double duration)
        {
            return Edit != null;
        }

        private void PublishTotalDuration(double duration)
        {
            // Edit must be non-null. Convert.ToUInt64 rounds half to even, so 12.5 becomes 12 and
            // 13.5 becomes 14, and it throws OverflowException for values that round below zero.
            EventManager.GetEvent<TotalDurationChangedEvent>()
                .Publish(new TotalDurationChangedEventArgs(Edit.TransientId, Convert.ToUInt64(duration)));
        }

        private void InvalidateClipCommands()
        {
            // The create and flag commands are invalidated at once. Delete is invalidated
            // separately.
            this.InvalidateCommands(new IDelegateCommand[] { CreateCustomerEditCommand, ToggleFlagClipsCommand });
            DeleteClipsCommand.Invalidate();
        }

        private void ResetTimelineScale()
        {
            Timeline.Timing.SetMaxScale();
            Timeline.Timing.SetMinScale();
        }

        private ListProxy GetItemsProxy()
        {
            return ItemsProxy;
        }
    }
}
