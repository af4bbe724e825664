/*
 * Drives a playback-speed button whose flyout holds a slider, a fill bar and step buttons, all
 * reading and writing the rate on the ControlPanelViewModel found in DataContext. Attaching to the
 * visual tree finds the named controls and hooks the flyout's Opened and Closed events. While the
 * flyout is open, a subscription to CurrentPlaybackRate pushes the rate into the slider and fill
 * grid. Slider moves are mapped back through the converter and sent to SetPlaybackRateCommand.
 * Closing the flyout or detaching the control ends both directions, and a flag keeps the pushed
 * value from being echoed back.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using ReactiveUI;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.Media;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace Pelberia.Editor.View.Media
{
    public class PlaybackSpeedFlyoutButton: UserControl
    {
        /// <summary>
        /// One converter instance maps in both directions: rate to slider position when syncing,
        /// and slider position to rate on user moves.
        /// </summary>
        private readonly PlaybackRateFlyoutSliderConverter _sliderConverter = new PlaybackRateFlyoutSliderConverter();

        private Slider? _flyoutRateSlider;
        private Grid? _rateFillGrid;
        private FlyoutBase? _flyout;
        private IDisposable? _playbackRateSubscription;
        /// <summary>
        /// True only while SyncSliderFromViewModel writes the slider, so OnFlyoutSliderValueChanged
        /// ignores that programmatic write.
        /// </summary>
        private bool _isSyncingSliderFromViewModel;

        internal UserControl FlyoutRoot;
        internal Button TriggerButton;
        internal Grid RateFillGrid;
        internal Slider FlyoutRateSlider;

        public PlaybackSpeedFlyoutButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when DataContext is not a ControlPanelViewModel, and the rate methods then return
        /// without doing anything.
        /// </summary>
        private ControlPanelViewModel? ViewModel => DataContext as ControlPanelViewModel;

        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);

            // Any of these lookups may return null, and each later use checks for it.
            _flyoutRateSlider = this.FindControl<Slider>("FlyoutRateSlider");
            _rateFillGrid = this.FindControl<Grid>("RateFillGrid");
            // Without a Flyout on TriggerButton no handlers are attached, so no session ever
            // starts.
            _flyout = this.FindControl<Button>("TriggerButton")?.Flyout;

            if (_flyout is not null)
            {
                _flyout.Opened += OnFlyoutOpened;
                _flyout.Closed += OnFlyoutClosed;
            }
        }

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            if (_flyout is not null)
            {
                _flyout.Opened -= OnFlyoutOpened;
                _flyout.Closed -= OnFlyoutClosed;
            }

            // Ends any open session so the subscription and slider handler do not outlive the
            // control.
            StopFlyoutSession();
            base.OnDetachedFromVisualTree(e);
        }

        private void OnFlyoutOpened(object? sender, EventArgs e)
        {
            SyncSliderFromViewModel();

            if (_flyoutRateSlider is not null)
            {
                _flyoutRateSlider.PropertyChanged += OnFlyoutSliderValueChanged;
            }

            if (ViewModel is not null)
            {
                _playbackRateSubscription = ViewModel
                    .WhenAnyValue(vm => vm.CurrentPlaybackRate)
                    .Subscribe(_ => SyncSliderFromViewModel());
            }
        }

        private void OnFlyoutClosed(object? sender, EventArgs e) => StopFlyoutSession();

        private void StopFlyoutSession()
        {
            if (_flyoutRateSlider is not null)
            {
                _flyoutRateSlider.PropertyChanged -= OnFlyoutSliderValueChanged;
            }

            // Nulling after dispose makes a repeated stop, from both Closed and detach, a no-op.
            _playbackRateSubscription?.Dispose();
            _playbackRateSubscription = null;
        }

        private void SyncSliderFromViewModel()
        {
            if (ViewModel is null)
            {
                return;
            }

            // The fill grid is updated even when the slider was not found.
            UpdateRateFill(ViewModel.CurrentPlaybackRate);

            if (_flyoutRateSlider is null)
            {
                return;
            }

            // The finally block clears the flag even if conversion throws, so later user drags are
            // not silently ignored.
            _isSyncingSliderFromViewModel = true;
            
            try
            {
                _flyoutRateSlider.Value = (double)(_sliderConverter.Convert(
                    ViewModel.CurrentPlaybackRate,
                    typeof(double),
                    null,
                    CultureInfo.InvariantCulture)!);
            }
            finally
            {
                _isSyncingSliderFromViewModel = false;
            }
        }

        private void UpdateRateFill(double rate)
        {
            if (_rateFillGrid is null)
            {
                return;
            }

            // Positions are treated as fractions of the track, since the last column takes 1 minus
            // the right edge. For example, position 0.3 and neutral 0.5 give widths 0.3, 0.2 and
            // 0.5, so the middle column fills from the rate to neutral.
            var position = PlaybackRateFlyoutSliderConverter.PositionOf(rate);
            var neutral = PlaybackRateFlyoutSliderConverter.NeutralSliderPosition;
            var left = Math.Min(position, neutral);
            var right = Math.Max(position, neutral);

            _rateFillGrid.ColumnDefinitions[0].Width = new GridLength(left, GridUnitType.Star);
            _rateFillGrid.ColumnDefinitions[1].Width = new GridLength(right - left, GridUnitType.Star);
            _rateFillGrid.ColumnDefinitions[2].Width = new GridLength(1 - right, GridUnitType.Star);
        }

        private void OnFlyoutSliderValueChanged(object? sender, global::Avalonia.AvaloniaPropertyChangedEventArgs e)
        {
            // Filters out the sync's own writes, changes to other slider properties, and the
            // no-view-model case.
            if (_isSyncingSliderFromViewModel || e.Property != Slider.ValueProperty || ViewModel is null)
            {
                return;
            }

            var mappedRate = (double)_sliderConverter.ConvertBack(
                e.NewValue,
                typeof(double),
                null,
                CultureInfo.InvariantCulture)!;

            // Executes only when the mapped rate differs from the current one by NearEquals, so a
            // slider value that maps back to the current rate sends no command.
            if (!mappedRate.NearEquals(ViewModel.CurrentPlaybackRate))
            {
                ViewModel.SetPlaybackRateCommand.Execute(mappedRate);
            }
        }

        private void SetRateRelative(double delta)
        {
            if (ViewModel is null)
            {
                return;
            }

            // The snap receives the raw target and the current rate. For example, a current rate
            // of 1.0 with delta 0.25 gives a target of 1.25 before snapping.
            var next = PlaybackRateFlyoutSliderConverter.SnapToStep(
                ViewModel.CurrentPlaybackRate + delta,
                ViewModel.CurrentPlaybackRate);

            ViewModel.SetPlaybackRateCommand.Execute(next);
        }

        private void StepDown_Click(object? sender, RoutedEventArgs e) => SetRateRelative(-0.25);

        private void StepUp_Click(object? sender, RoutedEventArgs e) => SetRateRelative(0.25);

        /// <summary>
        /// The constructor calls this with loading enabled; passing false skips the XAML load and
        /// only resolves the named fields from the existing name scope.
        /// </summary>
        [MemberNotNull(nameof(FlyoutRoot))]
        [MemberNotNull(nameof(TriggerButton))]
        [MemberNotNull(nameof(RateFillGrid))]
        [MemberNotNull(nameof(FlyoutRateSlider))]
        [ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }

            var nameScope = this.FindNameScope();
            FlyoutRoot = nameScope?.Find<UserControl>("FlyoutRoot")!;
            TriggerButton = nameScope?.Find<Button>("TriggerButton")!;
            RateFillGrid = nameScope?.Find<Grid>("RateFillGrid")!;
            FlyoutRateSlider = nameScope?.Find<Slider>("FlyoutRateSlider")!;
        }
    }
}
