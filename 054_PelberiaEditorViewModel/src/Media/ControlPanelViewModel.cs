/*
 * Drives a media player's control panel by turning button commands, hotkey actions and slider
 * gestures into events on the shared event manager, such as play, pause, seek, rate, volume, trim,
 * cut and content-load requests. It mirrors player, content and configuration state back into
 * bindable properties, slider markers and command availability. SetContent swaps the current
 * content: the Current setter rewires content listeners and raises a content-changed event, then
 * UpdateTrims queues a marker refresh on the dispatcher. The constructor creates the slider and
 * stopwatch, then the commands, and only then the subscriptions that re-query those commands. Trim
 * requests come back through a trim-result event that can reposition the player and run a
 * follow-up action. Volume changes are written to user configuration after one second without
 * further changes, and Dispose releases the Rx subscriptions and configuration handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Serilog;
using Pelberia.Client;
using Pelberia.Client.Controls.Slider;
using Pelberia.Client.Controls.Slider.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.ViewModels;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Services;
using Pelberia.Editor.Infrastructure.Services.Tagging;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Model.Tagging;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Service.Playback;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Panels.Timeline;
using Pelberia.Editor.ViewModel.Services.HotKeys;
using Pelberia.Editor.ViewModel.Services.Tagging;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.TextOverlays;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using LanvaLix.Editor;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Media;

using Constants = Pelberia.Editor.Model.Constants;

public partial class ControlPanelViewModel : ReactiveObject, IMediaControlPanel, IAppActionTarget, IClosingAwareViewModel, IDisposable
{
    /// <summary>
    /// Counter behind the manual-clip requester id. NextNewManualClipRequesterId raises it before a
    /// clip is created, and StopNewClip ends the clip under the current value, so a start and its
    /// stop share one id for as long as no other clip is started in between.
    /// </summary>
    private ulong _currentNewManualClipRequesterIndex;
    private bool _canTrim;
    private bool _areCondensedPlaybackFlagsEnabled;
    /// <summary>
    /// Live flag seen on the previous UpdateLiveState call. Comparing it with the new value is how
    /// a switch from live to non-live content is noticed.
    /// </summary>
    private bool _oldIsLive;
    /// <summary>
    /// Pushed by HandlePostHotkeyActionExecution and exposed as ShowControlPanelRequested, so views
    /// can reveal the panel after certain editing hotkeys.
    /// </summary>
    private readonly Subject<Unit> _showControlPanelRequestedObservable = new Subject<Unit>();
    /// <summary>
    /// Backing field of Current. The position helpers below read it directly and unwrap its Content
    /// to find the playback range start.
    /// </summary>
    private IMediaPlayerContent _content;
    private Guid _activePlayerId;
    private bool _isFullScreen;
    private bool _startTaggingAfterFullScreen;
    /// <summary>
    /// Set on every dragged-position change and cleared by SetPosition. The throttled scrub in
    /// SetupSlider only fires while it is still true, so a real seek made in the meantime drops a
    /// pending scrub.
    /// </summary>
    private bool _scrub;
    /// <summary>
    /// Latest pane layout reported by PanesIsEmptyChangedEvent. It stays null until the first event
    /// arrives.
    /// </summary>
    private PanesIsEmptyChangedEventArgs _lastPanesIsEmptyChangedEventArgs;
    private readonly InfrastructureBroker _infrastructureBroker;
    private readonly AppBroker _appBroker;
    private readonly ContextBroker _contextBroker;
    private readonly IMediaPlaybackService _playbackService;
    private readonly Mvvm.IMvvmManager _mvvm;
    private readonly IDialogService _dialogService;
    private readonly IAppActionService _appActionsService;
    private readonly IUserConfigurationService _configuration;
    private readonly IScopeAccessProvider _scopeAccess;
    private readonly IEventManager _eventManager;
    private readonly IMediaPlayerPlacementService _playerPositionService;
    private readonly IDispatcher _dispatcher;
    private readonly ICondensePlaybackHandler _condensePlayback;
    private readonly TaggingViewModel _taggingViewModel;
    private readonly ITaggingCommander _taggingCommander;
    private readonly IEditProvider _editProvider;
    private readonly IFnHotKeyManager _fnHotKeyManager;
    /// <summary>
    /// Fn-key-to-edit assignments, replaced as a whole by the hotkey manager subscription with only
    /// the entries that carry an EditId. It starts empty, so CanCopyToSelectedEdit is false until
    /// that subscription delivers.
    /// </summary>
    private IReadOnlyList<EditHotKeyAssignment> _customEditHotKeyAssignments = new List<EditHotKeyAssignment>();
    /// <summary>
    /// Owns the Rx and event-manager subscriptions made in the constructor, together with the
    /// slider. Dispose releases them in one call.
    /// </summary>
    private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
    private readonly ISessionPlaybackRateToggle _sessionPlaybackRateToggle;
    private readonly ISessionPlaybackRatePreference _sessionPlaybackRatePreference;
    /// <summary>
    /// Holds the playback rate from before a press-and-hold rate key went down. IsSaved marks a
    /// hold in progress, and DoSetPlaybackRate reads it so that a temporary held rate is not stored
    /// as the session preference.
    /// </summary>
    private readonly ValueSaver<double> _playbackRateSaver = new ValueSaver<double>();

    /// <summary>
    /// Rate shown in the UI. It follows the player's rate and, while no media is loaded, the
    /// session's preferred rate. SetDisplayPlaybackRate is the only writer, so the dependent
    /// properties are raised together.
    /// </summary>
    private double _displayPlaybackRate = 1;
    /// <summary>
    /// Whether playback was running when a press-and-hold rate key went down. On key-up a false
    /// value makes the control panel leave the induced play that the held key started.
    /// </summary>
    private readonly ValueSaver<bool> _playbackIsPlayingSaver = new ValueSaver<bool>();

    private CompositeDisposable _frameMarkersSubscriptions = new CompositeDisposable();

    public ICommand PauseCommand { get; private set; }
    public ICommand PlayPauseCommand { get; private set; }
    public IDelegateCommand PreviousClipCommand { get; private set; }
    public IDelegateCommand NextClipCommand { get; private set; }
    public IDelegateCommand ReplayCommand { get; private set; }
    public ICommand ToggleModeCommand { get; private set; }
    public ICommand ToggleZoomCommand { get; private set; }
    public ICommand SetMeasureInToClickedPositionCommand { get; private set; }
    public ICommand SetMeasureOutToClickedPositionCommand { get; private set; }
    public ICommand ToggleMeasureCommand { get; private set; }
    public ICommand CopyMeasurementToClipboardCommand { get; private set; }
    public IDelegateCommand SlowMotionCommand { get; private set; }
    public IDelegateCommand<BackForwardOperation> SkipCommand { get; private set; }
    public IDelegateCommand AddPlayingItemToDestinationCommand { get; private set; }

    public ICommand ToggleCutInCommand { get; private set; }
    public ICommand ToggleCutOutCommand { get; private set; }
    public ICommand SetCutOrTrimInToClickedPositionCommand { get; private set; }
    public ICommand SetCutOrTrimOutToClickedPositionCommand { get; private set; }
    public ICommand SetCurOrTrimInToCurrentPositionCommand { get; private set; }
    public ICommand SetCutOrTrimOutToCurrentPositionCommand { get; private set; }
    public IDelegateCommand ExtendInCommand { get; private set; }
    public IDelegateCommand ExtendOutCommand { get; private set; }
    public IDelegateCommand ToggleNewClipCommand { get; private set; }
    public IDelegateCommand<OpenTaggingParameters> TagCommand { get; private set; }
    public IDelegateCommand<string> FocusOpenedTaggingTemplateCommand { get; private set; }
    public IDelegateCommand<string> CopyPlayingItemToSelectedEditCommand { get; private set; }
    public ICommand OpenTextOverlayBarCommand { get; private set; }
    public ICommand CloseTextOverlayBarCommand { get; private set; }
    public IDelegateCommand FullScreenCommand { get; private set; }
    public IDelegateCommand LeaveFullScreenCommand { get; private set; }
    public IDelegateCommand TheaterCommand { get; private set; }
    public IDelegateCommand SetPlaybackRateCommand { get; private set; }
    public IDelegateCommand IncrementRateCommand { get; private set; }
    public IDelegateCommand DecrementRateCommand { get; private set; }
    public IDelegateCommand StepPlaybackRateUpCommand { get; private set; }
    public IDelegateCommand StepPlaybackRateDownCommand { get; private set; }
    public IDelegateCommand MuteUnmuteCommand { get; private set; }
    public IDelegateCommand UndockPlayerCommand { get; private set; }
    public IDelegateCommand DockPlayerCommand { get; private set; }
    public IDelegateCommand ToggleAreCondensePlaybackFlagsEnabledCommand { get; private set; }
    public IDelegateCommand<CuePosition> CueCommand { get; private set; }
    public ICommand ToggleIsAutoplayClipModeCommand { get; private set; }
    public ICommand SnapshotCommand { get; private set; }
    public ICommand EditTextOverlayCommand { get; private set; }
    public IDelegateCommand PreviousTextOverlayTimeframeCommand { get; private set; }
    public IDelegateCommand NextTextOverlayTimeframeCommand { get; private set; }

    /// <summary>
    /// Fires once per handled hotkey in the editing and measure group. See
    /// HandlePostHotkeyActionExecution for the list.
    /// </summary>
    public IObservable<Unit> ShowControlPanelRequested => _showControlPanelRequestedObservable;
    public bool CanEditTextOverlay => CanEdit;
    /// <summary>
    /// FullScreenTheater counts as full screen here and as theater in IsTheaterMode, so both flags
    /// can be true at once.
    /// </summary>
    public bool IsFullScreenMode => _playerPositionService.ViewMode is AppViewMode.FullScreen or AppViewMode.FullScreenTheater;
    public bool IsTheaterMode => _playerPositionService.ViewMode is AppViewMode.Theater or AppViewMode.FullScreenTheater;
    public bool IsTheaterVisible => _playerPositionService.Position.IsDocked && !IsTheaterMode;
    /// <summary>
    /// Leaving full screen stays possible even when basic controls are disabled, so the user is
    /// never stuck in full screen because the loaded content blocks the controls.
    /// </summary>
    public bool CanToggleFullScreen => ControlState.CanUseBasicControls || IsFullScreenMode;
    /// <summary>
    /// Entering theater needs basic controls and a docked player, while leaving it only needs the
    /// player to be in a theater mode.
    /// </summary>
    public bool CanToggleTheater => (ControlState.CanUseBasicControls && _playerPositionService.Position.IsDocked) || IsTheaterMode;
    /// <summary>
    /// Reflects the current counter without changing it. After two manual clips it reads
    /// NewManualClipRequester2, which is the id StopNewClip ends.
    /// </summary>
    public string NewManualClipRequesterId => $"NewManualClipRequester{_currentNewManualClipRequesterIndex}";

    /// <summary>
    /// True when some text overlay frame marker lies more than half a frame step before pos. With a
    /// 40 ms step and pos 1000, a marker at 990 counts as the current frame and is skipped, while
    /// one at 970 qualifies.
    /// </summary>
    public bool CanPreviousTextOverlayTimeframe(double pos) => Slider.FrameMarkers.Any(x => x.CurrentPosition < pos - (PlayerState.FrameStepDuration.TotalMilliseconds / 2));
    /// <summary>
    /// Mirror of the previous check. With a 40 ms step and pos 1000, markers above 1020 qualify, so
    /// a marker sitting on the current frame does not count as the next one.
    /// </summary>
    public bool CanNextTextOverlayTimeframe(double pos) => Slider.FrameMarkers.Any(x => x.CurrentPosition > pos + (PlayerState.FrameStepDuration.TotalMilliseconds / 2));
    
    [Reactive]
    public partial bool HasFrameMarkers { get; private set; }

    /// <summary>
    /// Increments before reading, so the first manual clip gets index 1 and each new clip gets an
    /// id that no earlier clip of this instance used.
    /// </summary>
    private string NextNewManualClipRequesterId()
    {
        _currentNewManualClipRequesterIndex++;
        return NewManualClipRequesterId;
    }

    /// <summary>
    /// pos is a relative slider position. The player is first seeked there with a pause request and
    /// the marker animates. The trim then goes out in absolute time with SyncPosToTrimIn, so the
    /// result handler seeks again to the trim-in the content actually accepted.
    /// </summary>
    private void SetTrimInPos(double pos)
    {
        SetPosition(pos, false, true);
        Slider[SliderMarkerType.TrimIn].AnimateHit();
        Trim(ToAbsolutePosition(pos), options: TrimSyncOptions.SyncPosToTrimIn);
    }

    /// <summary>
    /// Out-point counterpart of SetTrimInPos. It leaves the trim start null and syncs the position
    /// to the accepted trim-out.
    /// </summary>
    private void SetTrimOutPos(double pos)
    {
        SetPosition(pos, false, true);
        Slider[SliderMarkerType.TrimOut].AnimateHit();
        Trim(null, ToAbsolutePosition(pos), options: TrimSyncOptions.SyncPosToTrimOut);
    }

    /// <summary>
    /// Adds the playback range start to a relative position. Convert.ToUInt64 rounds to the nearest
    /// integer and throws OverflowException for negative input. With a range start of 60000, a
    /// relative 1500.4 becomes 61500.
    /// </summary>
    private ulong ToAbsolutePosition(double relativePosition) => Convert.ToUInt64(relativePosition) + GetAbsoluteStartTime();

    /// <summary>
    /// Inverse of ToAbsolutePosition. With a range start of 60000, an absolute 61500 maps back to
    /// 1500.
    /// </summary>
    private ulong ToRelativePosition(ulong absolutePosition) => absolutePosition - GetAbsoluteStartTime();

    /// <summary>
    /// Absolute player position rounded to whole units, used as the point for cut and trim requests
    /// made at the current playhead.
    /// </summary>
    private ulong GetAbsolutePosition() => Convert.ToUInt64(PlayerState.AbsolutePosition);

    /// <summary>
    /// Content that does not implement IPlaybackTimingsWithPlaybackMode yields 0, so relative and
    /// absolute positions coincide for it.
    /// </summary>
    private ulong GetAbsoluteStartTime() => (_content.Content as IPlaybackTimingsWithPlaybackMode)?.GetPlaybackRangeStartTime() ?? 0;

    private ulong GetAbsoluteEndTime() => (_content.Content as IPlaybackTimingsWithPlaybackMode)?.GetPlaybackRangeEndTime() ?? 0;

    private ulong GetStartTimeOrDefault()
    {
        if (_content.Content is IPlaybackTimingsWithPlaybackMode mode)
        {
            return mode.GetPlaybackRangeStartTime();
        }

        return (_content.Content as IPlaybackRange)?.GetPlaybackStartTime() ?? 0;
    }

    private ulong GetEndTimeOrDefault()
    {
        if (_content.Content is IPlaybackTimingsWithPlaybackMode mode)
        {
            return mode.GetPlaybackRangeEndTime();
        }

        return (_content.Content as IPlaybackRange)?.GetPlaybackEndTime() ?? 0;
    }

    /// <summary>
    /// The dialog view model is resolved before the player is undocked, then shown through the
    /// dialog service.
    /// </summary>
    private void DoUndockPlayer()
    {
        PlayerDialogViewModel vm = DependencyResolver.Get<PlayerDialogViewModel>();

        _playerPositionService.Undock();

        _dialogService.NavigateTo(() => vm, false);
    }

    /// <summary>
    /// Flips the flag, then switches the condense handler to match. The markers are refreshed
    /// afterwards because the CondenseIn marker's visibility and enabled state depend on whether
    /// the handler is active.
    /// </summary>
    private void DoToggleAreCondensedPlaybackFlagsEnabled()
    {
        AreCondensedPlaybackFlagsEnabled = !AreCondensedPlaybackFlagsEnabled;

        if (AreCondensedPlaybackFlagsEnabled)
        {
            _condensePlayback.Enable();
        }
        else
        {
            _condensePlayback.Disable();
        }

        UpdateTrims();
    }

    /// <summary>
    /// Docking is queued on the dispatcher instead of running inside the command call.
    /// </summary>
    private void DoDockPlayer()
    {
        _dispatcher.BeginInvoke(() =>
        {
            _playerPositionService.Dock();
        });
    }

    /// <summary>
    /// Mute and Unmute keep the pre-mute volume in _unMuteVolume. For example, a volume of 0.7
    /// becomes 0 on mute and 0.7 again on unmute. Each Volume change also publishes a volume action
    /// through the Volume setter.
    /// </summary>
    private void DoMuteUnmuteCommand()
    {
        if (IsMuted)
        {
            Unmute();
        }
        else
        {
            Mute();
        }
    }

    private double _unMuteVolume;
    /// <summary>
    /// True only while the live preview window is the reason the player is muted.
    /// ToggleLivePreviewEventHandler uses it to decide whether closing the preview restores the
    /// volume.
    /// </summary>
    private bool _isMutedForLivePreview;

    private void Unmute()
    {
        Volume = _unMuteVolume;
    }

    private void Mute()
    {
        _unMuteVolume = Volume;
        Volume = 0;
    }

    /// <summary>
    /// Publishes a user pause without checking state. The PauseCommand gate (CanPause) ensures it
    /// runs only while playing.
    /// </summary>
    private void DoPauseCommand()
    {
        _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(MediaPlayerActionEventArgs.PauseByUser());
    }

    /// <summary>
    /// At a visible trim boundary in the playback direction, play/pause is refused and the boundary
    /// marker flashes instead, so playback cannot be toggled at the edge it would run past.
    /// Otherwise the message is the opposite of the current IsPlaying state. A null isHotKey, as
    /// sent by plain command execution, counts as not from a hotkey.
    /// </summary>
    private void DoPlayPauseCommand(bool? isHotKey)
    {
        if (StayOnPosition(out SliderMarkerViewModel marker))
        {
            marker?.AnimateHit();
            return;
        }

        MediaPlayerActionEventArgs msg = PlayerState.IsPlaying
            ? MediaPlayerActionEventArgs.PauseByUser()
            : MediaPlayerActionEventArgs.PlayByUser();

        msg.IsHotkeyOriginator = isHotKey ?? false;
        
        _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(msg);
    }

    /// <summary>
    /// Both clip-navigation commands go through the app action service with HotKey.None, so they
    /// take the same path as the menu actions of the same key.
    /// </summary>
    private void DoPreviousClipCommand()
    {
        _appActionsService.Execute(ActionKeys.PreviousClip, HotKey.None);
    }
    private void DoNextClipCommand()
    {
        _appActionsService.Execute(ActionKeys.NextClip, HotKey.None);
    }

    /// <summary>
    /// The stopwatch is told the seek goes to 0. The replay request asks to keep playing when the
    /// player was playing or had reached the end, so replaying ended media starts it again.
    /// </summary>
    private void DoReplayCommand()
    {
        MeasureStopwatch.OnUserSeek(0);
        _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(MediaPlayerActionEvent.Replay(PlayerState.IsPlaying || PlayerState.IsPlaybackEnded));
    }

    [Reactive]
    public partial bool IsCreatingNewClip { get; private set; }

    /// <summary>
    /// IsCreatingNewClip decides the direction, so one command or hotkey both starts and finishes a
    /// manual clip.
    /// </summary>
    private void DoToggleNewClip()
    {
        if (IsCreatingNewClip)
        {
            StopNewClip();
        }
        else
        {
            StartNewClip();
        }
    }

    /// <summary>
    /// Returns false when nothing is loaded. Otherwise it returns the result of
    /// CreateManualUntaggedClip, which Execute reports as handled or not.
    /// </summary>
    private bool StartNewClip()
    {
        IPlaybackContent content = Current?.Content;
        if (content is null)
        {
            return false;
        }

        return CreateManualUntaggedClip(content);
    }

    /// <summary>
    /// Any clip in progress is ended first under its old requester id, before the counter moves on.
    /// For content that is not stream media, that stop still happens and the method returns false
    /// without starting a clip.
    /// </summary>
    private bool CreateManualUntaggedClip(IPlaybackContent content)
    {
        StopNewClip();

        if (content is not IStreamMediaContent streamMediaContent)
        {
            return false;
        }

        IsCreatingNewClip = true;

        // Tags armed as sustained labels in the open tagging templates are attached to the new
        // clip, along with the template they came from.
        ArmedSustainedLabelTagsResult armedResult = ArmedSustainedLabelTagResolver.ResolveFromOpenTemplates(_taggingViewModel.OpenTemplates, _contextBroker.UserContext);
        // NextNewManualClipRequesterId advances the counter here, so the clip is created under a
        // fresh id that the next StopNewClip ends.
        CreateClipData data = new CreateClipData(armedResult.Tags, ShapeType.LineBox, 0, 0, "#15499E", NextNewManualClipRequesterId());

        _taggingCommander.CreateClips(new[] { data }, Current.PanelHost, streamMediaContent, armedResult.UsedTemplateId);
        return true;
    }

    /// <summary>
    /// Ends the clip under the current requester id at the player's absolute position, with no
    /// extra tags. It returns false only when no content is loaded. IsCreatingNewClip is not
    /// checked, so callers also use it to close out state before starting a clip.
    /// </summary>
    private bool StopNewClip()
    {
        if (Current?.Content is null)
        {
            return false;
        }

        IsCreatingNewClip = false;

        _taggingCommander.EndClip(NewManualClipRequesterId, PlayerState.AbsolutePosition, Array.Empty<EventTag>());
        return true;
    }

    /// <summary>
    /// While paused by the user, the next rate is computed with that flag and startPlay is true, so
    /// even an unchanged rate is republished to resume playback. Otherwise startPlay stays null and
    /// nothing is published when the rate would not change, for example when the increment is
    /// already at the last step.
    /// </summary>
    private void DoChangeRate(bool isIncrement)
    {
        bool wasPausedByUser = IsPausedByUser();
        double nextRate = PlaybackRateStateManager.GetNextRate(isIncrement, PlayerState.PlaybackRate, wasPausedByUser);
        bool rateChanged = !PlayerState.PlaybackRate.NearEquals(nextRate);
        bool? playWhenRewind = wasPausedByUser ? true : null;

        if (rateChanged || playWhenRewind == true)
        {
            DoSetPlaybackRate(nextRate, playWhenRewind);
        }
    }

    private bool IsPausedByUser() => PlayerState.IsPausedByUser();

    /// <summary>
    /// PlaybackRateStateManager picks the slow-motion rate that follows the current one, and it
    /// goes out like any other rate change.
    /// </summary>
    private void DoSetSlowMotionRate() => DoSetPlaybackRate(PlaybackRateStateManager.GetNextSlowMotion(PlayerState.PlaybackRate));

    /// <summary>
    /// Accepts any object whose text parses as a number, such as the string "0.5" from a flyout.
    /// Null or non-numeric values are ignored without an error.
    /// </summary>
    private void DoSetRate(object rate)
    {
        if (rate == null || !double.TryParse(rate.ToString(), out _))
        {
            return;
        }

        DoSetPlaybackRate(Convert.ToDouble(rate));
    }

    /// <summary>
    /// The display rate updates first, so the UI follows even with no media loaded.
    /// Session-persisted rates become the preferred rate only when no media is loaded or no
    /// press-and-hold is active, so a temporarily held rate is not remembered. Fast-forward and
    /// rewind toggle rates are stored separately. Without media, no event is published.
    /// </summary>
    private void DoSetPlaybackRate(double rate, bool? startPlay = null)
    {
        SetDisplayPlaybackRate(rate);

        if (PlaybackRateStateManager.IsSessionPersistedPlaybackRate(rate))
        {
            if (!PlayerState.HasMedia || !_playbackRateSaver.IsSaved)
            {
                _sessionPlaybackRatePreference.SetPreferredRate(rate);

                if (PlaybackRateStateManager.IsFastForwardSessionRateEngaged(rate))
                {
                    _sessionPlaybackRatePreference.SetSessionForwardToggleRate(rate);
                }
                else if (PlaybackRateStateManager.IsRewindSessionRateEngaged(rate))
                {
                    _sessionPlaybackRatePreference.SetSessionReverseToggleRate(rate);
                }
            }
        }
        if (PlayerState.HasMedia == false)
        {
            return;
        }

        _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(new MediaPlayerRateActionEventArgs(rate) { StartPlay = startPlay });
    }

    /// <summary>
    /// While playing, a skip toward a visible trim boundary that the playhead is already on is
    /// refused and the marker flashes. Frame skips move by SignedValue frame steps and second skips
    /// by SignedValue times 1000 ms. For example, -5 seconds from 2000 ms tells the stopwatch 0
    /// after clamping.
    /// </summary>
    private void DoSkip(BackForwardOperation operation)
    {
        if (PlayerState.IsPlaying && StayOnPosition(out SliderMarkerViewModel marker, operation.IsForwardOperation))
        {
            marker.AnimateHit();
            return;
        }

        // FramesSkip is the default, so any unit other than Seconds is sent as a frame skip.
        MediaPlayerSeekByActionEventArgs.SeekFormatType format = MediaPlayerSeekByActionEventArgs.SeekFormatType.FramesSkip;
        switch (operation.Unit)
        {
            case BackForwardUnit.Seconds:
                format = MediaPlayerSeekByActionEventArgs.SeekFormatType.Seconds;
                break;
            case BackForwardUnit.Frames:
                format = MediaPlayerSeekByActionEventArgs.SeekFormatType.FramesSkip;
                break;
        }

        OnUserSeekBy(operation.Unit == BackForwardUnit.Frames ? operation.SignedValue * PlayerState.FrameStepDuration.TotalMilliseconds : operation.SignedValue * 1000);
        // The outbound-seek flag comes from the current content. Without content it is false and
        // the content id is null.
        bool canSeekOutable = Current?.CanSeekOutbound ?? false;
        _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(new MediaPlayerSeekByActionEventArgs(format, operation.SignedValue, canSeekOutable, Current?.Content?.Id));
    }

    private void DoAddPlayingItemToDestination()
    {
        _eventManager.GetEvent<AddPlayingItemToDestinationRequestEvent>()
            .Publish(new AddPlayingItemToDestinationRequestEventArgs());
    }

    /// <summary>
    /// Works only in media mode. Video content gets an inner trim at the playhead, while other
    /// content types, including a null ContentType, get a cut.
    /// </summary>
    private void DoToggleCutIn()
    {
        if (MediaPlayerMode != StreamPlaybackMode.Media)
        {
            return;
        }

        switch (ContentType)
        {
            case MediaContentType.Video:
                Trim(GetAbsolutePosition());
                break;
            default:
                Cut(GetAbsolutePosition());
                break;
        }
    }

    /// <summary>
    /// Out-point counterpart of DoToggleCutIn. It passes null for the start so only the end
    /// changes.
    /// </summary>
    private void DoToggleCutOut()
    {
        if (MediaPlayerMode != StreamPlaybackMode.Media)
        {
            return;
        }

        switch (ContentType)
        {
            case MediaContentType.Video:
                Trim(null, GetAbsolutePosition());
                break;
            default:
                Cut(null, GetAbsolutePosition());
                break;
        }
    }

    private void SetCutIn(ulong absolutePosition)
    {
        Cut(absolutePosition);
    }

    private void SetCutOut(ulong absolutePosition, bool requestPause = false, TrimSyncOptions options = TrimSyncOptions.None, Action afterTrimAction = null)
    {
        Cut(null, absolutePosition, requestPause: requestPause, options: options, afterTrimAction: afterTrimAction);
    }

    /// <summary>
    /// After the in-point trim, a hidden trim-out or one now before the new in-point is moved by a
    /// second trim to the larger of the two. For example, a range start of 60000, an out marker at
    /// relative 3000 (absolute 63000) and a new in at 65000 move the out to 65000. The check reads
    /// the slider markers, which UpdateTrims refreshes on the dispatcher.
    /// </summary>
    private void SetTrimIn(ulong absolutePosition, bool requestPause = false, TrimSyncOptions options = TrimSyncOptions.None)
    {
        Trim(absolutePosition, requestPause: requestPause, options: options);
        if (!Slider[SliderMarkerType.TrimOut].IsVisible || ToAbsolutePosition(Slider[SliderMarkerType.TrimOut].CurrentPosition) < absolutePosition)
        {
            Trim(null, Math.Max(absolutePosition, ToAbsolutePosition(Slider[SliderMarkerType.TrimOut].CurrentPosition)));
        }
    }

    /// <summary>
    /// Mirror of SetTrimIn. A hidden trim-in, or one after the new out-point, is moved to the
    /// smaller of the two positions so the in-point never ends up after the out-point.
    /// </summary>
    private void SetTrimOut(ulong absolutePosition, bool requestPause = false, TrimSyncOptions options = TrimSyncOptions.None)
    {
        Trim(end: absolutePosition, requestPause: requestPause, options: options);
        if (!Slider[SliderMarkerType.TrimIn].IsVisible || absolutePosition < ToAbsolutePosition(Slider[SliderMarkerType.TrimIn].CurrentPosition))
        {
            Trim(Math.Min(absolutePosition, ToAbsolutePosition(Slider[SliderMarkerType.TrimIn].CurrentPosition)));
        }
    }

    /// <summary>
    /// The clicked slider position is first pulled into the bounds the TrimIn marker could be
    /// dragged to, so a click cannot place the point where a drag could not. The clamped relative
    /// position is then made absolute.
    /// </summary>
    private void DoSetCutOrTrimInToClickedPosition(double clickedPosition)
    {
        clickedPosition = Slider.CoercePositionToAllowedDragBounds(
            clickedPosition, 
            SliderMarkerType.TrimIn, 
            out bool _);
        SetCurOrTrimInToPosition(ToAbsolutePosition(clickedPosition));
    }

    /// <summary>
    /// Same coercion as the in-point, using the TrimOut marker's drag bounds.
    /// </summary>
    private void DoSetCutOrTrimOutToClickedPosition(double toTime)
    {
        toTime = Slider.CoercePositionToAllowedDragBounds(
            toTime, 
            SliderMarkerType.TrimOut, 
            out bool _);
        SetCutOrTrimOutToPosition(ToAbsolutePosition(toTime));
    }

    private void DoSetCurOrTrimInToCurrentPosition()
    {
        SetCurOrTrimInToPosition(GetAbsolutePosition());
    }

    private void DoSetCutOrTrimOutToCurrentPosition()
    {
        SetCutOrTrimOutToPosition(GetAbsolutePosition());
    }

    /// <summary>
    /// Media mode cuts. Other modes trim, and they sync the playhead to the new in-point only while
    /// paused, so a playing clip is not made to jump.
    /// </summary>
    private void SetCurOrTrimInToPosition(ulong absolutePosition)
    {
        if (MediaPlayerMode == StreamPlaybackMode.Media)
        {
            SetCutIn(absolutePosition);
        }
        else
        {
            SetTrimIn(absolutePosition, options: PlayerState.IsPlaying
                ? TrimSyncOptions.None
                : TrimSyncOptions.SyncPosToTrimIn);
        }
    }

    /// <summary>
    /// In media mode the cut-out requests a pause and moves the playhead to the accepted out-point.
    /// Other modes trim, syncing the playhead only while paused, as for the in-point.
    /// </summary>
    private void SetCutOrTrimOutToPosition(ulong absolutePosition)
    {
        if (MediaPlayerMode == StreamPlaybackMode.Media)
        {
            SetCutOut(absolutePosition, true, TrimSyncOptions.SyncPosToTrimOut);
        }
        else
        {
            SetTrimOut(absolutePosition, options: PlayerState.IsPlaying
                ? TrimSyncOptions.None
                : TrimSyncOptions.SyncPosToTrimOut);
        }
    }

    /// <summary>
    /// Needs a first trimming with a start. Outside media mode the extend also switches to media
    /// mode, so it is allowed only when the player mode can be switched.
    /// </summary>
    private bool CanExtendIn()
    {
        if (Current.Content.GetTrimmings()?.FirstOrDefault()?.Start == null)
        {
            return false;
        }

        return MediaPlayerMode == StreamPlaybackMode.Media || CanSwitchPlayerMode;
    }

    /// <summary>
    /// In clip mode the extend is sent without syncing the playhead. The mode switch to media,
    /// seeking to the start, is passed as the after-trim action, so it runs only once the trim
    /// result for this content arrives.
    /// </summary>
    private void DoExtendIn()
    {
        if (!CanExtendIn())
        {
            return;
        }

        if (MediaPlayerMode != StreamPlaybackMode.Media)
        {
            InternalExtendIn(TrimSyncOptions.None, 
                () => DoToggleModeCommand(forceSeekMode: new SeekToStart(false)));
            return;
        }

        InternalExtendIn(TrimSyncOptions.SyncPosToTrimIn);
    }

    /// <summary>
    /// Moves the first trimming's start earlier by the ExtendInPoint option, given in seconds,
    /// without going below 1. With ExtendInPoint 5, a start of 20000 becomes 15000, and a start of
    /// 4000 becomes 1. The cut requests a pause.
    /// </summary>
    private void InternalExtendIn(TrimSyncOptions options, Action afterTrimAction = null)
    {
        ulong? start = Current.Content.GetTrimmings()?.FirstOrDefault()?.Start;

        if (start == null)
        {
            return;
        }

        ulong extend = ToMilliseconds(Options.GeneralOptions.ExtendInPoint);
        ulong targetStart = DecreaseWithCoerce(start.Value, extend, 1);
        Cut(start: targetStart, requestPause: true, options: options, afterTrimAction: afterTrimAction);
    }

    private bool CanExtendOut()
    {
        if (Current.Content.GetTrimmings()?.FirstOrDefault()?.End == null)
        {
            return false;
        }

        return MediaPlayerMode == StreamPlaybackMode.Media || CanSwitchPlayerMode;
    }

    /// <summary>
    /// Out-point counterpart of DoExtendIn. In clip mode the switch to media mode seeks to the end
    /// once the trim result arrives.
    /// </summary>
    private void DoExtendOut()
    {
        if (!CanExtendOut())
        {
            return;
        }

        if (MediaPlayerMode != StreamPlaybackMode.Media)
        {
            InternalExtendOut(TrimSyncOptions.None,
                () => DoToggleModeCommand(forceSeekMode: new SeekToEnd(false)));
            return;
        }

        InternalExtendOut(TrimSyncOptions.SyncPosToTrimOut);
    }

    /// <summary>
    /// Moves the first trimming's end later by the ExtendOutPoint option, given in seconds, without
    /// going past the player's absolute duration. With ExtendOutPoint 5 and a duration of 60000, an
    /// end of 58000 becomes 60000 and an end of 40000 becomes 45000.
    /// </summary>
    private void InternalExtendOut(TrimSyncOptions options, Action afterTrimAction = null)
    {
        ulong? end = Current.Content.GetTrimmings()?.FirstOrDefault()?.End;

        if (end == null)
        {
            return;
        }

        ulong extend = ToMilliseconds(Options.GeneralOptions.ExtendOutPoint);
        ulong targetEnd = IncreaseWithCoerce(end.Value, extend, (ulong)PlayerState.AbsoluteDuration);
        Cut(end: targetEnd, requestPause: true, options: options, afterTrimAction: afterTrimAction);
    }
    
    /// <summary>
    /// The cast to ulong happens before the multiplication, so the product is computed in 64 bits
    /// instead of int.
    /// </summary>
    private static ulong ToMilliseconds(int seconds) => (ulong)seconds * 1000;
    
    /// <summary>
    /// Tests against maxLimit - extend instead of adding, so current + extend is never computed
    /// when it could pass the limit or wrap around. The first test guards the subtraction. With a
    /// limit of 60000 and an extend of 5000, a current of 58000 returns 60000.
    /// </summary>
    private static ulong IncreaseWithCoerce(ulong current, ulong extend, ulong maxLimit)
    {
        if (extend >= maxLimit || current >= maxLimit - extend)
        {
            return maxLimit;
        }

        return current + extend;
    }
    
    /// <summary>
    /// Returns minLimit whenever subtracting would land at or below it, which also keeps the
    /// unsigned subtraction from wrapping. With a minimum of 1 and an extend of 5000, a current of
    /// 4000 returns 1 and 20000 returns 15000.
    /// </summary>
    private static ulong DecreaseWithCoerce(ulong current, ulong extend, ulong minLimit)
    {
        if (current <= minLimit + extend)
        {
            return minLimit;
        }

        return current - extend;
    }

    /// <summary>
    /// Sets an inner trim, the trim type used outside cut points. A null start or end is passed on
    /// as null. The options travel with the request and come back in the trim result, where
    /// MediaContentTrimActionResultEventHandler acts on them.
    /// </summary>
    private void Trim(
        ulong? start = null, 
        ulong? end = null, 
        bool requestPause = false, 
        TrimSyncOptions options = TrimSyncOptions.None)
    {
        MediaContentTrimActionEventArgs args =
            MediaContentTrimActionEvent.Set(start, end, PlayRangeTrimming.RangeType.InnerTrim);
        args.RequestPause = requestPause;
        args.Options = options;
        _eventManager.Raise<MediaContentTrimActionEvent, MediaContentTrimActionEventArgs>(args);
    }

    private void ToggleTrim(ulong? start = null, ulong? end = null)
    {
        _eventManager.Raise<MediaContentTrimActionEvent, MediaContentTrimActionEventArgs>(
            MediaContentTrimActionEvent.Toggle(start, end));
    }

    /// <summary>
    /// Same as Trim but with the Cut range type. It can also carry an action that
    /// MediaContentTrimActionResultEventHandler runs once the result for the current content
    /// arrives, which is how the extend commands switch mode only after their cut applies.
    /// </summary>
    private void Cut(
        ulong? start = null, 
        ulong? end = null, 
        bool requestPause = false, 
        TrimSyncOptions options = TrimSyncOptions.None, 
        Action afterTrimAction = null)
    {
        MediaContentTrimActionEventArgs args =
            MediaContentTrimActionEvent.Set(start, end, PlayRangeTrimming.RangeType.Cut);
        args.RequestPause = requestPause;
        args.Options = options;
        args.AfterTrimAction = afterTrimAction;
        _eventManager.Raise<MediaContentTrimActionEvent, MediaContentTrimActionEventArgs>(args);
    }

    private void DoOpenTextOverlayBar()
    {
        TextOverlayCanvas.IsSideBarExpanded = true;
    }

    private void DoCloseTextOverlayBar()
    {
        TextOverlayCanvas.IsSideBarExpanded = false;
    }

    /// <summary>
    /// Installed as the canvas's UndockMenuAction in the constructor, so the text overlay menu can
    /// be moved into its own dialog with this panel's brokers and placement service.
    /// </summary>
    private void DoUndockTextOverlayMenu(TextOverlayMenuViewModel menu)
    {
        var dialogViewModel = new TextOverlayMenuDialogViewModel(menu, _infrastructureBroker, _appBroker,
            _playerPositionService);
        _dialogService.NavigateTo(() => dialogViewModel, false);
    }

    /// <summary>
    /// Without parameters the defaults are used. With no content, the mode sent is the enum value 0
    /// and the content and panel are null.
    /// </summary>
    private void DoTag(OpenTaggingParameters optionalParameters = null)
    {
        OpenTaggingParameters param = optionalParameters ?? OpenTaggingParameters.Default;

        _eventManager.Raise<OpenTaggingPaneEvent, OpenTaggingPaneEventArgs>(new OpenTaggingPaneEventArgs(
            Current?.Content,
            Current?.PanelHost,
            MediaPlayerMode ?? 0,
            param.OpeningAction,
            null,
            param.PanePlacement ?? default));
    }

    /// <summary>
    /// A null template id focuses the first open template. With no open templates the main window's
    /// tagging templates panel is selected instead, so there is always a visible response.
    /// </summary>
    private void DoFocusOpenedTaggingTemplate(string templateId)
    {
        if (_taggingViewModel.OpenTemplates.Any())
        {
            if (templateId == null)
            {
                string templateIdToFocus = _taggingViewModel.OpenTemplates.First().TemplateId;
                _taggingViewModel.FocusOpenedTemplate(templateIdToFocus);
            }
            else
            {
                _taggingViewModel.FocusOpenedTemplate(templateId);
            }
        }
        else
        {
            _eventManager.Raise<SelectMainWindowTopRightPanelEvent, SelectMainWindowTopRightPanelEventArgs>(new SelectMainWindowTopRightPanelEventArgs(SelectMainWindowTopRightPanelEventArgs.MainWindowTopRightPanels.TaggingTemplates));
        }
    }

    /// <summary>
    /// Forwards the request as an import-by-id for the current content and panel. The mode falls
    /// back to 0 without content, as in DoTag.
    /// </summary>
    private void TaggingTemplateOpenRequestEventHandler(TaggingTemplateOpenRequestEventArgs eventArgs)
    {
        _eventManager.Raise<OpenTaggingPaneEvent, OpenTaggingPaneEventArgs>(OpenTaggingPaneEventArgs
            .ImportFromServerById(
                eventArgs.TemplateId,
                eventArgs.TemplateName,
                eventArgs.Placement,
                Current?.Content,
                Current?.PanelHost,
                MediaPlayerMode ?? 0));
    }

    private void DoEnterFullScreen()
    {
        AppViewMode newViewMode = _playerPositionService.ViewMode == AppViewMode.Theater
            ? AppViewMode.FullScreenTheater
            : AppViewMode.FullScreen;

        _playerPositionService.SetViewMode(newViewMode);
    }

    /// <summary>
    /// Leaving full screen keeps theater: FullScreenTheater goes back to Theater and any other mode
    /// goes to Standard.
    /// </summary>
    private void DoLeaveFullScreen()
    {
        AppViewMode newViewMode = _playerPositionService.ViewMode == AppViewMode.FullScreenTheater
            ? AppViewMode.Theater
            : AppViewMode.Standard;

        _playerPositionService.SetViewMode(newViewMode);
    }

    /// <summary>
    /// Full screen toggles while theater is kept. Standard becomes FullScreen, Theater becomes
    /// FullScreenTheater, and the full-screen modes drop back to their non-full-screen partner.
    /// </summary>
    private void DoToggleFullScreen()
    {
        AppViewMode newViewMode = _playerPositionService.ViewMode switch
        {
            AppViewMode.FullScreen => AppViewMode.Standard,
            AppViewMode.FullScreenTheater => AppViewMode.Theater,
            AppViewMode.Theater => AppViewMode.FullScreenTheater,
            _ => AppViewMode.FullScreen
        };

        _playerPositionService.SetViewMode(newViewMode);
    }

    /// <summary>
    /// Theater toggles while full screen is kept. Standard becomes Theater, FullScreen becomes
    /// FullScreenTheater, and the theater modes drop back.
    /// </summary>
    private void DoToggleTheater()
    {
        AppViewMode newViewMode = _playerPositionService.ViewMode switch
        {
            AppViewMode.Theater => AppViewMode.Standard,
            AppViewMode.FullScreenTheater => AppViewMode.FullScreen,
            AppViewMode.FullScreen => AppViewMode.FullScreenTheater,
            _ => AppViewMode.Theater
        };

        _playerPositionService.SetViewMode(newViewMode);
    }

    /// <summary>
    /// Media mode switches to clip mode with the full-cut zoom off. Any other mode, including no
    /// content (null), switches to media mode with the zoom on.
    /// </summary>
    private void DoToggleModeCommand(ShapeActionData actionData = null, SeekMode forceSeekMode = null)
    {
        if (MediaPlayerMode == StreamPlaybackMode.Media)
        {
            SwitchToMode(StreamPlaybackMode.Clip, actionData, forceSeekMode);
            IsFullCutZoomInMode = false;
        }
        else
        {
            SwitchToMode(StreamPlaybackMode.Media, actionData, forceSeekMode);
            IsFullCutZoomInMode = true;
        }
    }

    [Reactive]
    public partial bool IsFullCutZoomInMode { get; set; }

    [Reactive]
    public partial bool AllowToggleModeToClip { get; set; }

    private void DoToggleZoomCommand()
    {
        IsFullCutZoomInMode = !IsFullCutZoomInMode;
    }

    /// <summary>
    /// Reloads the same content, panel and playlist in the new mode. Unless a seek mode is forced,
    /// the playhead keeps its place: going to media mode, absolute 65000 with a playback start of
    /// 60000 seeks to 5000. Playing state carries over unless the forced mode says otherwise. Text
    /// overlays are hidden before the reload.
    /// </summary>
    private void SwitchToMode(StreamPlaybackMode newMode, ShapeActionData actionData, SeekMode forceSeekMode = null)
    {
        IMediaPlayerContent current = Current;

        bool requestPlay = forceSeekMode?.RequestPlay ?? PlayerState.IsPlaying;

        SeekMode seekMode = forceSeekMode ?? new SeekToTime(requestPlay,
                newMode == StreamPlaybackMode.Media ? PlayerState.AbsolutePosition - current.Content.GetPlaybackStartTime() :
                    PlayerState.Position - current.Content.GetRelativePlaybackStartTime(),
                false);

        _eventManager.GetEvent<HideTextOverlayEvent>().Publish(EventArgs.Empty);

        _eventManager.Raise<MediaPlayerLoadContentEvent, MediaPlayerLoadContentEventArgs>(new MediaPlayerLoadContentEventArgs(newMode, false)
        {
            AutoPlay = requestPlay,
            SeekMode = seekMode,
            Content = current.Content,
            Panel = current.PanelHost,
            CanSeekOutbound = current.CanSeekOutbound,
            PlaylistType = current.PlaylistType,
            ActionData = actionData,
        });
    }

    /// <summary>
    /// Direction comes from the playback rate when not given, so a rate of 0 counts as backward.
    /// Forward checks the visible trim-out and backward the visible trim-in. It is true within 100
    /// position units of the marker, for example 9950 against a trim-out at 10000. Callers only use
    /// the marker when it returns true.
    /// </summary>
    private bool StayOnPosition(out SliderMarkerViewModel marker, bool? isForward = null)
    {
        if (isForward == null)
        {
            isForward = PlayerState.PlaybackRate > 0;
        }

        int offset = 100;

        if (isForward.Value && Slider[SliderMarkerType.TrimOut].IsVisible)
        {
            marker = Slider[SliderMarkerType.TrimOut];
            return Math.Abs(PlayerState.Position - Slider[SliderMarkerType.TrimOut].Position) < offset;
        }

        if (!isForward.Value && Slider[SliderMarkerType.TrimIn].IsVisible)
        {
            marker = Slider[SliderMarkerType.TrimIn];
            return Math.Abs(PlayerState.Position - Slider[SliderMarkerType.TrimIn].Position) < offset;
        }

        marker = null;
        return false;
    }

    /// <summary>
    /// MuteVolume is always sent from the current property, and isMute is null unless the caller
    /// sets it.
    /// </summary>
    private void SetVolume(double volume, bool? isMute = null)
    {
        _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(
            new MediaPlayerVolumeActionEventArgs { IsMute = isMute, Volume = volume, MuteVolume = MuteVolume });
    }

    /// <summary>
    /// Clearing _scrub drops any scrub still waiting in the throttle, so it cannot land after this
    /// seek. The overlay timeframe commands are re-queried on the dispatcher because their
    /// availability depends on the slider position.
    /// </summary>
    public void SetPosition(double position, bool requestPlay = false, bool requestPause = false)
    {
        _scrub = false;
        MeasureStopwatch.OnUserSeek(position);
        _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(new MediaPlayerSeekToActionEventArgs(position, null, requestPlay, requestPause));

        _dispatcher.Invoke(() => this.InvalidateCommands(PreviousTextOverlayTimeframeCommand,
            NextTextOverlayTimeframeCommand));
    }

    /// <summary>
    /// Tells the stopwatch where a relative seek will land, clamped to the media. From 2000 ms, an
    /// offset of -5000 gives 0.
    /// </summary>
    private void OnUserSeekBy(double offsetInMilliseconds)
    {
        MeasureStopwatch.OnUserSeek(Math.Clamp(PlayerState.Position + offsetInMilliseconds, 0, PlayerState.Duration));
    }

    /// <summary>
    /// Publishes a seek flagged as a scrub for live dragging. It does not touch _scrub or the
    /// stopwatch, unlike SetPosition.
    /// </summary>
    public void ScrubToPosition(double position)
    {
        _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(new MediaPlayerSeekToActionEventArgs(position, true, false, true));
    }

    /// <summary>
    /// Blocked at a trim boundary in the playback direction, like play, so leaving a stateful pause
    /// cannot carry playback past the edge. The marker flashes instead.
    /// </summary>
    public void ExitStatefulPause(string sourceId)
    {
        if (StayOnPosition(out SliderMarkerViewModel marker))
        {
            marker?.AnimateHit();
            return;
        }

        _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(MediaPlayerActionEvent.ExitStatefulPause(sourceId));
    }

    public void EnterStatefulPause(string sourceId)
    {
        _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(MediaPlayerActionEvent.EnterStatefulPause(sourceId));
    }

    public void ExitInducedPlay()
    {
        _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(MediaPlayerActionEvent.ExitInducedPlay);
    }

    /// <summary>
    /// Returns whether the action was handled. Most cases go through ExecuteIfCan, so a disabled
    /// command reports false. Actions with no case are tried as Fn-key copies to an edit, and any
    /// handled action then goes to HandlePostHotkeyActionExecution.
    /// </summary>
    public bool Execute(ActionKeys action, HotKey key)
    {
        bool shouldRespond;

        switch (action)
        {
            case ActionKeys.Play:
                // Play passes true as the command parameter, marking the message as coming from a
                // hotkey, and toggles in either direction.
                shouldRespond = PlayPauseCommand.ExecuteIfCan(true);
                break;
            case ActionKeys.SoftPlay:
                // SoftPlay and SoftPause only toggle when that direction applies. For example,
                // SoftPlay while already playing is not handled.
                shouldRespond = CanPlay();
                if (shouldRespond)
                {
                    PlayPauseCommand.Execute(null);
                }
                break;
            case ActionKeys.SoftPause:
                shouldRespond = CanPause();
                if (shouldRespond)
                {
                    PlayPauseCommand.Execute(null);
                }
                break;
            case ActionKeys.Mute:
                // The mute action sends the current volume with isMute true instead of changing
                // Volume, so the stored volume stays as it was.
                shouldRespond = ControlState.CanUseAdvancedControls;
                if (shouldRespond)
                {
                    SetVolume(Volume, true);
                }
                break;
            case ActionKeys.Replay:
                shouldRespond = ReplayCommand.ExecuteIfCan();
                break;
            case ActionKeys.SkipFromEnd:
                shouldRespond = ControlState.CanUseBasicControls;
                if (shouldRespond)
                {
                    // Seeks to a fixed distance before the end. Math.Max keeps media shorter than
                    // that distance at 0.
                    SetPosition(Math.Max(0, PlayerState.Duration - Constants.Playback.SkipFromEndDuration));
                }
                break;
            case ActionKeys.SkipA:
                shouldRespond = SkipCommand.ExecuteIfCan(SkipAOperation);
                break;
            case ActionKeys.SkipB:
                shouldRespond = SkipCommand.ExecuteIfCan(SkipBOperation);
                break;
            case ActionKeys.SkipC:
                shouldRespond = SkipCommand.ExecuteIfCan(SkipCOperation);
                break;
            case ActionKeys.SkipD:
                shouldRespond = SkipCommand.ExecuteIfCan(SkipDOperation);
                break;
            case ActionKeys.ClipStart:
                shouldRespond = CueCommand.ExecuteIfCan(CuePosition.Start);
                break;
            case ActionKeys.ClipEnd:
                shouldRespond = CueCommand.ExecuteIfCan(CuePosition.End);
                break;
            case ActionKeys.FullScreen or ActionKeys.ToggleFullScreen:
                shouldRespond = FullScreenCommand.ExecuteIfCan();
                break;
            case ActionKeys.LeaveFullScreen:
                shouldRespond = LeaveFullScreenCommand.ExecuteIfCan();
                break;
            case ActionKeys.TheaterMode or ActionKeys.ToggleTheaterSize:
                shouldRespond = TheaterCommand.ExecuteIfCan();
                break;
            case ActionKeys.PlaybackRateX2:
                // Each press-and-hold rate key passes its own target rate and whether this is
                // key-up, so the same action covers the press and the release.
                shouldRespond = ExecutePressAndHoldPlaybackRateChange(2, key.IsKeyUp);
                break;
            case ActionKeys.PlaybackRateX3:
                shouldRespond = ExecutePressAndHoldPlaybackRateChange(3, key.IsKeyUp);
                break;
            case ActionKeys.PlaybackRateX6:
                shouldRespond = ExecutePressAndHoldPlaybackRateChange(6, key.IsKeyUp);
                break;
            case ActionKeys.PlaybackRateMinusX1:
                shouldRespond = ExecutePressAndHoldPlaybackRateChange(-1, key.IsKeyUp);
                break;
            case ActionKeys.PlaybackRateMinusX2:
                shouldRespond = ExecutePressAndHoldPlaybackRateChange(-2, key.IsKeyUp);
                break;
            case ActionKeys.PlaybackRateMinusX3:
                shouldRespond = ExecutePressAndHoldPlaybackRateChange(-3, key.IsKeyUp);
                break;
            case ActionKeys.PlaybackRateMinusX6:
                shouldRespond = ExecutePressAndHoldPlaybackRateChange(-6, key.IsKeyUp);
                break;
            case ActionKeys.PlaybackRateHalf:
                shouldRespond = ExecutePressAndHoldPlaybackRateChange(0.5, key.IsKeyUp);
                break;
            case ActionKeys.SlowMotion:
                shouldRespond = SlowMotionCommand.ExecuteIfCan();
                break;
            case ActionKeys.PlaybackRateMinusHalf:
                shouldRespond = ExecutePressAndHoldPlaybackRateChange(-0.5, key.IsKeyUp);
                break;
            case ActionKeys.MarkIn:
                // Steps one frame forward and always reports handled, without a command gate and
                // with outbound seeking disabled.
                OnUserSeekBy(PlayerState.FrameStepDuration.TotalMilliseconds);
                _eventManager.Raise<MediaPlayerActionEvent, MediaPlayerActionEventArgs>(new MediaPlayerSeekByActionEventArgs(MediaPlayerSeekByActionEventArgs.SeekFormatType.FramesSkip, 1, false, Current?.Content?.Id));
                shouldRespond = true;
                break;
            case ActionKeys.SetCutOrTrimIn:
                shouldRespond = SetCurOrTrimInToCurrentPositionCommand.ExecuteIfCan();
                break;
            case ActionKeys.ExtendIn:
                shouldRespond = ExtendInCommand.ExecuteIfCan();
                break;
            case ActionKeys.SetCutOrTrimOut:
                shouldRespond = SetCutOrTrimOutToCurrentPositionCommand.ExecuteIfCan();
                break;
            case ActionKeys.ExtendOut:
                shouldRespond = ExtendOutCommand.ExecuteIfCan();
                break;
            case ActionKeys.ToggleWorkMode:
                // Both operands check CanSwitchPlayerMode, since that is also the toggle command's
                // gate.
                shouldRespond = CanSwitchPlayerMode && ToggleModeCommand.ExecuteIfCan();
                break;
            case ActionKeys.EditTextOverlay:
                shouldRespond = EditTextOverlayCommand.ExecuteIfCan();
                break;
            case ActionKeys.Measure:
                shouldRespond = ToggleMeasureCommand.ExecuteIfCan();
                break;
            case ActionKeys.MarkInAndStartNewClip:
                // The manual-clip actions skip command gating and report what StartNewClip and
                // StopNewClip return.
                shouldRespond = StartNewClip();
                break;
            case ActionKeys.StopNewClip:
                shouldRespond = StopNewClip();
                break;
            case ActionKeys.SaveAndStartNew:
                // Ends the manual clip, then asks the tagging side to finish any operations in
                // progress. It always reports handled.
                StopNewClip();
                _eventManager.GetEvent<FinishTaggingOperationsInProgress>().Publish(EventArgs.Empty);
                shouldRespond = true;
                break;
            case ActionKeys.ToggleTaggingPane:
                shouldRespond = AddPlayingItemToDestinationCommand.ExecuteIfCan();
                break;
            default:
                shouldRespond = TryHandleFKey(action);
                break;
        }

        if (shouldRespond)
        {
            HandlePostHotkeyActionExecution(action);
        }

        return shouldRespond;
    }

    /// <summary>
    /// Only the cut/trim, extend, measure and work-mode actions ask for the control panel to be
    /// shown, since their results appear on the panel.
    /// </summary>
    public void HandlePostHotkeyActionExecution(ActionKeys action)
    {
        switch (action)
        {
            case ActionKeys.SetCutOrTrimIn or ActionKeys.SetCutOrTrimOut or ActionKeys.ExtendIn or ActionKeys.ExtendOut
                or ActionKeys.Measure or ActionKeys.ToggleWorkMode:
                _showControlPanelRequestedObservable.OnNext(Unit.Default);
                break;
        }
    }

    /// <summary>
    /// Needs a default destination edit and a non-empty action. The first Fn assignment whose
    /// ActionKey matches wins, and its edit receives the current item.
    /// </summary>
    private bool TryHandleFKey(ActionKeys action)
    {
        if (!CanAddPlayingItemToDestination || action == ActionKeys.None) return false;

        EditHotKeyAssignment fnAssignment =
            _customEditHotKeyAssignments.FirstOrDefault(x => x.ActionKey == action);
        if (fnAssignment == null) return false;

        DoCopyPlayingItemToSelectedEdit(fnAssignment.EditId);
        return true;
    }

    /// <summary>
    /// CanPlay and CanPause combine the direction the player is in, the player's own ability, and
    /// the play/pause command gate.
    /// </summary>
    private bool CanPlay() => !PlayerState.IsPlaying && PlayerState.CanPlay && PlayPauseCommand.CanExecute(null);

    private bool CanPause() => PlayerState.IsPlaying && PlayerState.CanPause && PlayPauseCommand.CanExecute(null);

    /// <summary>
    /// The cue position itself is not checked. Cueing works in any mode except media, as long as
    /// basic controls are allowed.
    /// </summary>
    private bool CanCue(CuePosition cuePosition) => ControlState.CanUseBasicControls && MediaPlayerMode != StreamPlaybackMode.Media;

    /// <summary>
    /// Cueing pauses playback first if it can, then seeks. The start takes the first visible marker
    /// among trim-in, cut-in and condense-in, falling back to 0. The end takes trim-out, then
    /// cut-out, falling back to the duration. A CuePosition other than Start or End throws.
    /// </summary>
    private void DoCue(CuePosition cuePosition)
    {
        double GetStartPosition()
        {
            if (Slider[SliderMarkerType.TrimIn].IsVisible)
            {
                return GetMarkerPosition(Current?.Content, SliderMarkerType.TrimIn);
            }

            if (Slider[SliderMarkerType.CutIn].IsVisible)
            {
                return GetMarkerPosition(Current?.Content, SliderMarkerType.CutIn);
            }

            if (Slider[SliderMarkerType.CondenseIn].IsVisible)
            {
                return GetMarkerPosition(Current?.Content, SliderMarkerType.CondenseIn);
            }

            return 0;
        }

        double GetEndPosition()
        {
            if (Slider[SliderMarkerType.TrimOut].IsVisible)
            {
                return GetMarkerPosition(Current?.Content, SliderMarkerType.TrimOut);
            }

            if (Slider[SliderMarkerType.CutOut].IsVisible)
            {
                return GetMarkerPosition(Current?.Content, SliderMarkerType.CutOut);
            }

            return PlayerState.Duration;
        }

        if (!CanCue(cuePosition))
        {
            return;
        }

        if (CanPause())
        {
            PlayPauseCommand.Execute(null);
        }

        double position = cuePosition switch
        {
            CuePosition.Start => GetStartPosition(),
            CuePosition.End => GetEndPosition(),
            _ => throw new ArgumentOutOfRangeException($"Unhandled value {cuePosition}")
        };

        SetPosition(position);
    }

    /// <summary>
    /// On key-down, the first press saves the rate and playing state, then sets the held rate.
    /// Auto-repeats with the same rate return false. On key-up the saved rate is restored, and if
    /// playback had been stopped the induced play ends. For example, playing at 1 and holding X2
    /// gives 2, a repeat is ignored, and release gives 1. Holding X3 during X2 keeps 1 as the saved
    /// rate.
    /// </summary>
    private bool ExecutePressAndHoldPlaybackRateChange(double playbackRate, bool isKeyUp)
    {
        if (!isKeyUp)
        {
            // Comparing with double.Epsilon makes this an exact inequality test, so only a rate
            // already equal to the target counts as a repeat.
            if (!_playbackRateSaver.IsSaved || Math.Abs(PlayerState.PlaybackRate - playbackRate) > double.Epsilon)
            {
                if (!_playbackRateSaver.IsSaved)
                {
                    _playbackRateSaver.Save(PlayerState.PlaybackRate);
                    _playbackIsPlayingSaver.Save(PlayerState.IsPlaying);
                }

                DoSetPlaybackRate(playbackRate);
                return true;
            }
        }
        else if (_playbackRateSaver.IsSaved)
        {
            // Key-up without a saved rate falls through and returns false, so a release whose
            // press was not handled is not reported as handled.
            DoSetPlaybackRate(_playbackRateSaver.SavedValue);
            if (!_playbackIsPlayingSaver.SavedValue)
            {
                ExitInducedPlay();
            }

            _playbackRateSaver.Reset();
            _playbackIsPlayingSaver.Reset();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Goes through TagCommand's Execute directly, without asking its CanExecute.
    /// </summary>
    public void OpenTaggingPane(OpenTaggingPaneEventArgs.ExecuteWhenOpenedEnum openingAction)
    {
        TagCommand.Execute(new OpenTaggingParameters(openingAction, null));
    }

    /// <summary>
    /// The flag is flipped and written into the current options at once. Saving runs in the
    /// background, and a failure is only logged, so the in-memory option stays changed.
    /// </summary>
    private void DoToggleIsAutoplayClipMode()
    {
        IsAutoplayClipMode = !IsAutoplayClipMode;
        _configuration.Options.Current.Update((PlaybackOptions x) => x.IsAutoplayClipMode = IsAutoplayClipMode);
        _configuration.SavePlaybackOptions().Forget(e => Log.Error(e, "Failed to save SavePlaybackOptions"));
    }

    private void DoSnapshot(SnapshotTarget target)
    {
        _eventManager.Raise<SnapshotPlayerEvent, SnapshotPlayerEventArgs>(new SnapshotPlayerEventArgs(target));
    }

    private void ToggleToMediaModeEventHandler(ToggleToMediaModeEventArgs args)
    {
        if (MediaPlayerMode == StreamPlaybackMode.Media || !CanSwitchPlayerMode)
        {
            return;
        }

        DoToggleModeCommand(args.ActionData);
    }

    /// <summary>
    /// The edit must exist and must explicitly not be shared read-only for the current user. An
    /// unknown edit gives null, which does not equal false, so it cannot receive the item.
    /// </summary>
    private bool CanCopyPlayingItemToSelectedEdit(string editId) =>
        CanCopyToSelectedEdit &&
        _editProvider.GetEdit(editId)?.IsSharedAsReadOnlyFor(_contextBroker.UserContext.Current.UserId) == false;

    private void DoCopyPlayingItemToSelectedEdit(string editId)
    {
        _eventManager.Raise<CopyPlayingItemToCustomEditRequestEvent, CopyPlayingItemToCustomEditRequestEventArgs>(
            new CopyPlayingItemToCustomEditRequestEventArgs(editId));
    }

    private void DoEditTextOverlay()
    {
        TextOverlayCanvas.RequestOpenEditTextOverlayFlyout();
    }

    /// <summary>
    /// Measure points are coerced to the marker's drag bounds like trim points, then stored in
    /// absolute time.
    /// </summary>
    private void DoSetMeasureInToClickedPosition(double clickedPosition)
    {
        clickedPosition = Slider.CoercePositionToAllowedDragBounds(
            clickedPosition,
            SliderMarkerType.MeasureIn,
            out bool _);
        MeasureStopwatch.SetInPoint(ToAbsolutePosition(clickedPosition));
    }

    private void DoSetMeasureOutToClickedPosition(double toTime)
    {
        toTime = Slider.CoercePositionToAllowedDragBounds(
            toTime,
            SliderMarkerType.MeasureOut,
            out bool _);
        MeasureStopwatch.SetOutPoint(ToAbsolutePosition(toTime));
    }

    /// <summary>
    /// Stopping a running measurement pauses the player first, then the stopwatch toggles at the
    /// slider position.
    /// </summary>
    private void DoToggleMeasure()
    {
        if (MeasureStopwatch.State == MeasureStopwatchViewModel.MeasureState.Started)
        {
            PauseCommand.ExecuteIfCan();
        }

        MeasureStopwatch.Toggle(Slider.Position);
    }

    private void DoCopyMeasurementToClipboard()
    {
        _appBroker.ClipboardProvider.SetClipboard(FormattedMeasureDuration);
    }

    /// <summary>
    /// Picks the last frame marker that is more than half a frame step before the slider position,
    /// so a marker on the current frame is not chosen. The seek requests a pause, and nothing
    /// happens when no marker qualifies.
    /// </summary>
    private void DoPreviousTextOverlayTimeframe()
    {
        double[] positions = Slider.FrameMarkers
            .Select(x => x.CurrentPosition)
            .Where(x => x < Slider.Position - (PlayerState.FrameStepDuration.TotalMilliseconds / 2))
            .ToArray();

        if (positions.Length == 0)
        {
            return;
        }

        double position = positions.Last();
        MeasureStopwatch.OnUserSeek(position);
        _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(new MediaPlayerSeekToActionEventArgs(position, null, false, true));
    }

    /// <summary>
    /// Picks the first marker more than half a frame step after the slider position and seeks there
    /// with a pause, updating the stopwatch first.
    /// </summary>
    private void DoNextTextOverlayTimeframe()
    {
        double[] positions = Slider.FrameMarkers
            .Select(x => x.CurrentPosition)
            .Where(x => x > Slider.Position + (PlayerState.FrameStepDuration.TotalMilliseconds / 2))
            .ToArray();

        if (positions.Length == 0)
        {
            return;
        }

        double position = positions.First();
        MeasureStopwatch.OnUserSeek(position);
        _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(new MediaPlayerSeekToActionEventArgs(position, null, false, true));
    }

    /// <summary>
    /// These rate properties read the displayed rate, not the player's, so they stay meaningful
    /// while no media is loaded.
    /// </summary>
    public bool IsFastForwardSessionRateEngaged => PlaybackRateStateManager.IsFastForwardSessionRateEngaged(CurrentPlaybackRate);

    public bool IsRewindSessionRateEngaged => PlaybackRateStateManager.IsRewindSessionRateEngaged(CurrentPlaybackRate);

    public static IReadOnlyList<double> FlyoutPlaybackRates => FlyoutPlaybackRatePresets.PresetRates;

    public double CurrentPlaybackRate => _displayPlaybackRate;

    public string FormattedPlaybackRate => PlaybackRateDisplayFormatter.Format(_displayPlaybackRate, true);

    /// <summary>
    /// The content id is read right away, and the event is raised on the thread pool. The direction
    /// and mode are read when that task runs. Nothing is raised without current content.
    /// </summary>
    private void MediaTransitionHandler(MediaTransitionOrigin mediaTransitionOrigin)
    {
        string currentItemId = Current?.Content.Id;

        if (currentItemId is null)
        {
            return;
        }

        Task.Run(() =>
        {
            _eventManager.Raise<MediaTransitionEvent, MediaTransitionEventArgs>(
                new MediaTransitionEventArgs(mediaTransitionOrigin)
                {
                    IsForward = PlayerState.PlaybackRate > 0,
                    MediaPlayerMode = MediaPlayerMode,
                    OriginatingPlaybackContentId = currentItemId
                });
        });
    }

    private PlaybackFeatures Features { get; set; }

    public Guid HostId { get; }

    private double _mediaPlayerVolume = 0.5;

    /// <summary>
    /// Changes smaller than NearEquals' tolerance are ignored, so repeated near-identical updates
    /// raise no notification.
    /// </summary>
    public double MediaPlayerVolume
    {
        get => _mediaPlayerVolume;
        set
        {
            if (!_mediaPlayerVolume.NearEquals(value))
            {
                _mediaPlayerVolume = value;
                this.RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// If a manual clip is in progress, it is stopped when leaving stream-edit content or when
    /// content is cleared. The field changes before listeners are rewired and the content-changed
    /// event goes out. Property and command updates are queued on the dispatcher, and live state is
    /// reset as a baseline, not as a change.
    /// </summary>
    private IMediaPlayerContent Current
    {
        get => _content;
        set
        {
            if (_content == value)
            {
                return;
            }

            IMediaPlayerContent oldValue = _content;
            if (IsCreatingNewClip)
            {
                if ((oldValue != null && oldValue.PanelHost.EditType == EditType.Stream) || value == null)
                {
                    StopNewClip();
                }
            }

            _content = value;
            SetupContentListeners(oldValue, _content);
            _eventManager.Raise<MediaPlayerContentChangedEvent, MediaPlayerContentChangedEventArgs>(new MediaPlayerContentChangedEventArgs
            {
                NewContent = _content?.Content,
                OldContent = oldValue?.Content,
                PlaylistType = _content?.PlaylistType
            });
            _dispatcher.BeginInvoke(() => RaiseChangesAndInvalidateCommands());
            UpdateLiveState(false);
        }
    }

    /// <summary>
    /// One place names every property derived from the current content and re-queries the commands
    /// that depend on it. A new property of that kind must be added here to refresh on content
    /// change.
    /// </summary>
    private void RaiseChangesAndInvalidateCommands()
    {
        this.RaisePropertyChanged(
            nameof(CanEdit),
            nameof(CanStartClip),
            nameof(CanStopNewClip),
            nameof(CanToggleNewClip),
            nameof(CanSwitchPlayerMode),
            nameof(ShowPossesionControls),
            nameof(CanUseClipSetButtons),
            nameof(CanSetMediaPoints),
            nameof(MediaPlayerMode),
            nameof(ContentType),
            nameof(IsClipMode),
            nameof(IsStreamMode),
            nameof(ShowCutInOut),
            nameof(MediaDurationTypeLabel),
            nameof(TrimmingActionTypeLabel),
            nameof(CanAddPlayingItemToDestination),
            nameof(CanCopyToSelectedEdit),
            nameof(Current),
            nameof(CanToggleAreCondensedPlaybackFlags));
        this.InvalidateCommands(ToggleNewClipCommand, PreviousClipCommand, NextClipCommand, AddPlayingItemToDestinationCommand);
    }

    protected Guid ActivePlayerId
    {
        get => _activePlayerId;
        set
        {
            if (_activePlayerId != value)
            {
                _activePlayerId = value;

                _dispatcher.BeginInvoke(() =>
                {
                });
            }
        }
    }

    public bool AutoPlay { get; set; }

    private double _volume = 1;

    /// <summary>
    /// Any real change publishes a volume action. The throttled subscription in the constructor
    /// later persists it, so dragging the volume writes the configuration once.
    /// </summary>
    public double Volume
    {
        get => _volume;
        set
        {
            if (!_volume.NearEquals(value))
            {
                _volume = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged(nameof(IsMuted));
                SetVolume(_volume);
            }
        }
    }

    private double _muteVolume = 1;

    public double MuteVolume
    {
        get => _muteVolume;
        set => this.RaiseAndSetIfChanged(ref _muteVolume, value);
    }

    /// <summary>
    /// Any volume under 0.05 counts as muted. For example, 0.04 shows as muted although it is not
    /// exactly 0.
    /// </summary>
    public bool IsMuted => Math.Abs(Volume) < 0.05;

    public IMediaControlStateProvider ControlState { get; }

    public IMediaPlayerStateProvider PlayerState { get; }

    private ISchedulerProvider SchedulerProvider { get; }

    public IAppActionToolTipProvider TooltipProvider { get; }

    public bool CanDockPlayer => !_playerPositionService.Position.IsDocked;

    /// <summary>
    /// Undocking is offered only when docked and not in full screen, while docking is offered
    /// whenever the player is undocked.
    /// </summary>
    public bool CanUndockPlayer => _playerPositionService.Position.IsDocked && !_isFullScreen;

    public bool ShowPlayerHostDockChrome => CanUndockPlayer || CanDockPlayer;

    public bool IsFullScreen
    {
        get => _isFullScreen;
        set => this.RaiseAndSetIfChanged(ref _isFullScreen, value);
    }

    public TextOverlayCanvasViewModelEx TextOverlayCanvas { get; }

    public bool CanSetMediaPoints => IsStreamMode && ContentType.IsStreamMedia() && CanEdit;

    public bool CanToggleNewClip => CanStartClip || CanStopNewClip;

    /// <summary>
    /// Starting a manual clip needs stream media, an editable playlist and the control state's
    /// permission. Stopping additionally needs media mode.
    /// </summary>
    public bool CanStartClip => ContentType.IsStreamMedia() && CanEdit && ControlState.CanCreateClip;

    public bool CanStopNewClip => MediaPlayerMode == StreamPlaybackMode.Media && ContentType.IsStreamMedia() && CanEdit && ControlState.CanStopNewClip;

    /// <summary>
    /// False without content or playlist type, which disables the editing paths built on it.
    /// </summary>
    private bool CanEdit => Current?.PlaylistType?.CanEdit ?? false;

    public bool ShowPossesionControls => MediaPlayerMode == StreamPlaybackMode.Clip && ContentType.IsVideo();

    public bool CanSwitchPlayerMode => ControlState.CanSwitchPlayerMode;

    /// <summary>
    /// The order of the cases matters. Segment video sources are always in media mode, other timing
    /// content reports its own mode, any other content is in clip mode, and no content gives null.
    /// </summary>
    public StreamPlaybackMode? MediaPlayerMode
    {
        get
        {
            switch (Current?.Content)
            {
                case ISegmentVideoSource _:
                    return StreamPlaybackMode.Media;
                case IPlaybackTimingsWithPlaybackMode mode:
                    return mode.MediaMode;
                default:
                    return Current?.Content == null ? null : StreamPlaybackMode.Clip;
            }
        }
    }

    public MediaContentType? ContentType => Current?.Content?.ContentType;

    public bool IsClipMode => MediaPlayerMode == StreamPlaybackMode.Clip;

    /// <summary>
    /// Stream mode needs both stream media content and media mode. Clip mode in IsClipMode only
    /// checks the mode.
    /// </summary>
    public bool IsStreamMode => (ContentType.IsStreamMedia() && MediaPlayerMode == StreamPlaybackMode.Media);

    public SliderViewModel Slider { get; }

    public string FormattedMeasureDuration => CommonDataRendererHelper.RoundedDurationRenderer(Slider.MeasureDuration, CultureInfo.CurrentCulture, DurationDecimalPlaces.Two, null);

    /// <summary>
    /// Shows the measurement while the stopwatch is visible, otherwise the slider's position and
    /// duration text.
    /// </summary>
    public string PositionOrMeasureDescription => MeasureStopwatch.IsVisible ? FormattedMeasureDuration : Slider.CurrentPositionAndDurationDescription;

    public MeasureStopwatchViewModel MeasureStopwatch { get; }

    public IInfoBubbleProvider InfoBubbleProvider { get; }

    protected AppUserOptions Options => _configuration?.Options.Current;

    public bool ShowCutInOut => false;

    public bool CanUseClipSetButtons => false;

    public bool HasVideoSettings => Features?.HasAlternateVideoTracks ?? false;

    /// <summary>
    /// Rate and direction controls are off while a live preview is active. The same value enables
    /// or disables the slider through SetupViewModels.
    /// </summary>
    public bool CanUseRateDirectionControls => ControlState.CanUseRateDirectionControls && !PlayerState.IsLivePreviewActive;

    /// <summary>
    /// Always true with no media loaded, so a preferred rate can be chosen before playback.
    /// </summary>
    public bool CanSetPlaybackRate => CanUseRateDirectionControls || PlayerState.HasMedia == false;

    /// <summary>
    /// Gates the cut/trim-point commands and the extend commands. Setting it raises change
    /// notification through RaiseAndSetIfChanged.
    /// </summary>
    public bool CanTrim
    {
        get => _canTrim;
        set => this.RaiseAndSetIfChanged(ref _canTrim, value);
    }

    public bool CanGoToPreviousOrNextClip => ControlState.CanUseBasicControls;

    public bool CanReplayClip => ControlState.CanReplayClip;

    public bool AreCondensedPlaybackFlagsEnabled
    {
        get => _areCondensedPlaybackFlagsEnabled;
        private set => this.RaiseAndSetIfChanged(ref _areCondensedPlaybackFlagsEnabled, value);
    }

    /// <summary>
    /// Needs the condense playback scope, advanced controls and an editable playlist.
    /// </summary>
    public bool CanToggleAreCondensedPlaybackFlags
    {
        get => _scopeAccess.CondensePlayback && ControlState.CanUseAdvancedControls && CanEdit;
    }
    
    /// <summary>
    /// Copying to an edit works outside media mode, only once at least one Fn key has an edit
    /// assigned.
    /// </summary>
    public bool CanCopyToSelectedEdit =>
        Current != null &&
        MediaPlayerMode != StreamPlaybackMode.Media &&
        _customEditHotKeyAssignments.Any();

    public bool CanAddPlayingItemToDestination =>
        Current != null &&
        MediaPlayerMode != StreamPlaybackMode.Media &&
        ControlState.HasDefaultDestinationEdit;

    public bool CanToggleMeasure => ControlState.CanUseBasicControls;

    public string TrimmingActionTypeLabel => IsStreamMode
        ? "Cut"
        : "Trim";

    public string MediaDurationTypeLabel => IsStreamMode
        ? "Media:"
        : "Clip:";

    /// <summary>
    /// Runs in the constructor before the subscriptions that re-query these commands, so none of
    /// them is invalidated while still null.
    /// </summary>
    private void SetupCommands()
    {
        PauseCommand = _mvvm.CreateCommand(DoPauseCommand, CanPause);
        PlayPauseCommand = _mvvm.CreateCommand<bool?>(DoPlayPauseCommand, _ => ControlState.CanUseBasicControls);
        PreviousClipCommand = _mvvm.CreateCommand(DoPreviousClipCommand, () => CanGoToPreviousOrNextClip);
        NextClipCommand = _mvvm.CreateCommand(DoNextClipCommand, () => CanGoToPreviousOrNextClip);
        ReplayCommand = _mvvm.CreateCommand(DoReplayCommand, () => CanReplayClip);
        ToggleModeCommand = _mvvm.CreateCommand(() => DoToggleModeCommand(), () => CanSwitchPlayerMode);
        ToggleZoomCommand = _mvvm.CreateCommand(DoToggleZoomCommand, () => ControlState.CanUseBasicControls);
        SetMeasureInToClickedPositionCommand = _mvvm.CreateCommand<double>(DoSetMeasureInToClickedPosition, _ => CanToggleMeasure);
        SetMeasureOutToClickedPositionCommand = _mvvm.CreateCommand<double>(DoSetMeasureOutToClickedPosition, _ => CanToggleMeasure);
        ToggleMeasureCommand = _mvvm.CreateCommand(DoToggleMeasure, () => CanToggleMeasure);
        CopyMeasurementToClipboardCommand = _mvvm.CreateCommand(DoCopyMeasurementToClipboard);
        SlowMotionCommand = _mvvm.CreateCommand(DoSetSlowMotionRate, () => CanSetPlaybackRate);
        // A null operation disables the skip command, so a skip key whose option is unset reports
        // as not handled in Execute.
        SkipCommand = _mvvm.CreateCommand<BackForwardOperation>(DoSkip, op => op != null && ControlState.CanUseBasicControls);
        AddPlayingItemToDestinationCommand = _mvvm.CreateCommand(DoAddPlayingItemToDestination, () => CanAddPlayingItemToDestination);
        ToggleCutInCommand = _mvvm.CreateCommand(DoToggleCutIn, () => CanSetMediaPoints);
        ToggleCutOutCommand = _mvvm.CreateCommand(DoToggleCutOut, () => CanSetMediaPoints);
        SetCutOrTrimInToClickedPositionCommand = _mvvm.CreateCommand<double>(DoSetCutOrTrimInToClickedPosition, _ => CanTrim);
        SetCutOrTrimOutToClickedPositionCommand = _mvvm.CreateCommand<double>(DoSetCutOrTrimOutToClickedPosition, _ => CanTrim);
        SetCurOrTrimInToCurrentPositionCommand = _mvvm.CreateCommand(DoSetCurOrTrimInToCurrentPosition, () => CanTrim);
        SetCutOrTrimOutToCurrentPositionCommand = _mvvm.CreateCommand(DoSetCutOrTrimOutToCurrentPosition, () => CanTrim);
        // The extend commands also need content and CanTrim before their own check, which reads
        // the first trimming.
        ExtendInCommand = _mvvm.CreateCommand(DoExtendIn, () => Current?.Content != null && CanTrim && CanExtendIn());
        ExtendOutCommand = _mvvm.CreateCommand(DoExtendOut, () => Current?.Content != null && CanTrim && CanExtendOut());
        ToggleNewClipCommand = _mvvm.CreateCommand(DoToggleNewClip, () => CanToggleNewClip);
        TagCommand = _mvvm.CreateCommand<OpenTaggingParameters>(DoTag, _ => HasTaggingPermission);
        FocusOpenedTaggingTemplateCommand = _mvvm.CreateCommand<string>(DoFocusOpenedTaggingTemplate, CanFocusTaggingTemplate);
        CopyPlayingItemToSelectedEditCommand = _mvvm.CreateCommand<string>(DoCopyPlayingItemToSelectedEdit, CanCopyPlayingItemToSelectedEdit);
        OpenTextOverlayBarCommand = _mvvm.CreateCommand(DoOpenTextOverlayBar, () => CanEditTextOverlay);
        CloseTextOverlayBarCommand = _mvvm.CreateCommand(DoCloseTextOverlayBar);
        FullScreenCommand = _mvvm.CreateCommand(DoToggleFullScreen, () => CanToggleFullScreen);
        LeaveFullScreenCommand = _mvvm.CreateCommand(DoLeaveFullScreen, () => IsFullScreenMode);
        TheaterCommand = _mvvm.CreateCommand(DoToggleTheater, () => CanToggleTheater);
        SetPlaybackRateCommand = _mvvm.CreateCommand<object>(DoSetRate, _ => CanSetPlaybackRate);
        IncrementRateCommand = _mvvm.CreateCommand(() => DoChangeRate(true), () => CanSetPlaybackRate);
        DecrementRateCommand = _mvvm.CreateCommand(() => DoChangeRate(false), () => CanSetPlaybackRate);
        StepPlaybackRateUpCommand = _mvvm.CreateCommand(() => DoSetPlaybackRate(PlaybackRateStateManager.GetNextFastForward(PlayerState.PlaybackRate)), () => CanSetPlaybackRate);
        StepPlaybackRateDownCommand = _mvvm.CreateCommand(() => DoSetPlaybackRate(PlaybackRateStateManager.GetNextRewind(PlayerState.PlaybackRate)), () => CanSetPlaybackRate);
        MuteUnmuteCommand = _mvvm.CreateCommand(DoMuteUnmuteCommand);
        UndockPlayerCommand = _mvvm.CreateCommand(DoUndockPlayer, () => CanUndockPlayer);
        DockPlayerCommand = _mvvm.CreateCommand(DoDockPlayer, () => CanDockPlayer);
        ToggleAreCondensePlaybackFlagsEnabledCommand = _mvvm.CreateCommand(DoToggleAreCondensedPlaybackFlagsEnabled, () => CanToggleAreCondensedPlaybackFlags);
        CueCommand = _mvvm.CreateCommand<CuePosition>(DoCue, CanCue);
        ToggleIsAutoplayClipModeCommand = _mvvm.CreateCommand(DoToggleIsAutoplayClipMode);
        SnapshotCommand = _mvvm.CreateCommand<SnapshotTarget>(DoSnapshot, _ => PlayerState.HasMedia);
        EditTextOverlayCommand = _mvvm.CreateCommand(DoEditTextOverlay, () => CanEditTextOverlay);
        // Availability follows the slider position, which is why SetPosition re-queries these two
        // commands.
        PreviousTextOverlayTimeframeCommand = _mvvm.CreateCommand(DoPreviousTextOverlayTimeframe, () => CanPreviousTextOverlayTimeframe(Slider.Position));
        NextTextOverlayTimeframeCommand = _mvvm.CreateCommand(DoNextTextOverlayTimeframe, () => CanNextTextOverlayTimeframe(Slider.Position));
    }

    /// <summary>
    /// Feeds the player's duration and position into the slider and hooks the media-ended and
    /// marker-hit events. The slider is enabled while rate and direction controls are allowed, and
    /// changes to the playlist's edit permission refresh the content-derived properties on the UI
    /// thread.
    /// </summary>
    private void SetupViewModels()
    {
        PlayerState.DurationObservable.Subscribe(_ => Slider.Duration = PlayerState.Duration);
        PlayerState.WhenAnyValue(ps => ps.Position).Subscribe(position => Slider.CurrentPosition = position);
        PlayerState.MediaEnded += OnPlayerStateMediaEnded;
        PlayerState.MediaEndedReverse += OnPlayerStateMediaEndedReverse;
        PlayerState.MarkerHit += OnPlayerStateMarkerHit;

        this.WhenAnyValue(x => x.CanUseRateDirectionControls)
            .Subscribe(canSeek => Slider.IsEnabled = canSeek);

        this.WhenAnyValue(x => x.Current.PlaylistType.CanEdit).ObserveOnUI()
            .Subscribe(_ => RaiseChangesAndInvalidateCommands());
    }

    /// <summary>
    /// The old content's handlers are removed before the new ones are added, so handlers do not
    /// pile up when content changes or is loaded again. Content without these interfaces simply
    /// gets no listeners.
    /// </summary>
    private void SetupContentListeners(IMediaPlayerContent oldValue, IMediaPlayerContent newValue)
    {
        if (oldValue?.Content != null)
        {
            if (oldValue.Content is INotifyPropertyChanged ntp)
            {
                ntp.PropertyChanged -= OnMediaPlayerContentPropertyChanged;
            }

            if (oldValue.Content is ISetNotifiableMediaContent content)
            {
                content.InPointTimeSet -= OnMediaPlayerContentInPointTimeSet;
                content.OutPointTimeSet -= OnMediaPlayerContentOutPointTimeSet;
            }
        }

        if (newValue?.Content != null)
        {
            if (newValue.Content is INotifyPropertyChanged ntp)
            {
                ntp.PropertyChanged += OnMediaPlayerContentPropertyChanged;
            }

            if (newValue.Content is ISetNotifiableMediaContent content)
            {
                content.InPointTimeSet += OnMediaPlayerContentInPointTimeSet;
                content.OutPointTimeSet += OnMediaPlayerContentOutPointTimeSet;
            }
        }
    }

    /// <summary>
    /// A set in-point or out-point from the content is applied as a relative slider position
    /// through SetTrimInPos or SetTrimOutPos. Null is ignored.
    /// </summary>
    private void OnMediaPlayerContentInPointTimeSet(ulong? inPoint)
    {
        if (inPoint != null)
        {
            SetTrimInPos(inPoint.Value);
        }
    }

    private void OnMediaPlayerContentOutPointTimeSet(ulong? outPoint)
    {
        if (outPoint != null)
        {
            SetTrimOutPos(outPoint.Value);
        }
    }

    /// <summary>
    /// Trim time changes refresh the markers, and an IsLive change updates live state as a real
    /// change so a switch to non-live can be noticed.
    /// </summary>
    private void OnMediaPlayerContentPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName is nameof(IPlaybackTimings.TrimInTime) or nameof(IPlaybackTimings.TrimOutTime))
        {
            UpdateTrims();
        }

        if (args.PropertyName is nameof(IStreamPlaybackLiveState.IsLive))
        {
            UpdateLiveState(true);
        }
    }

    /// <summary>
    /// When not called for a change notification, the baseline is reset to the current value, so no
    /// transition is seen. Live content forbids switching to clip mode and forces the full-cut zoom
    /// on.
    /// </summary>
    private void UpdateLiveState(bool isChangeNotification)
    {
        bool isLive = (Current?.Content as IStreamPlaybackLiveState)?.IsLive == true;
        if (!isChangeNotification)
        {
            _oldIsLive = isLive;
        }

        bool isChangedFromLive = _oldIsLive != isLive;
        _oldIsLive = isLive;
        if (isLive)
        {
            AllowToggleModeToClip = false;
            IsFullCutZoomInMode = true;
        }
        else
        {
            AllowToggleModeToClip = true;
            // Example: media going from live to not live while in media mode with the zoom on
            // turns the zoom off. Staying non-live leaves the zoom as the user set it.
            if (isChangedFromLive)
            {
                // When changed to non-live, always show Media
                if (MediaPlayerMode == StreamPlaybackMode.Media && IsFullCutZoomInMode)
                {
                    IsFullCutZoomInMode = false;
                }
            }
        }
    }

    /// <summary>
    /// Only active markers that pause when hit, and are not auto-pause markers, start a media
    /// transition. The marker animation is skipped in autoplay clip mode.
    /// </summary>
    private void OnPlayerStateMarkerHit(VideoTimelineMarker marker)
    {
        if (marker.IsActive && marker.PauseWhenHit && !marker.IsAutoPauseMarker)
        {
            MediaTransitionHandler(MediaTransitionOrigin.MarkerHit);

            if (!IsAutoplayClipMode)
            {
                AnimateHitForSliderMarker(marker.Type);
            }
        }
    }

    private void OnPlayerStateMediaEnded() => ProcessMediaEnded(false);

    private void OnPlayerStateMediaEndedReverse() => ProcessMediaEnded(true);

    /// <summary>
    /// A manual clip in progress is ended at the end of media. The media-ended event goes out on
    /// the thread pool, followed by the transition. Outside autoplay mode the boundary marker
    /// flashes: trim-in when playing in reverse, trim-out otherwise.
    /// </summary>
    private void ProcessMediaEnded(bool isReverse)
    {
        if (IsCreatingNewClip)
        {
            StopNewClip();
        }

        Task.Run(() => _eventManager.Raise<MediaEndedEvent, MediaEndedEventArgs>(new MediaEndedEventArgs(isReverse)));
        MediaTransitionHandler(MediaTransitionOrigin.MediaEnded);

        if (!IsAutoplayClipMode)
        {
            AnimateHitForSliderMarker(isReverse
                ? Constants.TimelineMarkerTypes.TrimInId
                : Constants.TimelineMarkerTypes.TrimOutId);
        }
    }

    /// <summary>
    /// Dragging enters a stateful pause and completing the drag leaves it, both with the source id
    /// SetupSlider, so the pair matches. AutoPlay is off during the drag and turned back on after
    /// the final seek.
    /// </summary>
    private void SetupSlider()
    {
        Slider.DragStarted += () =>
        {
            AutoPlay = false;
            EnterStatefulPause(nameof(SetupSlider));
        };
        Slider.DragCompleted += () =>
        {
            AutoPlay = true;
            SetPosition(Slider.CurrentPosition);
            ExitStatefulPause(nameof(SetupSlider));
        };

        // Seeks to the slider's CurrentPosition, not to the event argument.
        Slider.PositionChanged += pos => SetPosition(Slider.CurrentPosition);

        // Only the last dragged position after 10 ms without movement is scrubbed. A SetPosition
        // in between clears _scrub, so the drag-completed seek is not followed by a stale scrub.
        Observable.FromEvent<double>(h => Slider.DraggedPositionChanged += h, h => Slider.DraggedPositionChanged -= h)
            .Do(_ => _scrub = true)
            .Throttle(TimeSpan.FromMilliseconds(10))
            .Subscribe(p =>
            {
                if (_scrub)
                {
                    ScrubToPosition(p);
                }
            });
    }

    /// <summary>
    /// Ignores rates within NearEquals' tolerance. Otherwise it raises the rate text, the raw rate
    /// and both session-rate flags together, since all four derive from the display rate.
    /// </summary>
    private void SetDisplayPlaybackRate(double rate)
    {
        if (_displayPlaybackRate.NearEquals(rate))
        {
            return;
        }

        _displayPlaybackRate = rate;
        this.RaisePropertyChanged(nameof(FormattedPlaybackRate));
        this.RaisePropertyChanged(nameof(CurrentPlaybackRate));
        this.RaisePropertyChanged(nameof(IsFastForwardSessionRateEngaged));
        this.RaisePropertyChanged(nameof(IsRewindSessionRateEngaged));
    }

    /// <summary>
    /// Only skip buttons A to D raise a change, on the dispatcher, because the options event can
    /// arrive off the UI thread.
    /// </summary>
    private void OptionsOnButtonOperationChanged(ActionKeys buttonNumber)
    {
        _dispatcher.BeginInvoke(() =>
        {
            switch (buttonNumber)
            {
                case ActionKeys.SkipA:
                    this.RaisePropertyChanged(nameof(SkipAOperation));
                    break;
                case ActionKeys.SkipB:
                    this.RaisePropertyChanged(nameof(SkipBOperation));
                    break;
                case ActionKeys.SkipC:
                    this.RaisePropertyChanged(nameof(SkipCOperation));
                    break;
                case ActionKeys.SkipD:
                    this.RaisePropertyChanged(nameof(SkipDOperation));
                    break;
            }
        });
    }

    /// <summary>
    /// Subscribed on a background thread, so the feature set and its notification are moved onto
    /// the dispatcher.
    /// </summary>
    public void PlaybackFeaturesChangedEventHandler(PlaybackFeaturesEventArgs args)
    {
        _dispatcher.BeginInvoke(() =>
        {
            Features = args.Features;
            this.RaisePropertyChanged(nameof(HasVideoSettings));
        });
    }

    private void TextOverlayAutoPauseChangedEventHandler(TextOverlayAutoPauseChangedEventArgs arg)
    {
        AutoPauseEnabled = arg.AutoPauseEnabled;
    }

    /// <summary>
    /// Only the current content, when it is a tagging clip that can be positioned and belongs to
    /// the same requester, takes the end position. The markers are then refreshed. This runs on a
    /// background thread, and UpdateTrims moves its work to the dispatcher.
    /// </summary>
    private void CompleteTagClippingEventHandler(ComleteTagClippingEventArgs args)
    {
        if (args == null) return;

        if (Current?.Content is ITaggingClip tagging)
        {
            if (tagging.CanPosition)
            {
                if (args.RequesterId == tagging.RequesterId)
                {
                    tagging.SetEndPosition(args.Position, true);
                    UpdateTrims();
                }
            }
        }
    }

    /// <summary>
    /// Opening the live preview always mutes the player. Closing it unmutes only if the preview
    /// muted it and the player is still muted, so a volume the user set in the meantime is kept.
    /// </summary>
    private void ToggleLivePreviewEventHandler(ToggleLivePreviewWindowEventArgs args)
    {
        if (args.IsOpen)
        {
            if (IsMuted)
            {
                // An already muted player is forced to exactly 0, since IsMuted also counts values
                // under 0.05. The flag stays false, so closing the preview will not unmute it.
                Volume = 0;
            }
            else
            {
                Mute();
                _isMutedForLivePreview = true;
            }
        }
        else
        {
            // A player the user had muted before the preview opened stays muted.
            if (IsMuted && _isMutedForLivePreview)
            {
                Unmute();
            }

            _isMutedForLivePreview = false;
        }
    }

    /// <summary>
    /// Results for other content are ignored. The playhead moves to the accepted trim-in or
    /// trim-out only when the request asked for it and that side is set. The after-trim action runs
    /// for any matching result, even without a seek.
    /// </summary>
    private void MediaContentTrimActionResultEventHandler(MediaContentTrimEventArgs args)
    {
        if (Current?.Content.Id != args.ContentId)
        {
            return;
        }

        switch (args.Options)
        {
            case TrimSyncOptions.SyncPosToTrimIn when args.Trimming?.Start != null:
                SetPosition(ToRelativePosition(args.Trimming.Start.Value));
                break;
            case TrimSyncOptions.SyncPosToTrimOut when args.Trimming?.End != null:
                SetPosition(ToRelativePosition(args.Trimming.End.Value));
                break;
        }

        args.AfterTrimAction?.Invoke();
    }

    /// <summary>
    /// The stopwatch sees the old content before Current changes. The slider resets synchronously
    /// on the dispatcher. The condense handler takes the new content and the flag follows whether
    /// it is set, then the markers are refreshed and the stopwatch gets the new content with its
    /// mode.
    /// </summary>
    public void SetContent(Guid playerId, IMediaPlayerContent content)
    {
        MeasureStopwatch.ContentChanging(Current, Slider);

        Current = content;
        ActivePlayerId = playerId;
        _dispatcher.Invoke(Slider.Reset);

        _condensePlayback.Content = content?.Content;
        AreCondensedPlaybackFlagsEnabled = _condensePlayback.IsSet;

        UpdateTrims();
        bool isMediaMode = IsStreamMode && ContentType.IsStreamMedia();
        _dispatcher.Invoke(() => { MeasureStopwatch.ContentChanged(Current, isMediaMode); });
    }

    public void UnloadContent(Guid playerId)
    {
        SetContent(playerId, null);
    }

    /// <summary>
    /// Unloads only when the given object is the current one, compared by reference, so a late
    /// unload for earlier content leaves the player alone.
    /// </summary>
    public void UnloadContent(Guid playerId, IPlaybackContent content)
    {
        if (Current != content)
        {
            return;
        }

        SetContent(playerId, null);
    }

    /// <summary>
    /// Detaches the configuration handlers and disposes the subscription groups, including the
    /// slider added to _subscriptions.
    /// </summary>
    public void Dispose()
    {
        _configuration.Loaded -= OnConfigurationLoaded;
        _configuration.Options.Current.OnButtonOperationChanged -= OptionsOnButtonOperationChanged;
        _subscriptions.Dispose();
        _frameMarkersSubscriptions?.Dispose();
    }

    private void OnConfigurationLoaded(object sender, EventArgs e) => LoadFromUserConfiguration();

    /// <summary>
    /// Volume first, then playback options. It runs in the constructor and again whenever
    /// configuration reloads.
    /// </summary>
    private void LoadFromUserConfiguration()
    {
        LoadVolumeFromUserConfiguration();
        LoadPlaybackOptionsFromConfiguration();
    }

    /// <summary>
    /// Volume is applied only when stored, while MuteVolume is copied whenever the options exist.
    /// Applying the volume publishes a volume action, which the save path skips when the stored
    /// value is unchanged.
    /// </summary>
    private void LoadVolumeFromUserConfiguration()
    {
        ControlPanelOptions options = _configuration.Options.Current.ControlPanelOptions;
        if (options != null)
        {
            if (options.Volume != null)
            {
                Volume = options.Volume.Value;
            }

            MuteVolume = options.MuteVolume;
        }
    }

    private void LoadPlaybackOptionsFromConfiguration()
    {
        PlaybackOptions options = _configuration.Options.Current.PlaybackOptions;
        if (options != null)
        {
            IsAutoplayClipMode = options.IsAutoplayClipMode;
        }
    }

    /// <summary>
    /// Returns early when the stored volume already near-equals the published one, so reloading
    /// configuration does not write it back. Otherwise volume and mute volume are updated together
    /// and saved.
    /// </summary>
    private async Task SaveVolumeToUserConfiguration(MediaPlayerActionEventArgs args)
    {
        if (args is MediaPlayerVolumeActionEventArgs volArgs)
        {
            if (Options.ControlPanelOptions.Volume != null 
                && Options.ControlPanelOptions.Volume.Value.NearEquals(volArgs.Volume))
            {
                return;
            }
            
            Options.Update((ControlPanelOptions x) =>
            {
                x.Volume = volArgs.Volume;
                x.MuteVolume = volArgs.MuteVolume;
            });
            await _configuration.SaveControlPanelOptions().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Keeps the latest pane layout and raises CanToggleTheater, which also re-queries the theater
    /// command through the constructor subscription.
    /// </summary>
    private void PanesIsEmptyChangedEventHandler(PanesIsEmptyChangedEventArgs args)
    {
        _lastPanesIsEmptyChangedEventArgs = args;
        this.RaisePropertyChanged(nameof(CanToggleTheater));
    }

    private bool IsOtherThanTopRightPaneUsed() => _lastPanesIsEmptyChangedEventArgs is not null &&
        (!_lastPanesIsEmptyChangedEventArgs.IsTopLeftBottomEmpty ||
        !_lastPanesIsEmptyChangedEventArgs.IsBottomLeftEmpty ||
        !_lastPanesIsEmptyChangedEventArgs.IsBottomRightEmpty);

    /// <summary>
    /// Without a text overlay canvas, closing may always proceed. Otherwise the canvas decides.
    /// </summary>
    public Task<bool> GetClosingTask()
    {
        return TextOverlayCanvas is null
            ? Task.FromResult(true)
            : TextOverlayCanvas.GetClosingTask();
    }

    /// <summary>
    /// Unknown marker ids map to no marker. Disabled or hidden markers do not animate.
    /// </summary>
    private void AnimateHitForSliderMarker(string markerType)
    {
        SliderMarkerViewModel marker = TryGetSliderMarkerByType(markerType);
        if (marker != null && marker.IsEnabled && marker.IsVisible)
        {
            marker.AnimateHit();
        }
    }

    /// <summary>
    /// Maps the player's timeline marker ids to slider markers: trim-in, trim-out, and start-late
    /// to CondenseIn.
    /// </summary>
    private SliderMarkerViewModel TryGetSliderMarkerByType(string markerType)
    {
        SliderMarkerViewModel marker = null;

        if (markerType == Constants.TimelineMarkerTypes.TrimInId)
        {
            marker = Slider[SliderMarkerType.TrimIn];
        }
        else if (markerType == Constants.TimelineMarkerTypes.TrimOutId)
        {
            marker = Slider[SliderMarkerType.TrimOut];
        }
        else if (markerType == Constants.TimelineMarkerTypes.StartLateId)
        {
            marker = Slider[SliderMarkerType.CondenseIn];
        }

        return marker;
    }

    /// <summary>
    /// Content is read before queuing, and nothing is queued without it. The dispatcher then sets
    /// each marker's visibility and position. With both cut markers shown and the full-cut zoom on,
    /// the visible window spans the cut plus a fixed padding, clamped to 0 and to the duration.
    /// </summary>
    public void UpdateTrims()
    {
        IPlaybackContent content = Current?.Content;
        if (content == null)
        {
            return;
        }

        _dispatcher.BeginInvoke(() =>
        {
            Slider[SliderMarkerType.TrimIn].IsVisible = NeedsMarker(SliderMarkerType.TrimIn);
            Slider[SliderMarkerType.TrimIn].CurrentPosition = GetMarkerPosition(content, SliderMarkerType.TrimIn);
            Slider[SliderMarkerType.TrimOut].IsVisible = NeedsMarker(SliderMarkerType.TrimOut);
            Slider[SliderMarkerType.TrimOut].CurrentPosition = GetMarkerPosition(content, SliderMarkerType.TrimOut);
            bool needsCutIn = Slider[SliderMarkerType.CutIn].IsVisible = NeedsMarker(SliderMarkerType.CutIn);
            double cutInPos = Slider[SliderMarkerType.CutIn].CurrentPosition = GetMarkerPosition(content, SliderMarkerType.CutIn);
            bool needsCutOut = Slider[SliderMarkerType.CutOut].IsVisible = NeedsMarker(SliderMarkerType.CutOut);
            double cutOutPos = Slider[SliderMarkerType.CutOut].CurrentPosition = GetMarkerPosition(content, SliderMarkerType.CutOut);
            Slider[SliderMarkerType.CondenseIn].IsVisible = NeedsMarker(SliderMarkerType.CondenseIn);
            Slider[SliderMarkerType.CondenseIn].CurrentPosition = GetMarkerPosition(content, SliderMarkerType.CondenseIn);
            // The condense marker can be dragged only when condense flags can be toggled and the
            // handler is active.
            Slider[SliderMarkerType.CondenseIn].IsEnabled = CanToggleAreCondensedPlaybackFlags && _condensePlayback.IsActive;

            if (IsFullCutZoomInMode && needsCutIn && needsCutOut)
            {
                // For example, a padding of 5000 with cut points 3000 and 20000 on media of 22000
                // gives a window from 0 (the Max floor) to 22000 (the duration clamp).
                Slider.StartVisiblePosition = Math.Max(cutInPos - Constants.Playback.CutZoomOutDistance, 0);
                Slider.EndVisiblePosition = Math.Max(cutOutPos + Constants.Playback.CutZoomOutDistance, 0);

                // Clamp
                if (Slider.Duration > 0)
                {
                    Slider.StartVisiblePosition = Math.Min(Slider.StartVisiblePosition.Value, Slider.Duration);
                    Slider.EndVisiblePosition = Math.Min(Slider.EndVisiblePosition.Value, Slider.Duration);
                }
            }
            else
            {
               Slider.StartVisiblePosition = null;
               Slider.EndVisiblePosition = null;
            }

            // Measure markers follow the stopwatch and can be dragged only when it allows it.
            Slider[SliderMarkerType.MeasureIn].IsEnabled = MeasureStopwatch.CanHandleDrag;
            Slider[SliderMarkerType.MeasureIn].IsVisible = NeedsMarker(SliderMarkerType.MeasureIn);
            Slider[SliderMarkerType.MeasureIn].CurrentPosition = MeasureStopwatch.MeasureInPosition;

            Slider[SliderMarkerType.MeasureOut].IsEnabled = MeasureStopwatch.CanHandleDrag;
            Slider[SliderMarkerType.MeasureOut].IsVisible = NeedsMarker(SliderMarkerType.MeasureOut);
            Slider[SliderMarkerType.MeasureOut].CurrentPosition = MeasureStopwatch.MeasureOutPosition;
        });
    }

    /// <summary>
    /// Cut markers use the content's start and end times, trim markers its playback start and end,
    /// and the condense marker the handler's in-position in milliseconds. Measure markers are not
    /// handled here and throw.
    /// </summary>
    private double GetMarkerPosition(IPlaybackContent content, SliderMarkerType markerType)
    {
        switch (markerType)
        {
            case SliderMarkerType.CutIn:
                return content.GetRelativeStartTime();
            case SliderMarkerType.CutOut:
                return content.GetRelativeEndTime();
            case SliderMarkerType.TrimIn:
                return content.GetRelativePlaybackStartTime();
            case SliderMarkerType.TrimOut:
                return content.GetRelativePlaybackEndTime();
            case SliderMarkerType.CondenseIn:
                return _condensePlayback.GetMarkerPosition(true).TotalMilliseconds;
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Cut markers need media mode, trim markers clip mode, the condense marker an active handler,
    /// and measure markers a visible stopwatch. Any other type needs no marker.
    /// </summary>
    private bool NeedsMarker(SliderMarkerType markerType)
    {
        switch (markerType)
        {
            case SliderMarkerType.CutIn:
                return NeedsCutMarker();
            case SliderMarkerType.CutOut:
                return NeedsCutMarker();
            case SliderMarkerType.TrimIn:
                return NeedsTrimMarker();
            case SliderMarkerType.TrimOut:
                return NeedsTrimMarker();
            case SliderMarkerType.CondenseIn:
                return _condensePlayback.IsActive;
            case SliderMarkerType.MeasureIn:
                return MeasureStopwatch.IsVisible;
            case SliderMarkerType.MeasureOut:
                return MeasureStopwatch.IsVisible;
            default:
                return false;
        }
    }

    /// <summary>
    /// Only timing content in media mode with a non-zero playback end gets cut markers. Stream
    /// sources must also be trimmable.
    /// </summary>
    private bool NeedsCutMarker()
    {
        IPlaybackContent current = Current?.Content;

        if (current is IPlaybackTimingsWithPlaybackMode mode)
        {
            if (mode.MediaMode != StreamPlaybackMode.Media)
            {
                return false;
            }

            if (current is StreamMediaPlaybackSource streamSource)
            {
                return streamSource.CanTrim && mode.GetPlaybackEndTime() != 0;
            }

            return mode.GetPlaybackEndTime() != 0;
        }

        return false;
    }

    /// <summary>
    /// Trim markers appear only in clip mode for content that can be trimmed.
    /// </summary>
    private bool NeedsTrimMarker()
    {
        return MediaPlayerMode == StreamPlaybackMode.Clip && (Current?.Content.CanTrim ?? false);
    }

    public bool AutoPauseEnabled { get; set; }

    /// <summary>
    /// Skip operations are read live from options, and OptionsOnButtonOperationChanged raises their
    /// change.
    /// </summary>
    public BackForwardOperation SkipAOperation => Options.SkipAOperation;

    public BackForwardOperation SkipBOperation => Options.SkipBOperation;

    public BackForwardOperation SkipCOperation => Options.SkipCOperation;

    public BackForwardOperation SkipDOperation => Options.SkipDOperation;

    [Reactive]
    public partial bool IsAutoplayClipMode { get; set; }

    public bool HasTaggingPermission => _scopeAccess.Tagging;

    /// <summary>
    /// Focusing is possible with tagging permission when templates are open, or, with none open,
    /// when not in full screen, where DoFocusOpenedTaggingTemplate selects the templates panel.
    /// </summary>
    public bool CanFocusTaggingTemplate(string templateId) => HasTaggingPermission && (_taggingViewModel.OpenTemplates.Any() || IsFullScreen is false);

    /// <summary>
    /// Both counts enumerate the open templates on each read.
    /// </summary>
    public bool HasSingleOpenTaggingTemplate => _taggingViewModel.OpenTemplates.Count() == 1;

    public bool HasMultipleOpenTaggingTemplate => _taggingViewModel.OpenTemplates.Count() > 1;

    /// <summary>
    /// Both generators build new menu items from the current templates or assignments on each call,
    /// so the menus reflect changes since the last opening.
    /// </summary>
    public Func<IEnumerable> FocusOpenedTaggingTemplateMenuItemsGenerator { get; }
    public Func<IEnumerable> CopyToEditMenuItemsGenerator { get; }

    public ControlPanelViewModel(
        Guid playerHostId,
        InfrastructureBroker infrastructureBroker,
        AppBroker appBroker,
        ContextBroker contextBroker,
        IMediaControlStateProvider controlState,
        IMediaPlayerStateProvider playerState,
        IMediaPlaybackService playbackService,
        IScopeAccessProvider scopeAccess,
        IMediaPlayerPlacementService playerPositionService,
        ISchedulerProvider schedulerProvider,
        IDependencyInjectionContainer container,
        TextOverlayCanvasViewModelEx textOverlayCanvas,
        ICondensePlaybackHandler condensePlaybackHandler,
        TaggingViewModel taggingViewModel,
        ITaggingCommander taggingCommander,
        IEditProvider editProvider,
        IFnHotKeyManager fnHotKeyManager,
        ISessionPlaybackRateToggle sessionPlaybackRateToggle,
        ISessionPlaybackRatePreference sessionPlaybackRatePreference)
    {
        // Switching to clip mode is allowed until live content turns it off in UpdateLiveState.
        AllowToggleModeToClip = true;

        HostId = playerHostId;
        _infrastructureBroker = infrastructureBroker;
        _appBroker = appBroker;
        _contextBroker = contextBroker;
        ControlState = controlState ?? throw new ArgumentNullException(nameof(controlState));
        PlayerState = playerState ?? throw new ArgumentNullException(nameof(playerState));
        TooltipProvider = appBroker.AppActionToolTipProvider;
        TextOverlayCanvas = textOverlayCanvas;
        InfoBubbleProvider = appBroker.InfoBubbleProvider;
        // Lets the text overlay canvas open its menu in a dialog through this panel.
        TextOverlayCanvas.UndockMenuAction = DoUndockTextOverlayMenu;
        _playbackService = playbackService ?? throw new ArgumentNullException(nameof(playbackService));
        _scopeAccess = scopeAccess ?? throw new ArgumentNullException(nameof(scopeAccess));
        _eventManager = infrastructureBroker.EventManager;
        _dispatcher = appBroker.Dispatcher;
        _mvvm = infrastructureBroker.MvvmManager;
        _dialogService = infrastructureBroker.DialogService;
        _appActionsService = appBroker.AppActionService;
        _configuration = contextBroker.UserConfigurationService;
        _playerPositionService = playerPositionService ?? throw new ArgumentNullException(nameof(playerPositionService));

        // Placement changes are handled on the UI thread. They raise the dock and theater
        // properties and re-query the dock commands.
        Observable.FromEvent(h => _playerPositionService.PlacementChanged += h, h => _playerPositionService.PlacementChanged -= h)
            .ObserveOnUI()
            .Subscribe(_ =>
            {
                this.RaisePropertyChanged(
                    nameof(CanDockPlayer),
                    nameof(CanUndockPlayer),
                    nameof(ShowPlayerHostDockChrome),
                    nameof(IsTheaterVisible),
                    nameof(CanToggleTheater));
                this.InvalidateCommands(DockPlayerCommand, UndockPlayerCommand);
            })
            .DisposeWith(_subscriptions);

        Observable.FromEventPattern<ViewModeChangedEventArgs>(h => _playerPositionService.ViewModeChanged += h, h => _playerPositionService.ViewModeChanged -= h)
            .ObserveOnUI()
            .Subscribe(args =>
            {
                // The canvas and IsFullScreen follow the new view mode, where both full-screen
                // modes count as full screen. The view commands are re-queried.
                TextOverlayCanvas.IsFullScreen = IsFullScreen =
                    args.EventArgs.NewViewMode is AppViewMode.FullScreen or AppViewMode.FullScreenTheater;
                this.RaisePropertyChanged(
                    nameof(CanDockPlayer),
                    nameof(CanUndockPlayer),
                    nameof(ShowPlayerHostDockChrome),
                    nameof(IsTheaterMode),
                    nameof(IsFullScreenMode),
                    nameof(IsTheaterVisible),
                    nameof(CanToggleTheater));
                this.InvalidateCommands(DockPlayerCommand, UndockPlayerCommand, TheaterCommand, FullScreenCommand, LeaveFullScreenCommand);

                // A pending tag request opens the tagging pane after entering plain full screen,
                // and the flag is cleared so it opens once.
                if (args.EventArgs.NewViewMode == AppViewMode.FullScreen && _startTaggingAfterFullScreen)
                {
                    DoTag();
                    _startTaggingAfterFullScreen = false;
                }
            })
            .DisposeWith(_subscriptions);

        SchedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(schedulerProvider));
        _condensePlayback = condensePlaybackHandler ?? throw new ArgumentNullException(nameof(condensePlaybackHandler));
        _taggingViewModel = taggingViewModel ?? throw new ArgumentNullException(nameof(taggingViewModel));
        _taggingCommander = taggingCommander ?? throw new ArgumentNullException(nameof(taggingCommander));
        _editProvider = editProvider;
        _fnHotKeyManager = fnHotKeyManager;
        _sessionPlaybackRateToggle = sessionPlaybackRateToggle ?? throw new ArgumentNullException(nameof(sessionPlaybackRateToggle));
        _sessionPlaybackRatePreference = sessionPlaybackRatePreference ?? throw new ArgumentNullException(nameof(sessionPlaybackRatePreference));

        // The preferred session rate is shown only without media. With media, the player's rate
        // subscription below drives the display.
        _sessionPlaybackRatePreference.WhenAnyValue(x => x.PreferredRate)
            .ObserveOnUI()
            .Subscribe(rate =>
            {
                if (!PlayerState.HasMedia)
                {
                    SetDisplayPlaybackRate(rate);
                }
            })
            .DisposeWith(_subscriptions);

        PlayerState.WhenAnyValue(ps => ps.PlaybackRate)
            .ObserveOnUI()
            .Subscribe(SetDisplayPlaybackRate)
            .DisposeWith(_subscriptions);

        // The tooltip texts are read through lambdas, so the slider shows the provider's current
        // text each time.
        SliderAppActionToolTipProvider sliderToolTipProvider = new SliderAppActionToolTipProvider(
            () => TooltipProvider.SetNewInPoint,
            () => TooltipProvider.SetNewOutPoint);
        // The slider gets the minimum cut, trim and condense durations and is disposed with the
        // subscriptions.
        Slider = new SliderViewModel(
                Constants.Playback.CutMinimumDuration,
                Constants.Playback.TrimMinimumDuration,
                Constants.Playback.CondenseInMinimum,
                sliderToolTipProvider)
            .DisposeWith(_subscriptions);
        MeasureStopwatch = new MeasureStopwatchViewModel();

        _playbackService.RegisterControlPanel(this);
        _appActionsService.Register(this, null);

        SetupCommands();
        // The commands the control state gates (the loaded content's basic controls, replay, mode
        // switch) are asked again as it changes, as the app menu's are.
        Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(h => ControlState.PropertyChanged += h, h => ControlState.PropertyChanged -= h)
            .ObserveOnUI()
            .Subscribe(_ => this.InvalidateCommands((IDelegateCommand)PlayPauseCommand, PreviousClipCommand, NextClipCommand, ReplayCommand,
                (IDelegateCommand)ToggleModeCommand, (IDelegateCommand)ToggleZoomCommand, (IDelegateCommand)ToggleMeasureCommand, SkipCommand,
                FullScreenCommand, TheaterCommand))
            .DisposeWith(_subscriptions);
        // SetupViewModels and SetupSlider use Slider and the commands, so they must follow their
        // creation.
        SetupViewModels();
        SetupSlider();

        _configuration.Loaded += OnConfigurationLoaded;
        _configuration.Options.Current.OnButtonOperationChanged += OptionsOnButtonOperationChanged;

        // WhenAnyValue emits the current values on subscription, so UpdateTrims also runs here.
        // Without content it returns early.
        this.WhenAnyValue(
                x => x.AreCondensedPlaybackFlagsEnabled,
                x => x.MeasureStopwatch.MeasureInPosition,
                x => x.MeasureStopwatch.MeasureOutPosition,
                x => x.MeasureStopwatch.IsVisible,
                x => x.MeasureStopwatch.State,
                x => x.IsFullCutZoomInMode)
            .Subscribe(_ => UpdateTrims())
            .DisposeWith(_subscriptions);

        // Runs before the throttled volume-save subscription exists, so applying the stored volume
        // at startup is not saved back.
        LoadFromUserConfiguration();

        // Features and tag-clipping results arrive on a background thread. Their handlers move
        // work to the dispatcher or to UpdateTrims.
        _subscriptions.Add(_eventManager.GetEvent<PlaybackFeaturesChangedEvent>().Subscribe(PlaybackFeaturesChangedEventHandler, ThreadOption.BackgroundThread));
        _subscriptions.Add(_eventManager.GetEvent<ComleteTagClippingEvent>().Subscribe(CompleteTagClippingEventHandler, ThreadOption.BackgroundThread));
        _subscriptions.Add(_eventManager.GetEvent<TextOverlayAutoPauseChangedEvent>().Subscribe(TextOverlayAutoPauseChangedEventHandler));
        // Throttle passes on only the last volume event after one second of quiet. A burst
        // of volume changes is therefore written to the configuration once.
        _subscriptions.Add(_eventManager.GetEvent<MediaPlayerActionEvent>().AsObservable()
            .Where(args => args is MediaPlayerVolumeActionEventArgs)
            .Throttle(TimeSpan.FromSeconds(1))
            .Subscribe(async args => await SaveVolumeToUserConfiguration(args)));
        _subscriptions.Add(_eventManager.GetEvent<ToggleLivePreviewWindowEvent>().Subscribe(ToggleLivePreviewEventHandler));
        _subscriptions.Add(_eventManager.GetEvent<TaggingTemplateOpenRequestEvent>().Subscribe(TaggingTemplateOpenRequestEventHandler));
        _subscriptions.Add(_eventManager.GetEvent<MediaContentTrimActionResultEvent>().Subscribe(MediaContentTrimActionResultEventHandler));
        _subscriptions.Add(_eventManager.GetEvent<PanesIsEmptyChangedEvent>().Subscribe(PanesIsEmptyChangedEventHandler));

        // Once the user context loads, the permission-dependent properties and the focus-template
        // state are raised again on the dispatcher.
        _contextBroker.UserContext.Loaded += () =>
        {
            _dispatcher.BeginInvoke(() =>
            {
                this.RaisePropertyChanged(nameof(CanToggleAreCondensedPlaybackFlags), nameof(HasTaggingPermission));
                RaisePropertyChangesForFocusTaggingTemplate();
            });
        };

        // Opening or closing a template and entering or leaving full screen both change whether
        // focusing is possible, so both refresh it.
        _taggingViewModel.ConnectToOpenedTemplates().Select(_ => Unit.Default)
            .Merge(this.WhenAnyValue(x => x.IsFullScreen).Select(_ => Unit.Default))
            .Subscribe(_ => RaisePropertyChangesForFocusTaggingTemplate())
            .DisposeWith(_subscriptions);

        FocusOpenedTaggingTemplateMenuItemsGenerator = () => _taggingViewModel.OpenTemplates
            .Select(openTemplate => new MenuItemViewModel(openTemplate.Name, FocusOpenedTaggingTemplateCommand, openTemplate.TemplateId, null)
            {
                IconResourceName = _taggingViewModel.GetIconResourceNameFor(openTemplate.TemplateId)
            })
            .ToList();

        _fnHotKeyManager.Connect()
            .ObserveOnUI()
            .Subscribe(_ =>
            {
                // Only assignments that name an edit are kept, which is what
                // CanCopyToSelectedEdit, TryHandleFKey and the copy menu rely on.
                _customEditHotKeyAssignments = _fnHotKeyManager.GetHotKeyAssignmentStates()
                    .Where(assignment => assignment.EditId != null)
                    .ToList();
                this.RaisePropertyChanged(nameof(CanCopyToSelectedEdit));
            })
            .DisposeWith(_subscriptions);

        // Each item shows the action key in parentheses followed by the edit's title. Nothing
        // follows the key when the edit or its data is missing.
        CopyToEditMenuItemsGenerator = () => _customEditHotKeyAssignments
            .Select(assignment => new MenuItemViewModel(
                $"({assignment.ActionKey}) {_editProvider.GetEdit(assignment.EditId)?.Data?.Title}",
                CopyPlayingItemToSelectedEditCommand,
                assignment.EditId,
                null))
            .ToList();

        // A mode change makes the condense handler update.
        this.WhenAnyValue(o => o.MediaPlayerMode)
            .Subscribe(_ => _condensePlayback.Update())
            .DisposeWith(_subscriptions);

        // Any change of CanToggleTheater re-queries the theater command.
        this.WhenAnyValue(x => x.CanToggleTheater)
            .Subscribe(_ => this.InvalidateCommands(TheaterCommand))
            .DisposeWith(_subscriptions);

        // A change of the playlist's edit permission raises CanEdit and the properties built on
        // it.
        this.WhenAnyValue(x => x.Current.PlaylistType.CanEdit)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(CanEdit), nameof(CanTrim), nameof(Current), nameof(CanToggleAreCondensedPlaybackFlags)))
            .DisposeWith(_subscriptions);

        // Frame markers are rebuilt when the overlay frames or the duration change. Null frames
        // give none, and frames outside 0 to duration are dropped. While the duration is still 0,
        // only a frame at exactly 0 survives.
        this.WhenAnyValue(x => x.TextOverlayCanvas.TextOverlayFrames, x => x.Slider.Duration)
            .Subscribe(t =>
            {
                (IEnumerable<double> frames, double duration) = t;
                Slider.FrameMarkers = (frames ?? Array.Empty<double>())
                    .Where(x => x >= 0 && x <= duration)
                    .Select(x => new SliderFrameMarkerViewModel(x))
                    .ToArray();
            })
            .DisposeWith(_subscriptions);
    }

    /// <summary>
    /// Raises both template-count properties and re-queries the focus command, whose gate depends
    /// on open templates and full screen.
    /// </summary>
    private void RaisePropertyChangesForFocusTaggingTemplate()
    {
        this.RaisePropertyChanged(nameof(HasSingleOpenTaggingTemplate));
        this.RaisePropertyChanged(nameof(HasMultipleOpenTaggingTemplate));
        FocusOpenedTaggingTemplateCommand.RaiseCanExecuteChanged();
    }
}
