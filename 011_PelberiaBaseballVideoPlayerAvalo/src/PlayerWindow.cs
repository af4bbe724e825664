/*
 * Hosts an angle player's control in a separate pop-out window whose grid holds a header, the
 * video host, a stopwatch and fullscreen controls in rows 0 to 3. InitAndShow reuses the window
 * stored in the AnglePlayerState or creates one, and InitAndShowInternal builds the child controls
 * once, attaches the player control and gathers per-show subscriptions in a CompositeDisposable
 * that is torn down when the window hides, or closes when HideInsteadClose is false. Fullscreen
 * follows the state's IsFullScreen flag: keys, double taps and commands flip the flag, and a
 * subscription calls UpdateFullScreenState, which uses MacWindowHelper on macOS and a disposable
 * fullscreen mode elsewhere. Closing is normally turned into hiding: OnClosing cancels unforced
 * closes and routes them to the static Close, which also reactivates the main window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Controls.Notifications;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Data;
using Avalonia.Threading;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelberia.Controls;
using Pelberia.VideoPlayer.Core;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using ReactiveUI;
using Color = System.Drawing.Color;
using Size = System.Drawing.Size;
using System.Reactive.Disposables;
using Avalonia.Platform;
using Pelberia.Common;

namespace Pelberia.Baseball.VideoPlayer.Avalonia
{
    public partial class PlayerWindow : Window
    {
        internal global::Avalonia.Controls.Grid _playerHostGrid;

        /// <summary>
        /// With loadXaml false only the name lookup runs; _playerHostGrid stays null if no name
        /// scope or matching Grid is found, and InitAndShowInternal needs it on first show.
        /// </summary>
        private void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }
            var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
            _playerHostGrid = nameScope?.Find<global::Avalonia.Controls.Grid>("_playerHostGrid");
        }

        static bool IsMac = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
        private MacWindowHelper _helper;
        /// <summary>
        /// Static, so it governs every PlayerWindow; while true, any close not made with force
        /// becomes a Hide.
        /// </summary>
        internal static bool HideInsteadClose = true;
        /// <summary>
        /// On macOS this is set once in the constructor; elsewhere it is set on entering fullscreen
        /// and clears itself when run, so a non-null value there means fullscreen mode is active.
        /// </summary>
        private Func<Task> _exitfullScreen = null;
        private HeaderView _headerView;
        private StopwatchControl _stopwatchControl;
        private FullScreenVideoControls _fsControls;
        private Border _playerControlHost;
        /// <summary>
        /// Holds only the current show's subscriptions; DisposeSubscriptions disposes and nulls it
        /// when the window hides or closes.
        /// </summary>
        private IDisposable _subscriptions;
        private AnglePlayerState _state;
        /// <summary>
        /// True when the state was already fullscreen at show time; leaving fullscreen then closes
        /// the window instead of returning to windowed mode.
        /// </summary>
        private bool _exitAfterFullScreen;
        /// <summary>
        /// Captured in the constructor after the XAML load and restored by PrepareToShow before
        /// every show, so a resized or fullscreen window reopens at its first size.
        /// </summary>
        private double _oWidth, _oHeight;
        private ChildPlayerEvents _eventsPlayer;

        /// <summary>
        /// Mirrors the header's maximize toggle and suppresses the close tracking in the popup
        /// button handler.
        /// </summary>
        private bool _openedViaMaximizeButton = false;
        /// <summary>
        /// True only during a forced Close call, so OnClosing lets that one close through.
        /// </summary>
        private bool _forceClose;

        public event EventHandler<EventArgs> Hidden;
        public PlayerWindow()
        {
            InitializeComponent();

            KeyDown += PlayerWindow_KeyDown;

            DoubleTapped += PlayerWindow_DoubleTapped;

            // Minimizing the pop-out counts as closing it, which by default hides it.
            this.GetObservable(WindowStateProperty)
                .Subscribe(_ => {
                    if (WindowState == WindowState.Minimized)
                    {
                        Close(_state);
                    }
                });

            // Skip(1) drops the current value emitted on subscribe, so only later changes to
            // hidden raise Hidden.
            this.GetObservable(IsVisibleProperty)
                .Skip(1)
                .Where(v => !v)
                .Subscribe(_ => RaiseHidden());

            _oWidth = Width;
            _oHeight = Height;

            if (IsMac)
            {
                // On macOS, rely on native window chrome for correct move/close/maximize/fullscreen behavior.
                SystemDecorations = SystemDecorations.Full;
                ExtendClientAreaChromeHints = ExtendClientAreaChromeHints.NoChrome;
                ExtendClientAreaToDecorationsHint = true;

                _helper = new MacWindowHelper(this);
                // Native fullscreen changes reported by the helper are written back to the state,
                // which in turn feeds the IsFullScreen subscriptions set up in
                // InitAndShowInternal.
                _helper.FullScreenChanged.Subscribe(v => _state.IsFullScreen = v);
                _helper.FocusAfterShown();
                _exitfullScreen = async () => await _helper.SetFullScreen(false);
            }
        }
        
        /// <summary>
        /// Static so callers holding only the state can close its window; nothing happens unless
        /// PopupWindow is a PlayerWindow. Fullscreen is cleared first, then the window is hidden,
        /// or truly closed when forced or when HideInsteadClose is false, with _forceClose set
        /// around Close so OnClosing does not cancel it.
        /// </summary>
        public static void Close(AnglePlayerState state, bool force = false)
        {
            if (state?.PopupWindow is PlayerWindow w)
            {
                if(state.IsFullScreen)
                    state.IsFullScreen = false;
                
                if (!force && HideInsteadClose) 
                    w.Hide();
                else 
                {
                    w._forceClose = true;
                    w.Close();
                    w._forceClose = false;
                }

                // Focus goes back to the main window, if there is one, whichever branch ran.
                var main = Application.Current.MainWindow();

                main?.Activate();
            }
        }

        /// <summary>
        /// The closed callback is wrapped and runs once, from the close subscription in
        /// InitAndShowInternal.
        /// </summary>
        public static PlayerWindow InitAndShow(AnglePlayerState state, Action closed)
        {
            var window = (state.PopupWindow as PlayerWindow) ?? new PlayerWindow();
            window.InitAndShowInternal(state, () => closed());
            return window;
        }

        /// <summary>
        /// In macOS fullscreen the hide waits for fullscreen to end and runs without being awaited;
        /// the macOS window close below still runs right away in both branches.
        /// </summary>
        public override void Hide()
        {
            if (IsMac && _helper != null && _state.IsFullScreen)
            {
                _ = ExitFullScreenAndHide();
            }
            else
            {
                base.Hide();
            }
            // Defensive: on macOS also close the window to release collection behavior and avoid Mission Control issues
            if (IsMac && _helper != null)
            {
                CloseWindowMac();
            }
        }

        /// <summary>
        /// Child controls are built only while _playerControlHost is null, so later shows reuse
        /// them and redo only the player attachment, the subscriptions, sizing and showing.
        /// </summary>
        internal void InitAndShowInternal(AnglePlayerState state, Action closed)
        {
            _state = state;
            state.PopupWindow = this;

            var subscriptions = new CompositeDisposable();
            _subscriptions = subscriptions;

            var playerControl = (Control)state.PlayerControl;
            // Registered before the build step, but runs only at disposal, when the host exists;
            // it detaches the player control so a later show can attach it again.
            subscriptions.Add(Disposable.Create(() => _playerControlHost.Child = null));
            
            if (_playerControlHost == null)
            {
                _playerHostGrid.Children.Add(_headerView = new HeaderView());
                _playerHostGrid.Children.Add(_playerControlHost = new Border { Background = Brushes.Black });

                _playerHostGrid.Children.Add(_stopwatchControl = new StopwatchControl());

                _playerHostGrid.Children.Add(_fsControls = new FullScreenVideoControls());
                
                // The header keeps the default row 0.
                Grid.SetRow(_playerControlHost, 1);
                Grid.SetRow(_stopwatchControl, 2);
                Grid.SetRow(_fsControls, 3);
                
                // Leaves fullscreen before asking the parent player to send this player and angle
                // to the editor, tagged "playerControls"; the header commands below do the same
                // with "playerHeader".
                var sendToEditorCommnad  = ReactiveCommand.CreateFromTask<string>( async (angle) => {
                    if (_state.IsFullScreen) ToggleFullScreen();
                    state.ParentPlayer.SendToNetEditorFromPlayerCommand.Execute(Tuple.Create(state.PlayerId, state.Angle, "playerControls"));
                });
                
                var toggleFullscreenCommand = ReactiveCommand.Create(() => ToggleFullScreen());

                _stopwatchControl.Init(_state.ParentPlayer.State);
                _headerView.DataContext = state;
                // Clicking the popup button always clears IsInPopoutWindow; the close is tracked
                // only when the window was not opened via the maximize toggle.
                _headerView.PopupButton.Click += (_, _) =>
                {
                    // In fullscreen or after using the maximize button we don't want to send the
                    // user action via Rudderstack - to avoid double counting, because the
                    // same code is triggered in that case.
                    if (!_openedViaMaximizeButton)
                    {
                        TrackAnglePlayerAction("app.videoStandaloneWindow", "User closed standalone video window", $"close:{FormatPlayerAngleContext(state)}");
                    }

                    _state.IsInPopoutWindow = false;
                };

                // Handle maximize button click (no state transition)
                _headerView.PopUpFullScreenButton.GetObservable(ToggleButton.IsCheckedProperty)
                    .Skip(1)
                    .Subscribe(isChecked =>
                    {
                        // A null IsChecked counts as unchecked; the tracked context comes from
                        // FormatPlayerFullscreenContext, for example "left:full".
                        var wasOpenedViaMaximizeButton = isChecked ?? false;
                        _openedViaMaximizeButton = wasOpenedViaMaximizeButton;
                        TrackAnglePlayerAction(
                            "app.videoFullscreen",
                            wasOpenedViaMaximizeButton
                                ? "User entered video angle fullscreen"
                                : "User exited video angle fullscreen",
                            FormatPlayerFullscreenContext(state, wasOpenedViaMaximizeButton));

                        if (wasOpenedViaMaximizeButton)
                        {
                            _state.IsInPopoutWindow = true;
                        }
                    });
                
                // Side-by-side mode gives the fullscreen controls the parent's sync-point commands
                // and hides the stopwatch; multi-angle mode gives them the send-to-editor command
                // instead.
                if (state.IsSideBySideMode)
                {
                    _eventsPlayer = new ChildPlayerEvents(state.Player, this);
                    
                    var parentPlayer = (SideBySideVideoPlayerBase)state.ParentPlayer;
                    
                    _fsControls.InitSideBySide(state, state.Player.PlayPauseCommand,parentPlayer.SetSyncPointCommand, parentPlayer.GotoSyncPointCommand, toggleFullscreenCommand);
                    
                    var sendToEditorSideBySideCommand = ReactiveCommand.CreateFromTask<string>(async (angle) =>
                    {
                        if (state.IsFullScreen) ToggleFullScreen();
                        state.ParentPlayer.SendToNetEditorFromPlayerCommand.Execute(Tuple.Create(state.PlayerId,
                            state.Angle, "playerHeader"));
                    });
                    var playerForSideBySide = (ChildVideoPlayer)state.Player;
                    
                    _headerView.SendToEditor.Command = sendToEditorSideBySideCommand;
                    _stopwatchControl.Hide();
                }
                else
                {
                    _fsControls.InitMultiAngle(state, toggleFullscreenCommand, sendToEditorCommnad);
                    var sendToEditorMultiAngleCommand = ReactiveCommand.CreateFromTask<string>(async (angle) =>
                    {
                        if (state.IsFullScreen) ToggleFullScreen();
                        state.ParentPlayer.SendToNetEditorFromPlayerCommand.Execute(Tuple.Create(state.PlayerId,
                            state.Angle, "playerHeader"));
                    });
                    _headerView.SendToEditor.Command = sendToEditorMultiAngleCommand;
                }

                SetMouseMove();
            }
            
            // Attached on every show, since the close subscription clears the host's child.
            _playerControlHost.Child = playerControl;
            
            _exitAfterFullScreen = state.IsFullScreen;
            
            // PlayerEvents joins the per-show subscriptions and is disposed with them.
            subscriptions.Add(new PlayerEvents(state.ParentPlayer, state.Player, this, true, true));
            
            // With HideInsteadClose, OnClosing cancels every close but a forced one, so Closed would not fire;
            // Hidden is watched instead.
            var closeEvent = Observable.FromEventPattern(this, HideInsteadClose ? "Hidden" : "Closed");

            // Disposing the subscriptions also removes this handler; setting closed to null keeps
            // the callback from running twice even if the event fires again first.
            subscriptions.Add(closeEvent.Subscribe(_ =>
            {
                DisposeSubscriptions();
                _state.IsFullScreen = false;
                _state.IsInPopoutWindow = false;
                UpdateLayout();
                closed?.Invoke();
                closed = null;
            }));

            // Hides the header in fullscreen, re-checked also when IsPlayerContainerVisible
            // changes.
            subscriptions.Add(
                _state.WhenAnyValue(v => v.IsPlayerContainerVisible, v => v.IsFullScreen)
                    .Subscribe(_ => _headerView.IsVisible = !_state.IsFullScreen));

            PrepareToShow();
            Title = "";

            if (IsMac)
            {
                // Ensure native chrome is enabled before first show on macOS
                SystemDecorations = SystemDecorations.Full;
                _helper.SetCollectionBehaviorToAuxiliary();
                ExtendClientAreaChromeHints = ExtendClientAreaChromeHints.NoChrome;
                ExtendClientAreaToDecorationsHint = true;

                // The collection behavior is auxiliary while Show runs and set to primary right
                // after.
                Show();
                _helper.SetCollectionBehaviorToPrimary();
            }
            else
            {
                // Windows/Linux: no native chrome
                SystemDecorations = SystemDecorations.None;
                Show();
            }

            // Subscribed after Show, so the initial IsFullScreen value is applied to a visible
            // window; a state already in fullscreen enters it at once.
            subscriptions.Add(state.WhenAnyValue(s => s.IsFullScreen).SubscribeAsync(UpdateFullScreenState));
            subscriptions.Add(state.AngleChanged.Subscribe(a => Title = MultiAnglesVideoPlayerBase.GetDisplayAngleName(a)));

            // The Where clause means this only acts on macOS, releasing mouse capture on each
            // IsFullScreen change including the initial value.
            subscriptions.Add(state.WhenAnyValue(p => p.IsFullScreen).Where(w => IsMac).Subscribe(_ => MacWindowHelper.ReleaseMouseCapture(this)));

            Activate();
            // Any exception from focusing the host is ignored.
            try { _playerControlHost.Focus(NavigationMethod.Unspecified, KeyModifiers.None); } catch { }
        }

        /// <summary>
        /// Entering uses the macOS helper, or elsewhere the fullscreen mode only if none is active;
        /// leaving runs the exit delegate if set, and a window shown in fullscreen is then closed.
        /// </summary>
        private async Task UpdateFullScreenState(bool fullScreen)
        {
            if (fullScreen)
            {
                if (IsMac && _helper != null)
                {
                    // On macOS: ensure decorations are enabled for native fullscreen
                    SystemDecorations = SystemDecorations.Full;
                    await _helper.SetFullScreen(true);
                }
                else if (_exitfullScreen == null)
                {
                    var fullScreenMode = Pelberia.Controls.Extensions.WindowExtensions.EnterFullScreenMode(this);
                    _exitfullScreen = () =>
                    {
                        fullScreenMode.Dispose();
                        _exitfullScreen = null;
                        return Task.CompletedTask;
                    };
                }
            }
            else
            {
                await (_exitfullScreen?.Invoke() ?? Task.CompletedTask);

                if (_exitAfterFullScreen)
                {
                    Close(_state);
                }
            }
        }

        /// <summary>
        /// Only double taps while the pointer is over the video host toggle fullscreen and are
        /// marked handled.
        /// </summary>
        private void PlayerWindow_DoubleTapped(object sender, RoutedEventArgs e)
        {
            // Check if tap originated from the player control host area
            if (_playerControlHost.IsPointerOver)
            {
                ToggleFullScreen();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Pressing the left button on the header starts a window drag, since Windows and Linux
        /// show no system title bar.
        /// </summary>
        private void SetMouseMove()
        {
            _headerView.CustomPointerPressed += (s, e) =>
            {
                if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
                {
                    BeginMoveDrag(e);
                }
            };
        }
        
        /// <summary>
        /// Clearing the state's reference makes the next InitAndShow create a fresh window.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            _state.PopupWindow = null;
            base.OnClosed(e);
        }

        protected override void OnClosing(WindowClosingEventArgs e)
        {
            // The close is cancelled and Close(_state) is queued on the UI thread; without force
            // it hides the window after this handler returns.
            if (HideInsteadClose && !_forceClose)
            {
                e.Cancel = true;
                Dispatcher.UIThread.InvokeAsync(() => Close(_state));
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Sets the flag after the exit so the state matches once the window hides.
        /// </summary>
        private async Task ExitFullScreenAndHide()
        {
            await UpdateFullScreenState(false);
            _state.IsFullScreen = false;
            base.Hide();
        }

        private void CloseWindowMac()
        {
            if (IsMac && _helper != null && _state.PopupWindow is PlayerWindow)
            {
                _helper.CloseWindowMac();
            }
        }

        private void PrepareToShow()
        {
            Width = _oWidth;
            Height = _oHeight;
        }

        /// <summary>
        /// Only flips the flag; the IsFullScreen subscription does the window work.
        /// </summary>
        void ToggleFullScreen() => _state.IsFullScreen = !_state.IsFullScreen;

        private void DisposeSubscriptions()
        {
            _subscriptions?.Dispose();
            _subscriptions = null;
        }

        /// <summary>
        /// Escape always acts; I, O and R work only while the stopwatch is visible, S and G only in
        /// side-by-side mode. No key is marked handled.
        /// </summary>
        void PlayerWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                ExitFullScreenOrClose();
            }

            if (_state.Player.IsStopwatchVisible)
            {
                if (e.Key == Key.I)
                {
                    _state.ParentPlayer.SetInPointStopwatchCommand.Execute(null);
                }

                if (e.Key == Key.O)
                {
                    _state.ParentPlayer.SetOutPointStopwatchCommand.Execute(null);
                }

                if (e.Key == Key.R)
                {
                    _state.ParentPlayer.ResetStopwatchCommand.Execute(null);
                }
            }

            if (_state.IsSideBySideMode)
            {
                var player = (SideBySideVideoPlayerBase)_state.ParentPlayer;

                if (e.Key == Key.S)
                {
                    player.SetSyncPointCommand.Execute(null);
                }

                if (e.Key == Key.G)
                {
                    player.GotoSyncPointCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Escape first leaves fullscreen; a second Escape closes, which by default hides.
        /// </summary>
        void ExitFullScreenOrClose()
        {
            if (_state.IsFullScreen)
            {
                _state.IsFullScreen = false;
            }
            else
            {
                Close(_state);
            }
        }

        private static void TrackAnglePlayerAction(
            string activityName,
            string description,
            string actionContext) =>
            VideoPlayerTelemetryBridge.TrackUserAction(activityName, description, actionContext);

        /// <summary>
        /// Side-by-side PlayerId 0 gives "left:" plus the angle name and 1 "right:", any other id
        /// its number; otherwise PlayerId 0 gives "player1:" plus the name.
        /// </summary>
        private static string FormatPlayerAngleContext(AnglePlayerState state)
        {
            var angleName = MultiAnglesVideoPlayerBase.GetDisplayAngleName(state.Angle);

            if (state.IsSideBySideMode)
            {
                var side = state.PlayerId switch
                {
                    0 => "left",
                    1 => "right",
                    _ => state.PlayerId.ToString()
                };

                return $"{side}:{angleName}";
            }

            return $"player{state.PlayerId + 1}:{angleName}";
        }

        /// <summary>
        /// Same id mapping as FormatPlayerAngleContext with "full" or "window" in place of the
        /// angle, for example PlayerId 1 outside side-by-side entering fullscreen gives
        /// "player2:full".
        /// </summary>
        private static string FormatPlayerFullscreenContext(AnglePlayerState state, bool isFullScreen)
        {
            var mode = isFullScreen ? "full" : "window";

            if (state.IsSideBySideMode)
            {
                var side = state.PlayerId switch
                {
                    0 => "left",
                    1 => "right",
                    _ => state.PlayerId.ToString()
                };

                return $"{side}:{mode}";
            }

            return $"player{state.PlayerId + 1}:{mode}";
        }

        /// <summary>
        /// With HideInsteadClose this event drives the close subscription in InitAndShowInternal.
        /// </summary>
        void RaiseHidden()
        {
            Hidden?.Invoke(this, EventArgs.Empty);
        }
    }
}
