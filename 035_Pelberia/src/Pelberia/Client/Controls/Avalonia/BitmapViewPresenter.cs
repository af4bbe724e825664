/*
 * Hosts a View inside an Avalonia control by turning pointer, wheel, key and focus events into
 * calls on the view, and by painting the view's layers onto a Skia canvas. Pointer positions are
 * divided by CanvasScale before the view sees them, and the canvas is scaled by the same factor
 * before the view renders, so the view works in unscaled units. Bounds and scale changes set a
 * flag, and the next measure pass uses it to lay out the view at the scaled size. SetView attaches
 * the view, BeginInit wires the one-shot tooltip timer, context menus come from
 * ContextMenuProvider as popups in its frame, and SharedSKPicture with SKPictureLease
 * reference-counts an SKPicture.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Primitives.PopupPositioning;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Controls.Avalonia.Extensions;
using Pelberia.Client.Controls.Avalonia.Interop;
using Pelberia.Client.Controls.Avalonia.Tools;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Layout;
using Avalonia.Platform.Storage;
using Pelberia.Client.Controls.Avalonia.ViewHosts;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Interop;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Themes.Avalonia;
using System.Timers;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Skia.Interfaces;
using Key = Pelberia.Client.Skia.Services.Key;
using MouseButton = Pelberia.Client.Skia.Interfaces.MouseButton;
using VerticalAlignment = Avalonia.Layout.VerticalAlignment;
using Avalonia.Skia;

namespace Pelberia.Client.Controls.Avalonia;

public class BitmapViewPresenter : SKElementCustom, INativeHost
{
    /// <summary>
    /// Default 1, bound two-way by default; zero is rejected because pointer positions and layout
    /// sizes are divided by this value. The static constructor turns every change into a relayout.
    /// </summary>
    public static readonly StyledProperty<float> CanvasScaleProperty =
        AvaloniaProperty.Register<BitmapViewPresenter, float>(nameof(CanvasScale), 1,
            defaultBindingMode: BindingMode.TwoWay,
            validate: scale => scale != 0,
            coerce: (ao, scale) => scale == 0 ? 1 : scale);

    /// <summary>
    /// Sampling period in milliseconds for Bounds changes; it is read once, when InitializeEvents
    /// builds the subscription.
    /// </summary>
    protected virtual int ResizeBufferTime => 50;

    /// <summary>
    /// Last size, in view units, passed to LayoutView; a layout with an unchanged size is skipped.
    /// </summary>
    private SKRect _size;

    /// <summary>
    /// Set by OnRenderSizeChanged; MeasureOverride lays out the view only while this is set and
    /// clears it when it does.
    /// </summary>
    private bool _resizeThrottle;

    private IDisposable _resizeSubscription;

    /// <summary>
    /// Last location sent to the view by a move, in view units; starting at (-1,-1) lets the first
    /// real move through the duplicate filter.
    /// </summary>
    protected SKPoint _lastMousePosition = new(-1, -1);

    /// <summary>
    /// Press position in view units, or null when no press is active; IsWithinClickRange compares
    /// against it, and release and exit clear it.
    /// </summary>
    protected SKPoint? _lastMouseDownPosition = null;
    /// <summary>
    /// Last move or enter data, replayed with the new modifiers when the modifier keys change.
    /// </summary>
    private MouseEventData _lastMouseEventData;
    private bool _isPointerOverPresenter;

    private readonly SkiaCursorCache _cursorsCache = new();

    protected View View { get; private set; }

    private Popup _contextMenu;
    private Window _parentWindow;
    public ISkiaContextMenuProvider ContextMenuProvider { get; set; }
    private NativeInteropLayer _nativeInteropLayer = null;
    private System.Timers.Timer _toolTipTimer = new();

    /// <summary>
    /// Keys are the objects that currently want a tooltip; values stay null because only presence
    /// matters, and weak keys do not keep those objects alive.
    /// </summary>
    private readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, object> _toolTips = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="BitmapViewPresenter"/> class.
    /// </summary>
    public BitmapViewPresenter()
    {
        // Needed for key events to reach the control; MouseDown also takes focus explicitly.
        Focusable = true;
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        InitializeEvents();
        // Looked up once; if no Window ancestor exists yet, detection of presses outside the
        // control stays off.
        _parentWindow = this.GetSelfAndVisualAncestors().OfType<Window>().FirstOrDefault();
        // To detect if user clicked outside of the cad control.
        _parentWindow?.AddHandler(PointerPressedEvent, Window_PointerPressed, RoutingStrategies.Direct | RoutingStrategies.Bubble, true);
    }

    /// <summary>
    /// This presenter renders the working set: the Background layer, the one views draw on by default,
    /// then the Foreground one of the markers over them (e.g. a timeline's bookmarks, segment pins and playhead).
    /// </summary>
    protected override IEnumerable<RenderLayerType> GetSupportedLayerTypes()
    {
        yield return RenderLayerType.Background;
        yield return RenderLayerType.Foreground;
    }

    /// <summary>
    /// A view can raise Invalidated from any thread, so the render request is posted to the UI
    /// thread when needed.
    /// </summary>
    public virtual void View_Invalidated(RenderLayerType layerType)
    {
        if (Dispatcher.UIThread.CheckAccess())
            RequestRender(layerType);
        else
            Dispatcher.UIThread.InvokeAsync(() => RequestRender(layerType));
    }

    private void InitializeEvents()
    {
        PointerPressed += SkiaControl_MouseDown;
        PointerReleased += SkiaControl_MouseUp;
        PointerMoved += SkiaControl_MouseMove;
        PointerEntered += SkiaControl_MouseEntered;
        PointerExited += SkiaControl_MouseExit;
        PointerWheelChanged += SkiaControl_MouseWheel;
        KeyDown += SkiaControl_KeyDown;
        KeyUp += SkiaControl_KeyUp;
        LostFocus += SkiaControl_LostFocus;

        // Duplicate bounds are dropped, and sampling every ResizeBufferTime ms gives at most one
        // relayout per period during a drag resize.
        _resizeSubscription = this.WhenAnyValue(p => p.Bounds)
            .DistinctUntilChanged()
            .Sample(TimeSpan.FromMilliseconds(ResizeBufferTime))
            .ObserveOnUI()
            .Subscribe(args => { OnRenderSizeChanged(); });
    }

    // Detects pointer presses occurring outside of the current active cad control. This is to cancel a potential drag operation.
    private void Window_PointerPressed(object sender, PointerPressedEventArgs e)
    {
        // The rect starts at the origin, so it is in this control's local coordinates, the same
        // space as e.GetPosition(this).
        if (!new Rect(Bounds.Size).Contains(e.GetPosition(this)))
            if (View is IOutOfBoundsMouseInteractive oobmi)
                oobmi.MouseDown(ToMouseEventData(e));
    }

    private void SkiaControl_LostFocus(object sender, RoutedEventArgs e)
    {
        if (View is IFocusAware focusAware)
            focusAware.LostFocus();
    }

    private void SkiaControl_KeyUp(object sender, KeyEventArgs e)
    {
        if (IsExitPopupKey(e) && TryCloseContextMenu())
            e.Handled = true;

        // Releasing a modifier changes state too, so key up refreshes the hover data as key down
        // does.
        RefreshMouseMoveOnAltStateChanged(e.GetModifiersBeforeKeyUp(), e.KeyModifiers);
    }

    private void SkiaControl_KeyDown(object sender, KeyEventArgs e)
    {
        // Only IKeyboardInteractive views receive keys, as a HotKey built from the converted
        // modifiers and key.
        if (View is IKeyboardInteractive view)
            view.KeyDown(new HotKey(e.KeyModifiers.ToModifiers(), e.Key.ToKey()));

        RefreshMouseMoveOnAltStateChanged(e.GetModifiersBeforeKeyDown(), e.KeyModifiers);
    }

    private void SkiaControl_MouseMove(object sender, PointerEventArgs e)
    {
        if (View is IMouseInteractive interactiveView)
        {
            _isPointerOverPresenter = true;
            var mouseData = ToMouseEventData(e);

            // Filter out moves within same location, don't want redundant events
            if (mouseData.Location == _lastMousePosition)
                return;

            _lastMousePosition = mouseData.Location;
            _lastMouseEventData = mouseData;
            interactiveView.MouseMove(mouseData);
        }
    }

    private void RefreshMouseMoveOnAltStateChanged(KeyModifiers oldModifiers, KeyModifiers newModifiers)
    {
        // Replays only when the modifiers actually changed (any modifier, not only Alt), the
        // pointer is over the control, the view takes mouse input and an earlier event exists.
        if (oldModifiers == newModifiers ||
            !_isPointerOverPresenter ||
            View is not IMouseInteractive interactiveView ||
            _lastMouseEventData is null)
            return;

        // Same location, button, click range and drag state as the last event, with a click count
        // of 0 and the new modifiers.
        var mouseEventData = new MouseEventData(_lastMouseEventData.Location, 0, _lastMouseEventData.Button,
            _lastMouseEventData.IsWithinClickRange, newModifiers.ToModifiers(), _lastMouseEventData.IsDragging);
        _lastMouseEventData = mouseEventData;
        interactiveView.MouseMove(mouseEventData);
    }

    protected Point ProjectMouseLocationScaled(Point location)
    {
        // Control to view units, for example a point at (100,40) with CanvasScale 2 becomes
        // (50,20).
        return new Point(location.X / CanvasScale, location.Y / CanvasScale);
    }

    protected Point UnProjectMouseLocationScaled(Point location)
    {
        // View to control units, the inverse of ProjectMouseLocationScaled; it places the context
        // menu at the click.
        return new Point(location.X * CanvasScale, location.Y * CanvasScale);
    }

    private void SkiaControl_MouseDown(object sender, PointerPressedEventArgs e)
    {
        Focus(NavigationMethod.Unspecified);
        // Recorded before the event data is built, so this press lies within its own click range.
        _lastMouseDownPosition = GetProjectedPosition(e);

        MouseEventData abstractMouseEventData = ToMouseEventData(e);
        // Any press closes an open menu before the view sees the press.
        TryCloseContextMenu();
        // Only left presses, or right presses when the view supports them, are captured and
        // forwarded; other buttons reach the view neither here nor as a capture.
        if (View is IMouseInteractive view &&
            (abstractMouseEventData.Button == MouseButton.Left || (view.SupportsRightClick && abstractMouseEventData.Button == MouseButton.Right)))
        {
            // capture the mouse move events
            e.Pointer.Capture(this);
            // Even counts (2, 4, …) replace MouseDown with MouseDoubleClick; a count of 3 is sent
            // as a plain MouseDown.
            if (e.ClickCount > 1 && e.ClickCount % 2 == 0)
            {
                view.MouseDoubleClick(abstractMouseEventData);
                return;
            }

            view.MouseDown(abstractMouseEventData);
        }
    }

    /// <summary>
    /// Returns true only if a menu was open, so the key handlers mark Escape as handled only when
    /// it closed something.
    /// </summary>
    private bool TryCloseContextMenu()
    {
        if (_contextMenu is null)
            return false;

        _contextMenu.Close();
        ContextMenuProvider.SkiaViewPresenterFrame.Children.Remove(_contextMenu);
        _contextMenu = null;
        return true;
    }

    /// <summary>
    /// Tells the provider, awaits its menu control, then anchors a popup at a 1x1 rect at the click
    /// point in control units, opening toward the bottom right.
    /// </summary>
    private async Task OpenContextMenu(MouseEventData mouseEventData, object itemHit)
    {
        ContextMenuProvider.OnContextMenuOpening(mouseEventData, itemHit);

        var menuControl = await ContextMenuProvider.GetMenuControl(mouseEventData, itemHit);

        _contextMenu = new Popup
        {
            IsOpen = true,
            Child = menuControl,
            PlacementMode = PlacementMode.AnchorAndGravity,
            PlacementRect = new Rect(UnProjectMouseLocationScaled(
                new Point(mouseEventData.Location.X, mouseEventData.Location.Y)), new Size(1, 1)),
            PlacementGravity = PopupGravity.BottomRight,
            IsLightDismissEnabled = true,
            OverlayDismissEventPassThrough = true,
            WindowManagerAddShadowHint = true
        };

        // Escape pressed while the menu control receives keys closes the menu as well.
        menuControl.KeyUp += (o, e) =>
        {
            if (IsExitPopupKey(e) && TryCloseContextMenu())
                e.Handled = true;
        };

        //Firstly add the popup to the grid so we can manage the lifetime of the ViewModel
        ContextMenuProvider.SkiaViewPresenterFrame.Children.Add(_contextMenu);
        // Runs for every kind of close, including light dismiss and CloseRequested, removing the
        // popup, disposing its view model and clearing the field.
        _contextMenu.Closed += (s, e) =>
        {
            // Manage lifetime of the ViewModel, remove the popup from the grid
            ContextMenuProvider.SkiaViewPresenterFrame.Children.Remove(_contextMenu);
            if (menuControl?.DataContext is IDisposable disposable)
                disposable.Dispose();
            _contextMenu = null;
        };

        if (menuControl?.DataContext is IContextMenuViewModelWithCloseRequest viewModel)
        {
            // Lets the view model close its own menu; the Closed handler above then does the
            // cleanup.
            viewModel.CloseRequested += () => { _contextMenu?.Close(); };
        }
    }

    private bool IsExitPopupKey(KeyEventArgs e)
    {
        // Only an unmodified Escape that nothing has handled, and only while a menu is open.
        return _contextMenu is not null && !e.Handled && e.KeyModifiers == KeyModifiers.None && e.Key == global::Avalonia.Input.Key.Escape;
    }

    private void SkiaControl_MouseUp(object sender, PointerReleasedEventArgs e)
    {
        if (View is IMouseInteractive view)
        {
            // Releases the capture taken in MouseDown.
            e.Pointer.Capture(null);

            var abstractMouseEventData = ToMouseEventData(e);
            view.MouseUp(abstractMouseEventData);
        }

        var mouseEventData = ToMouseEventData(e);
        // Some modifier states turn a left-button press into a right click, judged by the
        // IsAlternateRightClick extension.
        var isAlternateRightClick = e.KeyModifiers.ToModifiers().IsAlternateRightClick(e.InitialPressMouseButton == global::Avalonia.Input.MouseButton.Left);

        // Menus open only for a click, meaning a release within the press's click range while not
        // dragging. The right-click menu is tried first, and the left-click menu only if no
        // right-click menu opened.
        if (mouseEventData.IsWithinClickRange && !mouseEventData.IsDragging)
        {
            var menuOpened = false;
            if (mouseEventData.Button == MouseButton.Right || isAlternateRightClick)
            {
                if (ContextMenuProvider?.ShouldOpenMenuOnRightClick(mouseEventData, out var itemHit) == true)
                {
                    OpenContextMenu(mouseEventData, itemHit);
                    menuOpened = true;
                }
            }

            if (!menuOpened && mouseEventData.Button == MouseButton.Left)
            {
                if (ContextMenuProvider?.ShouldOpenMenuOnLeftClick(mouseEventData, out var itemHit) == true)
                {
                    OpenContextMenu(mouseEventData, itemHit);
                }
            }
        }

        // Clears the press so later moves are not treated as within click range.
        _lastMouseDownPosition = null;
    }

    private void SkiaControl_MouseEntered(object sender, PointerEventArgs e)
    {
        _isPointerOverPresenter = true;
        if (View is IMouseInteractive interactiveView)
        {
            var data = ToMouseEventData(e);
            _lastMouseEventData = data;
            interactiveView.MouseMove(data);
        }
    }

    private void SkiaControl_MouseExit(object sender, PointerEventArgs e)
    {
        // Tooltip bubbles up from child elements which triggers mouse exit on the main
        // canvas even if the mouse is still inside. If we are showing a tooltip we can
        // ignore the mouse leaving the control because MouseLeave is triggered later
        // whenever the tooltip is closed due to pointer exiting tooltip content.
        if ((sender as Control)?.GetValue(ToolTip.IsOpenProperty) == true)
            return;

        // Also ignore exits due to canvases capturing the mouse when focused
        if (e.Pointer.Captured is not null)
            return;

        _isPointerOverPresenter = false;
        if (View is IMouseInteractive interactiveView)
        {
            var mouseData = ToMouseEventData(e);
            interactiveView.MouseLeave(mouseData);
        }

        _lastMouseDownPosition = null;
    }

    private void SkiaControl_MouseWheel(object sender, PointerWheelEventArgs e)
    {
        if (View is IMouseInteractive interactiveView)
        {
            // Delta times 20, clamped to ±120 and truncated; for example 1 becomes 20, 10 becomes
            // 120 and -0.03 becomes 0.
            var deltaCappedX = (int)(e.Delta.X * 20).Clamp(-120, 120);
            var deltaCappedY = (int)(e.Delta.Y * 20).Clamp(-120, 120);
            // With Shift and no horizontal delta, vertical scrolling becomes horizontal; for
            // example Y 1 becomes X 20 and Y 0.
            if (e.KeyModifiers.HasFlag(KeyModifiers.Shift) && deltaCappedX == 0)
            {
                deltaCappedX = deltaCappedY;
                deltaCappedY = 0;
            }

            interactiveView.MouseScroll(deltaCappedX, deltaCappedY, ToMouseEventData(e));
        }

        // Scrolling closes any open menu, even when the view takes no mouse input.
        TryCloseContextMenu();
    }

    /// <summary>
    /// Press data carries the real click count and leaves the dragging flag to the constructor's
    /// default.
    /// </summary>
    public MouseEventData ToMouseEventData(PointerPressedEventArgs args)
    {
        var position = GetProjectedPosition(args);

        return new MouseEventData(position, args.ClickCount, args.GetSkiaMouseButton(), IsWithinClickRange(position), args.KeyModifiers.ToModifiers());
    }

    public MouseEventData ToMouseEventData(PointerEventArgs args)
    {
        var position = GetProjectedPosition(args);

        // Move, enter and exit data use a click count of 0 and count as dragging while the pointer
        // is captured.
        return new MouseEventData(position, 0, args.GetSkiaMouseButton(), IsWithinClickRange(position), args.KeyModifiers.ToModifiers(), args.Pointer.Captured is not null);
    }

    public MouseEventData ToMouseEventData(PointerReleasedEventArgs args)
    {
        var position = GetProjectedPosition(args);

        return new MouseEventData(position, 0, args.GetSkiaMouseButton(), IsWithinClickRange(position), args.KeyModifiers.ToModifiers(), args.Pointer.Captured is not null);
    }

    private SKPoint GetProjectedPosition(PointerEventArgs args)
    {
        return ProjectMouseLocationScaled(args.GetPosition(this)).ToSKPoint();
    }

    private bool IsWithinClickRange(SKPoint location)
    {
        // False when no press is recorded; otherwise the IsWithinClickRange extension checks the
        // distance to the press against 5 view units.
        return _lastMouseDownPosition.HasValue && location.IsWithinClickRange(_lastMouseDownPosition.Value, 5);
    }

    protected override void OnPaintCanvas(SKPaintCanvasEventArgs e)
    {
        OnPaintCanvas(e.Canvas, e.Info, e.LayerType);
    }

    private void OnRenderSizeChanged()
    {
        // Only flags and invalidates; MeasureOverride does the layout on the next measure pass.
        _resizeThrottle = true;
        InvalidateMeasure();
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        // Lays out only IMeasurable views, and only once per flag. For example, 800x600 available
        // at scale 2 lays out the view at 400x300. The view's DesiredSize is returned truncated to
        // whole units.
        if (View is IMeasurable desiredSizePart && _resizeThrottle)
        {
            _resizeThrottle = false;
            LayoutView((float)availableSize.Width / CanvasScale, (float)availableSize.Height / CanvasScale);

            var desiredWidth = (int)desiredSizePart.DesiredSize.Width;
            var desiredHeight = (int)desiredSizePart.DesiredSize.Height;

            return new Size(desiredWidth, desiredHeight);
        }

        return base.MeasureOverride(availableSize);
    }

    /// <summary>
    /// Disposes the bounds subscription and the view, then detaches handlers, then disposes the
    /// timer and nulls it so SetToolTip skips timing afterwards.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            _resizeSubscription?.Dispose();
            View?.Dispose();
            DisposeEvents();

            _toolTipTimer?.Dispose();
            _toolTipTimer = null;
        }
    }

    private void DisposeEvents()
    {
        PointerPressed -= SkiaControl_MouseDown;
        PointerReleased -= SkiaControl_MouseUp;
        PointerMoved -= SkiaControl_MouseMove;
        PointerEntered -= SkiaControl_MouseEntered;
        PointerExited -= SkiaControl_MouseExit;
        PointerWheelChanged -= SkiaControl_MouseWheel;
        KeyDown -= SkiaControl_KeyDown;
        KeyUp -= SkiaControl_KeyUp;
        LostFocus -= SkiaControl_LostFocus;
        _parentWindow?.RemoveHandler(PointerPressedEvent, Window_PointerPressed);
    }

    /// <summary>
    /// Base resources are released first, then this control's own.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Created lazily once, and later calls return the same layer. This replaces Content with a
    /// Viewbox that uniformly scales a fixed 960x540 panel, which the layer wraps.
    /// </summary>
    public INativeInteropLayer GetNativeInteropLayer()
    {
        if (_nativeInteropLayer != null)
        {
            return _nativeInteropLayer;
        }

        //layers canvas
        var layersCanvas = new Viewbox
        {
            Stretch = Stretch.Uniform,
            StretchDirection = StretchDirection.Both,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            ClipToBounds = false
        };
        var grid = new Panel
        {
            ClipToBounds = false,
            Width = 960,
            Height = 540
        };
        layersCanvas.Child = grid;
        _nativeInteropLayer = new NativeInteropLayer(grid);
        Content = layersCanvas;
        return _nativeInteropLayer;
    }

    public float CanvasScale
    {
        get => GetValue(CanvasScaleProperty);
        set => SetValue(CanvasScaleProperty, value);
    }

    static BitmapViewPresenter()
    {
        // A scale change takes the same relayout path as a resize.
        CanvasScaleProperty.Changed.AddClassHandler<BitmapViewPresenter>((o, e) => o.OnRenderSizeChanged());
    }

    /// <summary>
    /// The timer fires once per Start because AutoReset is false.
    /// </summary>
    public override void BeginInit()
    {
        base.BeginInit();
        _cursorsCache.Initialize();
        _toolTipTimer.AutoReset = false;
        _toolTipTimer.Elapsed += (sender, args) => { TimerElapsed(); };
    }

    private void TimerElapsed()
    {
        // Elapsed runs on a pool thread, so opening is marshalled to the UI thread and happens
        // only if the pointer is still over the control.
        Dispatcher.UIThread.Invoke(() =>
        {
            if (IsPointerOver)
            {
                ToolTip.SetIsOpen(this, true);
            }
        });
    }

    public virtual void OnPaintCanvas(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
    {
        // Save and Restore confine the scale to this paint, so other drawing on the canvas is
        // unaffected.
        canvas.Save();
        canvas.Scale(CanvasScale);
        // apply zoom to the info object (so the image is not clipped as it is zoomed)
        info = new SKImageInfo(Convert.ToInt32(info.Width / CanvasScale), Convert.ToInt32(info.Height / CanvasScale), info.ColorType, info.AlphaType, info.ColorSpace);

        View?.Render(canvas, info, layerType);
        canvas.Restore();
    }

    /// <summary>
    /// Detaches the old view's events before attaching the new one's, and null just detaches; the
    /// old view is not disposed and no relayout is requested.
    /// </summary>
    public void SetView(View view)
    {
        if (View is not null)
        {
            View.Invalidated -= View_Invalidated;
            View.LayoutUpdated -= View_LayoutUpdated;
        }
        View = view;
        if (View is not null)
        {
            View.Invalidated += View_Invalidated;
            View.LayoutUpdated += View_LayoutUpdated;
        }
    }

    private void View_LayoutUpdated()
    {
    }

    public void SetCursor(SkiaCursorType cursor)
    {
        // Avalonia cursors are built by the cache that BeginInit initializes.
        Cursor = _cursorsCache.GetCursor(cursor);
    }

    /// <summary>
    /// Each caller object registers or clears its own tip. Clearing returns early while other
    /// objects still hold tips, so theirs stays shown. Otherwise the tip is refreshed at once
    /// (delay 0) or closed, the content is set, and the timer either stops and closes or schedules
    /// the open.
    /// </summary>
    public void SetToolTip(object view, object value, int showDelay = 400)
    {
        if (value == null)
        {
            _toolTips.Remove(view);
            if (_toolTips.Any())
            {
                return;
            }
        }
        else
        {
            // Registers the caller; the stored value is never read.
            _toolTips.AddOrUpdate(view, null);
            ToolTip.SetShowDelay(this, showDelay);
        }

        if (showDelay == 0)
        {
            //this trick from https://github.com/AvaloniaUI/Avalonia/discussions/2176#discussioncomment-587965 force tooltip update for .net3.0
            var oldValue = ToolTip.GetHorizontalOffset(this);
            ToolTip.SetHorizontalOffset(this, oldValue + 1);
            ToolTip.SetHorizontalOffset(this, oldValue);
        }
        else
        {
            // Closes the current tip so that new content appears only after the delay.
            ToolTip.SetIsOpen(this, false);
        }
        ToolTip.SetTip(this, value);
        // After Dispose the timer is null: the content is still set, but nothing opens or closes
        // the tip.
        if (_toolTipTimer == null)
        {
            return;
        }
        if (value == null)
        {
            _toolTipTimer.Stop();
            ToolTip.SetIsOpen(this, false);
        }
        else
        {
            //run with timer
            if (_toolTipTimer.Enabled)
            {
                return;
            }

            if (showDelay == 0)
            {
                // A delay of 0 opens immediately instead of starting the timer.
                TimerElapsed();
            }
            else
            {
                _toolTipTimer.Interval = showDelay;
                _toolTipTimer.Start();
            }
        }
    }

    /// <summary>
    /// A float.Epsilon tolerance makes this an almost exact comparison, so any size change
    /// relayouts the view in a rect at the origin.
    /// </summary>
    protected virtual void LayoutView(float w, float h)
    {
        if (!w.NearEqualTo(_size.Width, float.Epsilon) || !h.NearEqualTo(_size.Height, float.Epsilon))
        {
            _size = SKRect.Create(new SKSize(w, h));
            View?.LayoutIfNeeded(_size);
        }
    }
}

/// <summary>
/// Shares one SKPicture between an owner and any number of leases. The picture is disposed only
/// after this owner and every lease it handed out have been disposed.
/// </summary>
internal sealed class SharedSKPicture : IDisposable
{
    private readonly RefCountDisposable _refCount;

    public SharedSKPicture(SKPicture picture)
    {
        ArgumentNullException.ThrowIfNull(picture);
        Picture = picture;
        _refCount = new RefCountDisposable(picture);
    }

    public SKPicture Picture { get; }

    public SKPictureLease Acquire()
    {
        // Once the owner is disposed, no new leases are given and callers receive null and must
        // check for it.
        if (_refCount.IsDisposed)
        {
            return null;
        }

        return new SKPictureLease(Picture, _refCount.GetDisposable());
    }

    public void Dispose()
    {
        _refCount.Dispose();
    }
}

/// <summary>
/// Holds one reference on a shared picture, which keeps it alive even after its owner is disposed,
/// until this lease is disposed.
/// </summary>
internal sealed class SKPictureLease : IDisposable
{
    private IDisposable _reference;

    public SKPictureLease(SKPicture picture, IDisposable reference)
    {
        _reference = reference;
        Picture = picture;
    }

    public SKPicture Picture { get; }

    public void Dispose()
    {
        _reference.Dispose();
    }
}
