/*
 * Code-behind for a side-by-side video comparison screen with two playlists under the player. It
 * routes pointer, wheel and keyboard input to the view model's video commands, collapses and
 * expands the bottom playlist row, repeats zoom steps while a zoom button is held, and follows the
 * player's full-screen state. Input subscriptions live in _observers, which SubscribeInput
 * creates; view-model subscriptions live in _viewModelObservers, which SubscribeViewModel creates.
 * Leaving the logical tree disposes both. Attaching again rebuilds them only when _observers is
 * already disposed. The static converters at the end supply duration and tooltip text for
 * bindings.
 */
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Threading;
using ReactiveUI;
using Splat;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Video;
using Pelberia.Controls;
using Pelberia.Controls.Behaviors;
using Pelberia.Controls.Converters;
using Pelberia.Views;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.InteropServices;

using JapaneseResources = Pelberia.Baseball.Resources.Core.Master;
using Localization = Pelberia.Baseball.Model.Base.Localization;

namespace Pelberia.Baseball.App.Game
{
    public sealed partial class SideBySideVideoView : NavigationViewBase<SideBySideVideoViewModel>
    {
        /// <summary>
        /// Filled by InitializeComponent through FindControl, so each name must match an x:Name in
        /// the markup.
        /// </summary>
        private global::Avalonia.Controls.Grid dgRoot;
        private global::Avalonia.Controls.Primitives.ToggleButton bottomDataGridVisibleToggleButton;
        private global::Avalonia.Controls.GridSplitter gridSplitter;
        private global::Avalonia.Controls.Grid bottomPlayListGrid;
        private Pelberia.Baseball.App.Game.SideBySidePlaylistHeader leftPlaylistHeader;
        private Pelberia.Controls.DataGrid leftPlayList;
        private Pelberia.Baseball.App.Game.SideBySidePlaylistHeader rightPlaylistHeader;
        private Pelberia.Controls.DataGrid rightPlayList;
        private global::Avalonia.Controls.Grid videoViewMenuGrid;
        private global::Avalonia.Controls.StackPanel adjustVideoStackPanel;
        private global::Avalonia.Controls.StackPanel videoZoomStackPanel;
        private global::Avalonia.Controls.Button increaseVideoZoomButton;
        private global::Avalonia.Controls.Button decreaseVideoZoomButton;
        private Pelberia.Controls.SliderEx opacitySliderEx;
        private global::Avalonia.Controls.MenuItem autoplayMenuItem;
        private global::Avalonia.Controls.MenuItem lockTimeMenuItem;
        private global::Avalonia.Controls.MenuItem showHeaderMenuItem;
        private global::Avalonia.Controls.MenuItem showFooterMenuItem;
        private global::Avalonia.Controls.Grid thePlayControlGrid;
        private Pelberia.Controls.SliderEx videoPositionSlider;

        /// <summary>
        /// Loads the markup first, then looks up the named controls. It must run before
        /// SubscribeInput, which attaches handlers to these fields.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            dgRoot = this.FindControl<global::Avalonia.Controls.Grid>("dgRoot");
            bottomDataGridVisibleToggleButton = this.FindControl<global::Avalonia.Controls.Primitives.ToggleButton>("bottomDataGridVisibleToggleButton");
            gridSplitter = this.FindControl<global::Avalonia.Controls.GridSplitter>("gridSplitter");
            bottomPlayListGrid = this.FindControl<global::Avalonia.Controls.Grid>("bottomPlayListGrid");
            leftPlaylistHeader = this.FindControl<Pelberia.Baseball.App.Game.SideBySidePlaylistHeader>("leftPlaylistHeader");
            leftPlayList = this.FindControl<Pelberia.Controls.DataGrid>("leftPlayList");
            rightPlaylistHeader = this.FindControl<Pelberia.Baseball.App.Game.SideBySidePlaylistHeader>("rightPlaylistHeader");
            rightPlayList = this.FindControl<Pelberia.Controls.DataGrid>("rightPlayList");
            videoViewMenuGrid = this.FindControl<global::Avalonia.Controls.Grid>("videoViewMenuGrid");
            adjustVideoStackPanel = this.FindControl<global::Avalonia.Controls.StackPanel>("adjustVideoStackPanel");
            videoZoomStackPanel = this.FindControl<global::Avalonia.Controls.StackPanel>("videoZoomStackPanel");
            increaseVideoZoomButton = this.FindControl<global::Avalonia.Controls.Button>("increaseVideoZoomButton");
            decreaseVideoZoomButton = this.FindControl<global::Avalonia.Controls.Button>("decreaseVideoZoomButton");
            opacitySliderEx = this.FindControl<Pelberia.Controls.SliderEx>("opacitySliderEx");
            autoplayMenuItem = this.FindControl<global::Avalonia.Controls.MenuItem>("autoplayMenuItem");
            lockTimeMenuItem = this.FindControl<global::Avalonia.Controls.MenuItem>("lockTimeMenuItem");
            showHeaderMenuItem = this.FindControl<global::Avalonia.Controls.MenuItem>("showHeaderMenuItem");
            showFooterMenuItem = this.FindControl<global::Avalonia.Controls.MenuItem>("showFooterMenuItem");
            thePlayControlGrid = this.FindControl<global::Avalonia.Controls.Grid>("thePlayControlGrid");
            videoPositionSlider = this.FindControl<Pelberia.Controls.SliderEx>("videoPositionSlider");
        }

