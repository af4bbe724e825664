/*
 * Hosts the timeline control for a TimelineContentViewViewModel. Each time the DataContext changes
 * to a different view model, the panel reconnects the search bar, disposes the previous Timeline
 * and builds a new one on the presenter, with a context menu provider from the container.
 * Ctrl+wheel input is caught on the tunnel route and turned into log-step scale changes of the
 * timeline's timing. A manual horizontal scroll turns off playhead following. Dispose releases the
 * search bar, then the shared disposables, then the current Timeline.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using ReactiveUI;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.View.Utilities;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Themes.Avalonia.Controls;
using ScrollEventArgs = Avalonia.Controls.Primitives.ScrollEventArgs;

namespace Pelberia.Editor.View.Panels
{
    /// <summary>
    /// The edit pane's timeline view: the timeline control over the panel's timeline view model,
    /// with its context menus (rows, clips, blank area, segments, bookmarks), zoom and scroll bars.
    /// </summary>
    public partial class TimelinePanel : UserControl, IDisposable
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        private EditViewSearchBar EditViewSearchBar => this.FindControl<EditViewSearchBar>("EditViewSearchBar");

        private TimelineContentViewViewModel _vm;
        private Timeline _timelineView;
        private readonly Slider _zoomSlider;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// The parameterless constructor resolves the container statically, so XAML can create the
        /// panel without arguments.
        /// </summary>
        public TimelinePanel() : this(DependencyResolver.Get<IDependencyInjectionContainer>())
        {
        }

        public TimelinePanel(IDependencyInjectionContainer diContainer)
        {
            CtrlWheelZoomRouting.SetPreferLocalCtrlWheelZoom(this, true);
            InitializeComponent();

            // In design mode no controls are looked up and no subscriptions or wheel handler are
            // set up, so _zoomSlider stays null.
            if (Design.IsDesignMode)
                return;

            var timelinePresenter = this.Find<TimelinePresenter>("TimelinePresenter");
            var timelineFrame = this.Find<Grid>("TimelineFrame");
            _zoomSlider = this.FindControl<Slider>("ZoomSlider");

            Observable.FromEventPattern(
                    h => DataContextChanged += h,
                    h => DataContextChanged -= h)
                .Subscribe(_ =>
                {
                    // A context of another type, or the same view model raised again, leaves the
                    // existing timeline in place instead of rebuilding it.
                    if (DataContext is not TimelineContentViewViewModel vm || _vm == vm)
                        return;

                    _vm = vm;
                    EditViewSearchBar.Connect(vm.TimelinePanel, vm.TimelinePanel.SearchPanelFilterColumnProvider);

                    // The previous Timeline is disposed before the new one is set on the
                    // presenter, so only one view is attached at a time.
                    _timelineView?.Dispose();
                    _timelineView = new Timeline(vm.TimelinePanel.Timeline, timelinePresenter);
                    timelinePresenter.SetView(_timelineView);
                    timelinePresenter.ContextMenuProvider = diContainer.CreateInstance<TimelineContextMenuProvider>(_timelineView, timelineFrame, vm.TimelinePanel);
                })
                .DisposeWith(_disposables);

            _disposables.Add(timelinePresenter);

            // On the tunnel route the panel sees the wheel event before its descendants, so a
            // handled Ctrl+wheel stops there.
            AddHandler(PointerWheelChangedEvent, HandlePointerWheelChanged, RoutingStrategies.Tunnel);
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Showing or hiding the horizontal scroll bar changes the space the timeline gets, so
            // it is laid out again in its current frame.
            this.FindControl<ScrollBar>("HorizontalScrollBar")
                .WhenAnyValue(sb => sb.IsVisible)
                .Subscribe(_ => _timelineView?.Layout(_timelineView.LayoutFrame))
                .DisposeWith(_disposables);
        }

        private void HorizontalScrollBar_OnScroll(object sender, ScrollEventArgs e)
        {
            // A manual scroll stops following the playhead, which would override it.
            _vm.TimelinePanel.IsFollowPlayheadActive = false;
        }

        public void Dispose()
        {
            EditViewSearchBar.Disconnect();
            _disposables.Dispose();
            _timelineView?.Dispose();
            // Clearing the field lets a second Dispose skip the timeline.
            _timelineView = null;
        }

        private void HandlePointerWheelChanged(object sender, PointerWheelEventArgs e)
        {
            var timing = _vm?.TimelinePanel?.Timeline?.Timing;

            // With no slider the steps are 0, and with no timing the scale action is null; the
            // event is marked handled only when the helper reports it handled the wheel.
            if (TimelineZoomWheelHelper.TryHandleCtrlWheelZoom(
                    e.KeyModifiers,
                    e.Delta.Y,
                    _zoomSlider?.TickFrequency ?? 0d,
                    _zoomSlider?.SmallChange ?? 0d,
                    timing != null ? new Action<double>(timing.AdjustScaleByLogStep) : null))
            {
                e.Handled = true;
            }
        }
    }
}
