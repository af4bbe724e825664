/*
 * Hosts one angle's video in a border, with a header bar, playback controls and a busy spinner,
 * and moves that video between inline, popout-window, fullscreen and side-by-side overlay layouts.
 * Init must run after construction: it sets the AnglePlayerState as DataContext, puts the state's
 * player control into the border, and wires header buttons, commands and reactive subscriptions to
 * the state and its parent player. Popout moves go through UpdateShowInWindow, which detaches the
 * control and gets it back through the window's close callback. Overlay mode adds zoom, offset and
 * opacity bindings, and disposing _overlaySubs undoes them. Dispose closes any window for the
 * state and releases _subs.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using ReactiveUI;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.VideoPlayer.Avalonia
{
    public partial class PlayerContainer : UserControl, IDisposable
    {
        internal global::Pelberia.Baseball.VideoPlayer.Avalonia.HeaderView headerView;
        internal global::Avalonia.Controls.Border playerContainer;
        internal global::Pelberia.Baseball.VideoPlayer.Avalonia.FullScreenVideoControls videoControls;
        internal global::Pelberia.Controls.BusySpinner busySpinner;

        /// <summary>
        /// Loads the XAML unless told not to, then resolves the named elements; if no name scope is
        /// found, all four fields stay null.
        /// </summary>
        private void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }
            var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
            headerView = nameScope?.Find<global::Pelberia.Baseball.VideoPlayer.Avalonia.HeaderView>("headerView");
            playerContainer = nameScope?.Find<global::Avalonia.Controls.Border>("playerContainer");
            videoControls = nameScope?.Find<global::Pelberia.Baseball.VideoPlayer.Avalonia.FullScreenVideoControls>("videoControls");
            busySpinner = nameScope?.Find<global::Pelberia.Controls.BusySpinner>("busySpinner");
        }

        private const int TopMarginAboveVideoControls = 5;
        private const int BottomMarginBelowHeaderView = 2;
        /// <summary>
        /// Evaluated once per process; Init uses it to tear down the overlay after the parent
        /// leaves fullscreen, on macOS only.
        /// </summary>
        private static bool IsMac = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
        private const double BorderWidthScale = 1.5;
        /// <summary>
        /// Holds the side-by-side and header-visibility subscriptions made in Init, released by
        /// Dispose.
        /// </summary>
        private IDisposable _subs;
        /// <summary>
        /// Disposing this reverses everything InitOverlayView set up while overlay was on.
        /// </summary>
        private IDisposable _overlaySubs;
        private const int MarginBetweenVideos = 5;
        private const double OpacityOverlayLeftVideoDefault = 1;
        private const double OpacityOverlayRightVideoDefault = 0.5;
        /// <summary>
        /// Divisor for the overlay offsets: the product of two items from ChangedPlayerWindow is
        /// divided by it, so items 500 and 4 give an offset of 2.
        /// </summary>
        private const int StepMoveDefault = 1000;
        private ChildPlayerEvents _eventsPlayer;
        /// <summary>
        /// Mirrors the PopUpFullScreenButton checked state; while true, PopupButton clicks log no
        /// telemetry.
        /// </summary>
        private bool _openedViaMaximizeButton;

        bool _IsPointerOver(Control element) => element.IsPointerOver;

        public PlayerContainer()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            // Runs before DataContext is cleared, because State reads DataContext and is null
            // afterwards.
            PlayerWindow.Close(State, true);
            DataContext = null;
            _subs?.Dispose();
            _subs = null;
        }

        /// <summary>
        /// Resolved through State, so this only works between Init and Dispose.
        /// </summary>
        public Control GetPlayerContainer() => PlayerControl;

        /// <summary>
        /// A control can have only one visual parent, so callers that host the player elsewhere
        /// must detach it here first.
        /// </summary>
        public void RemovePlayerContainer()
        {
            playerContainer.Child = null;
        }
        
        public void RestorePlayerContainer()
        {
            playerContainer.Child = PlayerControl;
        }

        public HeaderView GetHeaderView() => headerView;
        public Border GetPlayerBorderView() => playerContainer;

        /// <summary>
        /// Controls 40 high give 45; side-by-side mode uses this as the border's bottom padding.
        /// </summary>
        public double GetHeightWithSpaceOfVideoControls() => videoControls.Bounds.Height + TopMarginAboveVideoControls;
        public double GetHeightWithSpaceOfHeaderView() => headerView.Bounds.Height + BottomMarginBelowHeaderView;

        /// <summary>
        /// Null before Init and after Dispose, and every member that reads it then fails.
        /// </summary>
        public AnglePlayerState State
        {
            get => DataContext as AnglePlayerState;
        }

        internal void Init(AnglePlayerState state)
        {
            DataContext = state;
            playerContainer.Child = PlayerControl;

            // Skip(1) drops the value WhenAnyValue emits on subscription, so the window opens or
            // closes only on real changes.
            state.WhenAnyValue(x => x.IsInPopoutWindow)
                .Skip(1)
                .Subscribe(x => UpdateShowInWindow());

            headerView.PopUpFullScreenButton.GetObservable(ToggleButton.IsCheckedProperty)
                .Skip(1)
                .Subscribe(isChecked =>
                {
                    // An indeterminate (null) check state counts as not fullscreen.
                    var isFullScreen = isChecked ?? false;
                    _openedViaMaximizeButton = isFullScreen;

                    TrackAnglePlayerAction(
                        "app.videoFullscreen",
                        isFullScreen ? "User entered video angle fullscreen" : "User exited video angle fullscreen",
                        FormatPlayerFullscreenContext(state, isFullScreen));

                    // Entering fullscreen here only raises the popout flag; the subscription above
                    // then moves the video into its window.
                    if (isFullScreen)
                        State.IsInPopoutWindow = true;
                });

            headerView.PopupButton.Click += (_, _) =>
            {
                // Si on a ouvert via le bouton maximize, ne pas modifier le popup
                if (_openedViaMaximizeButton)
                    return;

                // A click while no popout window is open is logged as opening, and otherwise as
                // closing.
                var isOpening = !State.IsInPopoutWindow;
                TrackAnglePlayerAction(
                    "app.videoStandaloneWindow",
                    isOpening ? "User opened standalone video window" : "User closed standalone video window",
                    isOpening
                        ? $"open:{FormatPlayerAngleContext(state)}"
                        : $"close:{FormatPlayerAngleContext(state)}");
            };

            DoubleTapped += (s, e) =>
            {
                // Only double-taps over the video border toggle fullscreen, not taps on the header
                // or controls.
                if (_IsPointerOver(playerContainer))
                {
                    State.ParentPlayer.ToggleFullScreen();
                }
            };

            var videoExpandMaximizedViewCommand = ReactiveCommand.Create(ToggleFullScreen);
            // Leaves this angle's fullscreen before forwarding player id, angle and a source tag;
            // the two commands differ only in that tag.
            var sendToEditorFromHeaderCommand = ReactiveCommand.CreateFromTask<string>(async (angle) =>
            {
                if (State.IsFullScreen)
                    ToggleFullScreen();

                state.ParentPlayer.SendToNetEditorFromPlayerCommand.Execute(Tuple.Create(state.PlayerId, state.Angle, "playerHeader"));   
            });
            var sendToEditorFromVideoControlsCommand =
                ReactiveCommand.CreateFromTask<string>(async (angle) =>
                {
                    if (State.IsFullScreen)
                        ToggleFullScreen();

                    state.ParentPlayer.SendToNetEditorFromPlayerCommand.Execute(Tuple.Create(state.PlayerId, state.Angle, "playerControls"));   
                });

            // Throws InvalidCastException if the state's player is not a ChildVideoPlayer.
            var player = ((ChildVideoPlayer) state.Player);
            var subs = new CompositeDisposable();

            if (state.IsSideBySideMode)
            {
                _eventsPlayer = new ChildPlayerEvents(state.Player, this);
                var sbs = (SideBySideVideoPlayerBase) state.ParentPlayer;
                videoControls.VerticalAlignment = VerticalAlignment.Bottom;
                videoControls.InitSideBySide(state, state.Player.PlayPauseCommand, sbs.SetSyncPointCommand, sbs.GotoSyncPointCommand, videoExpandMaximizedViewCommand);
                headerView.SendToEditor.Command = sendToEditorFromHeaderCommand;
                
                // Pads the border's bottom so the bottom-aligned controls don't cover the video,
                // and recomputes the padding each time the controls change height.
                videoControls.WhenAnyValue(vm => vm.Bounds.Height)
                    .Subscribe(_ => playerContainer.Padding = new Thickness(0, 0, 0, GetHeightWithSpaceOfVideoControls()));
                
                // Lifts the controls by the first item of each ChangedPlayerTopHeight value, but
                // only while side-by-side mode is on.
                videoControls.Bind(RenderTransformProperty, 
                    player.ChangedPlayerTopHeight
                        .Where(w => State.IsSideBySideMode)
                        .Select(s => new BindingValue<ITransform>(
                            new TranslateTransform(0, -s.Item1)
                        ))).DisposeWith(subs);
                // Each overlay change, including the value emitted on subscription, sets up or
                // tears down the overlay layout.
                sbs.WhenAnyValue(vm => vm.IsOverlay)
                    .Where(w => State.IsSideBySideMode)
                    .Subscribe(InitOverlayView).DisposeWith(subs);

                // Only a false IsFullScreen passes the filter, so on macOS leaving fullscreen
                // calls InitOverlayView(false) and tears down the overlay bindings.
                sbs.WhenAnyValue(vm => vm.IsFullScreen)
                    .Where(w => !w && IsMac && State.IsSideBySideMode)
                    .ThrottleOnUIMiddle()
                    .Subscribe(InitOverlayView).DisposeWith(subs);
            }
            else
            {
                // Multi-angle layout puts the controls in the third grid row under the video.
                videoControls.VerticalAlignment = VerticalAlignment.Bottom;
                videoControls.IsVisible = true;
                Grid.SetRow(videoControls, 2);
                Grid.SetRowSpan(videoControls, 1);
                videoControls.InitMultiAngle(state, videoExpandMaximizedViewCommand, sendToEditorFromVideoControlsCommand);
                headerView.SendToEditor.Command = sendToEditorFromHeaderCommand;
            }
            
            // Fires whenever this angle's visibility, fullscreen or popout flag changes; it is
            // merged below with the parent's layout changes.
            var fullScreenChange = state
                .WhenAnyValue(x => x.IsPlayerContainerVisible, x => x.IsFullScreen, x => x.IsInPopoutWindow)
                .Select((_,_) => Unit.Default);

            var layoutOfAngleChange = state.ParentPlayer.WhenAnyValue(p => p.IsFullScreen, p => p.VideoScreenMode)
                .Select(_ => Unit.Default);

            fullScreenChange.Merge(layoutOfAngleChange)
                .Subscribe(_ =>
                {
                    var isVisible = State.IsPlayerContainerVisible;
                    // The header hides when the angle is fullscreen inside a popout window, and
                    // otherwise follows IsPlayerContainerVisible.
                    if (State.IsFullScreen && State.IsInPopoutWindow)
                    {
                        isVisible = false;
                    }
                    headerView.IsVisible = isVisible;
                }).DisposeWith(subs);
            _subs = subs;
            // Runs after both branches, so it overrides the earlier IsVisible = true: controls are
            // shown only in side-by-side mode.
            videoControls.IsVisible = State.IsSideBySideMode;

            busySpinner.Bind(IsVisibleProperty,
                player.WhenAnyValue(vm => vm.IsBusyIndicatorPlayerVisible));
            
        }

        private static void TrackAnglePlayerAction(string activityName, string description, string actionContext)
        {
            VideoPlayerTelemetryBridge.TrackUserAction(activityName, description, actionContext);
        }

        /// <summary>
        /// Side-by-side PlayerId 1 gives "right:&lt;angle&gt;"; otherwise PlayerId 0 gives
        /// "player1:&lt;angle&gt;".
        /// </summary>
        private static string FormatPlayerAngleContext(AnglePlayerState state)
        {
            var angleName = MultiAnglesVideoPlayerBase.GetDisplayAngleName(state.Angle);
            return state.IsSideBySideMode
                ? $"{GetPlayerSlotName(state)}:{angleName}"
                : $"player{state.PlayerId + 1}:{angleName}";
        }

        /// <summary>
        /// For example "left:full" in side-by-side mode, or "player2:window" for PlayerId 1
        /// otherwise.
        /// </summary>
        private static string FormatPlayerFullscreenContext(AnglePlayerState state, bool isFullScreen)
        {
            var fullscreenState = isFullScreen ? "full" : "window";
            return state.IsSideBySideMode
                ? $"{GetPlayerSlotName(state)}:{fullscreenState}"
                : $"player{state.PlayerId + 1}:{fullscreenState}";
        }

        /// <summary>
        /// Ids other than 0 and 1 fall back to their number.
        /// </summary>
        private static string GetPlayerSlotName(AnglePlayerState state)
        {
            return state.PlayerId switch
            {
                0 => "left",
                1 => "right",
                _ => state.PlayerId.ToString()
            };
        }
        
        Control PlayerControl
        {
            get => (Control) State.PlayerControl;
        }
        
        private void InitOverlayView(bool isOverlay)
        {
            
            if (isOverlay)
            {
                var player = ((ChildVideoPlayer) State.Player);

                var d = new CompositeDisposable();
                // The overlay needs the control back inside this border, so fullscreen and popout
                // are cleared and the window is closed first.
                if (State.IsFullScreen || State.IsInPopoutWindow)
                {
                    State.IsFullScreen = false;
                    State.IsInPopoutWindow = false;
                    UpdateShowInWindow();
                }
            
                _overlaySubs = d;

                // Saved so the teardown can restore them after the overlay is turned off.
                var clipToBoundsTemp = ClipToBounds;
                var backgroundTemp = playerContainer.Background;

                ClipToBounds = false;
                playerContainer.Background = Brushes.Transparent;
            
                var group = new TransformGroup();
                var scaleTransform = new ScaleTransform();
                var translateTransform = new TranslateTransform();

                // ZoomOverlayVideo is divided by 100, so a value of 100 gives scale 1 on both
                // axes.
                scaleTransform.Bind(ScaleTransform.ScaleXProperty, player
                    .WhenAnyValue(vm => vm.ZoomOverlayVideo)
                    .Select(s => s / 100)).DisposeWith(d);
                scaleTransform.Bind(ScaleTransform.ScaleYProperty, player
                    .WhenAnyValue(vm => vm.ZoomOverlayVideo)
                    .Select(s => s / 100)).DisposeWith(d);
                
                var changeSizePlayerWindow = playerContainer.WhenAnyValue(vm => vm.Bounds.Width,
                    vm => vm.Bounds.Height);

                // Take(1) sets the horizontal range once, from the first non-zero width: width 400
                // gives ±(400 + 5 × 1.5) = ±407.5, and the offset resets to 0.
                changeSizePlayerWindow
                    .Where(w => w.Item1 != 0)
                    .Take(1)
                    .Subscribe(a =>
                    {
                        var b = a.Item1 + (MarginBetweenVideos * BorderWidthScale);

                        player.MoveToLeftOrRightOverlayVideo = 0;
                        player.MoveToLeftOrRightOverlayVideoMin = -b;
                        player.MoveToLeftOrRightOverlayVideoMax = b;
                    }).DisposeWith(d);
                
                // Vertical range is half the first non-zero height: height 300 gives ±150.
                changeSizePlayerWindow
                    .Where(w => w.Item2 != 0)
                    .Take(1)
                    .Subscribe(a =>
                    {
                        var b = a.Item2 / 2;

                        player.MoveToUpOrDownOverlayVideo = 0;
                        player.MoveToUpOrDownOverlayVideoMin = -b;
                        player.MoveToUpOrDownOverlayVideoMax = b;
                    }).DisposeWith(d);
                
                // The left video starts fully opaque, and its X offset moves in the positive
                // direction.
                if (State.PlayerId == 0)
                {
                    player.SetOpacityOverlayVideoDefault(OpacityOverlayLeftVideoDefault);

                    // CombineLatest waits for a size value before emitting, but only the
                    // ChangedPlayerWindow items enter the offset.
                    translateTransform
                        .Bind(TranslateTransform.XProperty, player.ChangedPlayerWindow
                            .CombineLatest(changeSizePlayerWindow)
                            .Select(s =>((s.Item1.Item5 * s.Item1.Item3) / StepMoveDefault)))
                        .DisposeWith(d);
                }

                // The right video starts at half opacity and its X offset is negated, so the same
                // input moves it the opposite way.
                if (State.PlayerId == 1)
                {
                    player.SetOpacityOverlayVideoDefault(OpacityOverlayRightVideoDefault);
                    translateTransform
                        .Bind(TranslateTransform.XProperty, player.ChangedPlayerWindow
                            .CombineLatest(changeSizePlayerWindow)
                            .Select(s => ((-s.Item1.Item5 * s.Item1.Item3) / StepMoveDefault)))
                        .DisposeWith(d);
                }
                
                translateTransform
                    .Bind(TranslateTransform.YProperty, player.ChangedPlayerWindow
                        .CombineLatest(changeSizePlayerWindow)
                        .Select(s =>((s.Item1.Item6 * s.Item1.Item4) / StepMoveDefault)))
                    .DisposeWith(d);

                // Order matters: the group applies the scale first and the translation after it.
                group.Children.Add(scaleTransform);
                group.Children.Add(translateTransform);
                
                playerContainer.Child.RenderTransform = group;
                
                playerContainer.Child.Bind(Visual.OpacityProperty, 
                    player.WhenAnyValue(vm => vm.OpacityOverlayVideo)).DisposeWith(d);

                // Popout and fullscreen buttons stay disabled while the overlay transforms are
                // attached.
                headerView.PopupButton.IsEnabled = false;
                headerView.PopUpFullScreenButton.IsEnabled = false;
                
                // Restores clipping, background and buttons when the overlay is disposed; the
                // bindings above are released by the same CompositeDisposable.
                d.Add(Disposable.Create(() =>
                {
                    ClipToBounds = clipToBoundsTemp;
                    playerContainer.Background = backgroundTemp;
                    playerContainer.Clip = null;
                    
                    headerView.PopupButton.IsEnabled = true;
                    headerView.PopUpFullScreenButton.IsEnabled = true;
                }));
                
                // Controls are hidden while the parent player is fullscreen in overlay mode.
                videoControls.Bind(IsVisibleProperty,
                    State.ParentPlayer.WhenAnyValue(vm => vm.IsFullScreen)
                        .Select(s => !s)).DisposeWith(d);
            }
            else
            {
                // Null-conditional, so turning overlay off before it was ever on does nothing.
                _overlaySubs?.Dispose();
            }
        }

        void ToggleFullScreen() => State.IsFullScreen = !State.IsFullScreen;
        

        void UpdateShowInWindow()
        {
            if (State.IsInPopoutWindow)
            {
                // The control must leave the border before the window can host it.
                playerContainer.Child = null;
                // When the window closes, the callback puts the control back in the border and
                // clears both flags.
                PlayerWindow.InitAndShow(State, () =>
                {
                    playerContainer.Child = PlayerControl;
                    State.IsFullScreen = false;
                    State.IsInPopoutWindow = false;
                });
                videoControls.IsVisible = false;
            }
            else
            {
                // Ne pas restaurer ici - le callback de fermeture de la fenêtre s'en charge
                PlayerWindow.Close(State);
                // Controls come back only in side-by-side mode, matching the visibility set at the
                // end of Init.
                videoControls.IsVisible = State.IsSideBySideMode;
            }
        }
    }
}