        /// <summary>
        /// Evaluated once, when the type is first used, and read to pick platform-specific sizes
        /// and margins.
        /// </summary>
        private static bool IsMac = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

        /// <summary>
        /// Limits for the playlist row (PlayListsRowIndex) while the playlists are shown. The
        /// constructor picks the Windows or macOS pair by IsMac.
        /// </summary>
        private static double RowDefinitionDataGridsMinHeightWin = 27;
        private static double RowDefinitionDataGridsMaxHeightWin = 197;
        private static double RowDefinitionDataGridsMinHeightMacOs = 24;
        private static double RowDefinitionDataGridsMaxHeightMacOs = 223;

        /// <summary>
        /// Bottom margin of the show/hide toggle button when the playlists are collapsed and the
        /// player is in overlay mode.
        /// </summary>
        private static double HideButtomDataGridToggleButtonMargin = 20;

        /// <summary>
        /// Interval in milliseconds between repeated zoom steps while a zoom button is held.
        /// Observable.Interval first fires one interval after the press, so holding for one second
        /// gives six steps (1000 / 150 rounded down).
        /// </summary>
        private static double OnHoldPressTimeTempo = 150;

        private readonly IAppWindowService _windowService;
        /// <summary>
        /// Playlist row height saved when the row is collapsed and put back when it is expanded.
        /// </summary>
        private GridLength _gridLengthHeightRow;
        private double _rowMinHeight;
        private double _rowMaxHeight;
        /// <summary>
        /// True from an O key-down in overlay mode until O is released. While it is set, Left and
        /// Right change opacity instead of stepping.
        /// </summary>
        private bool _isPressingOKey;

        /// <summary>
        /// Input-related subscriptions. The attach handler checks IsDisposed to tell a re-attach
        /// from the first attach.
        /// </summary>
        private CompositeDisposable _observers;
        private CompositeDisposable _viewModelObservers = new CompositeDisposable();
        /// <summary>
        /// Live repeat timers for held zoom buttons. The matching PointerReleased handler disposes
        /// each one.
        /// </summary>
        private IDisposable _subscriptionIncreaseVideoZoom;
        private IDisposable _subscriptionDecreaseVideoZoom;
        /// <summary>
        /// Running sum of wheel delta not yet turned into a frame step. It is reset to 0 each time
        /// it passes the threshold in OnPointerWheelChangedGrid.
        /// </summary>
        private double _totalDelta = 0;

        /// <summary>
        /// Throttle in milliseconds before showing the playlists. It is also the delay before the
        /// grid splitter reappears.
        /// </summary>
        private const int SliderShowTime = 200;

        /// <summary>
        /// Throttle in milliseconds before hiding the playlists.
        /// </summary>
        private const int SliderHideTime = 500;

        private const int GridSplitterHeight = 3;
        /// <summary>
        /// Milliseconds the show/hide toggle button stays disabled after each change of
        /// IsBottomShowPlayListViewMode.
        /// </summary>
        private const int DisabledBottomDataGridVisibleToggleButtonTime = 800;

        /// <summary>
        /// Row indices in dgRoot. The toggle button sits in row 5 while the playlists show and
        /// moves to row 7 while they are hidden.
        /// </summary>
        private const int PlayListsRowIndex = 6;
        private const int ShowPlayListsButtonRowIndex = 5;
        private const int HidePlayListsButtonRowIndex = 7;

        /// <summary>
        /// Full-screen subscription and the window-service handle from entering full screen.
        /// Disposing the handle leaves full screen.
        /// </summary>
        private IDisposable? _enterFullScreenModeDisposable = null;
        private IDisposable? _enterFullScreenWindowDisposable = null;

