/*
 * Shows two angle players side by side in a three-column grid and can stack both videos in one
 * overlay grid while the parent player's IsOverlay is on. Init wires PlayerEvents to the parent
 * facade, then InitInternal builds one PlayerContainer per player state, lays out the first two
 * and subscribes to overlay changes, replacing any earlier overlay subscription. Localized labels
 * are copied from the parent state whenever LocalizeChanged fires. The zoom buttons repeat their
 * command while held. Dispose releases the containers and the overlay subscription, while
 * detaching from the logical tree removes the zoom handlers and panel subscriptions.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Media;
using ReactiveUI;
using Pelberia.Baseball.Model.Base.Localization;

namespace Pelberia.Baseball.VideoPlayer.Avalonia;

public partial class SideBySidePlayerControl : UserControl
{
    /// <summary>
    /// InitializeComponent fills these from the name scope, and each stays null when there is no
    /// name scope or no element with that name.
    /// </summary>
    internal global::Avalonia.Controls.Grid playerHostGrid;
    internal global::Avalonia.Controls.StackPanel adjustVideoStackPanel;
    internal global::Avalonia.Controls.StackPanel adjustVideoSideStackPanel;
    internal global::Avalonia.Controls.Panel adjustVideoName;
    internal global::Avalonia.Controls.TextBlock adjustVideoTextBlock;
    internal global::Avalonia.Controls.Primitives.ToggleButton adjustLeftVideoToggleButton;
    internal global::Avalonia.Controls.Primitives.ToggleButton adjustRightVideoToggleButton;
    internal global::Avalonia.Controls.StackPanel videoZoomStackPanel;
    internal global::Avalonia.Controls.Button increaseVideoZoomButton;
    internal global::Avalonia.Controls.Button decreaseVideoZoomButton;
    internal global::Avalonia.Controls.StackPanel adjustVideoOpacityStackPanel;
    internal global::Avalonia.Controls.Panel changeVideoOpacityPanel;
    internal global::Avalonia.Controls.TextBlock changeVideoOpacityTextBlock;
    internal global::Avalonia.Controls.TextBlock sliderLTextBlock;
    internal global::Avalonia.Controls.TextBlock sliderRTextBlock;
    internal global::Avalonia.Controls.StackPanel resetAllStackPanel;
    internal global::Avalonia.Controls.Button resetAllButton;
    internal global::Avalonia.Controls.Primitives.ToggleButton overlayToggleButton;
    internal global::Pelberia.Baseball.VideoPlayer.Avalonia.FullScreenVideoControls fullScreenControlMajor;

    /// <summary>
    /// With loadXaml false no XAML is loaded, and the fields are looked up in whatever name scope
    /// the control already has.
    /// </summary>
    private void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
        playerHostGrid = nameScope?.Find<global::Avalonia.Controls.Grid>("playerHostGrid");
        adjustVideoStackPanel = nameScope?.Find<global::Avalonia.Controls.StackPanel>("adjustVideoStackPanel");
        adjustVideoSideStackPanel = nameScope?.Find<global::Avalonia.Controls.StackPanel>("adjustVideoSideStackPanel");
        adjustVideoName = nameScope?.Find<global::Avalonia.Controls.Panel>("adjustVideoName");
        adjustVideoTextBlock = nameScope?.Find<global::Avalonia.Controls.TextBlock>("adjustVideoTextBlock");
        adjustLeftVideoToggleButton = nameScope?.Find<global::Avalonia.Controls.Primitives.ToggleButton>("adjustLeftVideoToggleButton");
        adjustRightVideoToggleButton = nameScope?.Find<global::Avalonia.Controls.Primitives.ToggleButton>("adjustRightVideoToggleButton");
        videoZoomStackPanel = nameScope?.Find<global::Avalonia.Controls.StackPanel>("videoZoomStackPanel");
        increaseVideoZoomButton = nameScope?.Find<global::Avalonia.Controls.Button>("increaseVideoZoomButton");
        decreaseVideoZoomButton = nameScope?.Find<global::Avalonia.Controls.Button>("decreaseVideoZoomButton");
        adjustVideoOpacityStackPanel = nameScope?.Find<global::Avalonia.Controls.StackPanel>("adjustVideoOpacityStackPanel");
        changeVideoOpacityPanel = nameScope?.Find<global::Avalonia.Controls.Panel>("changeVideoOpacityPanel");
        changeVideoOpacityTextBlock = nameScope?.Find<global::Avalonia.Controls.TextBlock>("changeVideoOpacityTextBlock");
        sliderLTextBlock = nameScope?.Find<global::Avalonia.Controls.TextBlock>("sliderLTextBlock");
        sliderRTextBlock = nameScope?.Find<global::Avalonia.Controls.TextBlock>("sliderRTextBlock");
        resetAllStackPanel = nameScope?.Find<global::Avalonia.Controls.StackPanel>("resetAllStackPanel");
        resetAllButton = nameScope?.Find<global::Avalonia.Controls.Button>("resetAllButton");
        overlayToggleButton = nameScope?.Find<global::Avalonia.Controls.Primitives.ToggleButton>("overlayToggleButton");
        fullScreenControlMajor = nameScope?.Find<global::Pelberia.Baseball.VideoPlayer.Avalonia.FullScreenVideoControls>("fullScreenControlMajor");
    }

    /// <summary>
    /// Created on the first Init and pointed at the new facade on later calls.
    /// </summary>
    private PlayerEvents? _events;
    /// <summary>
    /// Holds the constructor's press-swallowing subscriptions; detaching disposes and nulls it, and
    /// only the constructor creates it.
    /// </summary>
    private CompositeDisposable? _subscriptions;
    private IDisposable? _overlaySubscription;
    /// <summary>
    /// One container per player state; index 0 is the left player and index 1 the right.
    /// </summary>
    private PlayerContainer[]? _playerContainers;
    /// <summary>
    /// Replaced on every InitInternal call; it is in playerHostGrid only while overlay mode is on.
    /// </summary>
    private Grid _overlayGrid = null!;
    private static readonly bool IsMac = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

    private AnglePlayersState State { get; set; } = null!;

    /// <summary>
    /// Ignores the bound value and picks a width from the UI language: English or Chinese 35,
    /// Japanese 43, Korean or Spanish 58.
    /// </summary>
    public static IValueConverter OverlayOrCompareModeTextMinWidthConverter { get; } = new FuncValueConverter<object, double>(_ =>
    {
        if (LocalizationCulture.IsEnglishUI() || LocalizationCulture.IsChineseUI())
        {
            return 35;
        }

        if (LocalizationCulture.IsJapaneseUI())
        {
            return 43;
        }

        if (LocalizationCulture.IsKoreanUI() || LocalizationCulture.IsSpanishUI())
        {
            return 58;
        }

        // Any other language gets the same value as English.
        return 35;
    });

    public void Dispose()
    {
        // The array is nulled after disposal, so a second Dispose call skips the containers.
        if (_playerContainers != null)
        {
            foreach (var container in _playerContainers)
            {
                container.Dispose();
            }

            _playerContainers = null;
        }

        _overlaySubscription?.Dispose();
    }

    /// <summary>
    /// Does nothing when the array is null, too short or holds null at that index; for example
    /// AddToGrid(1, 0, 2, 1, 1) puts the right container in column 2, past the 1-pixel gap column.
    /// </summary>
    private void AddToGrid(int containerIndex, int row, int column, int rowSpan, int columnSpan)
    {
        if (_playerContainers?.Length > containerIndex && _playerContainers[containerIndex] != null)
        {
            var container = _playerContainers[containerIndex];
            Grid.SetRow(container, row);
            Grid.SetColumn(container, column);
            Grid.SetRowSpan(container, rowSpan);
            Grid.SetColumnSpan(container, columnSpan);
            playerHostGrid.Children.Add(container);
        }
    }

    internal void Init(AnglePlayersState state)
    {
        // Throws InvalidCastException if the parent player is not a
        // SideBySidePlayerVideoPlayerFacade.
        var parentPlayer = (SideBySidePlayerVideoPlayerFacade)state.ParentPlayer;

        // Create or update events
        if (_events == null)
        {
            _events = new PlayerEvents(parentPlayer, null, this, true, false);
        }
        else
        {
            _events.UpdatePlayer(parentPlayer);
        }
        
        // Sets State, so it has to run before the LocalizeChanged subscription below, which reads
        // State.
        InitInternal(state);

        // Each notification copies the parent state's localized strings into the labels, toggle
        // buttons and tooltips.
        State.LocalizeChanged.Subscribe(_ =>
        {
            adjustVideoTextBlock.Text = State.ParentPlayer.State.AdjustVideoText;
            ToolTip.SetTip(adjustVideoName, State.ParentPlayer.State.MoveVideoNoteText);

            adjustLeftVideoToggleButton.Content = State.ParentPlayer.State.AdjustLeftVideoText;
            adjustRightVideoToggleButton.Content = State.ParentPlayer.State.AdjustRightVideoText;

            changeVideoOpacityTextBlock.Text = State.ParentPlayer.State.ChangeVideoOpacityText;
            ToolTip.SetTip(changeVideoOpacityPanel, State.ParentPlayer.State.AdjustTransparencyVideoNoteText);

            sliderLTextBlock.Text = State.ParentPlayer.State.SliderLText;
            sliderRTextBlock.Text = State.ParentPlayer.State.SliderRText;

            resetAllButton.Content = State.ParentPlayer.State.ResetAllText;
            
            overlayToggleButton.Content = State.ParentPlayer.State.OverlayUppercaseText;
        });

        // The full-screen controls drive the same facade, with their sync controls hidden and
        // forward/backward controls disabled.
        fullScreenControlMajor.DataContext = new FSVideoViewModel { VideoPlayer = parentPlayer };
        fullScreenControlMajor.HideSyncControls();
        fullScreenControlMajor.DisableForwardBackwardControls();
    }

    internal void InitInternal(AnglePlayersState state)
    {
        State = state;

        // Code below reads indexes 0 and 1, so fewer than two player states throws at that point.
        _playerContainers = State.PlayerStates.Select(s =>
        {
            var container = new PlayerContainer();
            container.Init(s);
            return container;
        }).ToArray();

        // On macOS, mouse capture on the main window is released each time IsFullScreen is
        // reported, including the current value emitted on subscribe.
        state.ParentPlayer
            .WhenAnyValue(p => p.IsFullScreen)
            .Where(_ => IsMac)
            .Subscribe(_ => MacWindowHelper.ReleaseMouseCapture(global::Avalonia.Application.Current!.MainWindow()!));

        // Clearing children and definitions first lets a repeated InitInternal rebuild the layout
        // without keeping the old containers.
        playerHostGrid.Children.Clear();

        playerHostGrid.RowDefinitions.Clear();
        playerHostGrid.ColumnDefinitions.Clear();

        playerHostGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        playerHostGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        playerHostGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) }); //action line needs visible space between players
        playerHostGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        // Left container goes in column 0 and right in column 2, with the 1-pixel column between
        // them.
        AddToGrid(0, 0, 0, 1, 1);
        AddToGrid(1, 0, 2, 1, 1);

        // Single-cell grid, so both videos share one cell and the later child draws on top.
        _overlayGrid = new Grid { VerticalAlignment = VerticalAlignment.Top };
        _overlayGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        _overlayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        var playerContainerLeft = _playerContainers[0];
        var playerContainerRight = _playerContainers[1];
            
        // The inner player views are taken before removal; the overlay subscription moves these
        // same instances between the containers and the overlay grid.
        var videoPlayerLeft = playerContainerLeft.GetPlayerContainer();
        var videoPlayerRight = playerContainerRight.GetPlayerContainer();
        
        // WhenAnyValue emits the current IsOverlay value at once, so the handler below immediately
        // either adds these views to the overlay or restores them.
        playerContainerLeft.RemovePlayerContainer();
        playerContainerRight.RemovePlayerContainer();
        
        Grid.SetRow(_overlayGrid, 0);
        Grid.SetColumn(_overlayGrid, 0);
        Grid.SetRowSpan(_overlayGrid, 1);
        // Spanning all three columns makes the overlay cover both players and the gap.
        Grid.SetColumnSpan(_overlayGrid, 3);

        // Init again drops the earlier subscription, so an overlay toggle moves only this state's players.
        _overlaySubscription?.Dispose();
        _overlaySubscription = state.ParentPlayer.WhenAnyValue(p => p.IsOverlay)
            .Subscribe(isOverlay =>
            {
                if (isOverlay)
                {
                    // The left container's header and border views set the position and size used
                    // for both stacked videos.
                    var headerView = playerContainerLeft.GetHeaderView();
                    var playerBorderView = playerContainerLeft.GetPlayerBorderView();

                    // An Avalonia control can have only one visual parent, so the views leave
                    // their containers before joining the overlay grid.
                    playerContainerLeft.RemovePlayerContainer();
                    playerContainerRight.RemovePlayerContainer();

                    _overlayGrid.Children.Add(videoPlayerLeft);
                    _overlayGrid.Children.Add(videoPlayerRight);

                    // Moves the overlay down by the header's height-with-space while the header is
                    // visible, else by 0, and recomputes when header height or visibility changes.
                    _overlayGrid.Bind(Visual.RenderTransformProperty,
                        headerView.WhenAnyValue(vm => vm.Bounds.Height, vm => vm.IsVisible)
                            .Select(s => new BindingValue<ITransform>(new TranslateTransform(0, s.Item2 ? playerContainerLeft.GetHeightWithSpaceOfHeaderView() : 0))));

                    // Clips to the grid's own width and height so the shifted content does not
                    // draw outside it.
                    _overlayGrid.Bind(Visual.ClipProperty,
                        _overlayGrid.WhenAnyValue(vm => vm.Bounds.Width, vm => vm.Bounds.Height).Select(s =>
                            new BindingValue<Geometry?>(new RectangleGeometry(new Rect(new Point(0, 0), new Point(s.Item1, s.Item2))))));

                    // Height is the border height minus the video controls height outside full
                    // screen, plus 2 when the header is hidden; for example border 500 and
                    // controls 60 give 440 windowed with header, 502 full screen without header.
                    _overlayGrid.Bind(HeightProperty,
                        playerBorderView
                            .WhenAnyValue(vm => vm.Bounds.Height)
                            .CombineLatest(State.ParentPlayer.WhenAnyValue(vm => vm.IsFullScreen))
                            .Select(s => s.First - (s.Second ? 0 : playerContainerLeft.GetHeightWithSpaceOfVideoControls()) + (headerView.IsVisible ? 0 : 2)));

                    playerHostGrid.Children.Add(_overlayGrid);
                }
                else
                {
                    // Clearing the overlay frees the views so the containers can take them back.
                    _overlayGrid.Children.Clear();
                    playerHostGrid.Children.Remove(_overlayGrid);

                    playerContainerLeft.RestorePlayerContainer();
                    playerContainerRight.RestorePlayerContainer();
                }
            });
    }

    protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
    {
        base.OnDetachedFromLogicalTree(e);

        // Removes the tunnel handlers added in the constructor.
        increaseVideoZoomButton.RemoveHandler(PointerPressedEvent, IncreaseVideoZoomButton_PointerPressed);
        increaseVideoZoomButton.RemoveHandler(PointerReleasedEvent, IncreaseVideoZoomButton_PointerReleased);
        
        decreaseVideoZoomButton.RemoveHandler(PointerPressedEvent, DecreaseVideoZoomButton_PointerPressed);
        decreaseVideoZoomButton.RemoveHandler(PointerReleasedEvent, DecreaseVideoZoomButton_PointerReleased);

        _subscriptions?.Dispose();
        _subscriptions = null;
    }

    /// <summary>
    /// Repeat timers for the two zoom buttons while they are held.
    /// </summary>
    private IDisposable? _subscriptionIncreaseVideoZoom;
    private IDisposable? _subscriptionDecreaseVideoZoom;

    /// <summary>
    /// Repeat interval in milliseconds.
    /// </summary>
    private const double OnHoldPressTimeTempo = 150;
    
    public SideBySidePlayerControl()
    {
        InitializeComponent();

        // Tunnel routing runs these handlers on the way down to the button, before the button's
        // own press handling can mark the event handled.
        increaseVideoZoomButton.AddHandler(PointerPressedEvent, IncreaseVideoZoomButton_PointerPressed, RoutingStrategies.Tunnel);
        increaseVideoZoomButton.AddHandler(PointerReleasedEvent, IncreaseVideoZoomButton_PointerReleased, RoutingStrategies.Tunnel);
        
        decreaseVideoZoomButton.AddHandler(PointerPressedEvent, DecreaseVideoZoomButton_PointerPressed, RoutingStrategies.Tunnel);
        decreaseVideoZoomButton.AddHandler(PointerReleasedEvent, DecreaseVideoZoomButton_PointerReleased, RoutingStrategies.Tunnel);

        // The telemetry overlay is attached only when the root content is a Grid.
        if (this.Content is Grid rootGrid)
        {
            TelemetryDebugOverlayAttachment.AttachIfConfigured(rootGrid);
        }

        _subscriptions = new CompositeDisposable();

        // Presses on these panels are marked handled, so handlers further up the route that skip
        // handled events do not get them.
        _subscriptions.Add(
            Observable.FromEventPattern<PointerPressedEventArgs>(this.videoZoomStackPanel, "PointerPressed")
                .Subscribe(a => a.EventArgs.Handled = true));

        _subscriptions.Add(
            Observable.FromEventPattern<PointerPressedEventArgs>(this.adjustVideoSideStackPanel, "PointerPressed")
                .Subscribe(a => a.EventArgs.Handled = true));

        _subscriptions.Add(
            Observable.FromEventPattern<PointerPressedEventArgs>(this.adjustVideoOpacityStackPanel, "PointerPressed")
                .Subscribe(a => a.EventArgs.Handled = true));

        // A press is swallowed when its position, taken relative to adjustVideoStackPanel, falls
        // inside resetAllStackPanel's Bounds.
        this.PointerPressed += (s, e) =>
        {
            if (resetAllStackPanel.Bounds.Contains(e.GetPosition(adjustVideoStackPanel)))
            {
                e.Handled = true;
            }
        };
    }

    private void IncreaseVideoZoomButton_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        var button = (sender as Button)!;
        
        // The first repeat fires after 150 ms, not at press time; holding 470 ms gives ticks at
        // 150, 300 and 450, three extra executions on top of the button's own click.
        _subscriptionIncreaseVideoZoom = Observable.Interval(TimeSpan.FromMilliseconds(OnHoldPressTimeTempo), RxApp.MainThreadScheduler).Subscribe(_ => button.Command.Execute(null));
    }
    
    private void IncreaseVideoZoomButton_PointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        // Disposing the timer stops the repeats.
        _subscriptionIncreaseVideoZoom?.Dispose();
    }
    
    private void DecreaseVideoZoomButton_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        var button = (sender as Button)!;
        
        // Same repeat timing as the increase button, for the decrease command.
        _subscriptionDecreaseVideoZoom = Observable.Interval(TimeSpan.FromMilliseconds(OnHoldPressTimeTempo), RxApp.MainThreadScheduler).Subscribe(_ => button.Command.Execute(null));
    }
    
    private void DecreaseVideoZoomButton_PointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        // Stops the decrease repeats.
        _subscriptionDecreaseVideoZoom?.Dispose();
    }
}
