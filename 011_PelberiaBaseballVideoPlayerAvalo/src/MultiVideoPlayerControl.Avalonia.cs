/*
 * Shows several angle players in one grid and rearranges them whenever the parent player's screen
 * mode changes. Init wires mouse and keyboard events, the busy spinner, the full-screen controls
 * and the screen-mode dropdown, then calls InitInternal. InitInternal builds one container per
 * player state and subscribes to layout and full-screen changes. UpdateLayout empties the grid and
 * places containers by index through AddToGrid, which skips any slot with no container. Dispose
 * releases the two subscriptions held in fields and every container.
 */
namespace Pelberia.Baseball.VideoPlayer.Avalonia;

using System;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;

using global::Avalonia;
using global::Avalonia.Controls;
using global::Avalonia.Data;
using global::Avalonia.Data.Converters;

using ReactiveUI;

using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Controls;

#pragma warning disable CA1506 // avoid excessive class coupling

public partial class MultiVideoPlayerControl : UserControl
{
    internal global::Avalonia.Controls.Grid playerHostGrid;
    internal global::Pelberia.Baseball.VideoPlayer.Avalonia.StopwatchControl stopwatchControl;
    internal global::Pelberia.Controls.WatermarkDropDown screenMode;
    internal global::Pelberia.Baseball.VideoPlayer.Avalonia.FullScreenVideoControls fullScreenControlMajor;
    internal global::Avalonia.Controls.Panel busyPanel;
    internal global::Pelberia.Controls.BusySpinner busySpinner;

