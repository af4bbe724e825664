/*
 * Adds clip-aware behaviour to timeline panels by mapping the timeline's selected incidents
 * through the bridge to their clip row view models. Those rows become the targets for flag
 * toggling, text overlays, cues and unwatched marking. A follow-playhead toggle is recorded
 * through telemetry. Selection is kept in step with playback through the shared
 * CanSyncSelectionWithPlayback flag: SelectOnlyPlayingIncidentWithSelectionSynchronization sets
 * it, and DisableSelectionSyncIfSelectionMovedAwayFromPlayback clears it.
 */
using System.Diagnostics;
using DynamicData.Kernel;
using ReactiveUI;
using Pelberia.Client;
using Pelberia.Client.Controls.Slider;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Data.Composition;
using Pelberia.Client.Telemetry;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Content;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;

namespace Pelberia.Editor.ViewModel.Panels;

public abstract class TimelineContentViewModelWithClips<TTimeline> : TimelineContentViewModelBase<TTimeline, CustomerClipRowBaseViewModel> where TTimeline : BaseTimelineViewModel
{
    private bool _isFollowPlayheadActive;

    public bool IsFollowPlayheadActive
    {
        get => _isFollowPlayheadActive;
        set => this.RaiseAndSetIfChanged(ref _isFollowPlayheadActive, value);
    }

    /// <summary>
    /// Flips follow-playhead inside a telemetry activity named by the caller. When no activity is
    /// started, the tag and status calls are skipped, but the toggle still happens.
    /// </summary>
    internal void ToggleFollowPlayhead(string activityName)
    {
        using Activity? activity = OpenTelemetryClient.Instance.StartActivity(activityName);
        IsFollowPlayheadActive = !IsFollowPlayheadActive;
        // The tag records the state after the flip.
        activity?.SetTag(Telemetry.Keys.Properties.Enabled, IsFollowPlayheadActive);
        activity?.SetStatus(ActivityStatusCode.Ok);
    }

    protected TimelineContentViewModelWithClips(PlaylistType playlistType,
        PanelPlacement placement,
        AppBroker appBroker,
        InfrastructureBroker infrastructureBroker,
        DataBroker dataBroker,
        ContextBroker contextBroker,
        ISyncJobsRegistry syncJobsRegistry,
        ISportsContentAdapterFactory sportsContentAdapterFactory,
        BusyDispatcher busy,
        IPlaylistRowFactory rowFactory,
        IMediaPlayerStateProvider playerState,
        IMediaPlayerCurrentItemService mediaPlayerCurrentItem,
        ISchedulerProvider schedulerProvider,
        IContentHelper contentHelper,
        ILiveCaptureStateService liveCaptureStateService,
        IBulkTextOverlayService bulkTextOverlayService,
        ITextOverlayCanvasSaver textOverlayCanvasSaver,
        IAutoSavedEditRegistry autoSavedEditRegistry,
        ITaggingCommander taggingCommander,
        IEditRelatedDataHelper editRelatedDataHelper,
        IStatsReportingService statsReportingService,
        IFileSystemHelper fileSystemHelper,
        ITimelineContentBridgeFactory timelineAbstractFactory,
        ICondensePlaybackHandlerNoContent condensePlayback,
        IAutoTitleService autoTitleService,
        IJobProgressManager jobProgressManager,
        IMessagingService messagingService)
        : base(playlistType, placement, appBroker, infrastructureBroker, dataBroker, contextBroker, syncJobsRegistry, sportsContentAdapterFactory, busy, rowFactory, playerState, mediaPlayerCurrentItem, schedulerProvider, contentHelper, liveCaptureStateService, bulkTextOverlayService, textOverlayCanvasSaver, autoSavedEditRegistry, taggingCommander, editRelatedDataHelper, statsReportingService, fileSystemHelper, timelineAbstractFactory, condensePlayback, autoTitleService, jobProgressManager, messagingService)
    {
    }

    /// <summary>
    /// Returns nothing when every selected incident already has the requested flag state, or when
    /// nothing is selected, since All is true on an empty list. Otherwise it returns all selected
    /// clips, including those already in that state. For example, with two incidents selected, one
    /// flagged, and newState true, both clips are returned.
    /// </summary>
    protected override IEnumerable<CustomerClipRowBaseViewModel> GetClipsToToggleFlag(bool newState)
    {
        // The selection is snapshotted once so that All and Select see the same incidents.
        List<IncidentViewModel> incidents = Timeline.SelectedIncidents.ToList();

        return incidents.All(i => i.IsFlagged == newState)
            ? Enumerable.Empty<CustomerClipRowBaseViewModel>()
            : incidents.Select(i => Bridge.GetItem(i)!).Distinct();
    }

    protected override IEnumerable<CustomerClipRowBaseViewModel> GetClipsToAddTextOverlay()
    {
        // Slide rows are filtered out, so overlays target only non-slide clips.
        return Timeline.SelectedIncidents.ToList().Select(i => Bridge.GetItem(i)!).Where(x => !x.IsSlide).Distinct();
    }

    protected override IEnumerable<CustomerClipRowBaseViewModel> GetClipsForCue()
    {
        return Timeline.SelectedIncidents.ToList().Select(i => Bridge.GetItem(i)!).Distinct();
    }

    protected Optional<CustomerClipRowBaseViewModel> GetFocusedClip()
    {
        // The non-null row is converted implicitly into an Optional; with no focused incident the
        // result is None.
        return Timeline.FocusedIncident != null ? Bridge.GetItem(Timeline.FocusedIncident)! : Optional.None<CustomerClipRowBaseViewModel>();
    }

    protected override IEnumerable<CustomerClipRowBaseViewModel> GetClipsForMarkAsUnwatched()
    {
        return Timeline.SelectedIncidents.ToList().Select(i => Bridge.GetItem(i)!).Distinct();
    }

    protected void SelectOnlyPlayingIncidentWithSelectionSynchronization()
    {
        // Deselects every incident on the activated row first. If the bridge finds no incident for
        // the playback item, selection stays empty and the sync flag is left as it was.
        Timeline.ActivatedRow.Incidents.ForEach(x => x.IsSelected = false);

        if (Bridge.GetIncidentForItem(PlaybackItem) is {} incident)
        {
            incident.IsSelected = true;
            CanSyncSelectionWithPlayback = true;
        }
    }

    protected void DisableSelectionSyncIfSelectionMovedAwayFromPlayback()
    {
        // Acts only while playing and while sync is switched on.
        if (!PlayerState.IsPlaying || !CanSyncSelectionWithPlayback)
            return;

        // Once the first selected item is no longer the playback item, sync stays off until the
        // selection method turns it back on.
        if (Bridge.GetSelectedItems().FirstOrDefault() != PlaybackItem)
        {
            CanSyncSelectionWithPlayback = false;
        }
    }
}
