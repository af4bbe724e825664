/*
 * A Skia canvas view that binds to a CanvasViewModel and mirrors its grid, link, background and
 * redraw-related properties through reactive subscriptions. It forwards mouse input and hit tests
 * to the view model. Assigning ViewModel tears down the previous subscriptions and native overlay
 * registration, and disposes the old view model when DisposeViewModel is true. It then wires up
 * the new view model and re-registers storyboards that are still running. Shape list changes
 * register or unregister native controls with the interop layer and end the storyboards of removed
 * animated shapes. Rendering applies the scroll offset and any custom scale, draws shapes in draw
 * order and the active operation, then syncs the native overlay.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Skia.Animations;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Interop;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Views;

public class InteractiveCanvasView(
    INativeHost platformService) : SkiaAnimatedCanvasView<CanvasViewModel>, IViewFor<CanvasViewModel>
{
    /// <summary>
    /// Holds every subscription made in Initialize; it is disposed and recreated on each view model
    /// change so events from the old view model stop reaching this view.
    /// </summary>
    private System.Reactive.Disposables.CompositeDisposable _observers;
    private readonly INativeHost _platformService = platformService;
    private CanvasViewModel _viewModel;
    /// <summary>
    /// Obtained once from the host; it is null when the host is null, and every use goes through ?.
    /// so native control registration is then skipped.
    /// </summary>
    private readonly INativeInteropLayer _nativeInteropLayer = platformService?.GetNativeInteropLayer();
    /// <summary>
    /// Remembers which overlay was registered, so that exact instance can be unregistered even
    /// after the view model's overlay provider changes.
    /// </summary>
    private INativeControlProvider _registeredCanvasOverlay;

    /// <summary>
    /// When true, the view disposes the view model it replaces and the one it holds when the view
    /// itself is disposed; set it to false when the view model is owned elsewhere.
    /// </summary>
    public bool DisposeViewModel { get; set; } = true;

    private SKColor _backgroundColor = SKColors.White;

    public override SKColor BackgroundColor
    {
        get => _backgroundColor;
        set
        {
            if (_backgroundColor != value)
            {
                _backgroundColor = value;
                // The cached background entry must be dropped, or the next frame would reuse the
                // old color.
                RenderCache.InvalidateItem(nameof(BackgroundColor));
                InvalidateVisual();
            }
        }
    }

    public override INativeHost PlatformService => _platformService;
    /// <summary>
    /// Reports false while no view model is set.
    /// </summary>
    public override bool SupportsRightClick => ViewModel?.SupportsRightClick ?? false;

    public override CanvasViewModel ViewModel
    {
        get => _viewModel;
        set
        {
            // Reassigning the same instance is a no-op; without this check the view would dispose
            // its own current view model and then initialize against it.
            if (ReferenceEquals(_viewModel, value)) return;

            // Teardown happens before the old view model is disposed, so no subscription or
            // overlay registration outlives it.
            UnregisterCanvasNativeOverlay();

            _observers?.Dispose();

            if (DisposeViewModel)
                _viewModel?.Dispose();

            _viewModel = value;

            if (_viewModel != null)
            {
                // The view model is attached to this canvas before Initialize subscribes, because
                // WhenAnyValue emits current values immediately on subscribe.
                _viewModel.InitializeCanvas(this);
                Initialize();
                RegisterCanvasNativeOverlay();

                // Storyboards already running on the new view model's shapes would otherwise not
                // be driven by this view.
                ReRegisterExistingStoryboardEvents();
            }
        }
    }

    private void Initialize()
    {
        _observers = [];

        // The grid shows only when both flags are true; for example, IsGridVisible true with
        // IsEditing false leaves it hidden.
        _viewModel.WhenAnyValue(vm => vm.IsGridVisible, vm => vm.IsEditing)
            .Subscribe(_ => IsGridVisible = _.Item1 && _.Item2).DisposeWith(_observers);

        _viewModel.WhenAnyValue(x => x.ShouldShowLinks).Subscribe(UpdateLinksVisibility).DisposeWith(_observers);
        _viewModel.WhenAnyValue(vm => vm.MajorGridSize).Subscribe(majorGridSize => MajorGridSize = majorGridSize)
            .DisposeWith(_observers);
        _viewModel.WhenAnyValue(vm => vm.MinorGridSize).Subscribe(minorGridSize => MinorGridSize = minorGridSize)
            .DisposeWith(_observers);
        _viewModel.WhenAnyValue(vm => vm.MajorGridAlpha).Subscribe(majorGridAlpha => MajorGridAlpha = majorGridAlpha)
            .DisposeWith(_observers);
        _viewModel.WhenAnyValue(vm => vm.MinorGridAlpha).Subscribe(minorGridAlpha => MinorGridAlpha = minorGridAlpha)
            .DisposeWith(_observers);
        // A change to any of these four properties triggers a repaint.
        _viewModel
            .WhenAnyValue(vm => vm.ShapesInDrawOrder, vm => vm.Scale, vm => vm.IsEditing,
                vm => vm.IsClickingInteractionEnabled).Subscribe(_ => InvalidateVisual()).DisposeWith(_observers);

        // Configuration changes can move or resize shapes, so both layout and visual are
        // invalidated.
        Observable.FromEventPattern(handler => _viewModel.ShapeConfigurationChanged += handler,
            handler => _viewModel.ShapeConfigurationChanged -= handler).Subscribe(pattern =>
        {
            InvalidateLayout();
            InvalidateVisual();
        }).DisposeWith(_observers);
        Observable.FromEventPattern<IEnumerable<IAnimatableShape>>(
                handler => _viewModel.RefreshAnimationsRequest += handler,
                handler => _viewModel.RefreshAnimationsRequest -= handler)
            .Subscribe(args =>
            {
                foreach (var shape in args.EventArgs)
                    RegisterStoryboardEvent(shape.GetStoryboard());
            })
            .DisposeWith(_observers);


        this.OneWayBind(_viewModel, vm => vm.BackgroundColor, v => v.BackgroundColor).DisposeWith(_observers);
        _viewModel.Shapes.GetObservable().Subscribe(OnShapesChanged).DisposeWith(_observers);
    }

    /// <summary>
    /// Handles every change in a batch; only Add, AddRange, Remove, RemoveRange and Clear are
    /// supported.
    /// </summary>
    private void OnShapesChanged(
        IChangeSet<IShape> changeSet)
    {
        foreach (var change in changeSet)
        {
            // Both arrays start empty, so each case fills only one side and the loops below skip
            // the other.
            IShape[] shapesRemoved = [];
            IShape[] shapesAdded = [];
            switch (change.Reason)
            {
                case ListChangeReason.Add:
                    shapesAdded = [change.Item.Current];
                    break;
                case ListChangeReason.AddRange:
                    shapesAdded = change.Range.ToArray();
                    break;
                case ListChangeReason.Remove:
                    shapesRemoved = [change.Item.Current];
                    break;
                case ListChangeReason.RemoveRange:
                case ListChangeReason.Clear:
                    shapesRemoved = change.Range.ToArray();
                    break;
                default:
                    // Other reasons, such as Replace, Moved or Refresh, are rejected with an
                    // exception.
                    throw new ArgumentOutOfRangeException(nameof(changeSet), change.Reason,
                        "Unsupported change reason");
            }

            // Removed animatable shapes get their storyboard registered as an End event, so it
            // stops ticking once the shape leaves the list.
            shapesRemoved.OfType<IAnimatableShape>().ToList().ForEach(animShape =>
            {
                var storyboardEvent = animShape.GetStoryboard();
                if (storyboardEvent != null)
                {
                    storyboardEvent.Type = StoryboardEvent.EventType.End;
                    RegisterStoryboardEvent(storyboardEvent);
                }
            });

            // Shapes that provide native controls are registered on add and unregistered on
            // remove; nothing happens when there is no interop layer.
            shapesAdded.OfType<INativeControlProvider>().ToList()
                .ForEach(shape => _nativeInteropLayer?.RegisterControl(shape));
            shapesRemoved.OfType<INativeControlProvider>().ToList()
                .ForEach(shape => _nativeInteropLayer?.UnregisterControl(shape));
            // Invalidation runs once per change in the batch, not once per batch.
            InvalidateVisual();
            InvalidateLayout();
        }

        // ShouldShowLinks is first emitted during Initialize, and shapes delivered by the first
        // change batch are made to follow the current setting here.
        if (_firstTimeShapesChange)
        {
            UpdateLinksVisibility(_viewModel.ShouldShowLinks);
            _firstTimeShapesChange = false;
        }
    }


    private void UpdateLinksVisibility(bool shouldShow)
    {
        // Visibility is set on each ILinkShape in the current list, then a repaint is requested.
        Shapes.OfType<ILinkShape>().ForEach(s => s.IsVisible = shouldShow);
        InvalidateVisual();
    }

    private void ReRegisterExistingStoryboardEvents()
    {
        foreach (var animatableShape in _viewModel.Shapes.OfType<IAnimatableShape>())
        {
            // A storyboard is re-registered unless it reports all animations completed; when its
            // Storyboard is null, the comparison gives null != true, so it is registered too.
            var storyboardEvent = animatableShape.GetCurrentlyRunningStoryboard();
            if (storyboardEvent != null && storyboardEvent.Storyboard?.AllAnimationsCompleted() != true)
            {
                RegisterStoryboardEvent(storyboardEvent);
            }
        }
    }

    private bool _firstTimeShapesChange = true;

    /// <summary>
    /// Null while no view model is set.
    /// </summary>
    private IList<IShape> Shapes => _viewModel?.Shapes;


    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        canvas.Save();
        try
        {
            // Offsets are read only when the view model implements IScrollContext; otherwise they
            // are 0 and no clip or translate is applied.
            var scrollXValue = (ViewModel as IScrollContext)?.HorizontalOffset ?? 0;
            var scrollYValue = (ViewModel as IScrollContext)?.VerticalOffset ?? 0;
            if (scrollXValue != 0 || scrollYValue != 0)
            {
                // The clip is set in viewport coordinates before translating, so scrolled content
                // cannot draw outside the visible area.
                canvas.ClipRect(
                    new SKRect(0, 0,
                        info.Width, info.Height), operation: SKClipOperation.Intersect, antialias: false);
                canvas.Translate((float)(scrollXValue * -1), (float)(scrollYValue * -1));
            }

            // The base pass gets the larger of the layout size rounded up and the scrolled
            // viewport extent; for example, a layout width of 800, a scroll of 100 and a view
            // width of 500 give max(800, 600) = 800.
            var renderImageInfo =
                new SKImageInfo(
                    (int)Math.Max(Math.Ceiling(ViewModel?.LayoutSize.Width ?? 0), scrollXValue + info.Width),
                    (int)Math.Max(Math.Ceiling(_viewModel?.LayoutSize.Height ?? 0), scrollYValue + info.Height),
                    info.ColorType, info.AlphaType, info.ColorSpace);

            base.RenderSelf(canvas, renderImageInfo);
            // The scale is computed after the base pass, so it affects only the shapes, the active
            // operation and the overlay drawn below.
            ViewModel?.ScaleToSize(info.Size);
            // Custom scale is applied only when both axes are non-zero, which keeps the divisions
            // below finite; for example, a scale of 2 on a 1000x500 view gives shapes a 500x250
            // info.
            if (ViewModel?.HasCustomScale == true)
                if (!ViewModel.Scale.X.NearEqualTo(0, float.Epsilon))
                    if (!ViewModel.Scale.Y.NearEqualTo(0, float.Epsilon))
                    {
                        canvas.Scale(ViewModel.Scale);
                        info = new SKImageInfo(
                            Convert.ToInt32(info.Width / ViewModel.Scale.X),
                            Convert.ToInt32(info.Height / ViewModel.Scale.Y),
                            info.ColorType,
                            info.AlphaType, info.ColorSpace);
                    }

            // The base pass has already drawn, so a missing shape list skips only the shapes, the
            // operation and the overlay sync.
            if (Shapes == null) return;
            foreach (var shape in ViewModel.ShapesInDrawOrder)
                shape?.Draw(canvas, info, ViewModel.IsEditing);
            ViewModel.ActiveOperation?.Draw(canvas, info);
            var nativeOverlayProvider = ViewModel.NativeOverlayProvider;
            if (nativeOverlayProvider == null) return;

            // After canvas transforms and all shapes are drawn, sync the overlay surface to the canvas.
            nativeOverlayProvider.SyncToCanvas(canvas, info);
        }
        finally
        {
            // Restore pairs with Save, so the clip, translate and scale do not leak into later
            // drawing even if a shape throws.
            canvas.Restore();
        }
    }

    /// <summary>
    /// Lets callers re-register when the view model's overlay provider switches to a different
    /// overlay.
    /// </summary>
    public void RefreshNativeOverlayRegistration()
    {
        RegisterCanvasNativeOverlay();
    }

    private void RegisterCanvasNativeOverlay()
    {
        // Unregistering first keeps at most one overlay registered at a time.
        UnregisterCanvasNativeOverlay();

        var overlay = _viewModel?.NativeOverlayProvider?.NativeOverlay;
        if (overlay == null)
            return;

        // The overlay is stored even without an interop layer, so unregistering stays consistent.
        _registeredCanvasOverlay = overlay;
        _nativeInteropLayer?.RegisterControl(_registeredCanvasOverlay);
    }

    private void UnregisterCanvasNativeOverlay()
    {
        if (_registeredCanvasOverlay == null)
            return;

        _nativeInteropLayer?.UnregisterControl(_registeredCanvasOverlay);
        _registeredCanvasOverlay = null;
    }

    /// <summary>
    /// Mouse input is passed unchanged to the view model, which owns all interaction handling.
    /// </summary>
    public override void MouseDown(MouseEventData eventData)
    {
        _viewModel.HandleOnMouseDown(eventData);
    }

    public override void MouseUp(MouseEventData eventData)
    {
        _viewModel.HandleOnMouseUp(eventData);
    }

    public override void MouseLeave(MouseEventData eventData)
    {
        _viewModel.HandleOnMouseLeave(eventData);
    }

    public override void MouseMove(MouseEventData eventData)
    {
        _viewModel.HandleOnMouseMove(eventData);
    }

    public override void MouseDoubleClick(MouseEventData eventData)
    {
        _viewModel.HandleOnMouseDoubleClick(eventData);
    }

    public override void MouseScroll(int deltaX, int deltaY, MouseEventData eventData)
    {
        _viewModel.HandleOnMouseScroll(deltaX, deltaY, eventData);
    }

    object IViewFor.ViewModel
    {
        get => ViewModel;
        // A value that is not a CanvasViewModel throws InvalidCastException; null passes through
        // and clears the view.
        set => ViewModel = (CanvasViewModel)value;
    }


    /// <summary>
    /// True only when the shape the view model reports as hit at this location is the very same
    /// instance.
    /// </summary>
    public override bool IsHitTestOnShape(IShape shape, SKPoint location)
    {
        return ReferenceEquals(_viewModel.GetHitShape(location, out _), shape);
    }

    public override IShape GetHitShape(SKPoint location, out ShapePartHit hitPoint)
    {
        return _viewModel.GetHitShape(location, out hitPoint);
    }

    /// <summary>
    /// Disposal repeats the ViewModel setter's teardown: the overlay is unregistered, subscriptions
    /// are dropped and the view model is disposed when DisposeViewModel is set.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterCanvasNativeOverlay();
            _observers?.Dispose();
            if (DisposeViewModel)
                _viewModel?.Dispose();
        }

        base.Dispose(disposing);
    }
}