    /// <summary>
    /// Loads the XAML first so that the named elements exist, then resolves them; if no name scope
    /// is found, every field is set to null.
    /// </summary>
    private void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
        playerHostGrid = nameScope?.Find<global::Avalonia.Controls.Grid>("playerHostGrid");
        stopwatchControl = nameScope?.Find<global::Pelberia.Baseball.VideoPlayer.Avalonia.StopwatchControl>("stopwatchControl");
        screenMode = nameScope?.Find<global::Pelberia.Controls.WatermarkDropDown>("screenMode");
        fullScreenControlMajor = nameScope?.Find<global::Pelberia.Baseball.VideoPlayer.Avalonia.FullScreenVideoControls>("fullScreenControlMajor");
        busyPanel = nameScope?.Find<global::Avalonia.Controls.Panel>("busyPanel");
        busySpinner = nameScope?.Find<global::Pelberia.Controls.BusySpinner>("busySpinner");
    }

    /// <summary>
    /// Evaluated once, when the type is first used; it decides whether full-screen changes release
    /// mouse capture.
    /// </summary>
    private static bool IsMac = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
    public static IValueConverter ScreenModeConverter { get; set; } = new FuncValueConverter<PlayersLayout, string>(
        v =>
        {
            // Maps a layout to a key string; any layout not listed gives null. Both four-player
            // layouts appear: OnePlusThree gives "Video4Up" and TwoByTwo gives "Video4UpEqual".
            return v switch
            {
                PlayersLayout.One => "Video1Up",
                PlayersLayout.Two => "Video2Up",
                PlayersLayout.OnePlusTwo => "Video3Up",
                PlayersLayout.OnePlusThree => "Video4Up",
                PlayersLayout.TwoByTwo => "Video4UpEqual",
                _ => null
            };
        });
        /// <summary>
        /// Created on the first Init and only repointed at the new player on later calls.
        /// </summary>
        private PlayerEvents _events;
        /// <summary>
        /// Index order matters, because UpdateLayout assigns grid slots by position in this array.
        /// </summary>
        private PlayerContainer[] _playerContainers;
        private IDisposable _layoutSubscription;
        private IDisposable _fullScreenSubscription;

        public static Func<Control> TelemetryDebugOverlayFactory { get; set; }

        private AnglePlayersState State { get; set; }

        public MultiVideoPlayerControl()
        {
            this.InitializeComponent();
            // Keeps the busy panel at one fifth of the control's height; a control 500 pixels tall
            // gives a 100-pixel panel.
            this.busyPanel.Bind(HeightProperty, this.GetObservable(BoundsProperty).Select(b => b.Height / 5));

            // The debug overlay is attached only when the root content is a Grid.
            if (this.Content is Grid c)
            {
                TelemetryDebugOverlayAttachment.AttachIfConfigured(c);
            }
        }

        internal void Init(AnglePlayersState state)
        {
            // The cast throws InvalidCastException if ParentPlayer is any other type.
            MultiAnglesVideoPlayerFacade player = (MultiAnglesVideoPlayerFacade)state.ParentPlayer;
            if (_events == null)
            {
                _events = new PlayerEvents(player, null, this, handleMouseEvents: true, handleKeyboard: true);
            }
            else
            {
                _events.UpdatePlayer(player);
            }

            this.InitInternal(state);
            // Where and Take(1) bind the dropdown only the first time IsFullScreen becomes true;
            // later toggles add no further bindings.
            state.ParentPlayer.WhenAnyValue(p => p.IsFullScreen).Where(v => v).Take(1).Subscribe(_ => this.InvokeAfterLayoutUpdated(() =>
            {
                // Can't bind on initial load, so wait till player is visible.
                this.screenMode.Bind(WatermarkDropDown.SelectedIndexProperty, new global::Avalonia.Data.Binding("ScreenModeSelectedIndex") { Mode = BindingMode.TwoWay });
            }));

            // bind busy spinner visibility to the player's busy indicator
            this.busySpinner.Bind(IsVisibleProperty, state.ParentPlayer.WhenAnyValue(vm => vm.IsBusyIndicatorVisible));
            // The controls bind the player through an FSVideoViewModel, as an angle's own controls do (no angle sync state here).
            this.fullScreenControlMajor.DataContext = new FSVideoViewModel { VideoPlayer = player };
            this.fullScreenControlMajor.HideSyncControls();
            // Each localization change refreshes the stopwatch from the parent player's current
            // State.
            state.LocalizeChanged.Subscribe(_ => this.stopwatchControl.UpdateLocalize(state.ParentPlayer.State));
        }

        /// <summary>
        /// InitInternal calls this before rebuilding, so it also serves to clear the previous set
        /// of containers. It does not touch _events or the subscriptions made in Init.
        /// </summary>
        public void Dispose()
        {
            _layoutSubscription?.Dispose();
            _fullScreenSubscription?.Dispose();
            if (_playerContainers != null)
            {
                foreach (PlayerContainer playerContainer in _playerContainers)
                {
                    playerContainer.Dispose();
                }

                _playerContainers = null;
            }
        }

        internal void InitInternal(AnglePlayersState state)
        {
            this.State = state;
            // Releases the old containers and subscriptions before the new ones are assigned, so a
            // second Init does not leave the earlier ones still reacting to the player.
            this.Dispose();
            _playerContainers = this.State.PlayerStates.Select(s =>
            {
                PlayerContainer container = new();
                container.Init(s);

                return container;
            }).ToArray();

            // WhenAnyValue emits the current value on subscribe, so the grid is laid out at once,
            // not only on the next change.
            _layoutSubscription = state.ParentPlayer.WhenAnyValue(p => p.VideoScreenMode).Subscribe(x => this.UpdateLayout(x));

            // The filter ignores the value and tests only the platform. On macOS every change of
            // IsFullScreen, entering or leaving, releases mouse capture on the main window;
            // elsewhere nothing happens.
            _fullScreenSubscription = state.ParentPlayer.WhenAnyValue(p => p.IsFullScreen).Where(w => IsMac)
                .Subscribe(_ => MacWindowHelper.ReleaseMouseCapture(global::Avalonia.Application.Current.MainWindow()));
        }

        private void UpdateLayout(PlayersLayout layout)
        {
            // Children are removed before the grid is rebuilt, because the same container objects
            // are added again and a control can have only one parent.
            this.playerHostGrid.Children.Clear();
            this.playerHostGrid.RowDefinitions.Clear();
            this.playerHostGrid.ColumnDefinitions.Clear();

            // A layout with no case leaves the grid empty.
            switch (layout)
            {
                case PlayersLayout.One:
                    this.playerHostGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                    this.playerHostGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    this.AddToGrid(0, 0, 0, 1, 1);
                    break;
                case PlayersLayout.Two:
                    this.playerHostGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                    this.playerHostGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    this.playerHostGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    this.AddToGrid(0, 0, 0, 1, 1);
                    this.AddToGrid(1, 0, 1, 1, 1);
                    break;
                // Containers fill the cells row by row: 0 and 1 on top, 2 and 3 below.
                case PlayersLayout.TwoByTwo:
                    this.playerHostGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    this.playerHostGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                    this.playerHostGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    this.playerHostGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    this.AddToGrid(0, 0, 0, 1, 1);
                    this.AddToGrid(1, 0, 1, 1, 1);

                    this.AddToGrid(2, 1, 0, 1, 1);
                    this.AddToGrid(3, 1, 1, 1, 1);

                    break;
                case PlayersLayout.OnePlusTwo:
                    this.playerHostGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    this.playerHostGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                    this.playerHostGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    this.playerHostGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    // Container 0 spans both rows of the left column, and containers 1 and 2 are
                    // stacked in the right column.
                    this.AddToGrid(0, 0, 0, 2, 1);
                    this.AddToGrid(1, 0, 1, 1, 1);

                    this.AddToGrid(2, 1, 1, 1, 1);
                    break;
                case PlayersLayout.OnePlusThree:
                    this.playerHostGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    this.playerHostGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    this.playerHostGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                    // Columns are sized 2:1, so in a grid 900 pixels wide the main player gets 600
                    // pixels and the three stacked players share the other 300, each one third of
                    // the height.
                    this.playerHostGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
                    this.playerHostGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    this.AddToGrid(0, 0, 0, 3, 1);
                    this.AddToGrid(1, 0, 1, 1, 1);
                    this.AddToGrid(2, 1, 1, 1, 1);
                    this.AddToGrid(3, 2, 1, 1, 1);
                    break;
            }

            return;
        }

        private void AddToGrid(int containerIndex, int row, int column, int rowSpan, int columnSpan)
        {
            // Slots beyond the array are skipped. Two player states under TwoByTwo fill only the
            // top row, leaving indices 2 and 3 unused; a null entry is skipped as well.
            if (this._playerContainers?.Length > containerIndex && this._playerContainers[containerIndex] is PlayerContainer container)
            {
                Grid.SetRow(container, row);
                Grid.SetColumn(container, column);
                Grid.SetRowSpan(container, rowSpan);
                Grid.SetColumnSpan(container, columnSpan);

                this.playerHostGrid.Children.Add(container);
            }
        }
}

#pragma warning restore CA1506 // avoid excessive class coupling
