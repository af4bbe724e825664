/*
 * Drives the jump-to-live button and the live-preview window toggle for one edit in a media panel.
 * The constructor subscribes to five feeds: capture state, player position and preview flags, edit
 * changes, the preview window's active flag, and its own IsLivePreviewActive. Each feed re-raises
 * the derived properties and re-evaluates the commands, and every subscription is held in one
 * CompositeDisposable that Dispose releases. Availability is worked out from live-game status, the
 * running captures found by scanning the edit's assets, capture performance mode, and how close
 * the player is to the live edge. The jump command publishes one of several events in priority
 * order, and the toggle command opens the preview window with or without an asset id.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Pelberia.Client;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Primitives;
using Pelberia.Client.Telemetry;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Media;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.Mvvm;
using Telemetry = Pelberia.Editor.ViewModel.Telemetry;
using ReactiveUI;

namespace Pelberia.Editor.ViewModel.Media;

public class EditLivePreviewControlViewModel : ReactiveObject, ILivePreviewControlViewModel, IDisposable {
  /// <summary>
  /// Sends a change notification for each given name in turn, so one call refreshes several derived
  /// properties.
  /// </summary>
  private void RaisePropertyChanged(params string[] propertyNames)
  {
    foreach (var propertyName in propertyNames)
    {
      IReactiveObjectExtensions.RaisePropertyChanged(this, propertyName);
    }
  }

  #region Fields

  private readonly IEventManager _eventsManager;
  private readonly ILiveCaptureStateService _liveCaptureStateService;
  private readonly ILivePreviewPlayerDialogService _previewPlayerService;
  private readonly CustomerEditState _edit;
  private readonly PlaylistType _playlistType;
  private readonly PanelDescriptor _panelDescriptor;
  private readonly IMediaPlayerStateProvider _playerState;
  /// <summary>
  /// Holds the latest item pushed by the current-item service; GetCurrentAssetId reads it to find
  /// the asset that is playing.
  /// </summary>
  private MediaPlayerCurrentItem? _lastPlaybackItem;

  #endregion

  #region Properties

  public IDelegateCommand JumpToLivePreviewCommand { get; }
  public IDelegateCommand ToggleLivePreviewWindowCommand { get; }

  /// <summary>
  /// Both sides are read on every access, so bindings only update after the notifications that the
  /// constructor raises on capture, edit and window changes.
  /// </summary>
  public bool CanToggleLivePreviewWindow => _liveCaptureStateService.IsLiveCaptureRunning || (_edit.GetIsLiveGame() && !_edit.GetIsLiveGameCompleted());

  /// <summary>
  /// Written as a side effect of reading IsLivePreviewAvailable. It holds the running capture's
  /// asset id in the non-performance-mode case and is null in every other case;
  /// IsSameAssetInPreview compares the playing asset against it.
  /// </summary>
  private string? _livePreviewAssetId;

  private bool _isLivePreviewActive;

  public bool IsLivePreviewActive {
    get => _isLivePreviewActive;
    private set => this.RaiseAndSetIfChanged(ref _isLivePreviewActive, value);
  }

  public bool IsLivePreviewAvailable {
    get {
      // Cleared on every read so that an id left from an earlier evaluation cannot make
      // IsSameAssetInPreview match.
      _livePreviewAssetId = null;

      if (_edit == null) {
        return false;
      }

      // An unfinished live game offers live preview only while the player is not already near the
      // live edge.
      if (_edit.GetIsLiveGame() && !_edit.GetIsLiveGameCompleted() && !IsNearPlayHead()) {
        return true;
      }

      if (TryGetLiveCaptureRunning(out var runningCaptureAssetId)) {
        // In performance mode the same near-edge rule applies and no id is stored; otherwise a
        // running capture is always available, and its id is kept for the same-asset check.
        if (IsCapturePerformanceModeEnabled(runningCaptureAssetId)) {
          return !IsNearPlayHead();
        }

        _livePreviewAssetId = runningCaptureAssetId;
        return true;
      }

      return false;
    }
  }

  /// <summary>
  /// True only when the player is at most 30 seconds from the end of its media and is playing the
  /// edit's last asset, or the edit has no assets at all.
  /// </summary>
  private bool IsNearPlayHead() {
    if (_edit == null) {
      return false;
    }

    // The gap is measured against a millisecond count: Duration 600000 and Position 580000 give
    // 20000, which is within the 30000 limit, so the asset check follows; at Position 500000 the
    // gap is 100000 and the result is false.
    var timeBehindLiveEdge = _playerState.Duration - _playerState.Position;

    if (timeBehindLiveEdge > TimeSpan.FromSeconds(30).TotalMilliseconds) {
      return false;
    }

    var assetId = GetCurrentAssetId();

    var latestEditAsset = _edit.Data.GetAssets().LastOrDefault();

    // When nothing is playing in media mode, assetId is null, so any existing last asset differs
    // and the result is false.
    if (latestEditAsset != null && latestEditAsset.AssetID != assetId) {
      return false;
    }

    return true;
  }

  public bool IsLivePreviewVisible => true;

  public bool IsLivePreviewWindowActive => _previewPlayerService.IsActive;

  public bool IsJumpToLiveVisible => LiveCaptureToolbarRules.IsJumpToLiveSupported(_panelDescriptor.ViewType);

  private CompositeDisposable _subscriptions = new CompositeDisposable();

  #endregion

  #region Constructors

  public EditLivePreviewControlViewModel(CustomerEditState edit, PlaylistType playlistType, PanelDescriptor panelDescriptor,
    IMediaPlayerStateProvider playerState, IMediaPlayerCurrentItemService mediaPlayerCurrentItem,
    ILiveCaptureStateService liveCaptureStateService, ILivePreviewPlayerDialogService previewPlayerService,
    IDataAggregator dataAggregator, IMvvmManager mvvmManager, IEventManager eventsManager, ISchedulerProvider schedulerProvider) {
    _eventsManager = eventsManager;
    _previewPlayerService = previewPlayerService;
    _liveCaptureStateService = liveCaptureStateService;
    _edit = edit;
    _playlistType = playlistType;
    _panelDescriptor = panelDescriptor;
    _playerState = playerState;

    // Keeps only the newest item; no notification is raised from it.
    mediaPlayerCurrentItem.MediaPlayerContent.Subscribe(mpi => {
      _lastPlaybackItem = mpi;
    }).DisposeWith(_subscriptions);

    _liveCaptureStateService.StateChanged.ObserveOn(schedulerProvider.MainThread).Subscribe(_ => {
      RaisePropertyChanged([nameof(CanToggleLivePreviewWindow), nameof(IsLivePreviewAvailable)]);
      this.InvalidateCommands(JumpToLivePreviewCommand, ToggleLivePreviewWindowCommand);
    }).DisposeWith(_subscriptions);

    // Position and Duration change continuously, so they are sampled at most once per second. The
    // jump command is re-checked only for live games or performance-mode captures, the only
    // branches of IsLivePreviewAvailable that depend on IsNearPlayHead.
    playerState
      .WhenAnyValue(_ => _.IsLivePreviewAvailable, _ => _.Position, _ => _.Duration)
      .Sample(TimeSpan.FromSeconds(1))
      .ObserveOn(schedulerProvider.MainThread)
      .Subscribe(a => {
        // Show/hide the Jump to Live preview button based on conditions
        if (_edit?.GetIsLiveGame() == true || IsCapturePerformanceModeEnabled()) {
          this.InvalidateCommands(JumpToLivePreviewCommand);
        }
      }).DisposeWith(_subscriptions);

    // Copies the player's flag into IsLivePreviewActive; the subscription on that property below
    // then refreshes the toggle property and both commands.
    playerState
      .WhenAnyValue(_ => _.IsLivePreviewActive)
      .ObserveOn(schedulerProvider.MainThread)
      .Subscribe(state => IsLivePreviewActive = state)
      .DisposeWith(_subscriptions);

    dataAggregator.EditChanges
      .ObserveOn(schedulerProvider.MainThread)
      .Subscribe(a => {
        // Notifications fire only when the incoming state is this same edit and Update reports
        // that something changed.
        if (SyncEdit(a)) {
          RaisePropertyChanged([nameof(CanToggleLivePreviewWindow), nameof(IsLivePreviewAvailable)]);
          this.InvalidateCommands(JumpToLivePreviewCommand, ToggleLivePreviewWindowCommand);
        }
      })
      .DisposeWith(_subscriptions);

    _previewPlayerService
      .WhenAnyValue(x => x.IsActive)
      .ObserveOn(schedulerProvider.MainThread)
      .Subscribe(a => {
        RaisePropertyChanged(nameof(IsLivePreviewWindowActive));
        RaisePropertyChanged(nameof(CanToggleLivePreviewWindow));
        RaisePropertyChanged(nameof(IsLivePreviewAvailable));
        this.InvalidateCommands(JumpToLivePreviewCommand, ToggleLivePreviewWindowCommand);
      })
      .DisposeWith(_subscriptions);

    this.WhenAnyValue(x => x.IsLivePreviewActive)
      .Subscribe(a => {
        RaisePropertyChanged(nameof(CanToggleLivePreviewWindow));
        this.InvalidateCommands(JumpToLivePreviewCommand, ToggleLivePreviewWindowCommand);
      })
      .DisposeWith(_subscriptions);

    // Evaluating IsLivePreviewAvailable here also refreshes _livePreviewAssetId, which the
    // same-asset check in JumpToLivePreview reads.
    JumpToLivePreviewCommand = mvvmManager.CreateCommand(JumpToLivePreview, () => {
      return IsJumpToLiveVisible && IsLivePreviewAvailable && !IsLivePreviewActive;
    });

    ToggleLivePreviewWindowCommand = mvvmManager.CreateCommand(async () => await ToggleLivePreviewWindow(), () => {
      return CanToggleLivePreviewWindow;
    });
  }

  #endregion

  #region Private - Helper methods

  /// <summary>
  /// Returns false for a null on either side or for a different edit, so changes to other edits
  /// never trigger refreshes here.
  /// </summary>
  private bool SyncEdit(CustomerEditState model) {
    if (_edit == null || model == null || !_edit.Equals(model)) {
      return false;
    }

    return _edit.Update(model);
  }

  private void JumpToLivePreview() {
    using var activity = OpenTelemetryClient.Instance.StartActivity(Telemetry.Keys.Activities.Playback.JumpToLivePreview);

    activity?.SetTag(Telemetry.Keys.Properties.Enabled, true);

    // Checked first, so with performance mode on the jump always goes to the edit's live video
    // head, even if the same asset is already in preview.
    if (IsCapturePerformanceModeEnabled()) {
      _eventsManager.GetEvent<JumpToLiveVideoHeadEvent>().Publish(new JumpToLiveVideoHeadEventArgs(_edit?.Data.Id));
    }
    else if (IsSameAssetInPreview()) {
      // The capture's asset is already loaded in the player, so the player is only told to jump to
      // its live preview.
      _eventsManager.GetEvent<MediaPlayerActionEvent>().Publish(MediaPlayerActionEvent.JumpToLivePreview);
    }
    else if (_edit.GetIsLiveGame()) {
      _eventsManager.GetEvent<JumpToLiveVideoHeadEvent>().Publish(new JumpToLiveVideoHeadEventArgs(_edit?.Data.Id));
    }
    else if (TryGetLiveCaptureRunning(out var assetId)) {
      // A capture that is running but not loaded is opened as media content with auto play and
      // live preview on start. If no branch matches, nothing is published and the activity still
      // ends with status Ok.
      _eventsManager.Raise<MediaPlayerLoadContentEvent, MediaPlayerLoadContentEventArgs>(new MediaPlayerLoadContentEventArgs(StreamPlaybackMode.Media, false) {
        Content = new StreamMediaPlaybackSource(new HyperAssetLookup { AssetID = assetId }, string.Empty),
        Panel = _panelDescriptor,
        EditType = _edit.Data.EditType,
        PlaylistType = _playlistType,
        AutoPlay = true,
        StartWithLivePreview = true
      });
    }

    activity?.SetStatus(ActivityStatusCode.Ok);
  }

  private string? GetCurrentAssetId() {
    // Yields an id only for a playing item whose content is stream media in Media mode; paused
    // items and other modes give null.
    if (_lastPlaybackItem is {IsPlaying: true, Content: IStreamMediaContent {MediaMode: StreamPlaybackMode.Media} mediaContent}) {
      return mediaContent.GetMediaSource()?.AssetRef?.AssetID;
    }

    return null;
  }

  private bool IsSameAssetInPreview() {
    var currentAssetId = GetCurrentAssetId();

    // Both ids must be non-null and equal; the cached id is null unless the last availability
    // check found a capture that is not in performance mode.
    return currentAssetId != null && _livePreviewAssetId == currentAssetId;
  }

  private Task ToggleLivePreviewWindow() {
    // Live games and performance-mode captures open the window on the edit's last asset, or on
    // null when the edit has no assets.
    if (_edit.GetIsLiveGame() || IsCapturePerformanceModeEnabled()) {
      return _previewPlayerService.ToggleLivePreviewWindow(_edit.Data.GetAssets()?.LastOrDefault()?.AssetID);
    }

    // Some tools like capture start the live capture without registering it as a live
    // game in the utility metadata, so the standard live preview is not available.
    // Open the player window in that case.
    return _previewPlayerService.ToggleLivePreviewWindow(null);
  }

  private bool TryGetLiveCaptureRunning(out string? assetId) {
    assetId = null;

    // Walks the assets from the last one backwards, so with assets A, B and C where B and C are
    // capturing, C is returned.
    foreach (var assetLookup in _edit.Data.GetAssets().Reverse()) {
      if (_liveCaptureStateService.CheckIsLiveCaptureRunning(assetLookup.AssetID)) {
        assetId = assetLookup.AssetID;

        return true;
      }
    }

    return false;
  }

  private bool IsCapturePerformanceModeEnabled() {
    return TryGetLiveCaptureRunning(out var assetId) && IsCapturePerformanceModeEnabled(assetId);
  }

  private bool IsCapturePerformanceModeEnabled(string? assetId) {
    // When no options are returned for the asset, performance mode counts as off.
    return _liveCaptureStateService.GetLiveCaptureOptions(assetId)?.StartCapturePerformanceMode ?? false;
  }

  #endregion

  #region IDisposable implementation

  public void Dispose() {
    // The null-conditional call makes a second Dispose call do nothing.
    _subscriptions?.Dispose();
    _subscriptions = null!;
  }

  #endregion
}
