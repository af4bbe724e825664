/*
 * Hosts a shot chart view and a timeline view for a sequencer view model, and rebuilds the
 * timeline whenever a different view model arrives as the DataContext. The constructor finds the
 * XAML controls, subscribes to DataContextChanged and registers a tunnelling wheel handler for
 * Ctrl+wheel zoom. Subscriptions and the timeline presenter are collected in one composite
 * disposable, which Dispose releases together with the current Timeline and the shot chart view.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using ReactiveUI;
using Pelberia.Client.Controls.ShotChart;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.View.Utilities;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Themes.Avalonia.Controls;
using ScrollEventArgs = Avalonia.Controls.Primitives.ScrollEventArgs;

namespace Pelberia.Editor.View.Panels
{
    public partial class SequencerPanel : UserControl, IDisposable
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        private EditViewSearchBar EditViewSearchBar => this.FindControl<EditViewSearchBar>("EditViewSearchBar");

        private SequencerContentViewViewModel _vm;
        private Timeline _timelineView;
        private readonly Slider _zoomSlider;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly ShotChartView _shotChartView;

        public SequencerPanel() : this(DependencyResolver.Get<IDependencyInjectionContainer>())
        {
        }

        public SequencerPanel(IDependencyInjectionContainer diContainer)
        {
            // Marks this panel as preferring its own Ctrl+wheel zoom, which the tunnelling handler
            // added at the end of the constructor performs.
            CtrlWheelZoomRouting.SetPreferLocalCtrlWheelZoom(this, true);
            InitializeComponent();

            // In design mode only the XAML is loaded, so the chart, slider and timeline fields
            // stay null.
            if (Design.IsDesignMode)
                return;

            _shotChartView = new ShotChartView
            {
                ShowLegend = true,
                ShowDeleteIcon = false,
                ShowZonesIcon = false,
                ShowRotateIcon = false,
                ShowCourtTypeLabel = false
            };
            this.FindControl<ShotChartPresenter>("ShotChartPresenter").SetView(_shotChartView);

            var timelinePresenter = this.Find<TimelinePresenter>("TimelinePresenter");
            var timelineFrame = this.Find<Grid>("TimelineFrame");
            _zoomSlider = this.FindControl<Slider>("ZoomSlider");

            Observable.FromEventPattern(
                    h => DataContextChanged += h,
                    h => DataContextChanged -= h)
                .Subscribe(_ =>
                {
                    // Other DataContext types and a repeat of the current view model are ignored,
                    // leaving the existing wiring in place.
                    if (DataContext is not SequencerContentViewViewModel vm || _vm == vm)
                        return;

                    _vm = vm;
                    EditViewSearchBar.Connect(vm.TimelinePanel, vm.TimelinePanel.SearchPanelFilterColumnProvider);

                    // Each new view model gets a fresh Timeline bound to the presenter; the
                    // previous one is disposed once it has been replaced.
                    var previousTimelineView = _timelineView;
                    _timelineView = new Timeline(vm.TimelinePanel.Timeline, timelinePresenter);
                    timelinePresenter.SetView(_timelineView);
                    timelinePresenter.ContextMenuProvider = diContainer.CreateInstance<TimelineContextMenuProvider>(_timelineView, timelineFrame, vm.TimelinePanel);
                    // The old timeline is disposed only after the presenter points at the new one,
                    // so the presenter never holds a disposed view.
                    previousTimelineView?.Dispose();

                    var shotChart = vm.TimelinePanel.ShotChart;
                    _shotChartView.ViewModel = shotChart;
                })
                .DisposeWith(_disposables);

            // The presenter is disposed together with the subscriptions when the panel is
            // disposed.
            _disposables.Add(timelinePresenter);

            // Tunnel routing lets this panel see the wheel event before the child controls under
            // the pointer.
            AddHandler(PointerWheelChangedEvent, HandlePointerWheelChanged, RoutingStrategies.Tunnel);
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // WhenAnyValue also emits the current visibility at once, so a layout pass can run as
            // soon as a timeline exists.
            this.FindControl<ScrollBar>("HorizontalScrollBar")
                .WhenAnyValue(sb => sb.IsVisible)
                .Subscribe(HorizontalScrollBar_IsVisibleChanged)
                .DisposeWith(_disposables);
        }

        private void HorizontalScrollBar_IsVisibleChanged(bool isVisible)
        {
            // Reading the field once means the same instance is checked for null and laid out with
            // its own frame.
            var timelineView = _timelineView;
            timelineView?.Layout(timelineView.LayoutFrame);
        }

        private void HorizontalScrollBar_OnScroll(object sender, ScrollEventArgs e)
        {
            // A manual scroll switches off playhead following.
            _vm.TimelinePanel.IsFollowPlayheadActive = false;
        }

        public void Dispose()
        {
            EditViewSearchBar.Disconnect();
            _disposables.Dispose();
            _timelineView?.Dispose();
            _timelineView = null;
            _shotChartView.Dispose();
        }

        private void HandlePointerWheelChanged(object sender, PointerWheelEventArgs e)
        {
            // Without a view model or timing the chain yields null, and a null callback is passed
            // on.
            var timing = _vm?.TimelinePanel?.Timeline?.Timing;

            // The slider's tick frequency and small change are passed as step sizes, or 0 when
            // there is no slider.
            if (TimelineZoomWheelHelper.TryHandleCtrlWheelZoom(
                    e.KeyModifiers,
                    e.Delta.Y,
                    _zoomSlider?.TickFrequency ?? 0d,
                    _zoomSlider?.SmallChange ?? 0d,
                    timing != null ? new Action<double>(timing.AdjustScaleByLogStep) : null))
            {
                // Marking the event handled stops children from also scrolling on the same wheel
                // turn.
                e.Handled = true;
            }
        }
    }
}