        /// <summary>
        /// Platform sizes are chosen before InitializeComponent. Input is wired right after it,
        /// because SubscribeInput needs the looked-up controls.
        /// </summary>
        public SideBySideVideoView()
        {
            this._windowService = Locator.Current.GetService<IAppWindowService>();
            this._rowMinHeight = IsMac ? RowDefinitionDataGridsMinHeightMacOs : RowDefinitionDataGridsMinHeightWin;
            this._rowMaxHeight = IsMac ? RowDefinitionDataGridsMaxHeightMacOs : RowDefinitionDataGridsMaxHeightWin;

            InitializeComponent();
            SubscribeInput();

            // Runs each time the view leaves the logical tree. The subscriptions added later for the
            // view model and in OnAttachedToVisualTree are disposed here as well. Once disposed, a
            // CompositeDisposable disposes anything added to it straight away.
            Observable.FromEventPattern(this, nameof(DetachedFromLogicalTree)).Subscribe(p =>
            {
                this.RemoveHandler(PointerWheelChangedEvent, NativeVideoPresenterBorder_PointerWheelChanged);
                this.increaseVideoZoomButton.RemoveHandler(PointerPressedEvent, IncreaseVideoZoomButton_PointerPressed);
                this.increaseVideoZoomButton.RemoveHandler(PointerReleasedEvent, IncreaseVideoZoomButton_PointerReleased);
                this.decreaseVideoZoomButton.RemoveHandler(PointerPressedEvent, DecreaseVideoZoomButton_PointerPressed);
                this.decreaseVideoZoomButton.RemoveHandler(PointerReleasedEvent, DecreaseVideoZoomButton_PointerReleased);
                // Clears the O state so a key still held during detach cannot leave Left and Right
                // stuck in opacity mode after re-attach.
                _isPressingOKey = false;
                _viewModelObservers.Dispose();
                _observers?.Dispose();
            });

            // A view attached again after a detach makes its handlers and subscriptions anew.
            Observable.FromEventPattern(this, nameof(AttachedToLogicalTree)).Subscribe(p =>
            {
                // On the first attach _observers is still live from the constructor, so nothing is
                // rebuilt. Only an attach after a detach passes this check.
                if (_observers.IsDisposed)
                {
                    SubscribeInput();
                    if (ViewModel != null)
                    {
                        // Runs after SubscribeInput because InitiateFullScreenMode adds its
                        // cleanup to the newly created _observers.
                        InitiateFullScreenMode();
                        SubscribeViewModel();
                    }
                }
            });

            // Top margin of 1 on macOS and 3 elsewhere.
            this.opacitySliderEx.Margin = new Thickness(0, IsMac ? 1 : 3, 0, 0);
        }

