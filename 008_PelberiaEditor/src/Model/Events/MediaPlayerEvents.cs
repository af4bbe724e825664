/*
 * Defines the pub/sub event types the editor uses to drive and report media playback, together
 * with the payload classes they carry. Commands to the player travel as
 * MediaPlayerActionEventArgs. Its Action value names the command, and each subclass adds that
 * command's parameters, such as a seek position, a rate or a volume. MediaPlayerActionEvent also
 * holds shared ready-made payloads and factory methods, so publishers rarely build the plain
 * commands themselves. The other events report player state, panel and pane changes, edit view
 * changes, content loading and content-row creation, and each is bound to its own payload type.
 */
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Enums;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.ViewModels;
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Model.Events
{
    /// <summary>
    /// Serves both as the event type for player commands and as a catalogue of ready-made payloads
    /// for it.
    /// </summary>
    public class MediaPlayerActionEvent : PubSubEvent<MediaPlayerActionEventArgs>
    {
        /// <summary>
        /// The static fields below are single shared instances. A settable property changed on one
        /// of them, such as IsHotkeyOriginator, stays changed for every later publisher that uses
        /// the same field.
        /// </summary>
        public static readonly MediaPlayerActionEventArgs Play = new MediaPlayerActionEventArgs(MediaPlayerActionType.Play);
        public static readonly MediaPlayerActionEventArgs Pause = new MediaPlayerActionEventArgs(MediaPlayerActionType.Pause);

        /// <summary>
        /// These use the same Play and Pause actions as above, but their
        /// MediaPlayerInducedActionEventArgs type lets a handler tell an induced change from a
        /// plain one. Entering publishes Play and exiting publishes Pause.
        /// </summary>
        public static readonly MediaPlayerActionEventArgs EnterInducedPlay = new MediaPlayerInducedActionEventArgs(MediaPlayerActionType.Play);
        public static readonly MediaPlayerActionEventArgs ExitInducedPlay = new MediaPlayerInducedActionEventArgs(MediaPlayerActionType.Pause);

        /// <summary>
        /// Built by the factory on MediaPlayerActionEventArgs, so the user flag is set here, unlike
        /// on the plain Play and Pause fields.
        /// </summary>
        public static readonly
            MediaPlayerActionEventArgs PlayByUser = MediaPlayerActionEventArgs.PlayByUser();
        public static readonly
            MediaPlayerActionEventArgs PauseByUser = MediaPlayerActionEventArgs.PauseByUser();

        public static readonly MediaPlayerActionEventArgs Close = new MediaPlayerActionEventArgs(MediaPlayerActionType.Close);
        public static readonly MediaPlayerActionEventArgs JumpToLivePreview = new MediaPlayerActionEventArgs(MediaPlayerActionType.JumpToLivePreview);

        /// <summary>
        /// Unlike the fields above, these factories build a new payload on each call because they
        /// take a parameter. Entering a stateful pause publishes Pause and exiting it publishes
        /// Play, and both carry the given sourceId.
        /// </summary>
        public static MediaPlayerActionEventArgs EnterStatefulPause(string sourceId) => new MediaPlayerStatefulActionEventArgs(MediaPlayerActionType.Pause, sourceId);
        public static MediaPlayerActionEventArgs ExitStatefulPause(string sourceId) => new MediaPlayerStatefulActionEventArgs(MediaPlayerActionType.Play, sourceId);
        /// <summary>
        /// The Replay payload carries the Replay action plus the caller's requestPlay flag.
        /// </summary>
        public static MediaPlayerActionEventArgs Replay(bool requestPlay) => new MediaPlayerReplayActionEventArgs(requestPlay);
        public static MediaPlayerActionEventArgs SetAutoPauseMarkers(IEnumerable<AutoPauseMarkerPosition> positions) => new MediaPlayerSetAutoPauseMarkersEventArgs(positions);
    }

    /// <summary>
    /// Uses the same payload type as MediaPlayerActionEvent, but it is a separate event type, so
    /// its subscribers receive only what is published on it.
    /// </summary>
    public class MediaPlayerSyncedActionEvent : PubSubEvent<MediaPlayerActionEventArgs>
    {
    }

    /// <summary>
    /// Base payload for every player command: Action says which command it is, and subclasses add
    /// the parameters that command needs.
    /// </summary>
    public class MediaPlayerActionEventArgs : EventArgs
    {
        public MediaPlayerActionType Action { get; private set; }
        /// <summary>
        /// Publicly settable, unlike the other members, so a publisher can mark the payload after
        /// building it.
        /// </summary>
        public bool IsHotkeyOriginator { get; set; }
        /// <summary>
        /// Both user flags stay null unless the PlayByUser or PauseByUser factory sets them,
        /// because their setters are private to this class. Null therefore means "not stated", not
        /// false.
        /// </summary>
        public bool? IsPlayRequestedByUser { get; private set; }
        public bool? IsPauseRequestedByUser { get; private set; }

        public MediaPlayerActionEventArgs(MediaPlayerActionType action) : base()
        {
            Action = action;
        }

        /// <summary>
        /// Each factory call returns a new instance, so flags set on it do not reach the shared
        /// fields on MediaPlayerActionEvent.
        /// </summary>
        public static MediaPlayerActionEventArgs PlayByUser() => new MediaPlayerActionEventArgs(MediaPlayerActionType.Play) { IsPlayRequestedByUser = true };
        public static MediaPlayerActionEventArgs Pause() => new MediaPlayerActionEventArgs(MediaPlayerActionType.Pause);
        public static MediaPlayerActionEventArgs PauseByUser() => new MediaPlayerActionEventArgs(MediaPlayerActionType.Pause) { IsPauseRequestedByUser = true };

        /// <summary>
        /// Prints only the action name, so subclass payloads print the same as the base; for
        /// example, EnterStatefulPause("x") prints as Pause.
        /// </summary>
        public override string ToString()
        {
            return Action.ToString();
        }
    }

    /// <summary>
    /// Carries the SourceId passed to EnterStatefulPause or ExitStatefulPause alongside the action.
    /// </summary>
    public class MediaPlayerStatefulActionEventArgs : MediaPlayerActionEventArgs
    {
        public string SourceId { get; }

        public MediaPlayerStatefulActionEventArgs(MediaPlayerActionType action, string sourceId) : base(action)
        {
            SourceId = sourceId;
        }
    }

    /// <summary>
    /// Adds no members. Only its type separates an induced play or pause from a plain one, so a
    /// handler has to check the type, since the Action value is the same.
    /// </summary>
    public class MediaPlayerInducedActionEventArgs : MediaPlayerActionEventArgs
    {
        public MediaPlayerInducedActionEventArgs(MediaPlayerActionType action) : base(action)
        {
        }
    }

    /// <summary>
    /// Fixes the action to Replay; RequestPlay is set once, at construction.
    /// </summary>
    public class MediaPlayerReplayActionEventArgs : MediaPlayerActionEventArgs
    {
        public bool RequestPlay { get; }

        public MediaPlayerReplayActionEventArgs(bool requestPlay) : base(MediaPlayerActionType.Replay)
        {
            RequestPlay = requestPlay;
        }
    }

    /// <summary>
    /// The constructor sets none of the volume fields, so Volume and MuteVolume are 0 and IsMute is
    /// null until the publisher assigns them.
    /// </summary>
    public class MediaPlayerVolumeActionEventArgs : MediaPlayerActionEventArgs
    {
        public bool? IsMute { get; set; }
        public double Volume { get; set; }
        public double MuteVolume { get; set; }

        public MediaPlayerVolumeActionEventArgs() : base(MediaPlayerActionType.SetVolume)
        {

        }
    }

    /// <summary>
    /// The constructor fixes the rate. StartPlay can only be given in an object initializer and
    /// stays null otherwise.
    /// </summary>
    public class MediaPlayerRateActionEventArgs : MediaPlayerActionEventArgs
    {
        public double Rate { get; private set; }
        public bool? StartPlay { get; init; }

        public MediaPlayerRateActionEventArgs(double rate) : base(MediaPlayerActionType.SetRate)
        {
            Rate = rate;
        }
    }

    /// <summary>
    /// The constructor defaults leave IsScrubbing null and both request flags false. It accepts
    /// RequestPlay and RequestPause both true without checking them against each other.
    /// </summary>
    public class MediaPlayerSeekToActionEventArgs : MediaPlayerActionEventArgs
    {
        public bool? IsScrubbing { get; private set; }
        public double Position { get; private set; }
        public bool RequestPlay { get; private set; }
        public bool RequestPause { get; private set; }

        /// <summary>
        /// For example, new MediaPlayerSeekToActionEventArgs(12.5) seeks to 12.5 with IsScrubbing
        /// null, RequestPlay false and RequestPause false.
        /// </summary>
        public MediaPlayerSeekToActionEventArgs(double position, bool? isScrubbing = null, bool requestPlay = false, bool requestPause = false) : base(MediaPlayerActionType.SeekTo)
        {
            Position = position;
            IsScrubbing = isScrubbing;
            RequestPlay = requestPlay;
            RequestPause = requestPause;
        }
    }

    /// <summary>
    /// Relative seek: Amount is read according to Format, so the same number can mean frames or
    /// seconds.
    /// </summary>
    public class MediaPlayerSeekByActionEventArgs : MediaPlayerActionEventArgs
    {
        public double Amount { get; private set; }
        public bool CanSeekOutbound { get; private set; }
        public SeekFormatType Format { get; private set; }
        /// <summary>
        /// Set once by the constructor; it holds the id of the playback content the seek came from.
        /// </summary>
        public string OriginatingPlaybackContentId { get; }

        public MediaPlayerSeekByActionEventArgs(SeekFormatType format, double amount, bool canSeekOutbound, string originatingPlaybackContentId) : base(MediaPlayerActionType.SeekBy)
        {
            Amount = amount;
            CanSeekOutbound = canSeekOutbound;
            Format = format;
            OriginatingPlaybackContentId = originatingPlaybackContentId;
        }

        /// <summary>
        /// Two frame modes and one seconds mode; Amount has no unit of its own apart from this
        /// value.
        /// </summary>
        public enum SeekFormatType
        {
            FramesSkip,
            FramesScrub,
            Seconds
        }
    }

    public class MediaPlayerSetAutoPauseMarkersEventArgs : MediaPlayerActionEventArgs
    {
        public IEnumerable<AutoPauseMarkerPosition> Positions { get; }

        /// <summary>
        /// Stores the sequence it is given without enumerating it, so a lazy sequence is evaluated
        /// again by each consumer that walks Positions.
        /// </summary>
        public MediaPlayerSetAutoPauseMarkersEventArgs(IEnumerable<AutoPauseMarkerPosition> positions) : base(MediaPlayerActionType.SetAutoPauseMarkers)
        {
            Positions = positions;
        }
    }

    #region Player Events

    /// <summary>
    /// Unlike the command events above, these events do not carry MediaPlayerActionEventArgs; each
    /// is tied to the payload type given as its type argument.
    /// </summary>
    public class MediaPlayerStateChangedEvent : PubSubEvent<MediaPlayerStateChangedEventArgs>
    {
    }

    public class PlaybackFeaturesChangedEvent : PubSubEvent<PlaybackFeaturesEventArgs>
    {
    }

    /// <summary>
    /// Its payload, MediaPlayerEventArgs, does not derive from EventArgs.
    /// </summary>
    public class MediaPlayerPossessionChangedEvent : PubSubEvent<MediaPlayerEventArgs>
    {
    }

    public class MediaTransitionEvent : PubSubEvent<MediaTransitionEventArgs>
    {
    }

    public class MediaEndedEvent : PubSubEvent<MediaEndedEventArgs>
    {
    }

    public class ToggleToMediaModeEvent : PubSubEvent<ToggleToMediaModeEventArgs>
    {
    }

    public class StatusInfoEvent : PubSubEvent<StatusInfoEventArgs>
    {
    }

    #endregion

    #region Video Pane

    /// <summary>
    /// ActivePanelChangedEvent and ActivePanelInitializedEvent share the PanelChangedEventArgs
    /// payload and differ only in event type.
    /// </summary>
    public class ActivePanelChangedEvent : PubSubEvent<PanelChangedEventArgs>
    {
    }

    public class SelectedDockPaneChangedEvent : PubSubEvent<DockPaneEventArgs>
    {
    }

    public class PanesIsEmptyChangedEvent : PubSubEvent<PanesIsEmptyChangedEventArgs>
    {
    }

    public class ActivePanelInitializedEvent : PubSubEvent<PanelChangedEventArgs>
    {
    }


    public class EditViewChangedEvent : PubSubEvent<EditViewChangedEventArgs>
    {
    }

    public class PanelUnloadedEvent : PubSubEvent<PanelEventArgs>
    {
    }

    #endregion

    #region Video Player

    public class MediaPlayerUnloadContentEvent : PubSubEvent<MediaPlayerContentEventArgs>
    {
    }

    public class MediaPlayerContentChangedEvent : PubSubEvent<MediaPlayerContentChangedEventArgs>
    {
    }

    public class JumpToLiveVideoHeadEvent : PubSubEvent<JumpToLiveVideoHeadEventArgs>
    {
    }

    public class SnapshotPlayerEvent : PubSubEvent<SnapshotPlayerEventArgs>
    {
    }

    #endregion

    #region Game Timestamp Events

    public class CreateContentRowRequestEvent : PubSubEvent<CreateContentRowRequestEventArgs>
    {
    }

    public class CreateContentRowEvent : PubSubEvent<CreateContentRowEventArgs>
    {
    }

    #endregion

    public class PanelOperationEvent : PubSubEvent<PanelOperationEventArgs>
    {
    }

    public class StatusBarVisibilityEvent : PubSubEvent<StatusBarVisibilityEventArgs>
    {
    }

    /// <summary>
    /// Exposes public fields rather than properties and does not derive from EventArgs.
    /// CurrentPossession is an untyped object, so subscribers have to cast it.
    /// </summary>
    public class MediaPlayerEventArgs
    {
        public double Position;

        public object CurrentPossession;

        /// <summary>
        /// This constructor leaves Position at 0, so a subscriber cannot tell an unset position
        /// from a real position of 0.
        /// </summary>
        public MediaPlayerEventArgs(object currentPossession) => CurrentPossession = currentPossession;

        /// <summary>
        /// Chains to the single-argument constructor first to set CurrentPossession, then sets
        /// Position.
        /// </summary>
        public MediaPlayerEventArgs(double position, object currentPossession) : this(currentPossession) => Position = position;
    }

    public class MediaPlayerAssetChangedEventArgs : EventArgs
    {
        public MediaPlayerAssetChangedEventArgs(PlaylistType playlistType) : base()
        {
            PlaylistType = playlistType;
        }

        public PlaylistType PlaylistType { get; private set; }
    }

    /// <summary>
    /// SkipByAmount is an int and stays 0 until set.
    /// </summary>
    public class MediaPlayerSkipEventArgs : EventArgs
    {
        public int SkipByAmount { get; set; }
    }

    /// <summary>
    /// Only MediaTransitionOrigin is fixed at construction; the publisher sets the rest. Unset,
    /// MediaPlayerMode stays null and SeekTimeIntoNextClip stays TimeSpan.Zero.
    /// </summary>
    public class MediaTransitionEventArgs : EventArgs
    {
        public bool IsForward { get; set; }
        public StreamPlaybackMode? MediaPlayerMode { get; set; }
        public TimeSpan SeekTimeIntoNextClip { get; set; }
        public string OriginatingPlaybackContentId { get; set; }
        public MediaTransitionBehaviorMode MediaTransitionBehaviorMode { get; set; }

        public MediaTransitionOrigin MediaTransitionOrigin { get; }

        public MediaTransitionEventArgs(MediaTransitionOrigin mediaTransitionOrigin)
        {
            MediaTransitionOrigin = mediaTransitionOrigin;
        }
    }

    public class MediaEndedEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor, so the direction cannot change after the payload is
        /// published.
        /// </summary>
        public bool IsReverse { get; }
        public MediaEndedEventArgs(bool isReverse) => IsReverse = isReverse;
    }

    public class StatusInfoEventArgs : EventArgs
    {
        public string InfoMessage { get; set; }
        public string DetailedMessage { get; set; }
        public bool IsVideoOverlay { get; set; }
    }

    /// <summary>
    /// Content is publicly settable and null until assigned.
    /// </summary>
    public class MediaPlayerContentEventArgs : EventArgs
    {
        public IPlaybackContent Content { get; set; }
    }

    /// <summary>
    /// Carries both the new and the old content, so a subscriber can compare them. Either one is
    /// null if the publisher leaves it unset.
    /// </summary>
    public class MediaPlayerContentChangedEventArgs : EventArgs
    {
        public PlaylistType PlaylistType { get; set; }
        public IPlaybackContent NewContent { get; set; }
        public IPlaybackContent OldContent { get; set; }
    }

    /// <summary>
    /// Extends the content payload with load options. Only MediaPlayerMode and InitiatedByUser are
    /// fixed at construction; every other member has a public setter.
    /// </summary>
    public class MediaPlayerLoadContentEventArgs : MediaPlayerContentEventArgs
    {
        public StreamPlaybackMode MediaPlayerMode { get; }
        public bool KeepVideoSource { get; set; }
        /// <summary>
        /// Defaults to seeking to the start with RequestPlay set, so a load without a SeekMode starts
        /// at the beginning.
        /// </summary>
        public SeekMode SeekMode { get; set; } = new SeekToStart(true);
        /// <summary>
        /// Null when the publisher does not set it, which is distinct from false.
        /// </summary>
        public bool? AutoPlay { get; set; }
        public PlaybackRateBehaviorMode PlaybackRateBehaviorMode { get; set; }
        public PanelDescriptor Panel { get; set; }
        public PlaylistType PlaylistType { get; set; }
        public LanvaLix.Editor.EditType? EditType { get; set; }
        public bool CanSeekOutbound { get; set; }
        public bool StartWithLivePreview { get; set; }
        /// <summary>
        /// Set only through the constructor's optional parameter, which defaults to false.
        /// </summary>
        public bool InitiatedByUser { get; }
        public ShapeActionData ActionData { get; set; }

        /// <summary>
        /// For example, new MediaPlayerLoadContentEventArgs(mode) gives InitiatedByUser false and
        /// the SeekToStart(true) from SeekMode's initializer.
        /// </summary>
        public MediaPlayerLoadContentEventArgs(StreamPlaybackMode mediaPlayerMode, bool initiatedByUser = false) : base()
        {
            MediaPlayerMode = mediaPlayerMode;
            InitiatedByUser = initiatedByUser;
        }
    }

    /// <summary>
    /// Content is an array, so one payload can carry several items for a single panel.
    /// </summary>
    public class SelectedContentChangedEventArgs : EventArgs
    {
        public IPlaybackContent[] Content { get; set; }
        public PanelDescriptor Panel { get; set; }
        public bool IsActivePanel { get; set; }
    }

    public class MediaPlayerContentSeekingEventArgs : EventArgs
    {
        public IPlaybackContent PlaybackContent { get; }
        public SeekMode SeekMode { get; }

        public MediaPlayerContentSeekingEventArgs(IPlaybackContent playbackContent, SeekMode seekMode)
        {
            PlaybackContent = playbackContent;
            // A null seekMode falls back to the same seek-to-start with RequestPlay used by
            // MediaPlayerLoadContentEventArgs, so SeekMode is never null here.
            SeekMode = seekMode ?? new SeekToStart(true);
        }
    }

    public class MediaPlayerClipChangedEventArgs : EventArgs
    {
        public string ClipId { get; set; }
        public PlaylistType PlaylistType { get; set; }
    }

    public class MediaPlayerStateChangedEventArgs : EventArgs
    {
        public Playback.MediaState State { get; set; }
        public MediaContentType ContentType { get; set; }
    }

    public class PlaybackFeaturesEventArgs : EventArgs
    {
        public Playback.PlaybackFeatures Features { get; set; }

        public PlaybackFeaturesEventArgs(Playback.PlaybackFeatures features) => Features = features;
    }

    public class MediaControlPanelEventArgs : EventArgs
    {
        public Playback.MediaState MediaState { get; set; }

        public MediaControlPanelEventArgs(Playback.MediaState mediaState) => MediaState = mediaState;
    }

    #region Video Pane

    /// <summary>
    /// Base for the panel payloads; PanelDescriptor is fixed at construction.
    /// </summary>
    public class PanelEventArgs : EventArgs
    {
        public PanelDescriptor PanelDescriptor { get; }

        public PanelEventArgs(PanelDescriptor panelDescriptor) : base() => PanelDescriptor = panelDescriptor;
    }

    /// <summary>
    /// Adds HasSelection, which stays false unless the publisher sets it.
    /// </summary>
    public class PanelChangedEventArgs : PanelEventArgs
    {
        public bool HasSelection { get; set; }

        public PanelChangedEventArgs(PanelDescriptor panelDescriptor) : base(panelDescriptor)
        {
        }
    }

    public class DockPaneEventArgs : EventArgs
    {
        public PanelPlacement Placement { get; }
        public PanelDescriptor OldDockPaneDescriptor { get; }
        public bool OldPaneRequestsPlaybackStop { get; }

        /// <summary>
        /// The tuple assignment sets all three read-only properties in one statement.
        /// </summary>
        public DockPaneEventArgs(PanelPlacement placement, PanelDescriptor oldDockPaneDescriptor, bool oldPaneRequestsPlaybackStop) => (Placement, OldDockPaneDescriptor, OldPaneRequestsPlaybackStop) = (placement, oldDockPaneDescriptor, oldPaneRequestsPlaybackStop);
    }

    /// <summary>
    /// Four read-only flags, one per pane position, all set together by the constructor.
    /// </summary>
    public class PanesIsEmptyChangedEventArgs : EventArgs
    {
        public bool IsTopLeftBottomEmpty { get; }
        public bool IsTopRightEmpty { get; }
        public bool IsBottomLeftEmpty { get; }
        public bool IsBottomRightEmpty { get; }

        public PanesIsEmptyChangedEventArgs(bool isTopLeftBottomEmpty, bool isTopRightEmpty, bool isBottomLeftEmpty, bool isBottomRightEmpty) => (IsTopLeftBottomEmpty, IsTopRightEmpty, IsBottomLeftEmpty, IsBottomRightEmpty) = (isTopLeftBottomEmpty, isTopRightEmpty, isBottomLeftEmpty, isBottomRightEmpty);
    }

    /// <summary>
    /// The constructor fixes Placement, ViewType and EditType; IsUnloaded, EditId and PlaylistType
    /// can be set afterwards.
    /// </summary>
    public class EditViewChangedEventArgs : EventArgs
    {
        public EditViewChangedEventArgs(PanelPlacement placement, PresentationViewType viewType, LanvaLix.Editor.EditType? editType) => (Placement, ViewType, EditType) = (placement, viewType, editType);
        public bool IsUnloaded { get; set; }
        public string EditId { get; set; }
        public PlaylistType PlaylistType { get; set; }
        public PanelPlacement Placement { get; }
        public PresentationViewType ViewType { get; }
        public LanvaLix.Editor.EditType? EditType { get; }
    }

    /// <summary>
    /// Always reports the Playlist view type. It requires a non-null edit type and stores it in the
    /// base's nullable EditType.
    /// </summary>
    public class EditIdChangedEventArgs : EditViewChangedEventArgs
    {
        public EditIdChangedEventArgs(PanelPlacement placement, LanvaLix.Editor.EditType editType) : base(placement, PresentationViewType.Playlist, editType) { }
        public string PreviousEditId { get; set; }
    }

    /// <summary>
    /// Like EditIdChangedEventArgs, it fixes the view type to Playlist. PreviousPlacement is set by
    /// the constructor but stays publicly settable.
    /// </summary>
    public class EditPlacementChangedEventArgs : EditViewChangedEventArgs
    {
        public EditPlacementChangedEventArgs(PanelPlacement placement, LanvaLix.Editor.EditType editType, PanelPlacement previousPlacement) : base(placement, PresentationViewType.Playlist, editType) { PreviousPlacement = previousPlacement; }
        public PanelPlacement PreviousPlacement { get; set; }
    }

    #endregion

    #region Video Player

    /// <summary>
    /// EditId is set by the constructor but can be replaced later.
    /// </summary>
    public class JumpToLiveVideoHeadEventArgs : EventArgs
    {
        public string EditId { get; set; }
        public JumpToLiveVideoHeadEventArgs(string editId) => EditId = editId;
    }

    public class SnapshotPlayerEventArgs : EventArgs
    {
        public SnapshotTarget Target { get; set; }
        public SnapshotPlayerEventArgs(SnapshotTarget target) => Target = target;
    }

    public class ToggleToMediaModeEventArgs : EventArgs
    {
        public ShapeActionData ActionData { get; }
        public ToggleToMediaModeEventArgs(ShapeActionData actionData) => ActionData = actionData;
    }
    #endregion

    #region Video Pane Operation

    /// <summary>
    /// Placement and Type are both settable. A new payload has Type None, because None is the first
    /// member and an enum field defaults to 0.
    /// </summary>
    public class PanelOperationEventArgs : EventArgs
    {
        public PanelPlacement Placement { get; set; }
        public ActionType Type { get; set; }

        public enum ActionType { None, Hide, Show, Open, Close }
    }

    /// <summary>
    /// CanShow comes from the constructor and stays settable.
    /// </summary>
    public class StatusBarVisibilityEventArgs : EventArgs
    {
        public bool CanShow { get; set; }

        public StatusBarVisibilityEventArgs(bool canShow)
        {
            CanShow = canShow;
        }
    }

    #endregion
}
