/*
 * Full-screen playback bar that forwards slider gestures to whatever IVideoPlayer the VideoPlayer
 * property holds at the moment each event fires. Rx subscriptions turn each drag into
 * BeginChangePlaybackProgress, a stream of SeekTo calls, then EndChangePlaybackProgress and a
 * final SeekTo, while a plain press seeks directly. The two position sliders' handler sets live in
 * _subscriptions: the constructor fills it, detach disposes it and attach rebuilds it. Callers
 * then choose a layout with InitMultiAngle or InitSideBySide, which set the data context,
 * commands, bindings and which controls are shown or collapsed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.App.Game;
using Pelberia.Baseball.Video;
using Pelberia.Controls;
using ReactiveUI;

namespace Pelberia.Baseball.VideoPlayer.Avalonia
{
  public partial class FullScreenVideoControls : UserControl
  {
    /// <summary>
    /// Named elements from the XAML, filled by InitializeComponent; each stays null if its name is
    /// not found in the name scope.
    /// </summary>
    internal global::Avalonia.Controls.Primitives.ToggleButton playPauseButton;
    internal global::Avalonia.Controls.Button prevVideoButton;
    internal global::Avalonia.Controls.Button nameReplayButton;
    internal global::Avalonia.Controls.Button back1FrameButton;
    internal global::Avalonia.Controls.TextBlock leftDurationTextBlock;
    internal global::Pelberia.Controls.SliderEx sliderEx;
    internal global::Pelberia.Controls.PlaybackTripleSlider videoPositionSlider;
    internal global::Pelberia.Controls.PlaybackTripleSlider syncVideoPositionSlider;
    internal global::Avalonia.Controls.TextBlock rightDurationTextBlock;
    internal global::Avalonia.Controls.Button skip1FrameButton;
    internal global::Avalonia.Controls.Button nextVideo;
    internal global::Avalonia.Controls.Button nextVideoButton;
    internal global::Avalonia.Controls.Button sendToNetEditor;
    internal global::Avalonia.Controls.StackPanel syncControlStackPanel;
    internal global::Avalonia.Controls.Primitives.ToggleButton setSyncPointToggleButton;
    internal global::Avalonia.Controls.Button gotoSyncPointButton;
    internal global::Avalonia.Controls.Primitives.ToggleButton exitFullScreenButton;

    /// <summary>
    /// Loads the markup unless told not to, then resolves each field by name; a missing name scope
    /// or name leaves that field null, and the constructor's wiring depends on the three slider
    /// fields being found.
    /// </summary>
    private void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
        playPauseButton = nameScope?.Find<global::Avalonia.Controls.Primitives.ToggleButton>("playPauseButton");
        prevVideoButton = nameScope?.Find<global::Avalonia.Controls.Button>("prevVideoButton");
        nameReplayButton = nameScope?.Find<global::Avalonia.Controls.Button>("nameReplayButton");
        back1FrameButton = nameScope?.Find<global::Avalonia.Controls.Button>("back1FrameButton");
        leftDurationTextBlock = nameScope?.Find<global::Avalonia.Controls.TextBlock>("leftDurationTextBlock");
        sliderEx = nameScope?.Find<global::Pelberia.Controls.SliderEx>("sliderEx");
        videoPositionSlider = nameScope?.Find<global::Pelberia.Controls.PlaybackTripleSlider>("videoPositionSlider");
        syncVideoPositionSlider = nameScope?.Find<global::Pelberia.Controls.PlaybackTripleSlider>("syncVideoPositionSlider");
        rightDurationTextBlock = nameScope?.Find<global::Avalonia.Controls.TextBlock>("rightDurationTextBlock");
        skip1FrameButton = nameScope?.Find<global::Avalonia.Controls.Button>("skip1FrameButton");
        nextVideo = nameScope?.Find<global::Avalonia.Controls.Button>("nextVideo");
        nextVideoButton = nameScope?.Find<global::Avalonia.Controls.Button>("nextVideoButton");
        sendToNetEditor = nameScope?.Find<global::Avalonia.Controls.Button>("sendToNetEditor");
        syncControlStackPanel = nameScope?.Find<global::Avalonia.Controls.StackPanel>("syncControlStackPanel");
        setSyncPointToggleButton = nameScope?.Find<global::Avalonia.Controls.Primitives.ToggleButton>("setSyncPointToggleButton");
        gotoSyncPointButton = nameScope?.Find<global::Avalonia.Controls.Button>("gotoSyncPointButton");
        exitFullScreenButton = nameScope?.Find<global::Avalonia.Controls.Primitives.ToggleButton>("exitFullScreenButton");
    }

    #region Fields 
    /// <summary>
    /// Holds the two position-slider handler sets; reset to null on detach, and rebuilt lazily by
    /// the ??= in each setup method.
    /// </summary>
    private CompositeDisposable _subscriptions;
    /// <summary>
    /// Backing field read by every handler when its event fires, so swapping the player later takes
    /// effect without resubscribing; a null player makes the first slider event throw.
    /// </summary>
    private IVideoPlayer _videoPlayer;
    #endregion Fields

    #region Constructors
    public FullScreenVideoControls()
    {
      // Must run first, because the slider fields used below are null until the markup is loaded
      // and searched.
      InitializeComponent();
      SetupSubscriptionMultiAngle(videoPositionSlider);
      // _subscriptions now holds both slider sets; the sliderEx handlers added below live in
      // their own set for the lifetime of the control.
      SetupSubscriptionSideBySide(syncVideoPositionSlider);
      // Kept in a local rather than in _subscriptions, so the attach and detach overrides never
      // dispose these handlers.
      var sliderExSubscriptions = new CompositeDisposable();
      sliderExSubscriptions.Add(
        Observable.FromEventPattern<double>(sliderEx, "ThumbDragStarted")
          .Subscribe(_ => VideoPlayer.BeginChangePlaybackProgress()));
      sliderExSubscriptions.Add(
        Observable.FromEventPattern<double>(sliderEx, "ThumbDragDelta")
          .Subscribe(a => VideoPlayer.SeekTo(a.EventArgs, false)));
      sliderExSubscriptions.Add(
        Observable.FromEventPattern<double>(sliderEx, "ThumbDragCompleted")
          .Subscribe(a =>
          {
            // The progress change is ended before the final seek; e.g. releasing the thumb at 12.5
            // calls EndChangePlaybackProgress, then SeekTo(12.5, false).
            VideoPlayer.EndChangePlaybackProgress();
            VideoPlayer.SeekTo(a.EventArgs, false);
          }));
      // A press seeks with true as the second argument, whereas every drag event passes false.
      sliderExSubscriptions.Add(
        Observable.FromEventPattern<double>(sliderEx, "PressedPointer")
          .Subscribe(a => VideoPlayer.SeekTo(a.EventArgs, true)));
    }

    /// <summary>
    /// Gives each of the three thumbs (value, min and max) the same begin, seek and end sequence,
    /// so dragging any thumb scrubs the player to that thumb's value. The parameter shadows the
    /// field of the same name, so the slider passed in is the one wired.
    /// </summary>
    private void SetupSubscriptionMultiAngle(PlaybackTripleSlider videoPositionSlider)
    {
      var s = new CompositeDisposable();

      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "ValueThumbDragStarted")
          .Subscribe(_ => VideoPlayer.BeginChangePlaybackProgress()));
      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "ValueThumbDragDelta")
          .Subscribe(a => VideoPlayer.SeekTo(a.EventArgs, false)));
      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "ValueThumbDragCompleted")
          .Subscribe(a =>
          {
            VideoPlayer.EndChangePlaybackProgress();
            VideoPlayer.SeekTo(a.EventArgs, false);
          }));

      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "MinValueThumbDragStarted")
          .Subscribe(_ => VideoPlayer.BeginChangePlaybackProgress()));
      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "MinValueThumbDragDelta")
          .Subscribe(a => VideoPlayer.SeekTo(a.EventArgs, false)));
      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "MinValueThumbDragCompleted")
          .Subscribe(a =>
          {
            VideoPlayer.EndChangePlaybackProgress();
            VideoPlayer.SeekTo(a.EventArgs, false);
          }));

      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "MaxValueThumbDragStarted")
          .Subscribe(_ => VideoPlayer.BeginChangePlaybackProgress()));
      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "MaxValueThumbDragDelta")
          .Subscribe(a => VideoPlayer.SeekTo(a.EventArgs, false)));
      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "MaxValueThumbDragCompleted")
          .Subscribe(a =>
          {
            VideoPlayer.EndChangePlaybackProgress();
            VideoPlayer.SeekTo(a.EventArgs, false);
          }));

      // The second argument is true only when the current player is a
      // SideBySidePlayerVideoPlayerFacade, checked anew on each press.
      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "PressedPointer")
          .Subscribe(a => VideoPlayer.SeekTo(a.EventArgs, VideoPlayer is SideBySidePlayerVideoPlayerFacade)));
      // Marking the raw pointer press handled stops it from bubbling to ancestor controls; seeking
      // is left to the PressedPointer handler above.
      s.Add(
        Observable.FromEventPattern<global::Avalonia.Input.PointerPressedEventArgs>(videoPositionSlider, "PointerPressed")
          .Subscribe(a =>
          {
            a.EventArgs.Handled = true;
          }));

      (_subscriptions ??= new CompositeDisposable()).Add(s);
    }

    /// <summary>
    /// Wires only the value and min thumbs; the max thumb's events get no handlers here, unlike the
    /// multi-angle setup.
    /// </summary>
    private void SetupSubscriptionSideBySide(PlaybackTripleSlider videoPositionSlider)
    {
      var s = new CompositeDisposable();

      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "ValueThumbDragStarted")
          .Subscribe(_ => VideoPlayer.BeginChangePlaybackProgress()));
      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "ValueThumbDragDelta")
          .Subscribe(a => VideoPlayer.SeekTo(a.EventArgs, false)));
      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "ValueThumbDragCompleted")
          .Subscribe(a =>
          {
            VideoPlayer.EndChangePlaybackProgress();
            VideoPlayer.SeekTo(a.EventArgs, false);
          }));

      // Unlike the multi-angle wiring, a press here always passes true, whatever the player type.
      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "PressedPointer")
          .Subscribe(a => VideoPlayer.SeekTo(a.EventArgs, true)));
      s.Add(
        Observable.FromEventPattern<global::Avalonia.Input.PointerPressedEventArgs>(videoPositionSlider, "PointerPressed")
          .Subscribe(a =>
          {
            a.EventArgs.Handled = true;
          }));
      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "MinValueThumbDragStarted")
          .Subscribe(_ => VideoPlayer.BeginChangePlaybackProgress()));
      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "MinValueThumbDragDelta")
          .Subscribe(a => VideoPlayer.SeekTo(a.EventArgs, false)));
      s.Add(
        Observable.FromEventPattern<double>(videoPositionSlider, "MinValueThumbDragCompleted")
          .Subscribe(a =>
          {
            VideoPlayer.EndChangePlaybackProgress();
            // Releasing the min thumb also records its value as the sync point, between ending the
            // drag and seeking; e.g. dropping it at 8.0 calls SetSyncPoint(8.0), then SeekTo(8.0,
            // false).
            VideoPlayer.SetSyncPoint(a.EventArgs);
            VideoPlayer.SeekTo(a.EventArgs, false);
          }));
      (_subscriptions ??= new CompositeDisposable()).Add(s);
    }

    /// <summary>
    /// Replaces any current slider sets with fresh ones, so after attaching, _subscriptions holds
    /// both sets once.
    /// </summary>
    protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
    {
      base.OnAttachedToLogicalTree(e);

      _subscriptions?.Dispose();
      // Resetting to null matters because a disposed CompositeDisposable immediately disposes
      // anything later added to it; the ??= in each setup method then starts a fresh one.
      _subscriptions = null;
      SetupSubscriptionSideBySide(syncVideoPositionSlider);
      SetupSubscriptionMultiAngle(videoPositionSlider);
    }

    protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
    {
      base.OnDetachedFromLogicalTree(e);

      // Unhooks both position sliders while detached; the sliderEx handlers are not in this set
      // and stay wired.
      _subscriptions?.Dispose();
      _subscriptions = null;
    }
    #endregion Constructors

    #region Properties
    #region VideoPlayer
    /// <summary>
    /// Direct property, so VideoPlayer can be the target of a binding; the getter and setter
    /// lambdas route through the CLR property.
    /// </summary>
    public static readonly DirectProperty<FullScreenVideoControls, IVideoPlayer> VideoPlayerProperty =
        AvaloniaProperty.RegisterDirect<FullScreenVideoControls, IVideoPlayer>(
            nameof(VideoPlayer),
            c => c.VideoPlayer,
            (c, v) => c.VideoPlayer = v);

    public IVideoPlayer VideoPlayer
    {
      get => _videoPlayer;
      // SetAndRaise stores the value and raises a change notification only when it differs from
      // the current one.
      set => SetAndRaise(VideoPlayerProperty, ref _videoPlayer, value);
    }
    #endregion VideoPlayer
    #endregion Properties

    #region Methods

    /// <summary>
    /// Evaluated once at type initialization; used only to shift top margins in the side-by-side
    /// layout.
    /// </summary>
    private static bool IsMac = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

    /// <summary>
    /// Configures the bar for a multi-angle player, with play/pause, full-screen and send-to-editor
    /// commands supplied by the caller.
    /// </summary>
    internal void InitMultiAngle(
        AnglePlayerState state,
        ICommand toggleFullScreenCommand,
        ICommand sendtoEditorCommand)
    {
      // The cast throws if ParentPlayer does not implement IVideoPlayer; the control's own
      // VideoPlayer property, which the slider handlers read, is not set here.
      DataContext = new FSVideoViewModel
      {
        VideoPlayer = (IVideoPlayer)state.ParentPlayer
      };
      // sliderEx is shown only while neither marker is visible: either IsInPointVisible or
      // IsOutPointVisible being true hides it.
      sliderEx.Bind(IsVisibleProperty,
        state.ParentPlayer.WhenAnyValue(
            vm => vm.IsInPointVisible,
            vm => vm.IsOutPointVisible)
          .Select(s => !s.Item1 && !s.Item2));

      playPauseButton.Command = state.ParentPlayer.PlayPauseCommand;
      playPauseButton.CommandParameter = null;

      // Shows the three-thumb slider and hides the sync slider and sync panel, the reverse of what
      // InitSideBySide does.
      videoPositionSlider.Padding = new(0d, 0d, 0d, 0d);
      videoPositionSlider.Margin = new(0d, 0d, 0d, 0d);
      videoPositionSlider.IsVisible = true;

      syncVideoPositionSlider.Padding = new(0d, 0d, 0d, 0d);
      syncVideoPositionSlider.Margin = new(0d, 0d, 0d, 0d);
      syncVideoPositionSlider.IsVisible = false;

      exitFullScreenButton.Bind(ToggleButton.IsCheckedProperty, state.WhenAnyValue(v => v.IsFullScreen).Select(v => (bool?)v));
      exitFullScreenButton.Command = toggleFullScreenCommand;

      sendToNetEditor.Command = sendtoEditorCommand;
      syncControlStackPanel.IsVisible = false;
    }

    /// <summary>
    /// Configures the bar for one pane of a side-by-side view, using state.Player and the caller's
    /// play, sync-point and full-screen commands.
    /// </summary>
    internal void InitSideBySide(
        AnglePlayerState state,
        ICommand playPauseCommand,
        ICommand setSyncPointCommand,
        ICommand gotoSyncPointCommand,
        ICommand toggleFullScreenCommand)
    {
      DataContext = new FSVideoViewModel
      {
        VideoPlayer = state.Player,
        PlayerState = state
      };

      Margin = new(3, 3, 6, 0);
      Padding = new(0, 1, 0, 0);
      sliderEx.IsVisible = false;

      exitFullScreenButton.Bind(ToggleButton.IsCheckedProperty, state.WhenAnyValue(v => v.IsFullScreen).Select(v => (bool?)v));
      exitFullScreenButton.Command = toggleFullScreenCommand;
      // Applies the current full-screen state immediately; the subscription at the end keeps
      // visibility in step afterwards.
      exitFullScreenButton.IsVisible = state.IsFullScreen;

      sendToNetEditor.IsVisible = false;

      // Unused buttons are hidden and also given zero width, margin and padding, and the
      // navigation buttons lose their commands, so none can be invoked.
      prevVideoButton.IsVisible = false;
      prevVideoButton.Margin = new(0d);
      prevVideoButton.Padding = new(0d);
      prevVideoButton.Width = 0d;
      prevVideoButton.Command = null;

      nameReplayButton.IsVisible = false;
      nameReplayButton.Margin = new(0d);
      nameReplayButton.Padding = new(0d);
      nameReplayButton.Width = 0d;

      nextVideo.IsVisible = false;
      nextVideo.Margin = new(0d);
      nextVideo.Padding = new(0d);
      nextVideo.Width = 0d;

      nextVideoButton.IsVisible = false;
      nextVideoButton.Margin = new(0d);
      nextVideoButton.Padding = new(0d);
      nextVideoButton.Width = 0d;
      nextVideoButton.Command = null;

      // The multi-angle slider is collapsed the same way; the sync slider made visible below takes
      // its place.
      videoPositionSlider.Margin = new(0, 0);
      videoPositionSlider.Padding = new(0);
      videoPositionSlider.IsVisible = false;
      videoPositionSlider.Width = 0;

      // The sync-point toggle's checked state follows IsSyncPointVisible, and both sync commands
      // receive state.PlayerId as their parameter.
      var binding = state.WhenAnyValue(vm => vm.IsSyncPointVisible).Select(s => (bool?)s);

      setSyncPointToggleButton.Command = setSyncPointCommand;
      setSyncPointToggleButton.CommandParameter = state.PlayerId;
      setSyncPointToggleButton.Bind(ToggleButton.IsCheckedProperty, binding);
      setSyncPointToggleButton.Padding = new(0d);

      gotoSyncPointButton.Command = gotoSyncPointCommand;
      gotoSyncPointButton.CommandParameter = state.PlayerId;
      gotoSyncPointButton.Padding = new(0d);

      playPauseButton.Command = playPauseCommand;
      playPauseButton.CommandParameter = null;
      playPauseButton.Margin = new(3d, 0d, 5d, 0d);
      playPauseButton.Padding = new(0d);

      back1FrameButton.Margin = new( 5, 0, 3, 0);
      back1FrameButton.Padding = new( 0);

      // Top margin is 4 on macOS in a pop-out window, 3 on macOS otherwise and 0 elsewhere; e.g.
      // docked on macOS this gives Thickness(0, 3, 5, 0).
      leftDurationTextBlock.Margin = new(0, IsMac ? state.IsInPopoutWindow ? 4 : 3 : 0, 5, 0);
      leftDurationTextBlock.Padding = new( 0);
      leftDurationTextBlock.Width = 45;

      syncVideoPositionSlider.Padding = new(0, 0);
      syncVideoPositionSlider.Margin = new(0d);
      syncVideoPositionSlider.IsVisible = true;


      rightDurationTextBlock.Margin = new(0, IsMac ? state.IsInPopoutWindow ? 4 : 3 : 0, 5, 0);
      rightDurationTextBlock.Padding = new(0);
      // Same top offset as the left text, but a 45 to 55 width range instead of a fixed 45.
      rightDurationTextBlock.MinWidth = 45;
      rightDurationTextBlock.MaxWidth = 55;

      skip1FrameButton.Margin = new(3d, 0);
      skip1FrameButton.Padding = new(0);


      // Top margin is 2 only on macOS in a pop-out window, otherwise 0.
      syncControlStackPanel.Margin = new(0d, IsMac && state.IsInPopoutWindow ? 2 : 0, 0, 0);

      // Update button visibility when IsFullScreen changes
      state.WhenAnyValue(vm => vm.IsFullScreen)
        .Subscribe(isFullScreen => exitFullScreenButton.IsVisible = isFullScreen);
    }

    /// <summary>
    /// Only visibility changes; the sync slider's handlers remain in _subscriptions.
    /// </summary>
    internal void HideSyncControls()
    {

      syncControlStackPanel.IsVisible = false;
      syncVideoPositionSlider.IsVisible = false;
    }

    /// <summary>
    /// Unlike the collapse in InitSideBySide, both buttons stay visible but are dimmed to 0.4
    /// opacity and lose their commands, so no command runs on click; the previous button gets a
    /// 10-unit right margin and the next button a 10-unit left margin.
    /// </summary>
    internal void DisableForwardBackwardControls()
    {
      prevVideoButton.Margin = new(0.0,0.0,10.0,0.0);
      prevVideoButton.Padding = new(0);
      prevVideoButton.Opacity = 0.4;
      prevVideoButton.Command = null;

      nextVideoButton.Margin = new(10.0, 0.0, 0.0, 0.0);
      nextVideoButton.Padding = new(0);
      nextVideoButton.Opacity = 0.4;
      nextVideoButton.Command = null;

    }
    #endregion Methods
  }
}