        /// <summary>
        /// Each call replaces _observers with a new CompositeDisposable. Callers must first dispose
        /// the previous one, as the detach handler does. The pointer handlers use tunnel routing,
        /// so they see events before child controls do.
        /// </summary>
        private void SubscribeInput()
        {
            // Registered on the whole view so that Ctrl+wheel zooms anywhere inside it, ahead of
            // child controls.
            this.AddHandler(PointerWheelChangedEvent, NativeVideoPresenterBorder_PointerWheelChanged, RoutingStrategies.Tunnel);
            this.increaseVideoZoomButton.AddHandler(PointerPressedEvent, IncreaseVideoZoomButton_PointerPressed, RoutingStrategies.Tunnel);
            this.increaseVideoZoomButton.AddHandler(PointerReleasedEvent, IncreaseVideoZoomButton_PointerReleased, RoutingStrategies.Tunnel);
            this.decreaseVideoZoomButton.AddHandler(PointerPressedEvent, DecreaseVideoZoomButton_PointerPressed, RoutingStrategies.Tunnel);
            this.decreaseVideoZoomButton.AddHandler(PointerReleasedEvent, DecreaseVideoZoomButton_PointerReleased, RoutingStrategies.Tunnel);

            // The two restore behaviors come first. Their detaching disposables are kept here, so
            // a detach removes them along with the event subscriptions.
            _observers = new CompositeDisposable
            {
                AttachRestoreSelectedIndexBehavior(leftPlayList, nameof(SideBySideVideoViewModel.LeftPlayListSelectedIndex), vm => vm.LeftPlayListSelectedIndex),
                AttachRestoreSelectedIndexBehavior(rightPlayList, nameof(SideBySideVideoViewModel.RightPlayListSelectedIndex), vm => vm.RightPlayListSelectedIndex),

                Observable
                    .FromEventPattern<double>(videoPositionSlider, "ThumbDragStarted")
                    .Subscribe(_ => { ViewModel!.VideoPlayer.BeginChangePlaybackProgress(); }),
                Observable
                    .FromEventPattern<double>(videoPositionSlider, "ThumbDragDelta")
                    .Subscribe(a => { ViewModel!.VideoPlayer.SeekTo(a.EventArgs, false); }),
                Observable
                    .FromEventPattern<double>(videoPositionSlider, "ThumbDragCompleted")
                    .Subscribe(a =>
                    {
                        // The final seek runs after EndChangePlaybackProgress, so it lands outside
                        // the drag phase begun on ThumbDragStarted.
                        ViewModel!.VideoPlayer.EndChangePlaybackProgress();
                        ViewModel!.VideoPlayer.SeekTo(a.EventArgs, false);
                    }),
                Observable
                    .FromEventPattern<double>(videoPositionSlider, "PressedPointer")
                    .Subscribe(a => { ViewModel!.VideoPlayer.SeekTo(a.EventArgs, true); }),
                Observable
                    .FromEventPattern<PointerPressedEventArgs>(thePlayControlGrid, nameof(PointerPressed))
                    .Subscribe(a => { OnPointerPressedGrid(a.EventArgs); }),
                Observable
                    .FromEventPattern<PointerPressedEventArgs>(videoViewMenuGrid, nameof(PointerPressed))
                    .Subscribe(a => { OnPointerPressedGrid(a.EventArgs); }),
                Observable
                    .FromEventPattern<PointerWheelEventArgs>(thePlayControlGrid, nameof(PointerWheelChanged))
                    .Subscribe(a => { OnPointerWheelChangedGrid(a.EventArgs); }),
                Observable
                    .FromEventPattern<PointerWheelEventArgs>(videoViewMenuGrid, nameof(PointerWheelChanged))
                    .Subscribe(a => { OnPointerWheelChangedGrid(a.EventArgs); }),
                Observable
                    .FromEventPattern<PointerPressedEventArgs>(autoplayMenuItem, nameof(PointerPressed))
                    .Subscribe(a => { a.EventArgs.Handled = true; }),
                Observable
                    .FromEventPattern<PointerPressedEventArgs>(lockTimeMenuItem, nameof(PointerPressed))
                    .Subscribe(a => { a.EventArgs.Handled = true; }),
                Observable
                    .FromEventPattern<PointerPressedEventArgs>(showHeaderMenuItem, nameof(PointerPressed))
                    .Subscribe(a => { a.EventArgs.Handled = true; }),
                Observable
                    .FromEventPattern<PointerPressedEventArgs>(showFooterMenuItem, nameof(PointerPressed))
                    .Subscribe(a => { a.EventArgs.Handled = true; }),
                Observable
                    .FromEventPattern<PointerPressedEventArgs>(adjustVideoStackPanel, nameof(PointerPressed))
                    .Subscribe(a => { a.EventArgs.Handled = true; }),
                Observable
                    .FromEventPattern<PointerPressedEventArgs>(videoZoomStackPanel, nameof(PointerPressed))
                    .Subscribe(a => { a.EventArgs.Handled = true; }),
                Observable
                    .FromEventPattern<KeyEventArgs>(this, nameof(KeyDown))
                    .Select(s => s.EventArgs)
                    .Where(w => !ViewModel.IsInRenameMode())
                    .Subscribe(a =>
                    {
                        // Keys are ignored entirely while a rename is in progress, so typing a
                        // name never fires hotkeys.
                        switch (a.Key)
                        {
                            case Key.Space:
                                ViewModel.SpaceHotKeyCommand.Execute(null);
                                break;
                            case Key.Left:
                                {
                                    // With O held in overlay mode, Left and Right adjust video
                                    // opacity instead of running the left and right hotkey
                                    // commands.
                                    if (_isPressingOKey)
                                    {
                                        ViewModel.DecreaseVideoOpacityCommand.Execute(null);
                                    }
                                    else
                                    {
                                        ViewModel.LeftHotKeyCommand.Execute(1);
                                    }
                                }
                                break;
                            case Key.Right:
                                {
                                    if (_isPressingOKey)
                                    {
                                        ViewModel.IncreaseVideoOpacityCommand.Execute(null);
                                    }
                                    else
                                    {
                                        ViewModel.RightHotKeyCommand.Execute(1);
                                    }
                                }
                                break;
                            case Key.S:
                                // S and G always pass the left player index.
                                ViewModel.SHotKeyCommand.Execute(SideBySidePlayerIndex.Left);
                                break;
                            case Key.G:
                                ViewModel.GHotKeyCommand.Execute(SideBySidePlayerIndex.Left);
                                break;
                            case Key.L:
                                // L and R act only in overlay mode, choosing which side's video
                                // the adjust command targets.
                                if (ViewModel.VideoPlayer.IsOverlay)
                                {
                                    ViewModel.SetAdjustVideoHotKeyCommand.Execute(SideBySidePlayerIndex.Left);
                                }
                                break;
                            case Key.R:
                                if (ViewModel.VideoPlayer.IsOverlay)
                                {
                                    ViewModel.SetAdjustVideoHotKeyCommand.Execute(SideBySidePlayerIndex.Right);
                                }
                                break;
                            case Key.O:
                                {
                                    if (ViewModel.VideoPlayer.IsOverlay)
                                    {
                                        // The O modifier is armed only in overlay mode. In compare
                                        // mode Left and Right keep their stepping behavior.
                                        _isPressingOKey = true;
                                    }

                                    break;
                                }

                            // Plus and minus zoom only in overlay mode. The same commands are also
                            // reachable by Ctrl+wheel and the zoom buttons.
                            case Key.OemPlus:
                                {
                                    if (ViewModel.VideoPlayer.IsOverlay)
                                    {
                                        ViewModel.IncreaseVideoZoomCommand.Execute(null);
                                    }
                                }
                                break;

                            case Key.OemMinus:
                                {
                                    if (ViewModel.VideoPlayer.IsOverlay)
                                    {
                                        ViewModel.DecreaseVideoZoomCommand.Execute(null);
                                    }
                                }
                                break;
                        }

                        // Every key that passes the rename filter is marked handled, including
                        // keys with no case above.
                        a.Handled = true;
                    }),
                Observable
                    .FromEventPattern<KeyEventArgs>(this, nameof(KeyUp))
                    .Select(s => s.EventArgs)
                    .Where(w => !ViewModel.IsInRenameMode() || ViewModel.VideoPlayer.IsOverlay)
                    .Subscribe(a =>
                    {
                        // The KeyUp filter also lets events through in overlay mode during a
                        // rename, so releasing O there still clears the flag set on KeyDown.
                        if (a.Key == Key.O)
                        {
                            _isPressingOKey = false;
                            a.Handled = true;
                        }
                    }),
            };
        }

        /// <summary>
        /// Wraps behavior attachment as an IDisposable whose disposal detaches the behavior, so it
        /// can live in _observers.
        /// </summary>
        private static IDisposable AttachRestoreSelectedIndexBehavior(
            ListBox listBox,
            string propertyName,
            Func<SideBySideVideoViewModel, int> sourceIndexSelector)
        {
            var behavior = new RestoreSelectedIndexBehavior<SideBySideVideoViewModel>(
                listBox,
                propertyName,
                sourceIndexSelector);

            behavior.Attach(listBox);

            return Disposable.Create(behavior.Detach);
        }

        /// <summary>
        /// The modifier check is an equality test, so only Ctrl alone zooms; Ctrl+Shift does not.
        /// Other wheel events are left unhandled and can reach OnPointerWheelChangedGrid. A zero Y
        /// delta is marked handled but changes nothing.
        /// </summary>
        private void NativeVideoPresenterBorder_PointerWheelChanged(object? sender, PointerWheelEventArgs e)
        {
            if (e.KeyModifiers == KeyModifiers.Control)
            {
                e.Handled = true;
                if (e.Delta.Y > 0)
                {
                    ViewModel!.IncreaseVideoZoomCommand.Execute(null);
                }
                else if (e.Delta.Y < 0)
                {
                    ViewModel!.DecreaseVideoZoomCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Starts a repeat timer on the main-thread scheduler. Each tick runs one zoom-in step
        /// until the release handler disposes the timer. A press released within 150 ms gives no
        /// step.
        /// </summary>
        private void IncreaseVideoZoomButton_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            _subscriptionIncreaseVideoZoom = Observable
                .Interval(TimeSpan.FromMilliseconds(OnHoldPressTimeTempo), RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    ViewModel!.IncreaseVideoZoomCommand.Execute(null);
                });
        }

        private void IncreaseVideoZoomButton_PointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            _subscriptionIncreaseVideoZoom?.Dispose();
        }

        /// <summary>
        /// Mirror of the increase handler, driving the zoom-out command.
        /// </summary>
        private void DecreaseVideoZoomButton_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            _subscriptionDecreaseVideoZoom = Observable
                .Interval(TimeSpan.FromMilliseconds(OnHoldPressTimeTempo), RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    ViewModel!.DecreaseVideoZoomCommand.Execute(null);
                });
        }

        private void DecreaseVideoZoomButton_PointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            _subscriptionDecreaseVideoZoom?.Dispose();
        }

        /// <summary>
        /// A press that no child has handled toggles play/pause once. Marking it handled stops a
        /// second grid from toggling it back.
        /// </summary>
        private void OnPointerPressedGrid(PointerPressedEventArgs e)
        {
            if (!e.Handled)
            {
                ViewModel.VideoPlayer.TogglePlayPause();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Turns wheel movement into single-frame steps. Small deltas accumulate; for example, 0.1,
        /// 0.1 and 0.15 sum to 0.35, which passes 0.3 and skips +1 frame. A single delta of -2 also
        /// gives just -1 frame, because the sum is reset after each step. The skip is posted to the
        /// UI dispatcher instead of running inside the handler.
        /// </summary>
        private void OnPointerWheelChangedGrid(PointerWheelEventArgs e)
        {
            e.Handled = true;
            double diff = e.Delta.Y;
            if (diff != 0)
            {
                _totalDelta += diff;
                if (Math.Abs(_totalDelta) > 0.3)
                {
                    int frames = _totalDelta > 0 ? 1 : -1;
                    _totalDelta = 0;
                    Dispatcher.UIThread.Post(() =>
                    {
                        ViewModel!
                            .VideoPlayer
                            .SkipFrames(frames);
                    });
                }
            }
        }

        /// <summary>
        /// On each view model change: re-subscribe full screen, set up the playlists, seed the row
        /// limits and the saved row height, then rebuild the view-model subscriptions.
        /// </summary>
        protected override void OnViewModelChanged()
        {
            base.OnViewModelChanged();
            InitiateFullScreenMode();
            SetBottomSidePlayListVideoView();
            if (this.dgRoot != null)
            {
                this.dgRoot.RowDefinitions[PlayListsRowIndex].MinHeight = _rowMinHeight;
                this.dgRoot.RowDefinitions[PlayListsRowIndex].MaxHeight = _rowMaxHeight;
                // The current row height becomes the height restored on the first expand. The ??
                // only covers a null entry; an index past the row count would throw instead.
                this._gridLengthHeightRow = this.dgRoot.RowDefinitions[PlayListsRowIndex]?.Height ?? GridLength.Auto;
            }

            SubscribeViewModel();
        }

        /// <summary>
        /// Each call replaces all view-model subscriptions, so repeated view model changes never
        /// stack handlers.
        /// </summary>
        private void SubscribeViewModel()
        {
            // Subscriptions on the previous view model are dropped before new ones are made.
            _viewModelObservers.Dispose();
            _viewModelObservers = new CompositeDisposable();

            // Hide and show are throttled separately, and both call
            // ClickDataGridsModeToggleButton, which reads the current mode. For example, true then
            // false within 200 ms fires the show stream at 200 ms and the hide stream at 500 ms.
            // Both calls then see false and collapse.
            _viewModelObservers.Add(
                 ViewModel!.WhenAnyValue(vm => vm.IsBottomShowPlayListViewMode)
                    .Where(w => !w)
                    .Throttle(TimeSpan.FromMilliseconds(SliderHideTime))
                    .ObserveOnUI()
                    .Subscribe(_ =>
                    {
                        ClickDataGridsModeToggleButton();
                    })
            );

            _viewModelObservers.Add(
                 ViewModel!.WhenAnyValue(vm => vm.IsBottomShowPlayListViewMode)
                    .Where(w => w)
                    .Throttle(TimeSpan.FromMilliseconds(SliderShowTime))
                    .ObserveOnUI()
                    .Subscribe(_ =>
                    {
                        ClickDataGridsModeToggleButton();
                    })
            );

            // WhenAnyValue also emits the current value on subscription, so the button is disabled
            // for 800 ms after every view model change as well as after each toggle.
            _viewModelObservers.Add(
                 ViewModel!.WhenAnyValue(vm => vm.IsBottomShowPlayListViewMode)
                     .ObserveOnUI()
                     .Subscribe(a =>
                     {
                         this.bottomDataGridVisibleToggleButton.IsEnabled = false;
                         Observable.Timer(TimeSpan.FromMilliseconds(DisabledBottomDataGridVisibleToggleButtonTime))
                            .Take(1)
                            .ObserveOnUI()
                            .Subscribe(a => this.bottomDataGridVisibleToggleButton.IsEnabled = true);
                     })
            );

            // The overlay margin is applied only while the button is unchecked (playlists
            // collapsed). A null IsChecked leaves the margin unchanged.
            _viewModelObservers.Add(
                ViewModel!.VideoPlayer.WhenAnyValue(vm => vm.IsOverlay)
                    .Subscribe(isOverlay =>
                    {
                        if (this.bottomDataGridVisibleToggleButton.IsChecked == false)
                        {
                            this.bottomDataGridVisibleToggleButton.Margin = new Thickness(0, 0, 0, isOverlay ? HideButtomDataGridToggleButtonMargin : 0);
                        }
                    })
                );
        }

        /// <summary>
        /// Lays out the playlist row, grid splitter and toggle button for the current mode.
        /// Expanding restores the row limits and saved height and moves the button into row 5. The
        /// splitter returns after SliderShowTime, but only if the playlists are still shown then.
        /// </summary>
        private void ClickDataGridsModeToggleButton()
        {
            if (ViewModel!.IsBottomShowPlayListViewMode)
            {
                this.gridSplitter.Height = 0;

                Observable
                    .Timer(TimeSpan.FromMilliseconds(SliderShowTime))
                    .Where(w => ViewModel!.IsBottomShowPlayListViewMode)
                    .Take(1)
                    .ObserveOnUI()
                    .Subscribe(_ =>
                    {
                        this.gridSplitter.Height = GridSplitterHeight;
                        this.gridSplitter.Margin = new Thickness(0);
                    });

                this.dgRoot.RowDefinitions[PlayListsRowIndex].MinHeight = _rowMinHeight;
                this.dgRoot.RowDefinitions[PlayListsRowIndex].MaxHeight = _rowMaxHeight;
                this.dgRoot.RowDefinitions[PlayListsRowIndex].Height = this._gridLengthHeightRow;

                this.bottomDataGridVisibleToggleButton.SetValue(Grid.ColumnSpanProperty, 1);
                this.bottomDataGridVisibleToggleButton.SetValue(Grid.RowProperty, ShowPlayListsButtonRowIndex);
                this.bottomDataGridVisibleToggleButton.Margin = new Thickness(0, 0, 0, 0);
            }
            else
            {
                // The height is saved before the row is zeroed. Reversing these steps would store
                // a zero height and expand to an empty row.
                this._gridLengthHeightRow = this.dgRoot.RowDefinitions[PlayListsRowIndex].Height;
                this.dgRoot.RowDefinitions[PlayListsRowIndex].MinHeight = 0;
                this.dgRoot.RowDefinitions[PlayListsRowIndex].MaxHeight = 0;
                this.dgRoot.RowDefinitions[PlayListsRowIndex].Height = new GridLength(0, GridUnitType.Star);

                // While collapsed, the button spans two columns in row 7. The splitter is
                // zero-height and shifted up by 10.
                this.bottomDataGridVisibleToggleButton.SetValue(Grid.ColumnSpanProperty, 2);
                this.bottomDataGridVisibleToggleButton.SetValue(Grid.RowProperty, HidePlayListsButtonRowIndex);
                this.bottomDataGridVisibleToggleButton.Margin = new Thickness(0, 0, 0, ViewModel.VideoPlayer.IsOverlay ? HideButtomDataGridToggleButtonMargin : 0);
                this.gridSplitter.Height = 0;
                this.gridSplitter.Margin = new Thickness(0, -10, 0, 0);
            }
        }

        /// <summary>
        /// Uses DataContext rather than ViewModel and returns after disposing the old subscription
        /// when it is not the expected type. ObservableForProperty reports only later changes, so a
        /// player already in full screen at subscription time is not entered here. The cleanup goes
        /// into _observers so a detach drops it.
        /// </summary>
        private void InitiateFullScreenMode()
        {
            _enterFullScreenModeDisposable?.Dispose();
            if (DataContext is not SideBySideVideoViewModel sideBySideVideoViewModel)
            {
                return;
            }

            _enterFullScreenModeDisposable = sideBySideVideoViewModel.VideoPlayer
                .ObservableForProperty(p => p.IsFullScreen)
                .Subscribe(v => { EnterFullScreenMode(v.Value); });
            _observers.Add(Disposable.Create(() =>
            {
                _enterFullScreenModeDisposable?.Dispose();
                _enterFullScreenModeDisposable = null;
            }));
        }

        /// <summary>
        /// Keeps the handle returned for the window's full-screen state; leaving full screen
        /// disposes it.
        /// </summary>
        private void EnterFullScreenMode(bool isFullScreen)
        {
            if (isFullScreen)
            {
                _enterFullScreenWindowDisposable = _windowService.EnterFullScreenMode(this.VisualRoot);
            }
            else
            {
                _enterFullScreenWindowDisposable?.Dispose();
            }
        }

        /// <summary>
        /// Runs on every view model change. It applies the list scroll workaround to both playlists
        /// and tells each header which side it belongs to.
        /// </summary>
        private void SetBottomSidePlayListVideoView()
        {
            ListBoxHack.FixScrollToSelectedItemWhenItemsWithNonUniformHeight(leftPlayList);
            ListBoxHack.FixScrollToSelectedItemWhenItemsWithNonUniformHeight(rightPlayList);

            leftPlaylistHeader.Init(SideBySidePlayerIndex.Left);
            rightPlaylistHeader.Init(SideBySidePlayerIndex.Right);
        }

        /// <summary>
        /// Unless a rename is in progress, focus moves to the Content control. This keeps a rename
        /// box from losing focus.
        /// </summary>
        protected override void OnGotFocus(GotFocusEventArgs e)
        {
            base.OnGotFocus(e);
            if (ViewModel!.IsInRenameMode())
            {
                return;
            }

            SetDefaultFocus();
        }

        /// <summary>
        /// Mirrors the parent's IsHitTestVisible onto the player's IsEnabled for as long as
        /// _observers lives. Default focus is set once layout has updated.
        /// </summary>
        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);

            _observers.Add(
                (this.Parent as IInputElement)
                    .WhenAnyValue(vm => vm.IsHitTestVisible)
                    .Subscribe(isEnabled =>
                    {
                        ViewModel!.VideoPlayer.IsEnabled = isEnabled;
                    }));

            this.InvokeAfterLayoutUpdated(() =>
            {
                SetDefaultFocus();
            });
        }

        /// <summary>
        /// Any exception from Focus is swallowed, so a failed focus attempt never breaks attach or
        /// focus handling.
        /// </summary>
        private void SetDefaultFocus()
        {
            try
            {
                (Content as Control)?.Focus();
            }
            catch { }
        }

        /// <summary>
        /// Picks the video for the given angle, falling back to the asset's first angle video. It
        /// returns an empty string for a null asset or when no video is found, and otherwise the
        /// duration formatted by GetTimeSpanMmSs.
        /// </summary>
        public static IMultiValueConverter DurationConverter { get; }
            = new FuncValuesConverter<VideoAsset, string, string, string>(
                (asset, angle, time) =>
                {
                    if (asset is null)
                    {
                        return string.Empty;
                    }

                    var currentAngle = asset[angle] ?? asset.AngleVideos.FirstOrDefault();
                    if (currentAngle is null)
                    {
                        return string.Empty;
                    }

                    return (string)Converters.GetTimeSpanMmSs.Convert(currentAngle.VideoDuration, typeof(string), null, null);
                });

        /// <summary>
        /// Outside overlay the text offers switching to overlay; in overlay it offers returning to
        /// compare mode. Under a Japanese UI the text gets an OverlayJPN line and a CR LF in front.
        /// </summary>
        public static IValueConverter OverlayOrCompareModeTextInToolTipConverter { get; }
            = new FuncValueConverter<bool, string>(
                isOverlay => !isOverlay ? !Localization.LocalizationCulture.IsJapaneseUI()
                                    ? JapaneseResources.SwitchToVideoOverlay
                                    : JapaneseResources.OverlayJPN + "\r\n" + JapaneseResources.SwitchToVideoOverlay

                                    : !Localization.LocalizationCulture.IsJapaneseUI()
                                    ? JapaneseResources.ReturnToCompareMode
                                    : JapaneseResources.OverlayJPN + "\r\n" + JapaneseResources.ReturnToCompareMode);

        /// <summary>
        /// Selected and unselected tooltip text for the left adjust toggle; the right one below
        /// works the same way.
        /// </summary>
        public static IValueConverter AdjustLeftVideoTextInToolTipConverter { get; }
            = new FuncValueConverter<bool, string>(
                (isSelected) =>
                        isSelected
                            ? JapaneseResources.LeftAdjustVideoToggleButtonSelected
                            : JapaneseResources.LeftAdjustVideoToggleButtonUnselected);

        public static IValueConverter AdjustRightVideoTextInToolTipConverter { get; }
            = new FuncValueConverter<bool, string>(
                (isSelected) =>
                        isSelected
                            ? JapaneseResources.RightAdjustVideoToggleButtonSelected
                            : JapaneseResources.RightAdjustVideoToggleButtonUnselected);
    }
}
