/*
 * Shows a round magnifier over a media player host while Shift alone is held with the pointer over
 * a Skia canvas. Key handlers on the control and on its top level track the Shift state, and a 200
 * ms Rx timer delays the first show; another key, pointer exit or Shift release cancels it. Canvas
 * pointer events cache the pointer position in host and lens-layer coordinates. UpdateZoomLens
 * snapshots the host presenter, paints the canvas layers over it, crops around the pointer,
 * enlarges it twofold and fills the ellipse with the result. Media position changes, sampled every
 * 16 ms, re-render the lens while it is active, and shared flags decide on every path whether it
 * may show.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;
using Avalonia.Skia;
using Avalonia.Threading;
using SkiaSharp;
using ReactiveUI;
using Pelberia.Client.Controls.Avalonia;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Operations;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Media;
using AvaloniaUserControl = Avalonia.Controls.UserControl;
using AvaloniaBitmap = Avalonia.Media.Imaging.Bitmap;
using AvaloniaDispatcherPriority = Avalonia.Threading.DispatcherPriority;
using System.Reactive.Subjects;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Converters;
using Avalonia.Platform;

namespace Pelberia.Editor.View.Media;

public sealed partial class ZoomLensOverlay : AvaloniaUserControl, IDisposable
{
    /// <summary>
    /// Loads the XAML and resolves the three named parts; it must run before any method that
    /// touches these fields, which the constructor ensures by calling it first.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        ZoomLensLayer = this.FindControl<global::Avalonia.Controls.Canvas>("ZoomLensLayer")!;
        ZoomLensContainer = this.FindControl<global::Avalonia.Controls.Grid>("ZoomLensContainer")!;
        ZoomLensEllipse = this.FindControl<global::Avalonia.Controls.Shapes.Ellipse>("ZoomLensEllipse")!;
    }

    private global::Avalonia.Controls.Canvas ZoomLensLayer = null!;
    private global::Avalonia.Controls.Grid ZoomLensContainer = null!;
    private global::Avalonia.Controls.Shapes.Ellipse ZoomLensEllipse = null!;

    /// <summary>
    /// Host whose rendered bounds are the capture space and whose DataContext gives the lens size;
    /// without it, every render attempt hides the lens.
    /// </summary>
    public static readonly StyledProperty<MediaPlayerHostPresenter?> HostPresenterProperty =
        AvaloniaProperty.Register<ZoomLensOverlay, MediaPlayerHostPresenter?>(nameof(HostPresenter));

    /// <summary>
    /// Canvas whose pointer events drive the lens and which paints the overlay layers into the
    /// capture; changes are observed in the constructor and rewire the pointer handlers.
    /// </summary>
    public static readonly StyledProperty<SkiaCanvasHost?> CanvasViewProperty =
        AvaloniaProperty.Register<ZoomLensOverlay, SkiaCanvasHost?>(nameof(CanvasView));

    /// <summary>
    /// While this operation reports IsActive, the lens is hidden and suppressed until Shift is
    /// released.
    /// </summary>
    public static readonly StyledProperty<IShapeOperation?> ActiveOperationProperty =
        AvaloniaProperty.Register<ZoomLensOverlay, IShapeOperation?>(nameof(ActiveOperation));

    /// <summary>
    /// The capture bitmap holds this many pixels per host unit, and the lens draws host units at
    /// this size. A 200 px lens captures a 100×100 host area into a 200×200 bitmap, which then
    /// fills the lens.
    /// </summary>
    private const float ZoomLensScale = 2f;
    /// <summary>
    /// Serves both as the minimum gap between unforced lens renders and as the sample period for
    /// media position changes.
    /// </summary>
    private readonly TimeSpan _zoomLensRenderInterval = TimeSpan.FromMilliseconds(16);
    /// <summary>
    /// At 96 DPI, one snapshot pixel matches one device-independent unit, both for the host
    /// snapshot and for the lens bitmap.
    /// </summary>
    private readonly Vector _snapshotDpiVector = new Vector(96, 96);

    /// <summary>
    /// Top level that currently holds this control's key handlers; compared by reference so
    /// handlers are not attached twice.
    /// </summary>
    private TopLevel? _topLevel;
    /// <summary>
    /// Kept apart from CanvasView so the previous canvas can be unsubscribed when the property
    /// changes.
    /// </summary>
    private SkiaCanvasHost? _observedCanvasView;
    /// <summary>
    /// Owned lens image shown through the ellipse brush; it is disposed when replaced or hidden.
    /// Null means nothing is rendered, which forces the next render past the throttle.
    /// </summary>
    private AvaloniaBitmap? _zoomLensBitmap;
    /// <summary>
    /// True starts the 200 ms show delay; false cancels a pending one.
    /// </summary>
    private readonly Subject<bool> _zoomLensShowTrigger = new();
    /// <summary>
    /// Starts at -1 so the first positioning always sets the container size.
    /// </summary>
    private double _lastZoomLensDiameter = -1;
    /// <summary>
    /// MinValue lets the first throttle check pass at once.
    /// </summary>
    private DateTime _lastZoomLensRenderAtUtc = DateTime.MinValue;
    /// <summary>
    /// Set when another key joins Shift or a canvas operation is active. Only
    /// ResetZoomLensModifierState clears it, on Shift release, detach or window deactivation.
    /// </summary>
    private bool _suppressZoomLensUntilShiftRelease;
    /// <summary>
    /// Set when a Shift key goes down with no Alt, Control or Meta held and no text box focused.
    /// </summary>
    private bool _isShiftZoomModifierPressed;
    /// <summary>
    /// Stays true only while Shift has been the sole key pressed since it went down; the delayed
    /// show requires it.
    /// </summary>
    private bool _isShiftOnlyDelayCandidate;
    private readonly CompositeDisposable _subscriptions = new();
    private bool _isPointerOverCanvas;
    private bool _hasZoomPointerPosition;
    private Point _lastPointerPositionInHost;
    private Point _lastPointerPositionInZoomLayer;
    /// <summary>
    /// True from scheduling until the timer fires or is cancelled; while it is set, UpdateZoomLens
    /// keeps the lens hidden.
    /// </summary>
    private bool _isZoomLensShowDelayPending;

    public MediaPlayerHostPresenter? HostPresenter
    {
        get => GetValue(HostPresenterProperty);
        set => SetValue(HostPresenterProperty, value);
    }

    public SkiaCanvasHost? CanvasView
    {
        get => GetValue(CanvasViewProperty);
        set => SetValue(CanvasViewProperty, value);
    }

    public IShapeOperation? ActiveOperation
    {
        get => GetValue(ActiveOperationProperty);
        set => SetValue(ActiveOperationProperty, value);
    }

    public ZoomLensOverlay()
    {
        InitializeComponent();

        // In the designer, no handlers, subscriptions or service lookup are set up.
        if (global::Avalonia.Controls.Design.IsDesignMode)
        {
            return;
        }

        // Same handlers are added again on the top level with handledEventsToo. A Shift key-down
        // marked handled here still reaches them, but they return early because the pressed flag
        // is already set. A release may reset twice, and the reset is idempotent.
        AddHandler(KeyDownEvent, OnHostKeyDown, RoutingStrategies.Bubble);
        AddHandler(KeyUpEvent, OnHostKeyUp, RoutingStrategies.Tunnel);
        AttachedToVisualTree += OnAttachedToVisualTree;
        DetachedFromVisualTree += OnDetachedFromVisualTree;

        // Rewires canvas pointer handlers on the main thread whenever CanvasView changes,
        // including its first value.
        _subscriptions.Add(this.GetObservable(CanvasViewProperty)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(OnCanvasViewChanged));

        // Each true becomes a one-shot 200 ms timer that ends early on the next false, and each
        // false becomes an empty sequence. Switch drops the previous inner sequence, so a new true
        // restarts the delay and a false cancels it.
        _subscriptions.Add(_zoomLensShowTrigger
            .Select(show =>
                show
                    ? Observable.Timer(TimeSpan.FromMilliseconds(200), RxApp.MainThreadScheduler)
                        .Select(_ => true)
                        .TakeUntil(_zoomLensShowTrigger.Where(x => !x))
                    : Observable.Empty<bool>())
            .Switch()
            .Subscribe(_ =>
            {
                // Cleared first so the pending-delay guard in UpdateZoomLens does not hide the
                // lens on this forced render.
                _isZoomLensShowDelayPending = false;
                // Conditions are checked again because any of them may have changed during the 200
                // ms wait.
                if (!_isPointerOverCanvas
                    || !_hasZoomPointerPosition
                    || !_isShiftZoomModifierPressed
                    || !_isShiftOnlyDelayCandidate
                    || IsTextInputFocused()
                    || _suppressZoomLensUntilShiftRelease
                    || IsCanvasOperationActive())
                {
                    return;
                }

                UpdateZoomLens(
                    _lastPointerPositionInHost,
                    _lastPointerPositionInZoomLayer,
                    isZoomModifierPressed: true,
                    forceBitmapRender: true);
            }));

        // Resolved once at construction; position changes are thinned to at most one per render
        // interval.
        var mediaPlayerStateProvider = DependencyResolver.Get<IMediaPlayerStateProvider>();
        _subscriptions.Add(mediaPlayerStateProvider.WhenAnyValue(x => x.Position)
            .Sample(_zoomLensRenderInterval, RxApp.MainThreadScheduler)
            .Subscribe(_ =>
            {
                // Re-renders from the cached pointer position, so the lens follows playing video
                // without pointer movement.
                RefreshZoomLensWhenActive();
                return;
            }));
    }

    internal void OnCanvasViewChanged(SkiaCanvasHost? newCanvasView)
    {
        // Detaches from the old canvas before switching, so a replaced canvas no longer drives the
        // lens.
        if (_observedCanvasView != null)
        {
            _observedCanvasView.PointerEntered -= CanvasViewOnPointerEntered;
            _observedCanvasView.PointerMoved -= CanvasViewOnPointerMoved;
            _observedCanvasView.PointerExited -= CanvasViewOnPointerExited;
        }

        _observedCanvasView = newCanvasView;

        if (_observedCanvasView != null)
        {
            _observedCanvasView.PointerEntered += CanvasViewOnPointerEntered;
            _observedCanvasView.PointerMoved += CanvasViewOnPointerMoved;
            _observedCanvasView.PointerExited += CanvasViewOnPointerExited;
        }
        else
        {
            // With no canvas, pointer state is dropped and any pending or visible lens is removed.
            _isPointerOverCanvas = false;
            _hasZoomPointerPosition = false;
            CancelPendingZoomLensShow();
            HideZoomLens();
        }
    }

    /// <summary>
    /// Entering only caches the position; rendering waits for movement, the delay timer or a media
    /// refresh.
    /// </summary>
    private void CanvasViewOnPointerEntered(object? sender, PointerEventArgs e)
    {
        _isPointerOverCanvas = true;
        UpdatePointerPositionCache(e);
    }

    private void CanvasViewOnPointerMoved(object? sender, PointerEventArgs e)
    {
        _isPointerOverCanvas = true;
        UpdateZoomLens(e);
    }

    private void CanvasViewOnPointerExited(object? sender, PointerEventArgs e)
    {
        _isPointerOverCanvas = false;
        _hasZoomPointerPosition = false;
        CancelPendingZoomLensShow();
        HideZoomLens();
    }

    /// <summary>
    /// Treats the modifier as held if key tracking saw Shift or the event's own modifiers show
    /// Shift alone, unless a text box has focus. It is not forced, so it is throttled to the render
    /// interval.
    /// </summary>
    internal void UpdateZoomLens(PointerEventArgs pointerEventArgs)
    {
        UpdatePointerPositionCache(pointerEventArgs);
        var isZoomModifierPressed = (_isShiftZoomModifierPressed || HasOnlyShiftModifier(pointerEventArgs.KeyModifiers))
                                    && !IsTextInputFocused();
        UpdateZoomLens(_lastPointerPositionInHost, _lastPointerPositionInZoomLayer, isZoomModifierPressed, false);
    }

    /// <summary>
    /// Guards run in order, and any failure hides the lens. An active canvas operation also sets
    /// suppression, so the lens stays off after the operation ends until Shift is released.
    /// </summary>
    internal void UpdateZoomLens(
        Point pointerPositionInHost,
        Point pointerPositionInZoomLayer,
        bool isZoomModifierPressed,
        bool forceBitmapRender = false)
    {
        if (!_hasZoomPointerPosition)
        {
            HideZoomLens();
            return;
        }

        if (!isZoomModifierPressed)
        {
            HideZoomLens();
            return;
        }

        if (IsCanvasOperationActive())
        {
            CancelPendingZoomLensShow();
            _suppressZoomLensUntilShiftRelease = true;
            HideZoomLens();
            return;
        }

        if (_suppressZoomLensUntilShiftRelease)
        {
            HideZoomLens();
            return;
        }

        if (_isZoomLensShowDelayPending)
        {
            HideZoomLens();
            return;
        }

        // A missing HostPresenter gives a zero-size rect here, so the lens hides.
        var hostBounds = HostPresenter?.Bounds ?? default;
        if (hostBounds.Width <= 0 || hostBounds.Height <= 0)
        {
            HideZoomLens();
            return;
        }

        var lensDiameter =  ZoomLensDiameter;
        if (lensDiameter <= 0)
        {
            HideZoomLens();
            return;
        }

        // Inside the render interval, the last bitmap stays visible and neither image nor position
        // is updated. Forced renders skip this throttle.
        if (!forceBitmapRender && !ShouldRenderZoomLensBitmap())
        {
            if (_zoomLensBitmap != null)
            {
                ZoomLensContainer.IsVisible = true;
            }

            return;
        }

        try
        {
            // Capture area is centred on the pointer, is half the lens diameter wide and high, and
            // is limited to the host area by ClampRectToBounds.
            var hostSkRect = hostBounds.ToSKRect();
            var captureRadius = lensDiameter / 2;
            var captureHostRect = CreateCenteredRect(
                    (float)pointerPositionInHost.X,
                    (float)pointerPositionInHost.Y,
                    (float)captureRadius,
                    (float)captureRadius)
                .ClampRectToBounds(hostSkRect.Width, hostSkRect.Height);
            if (captureHostRect.Width <= 0 || captureHostRect.Height <= 0)
            {
                HideZoomLens();
                return;
            }

            // Example: lens diameter 200, so the capture rect is 100×100, which gives ceil(100×2)
            // = 200 pixels on each side. Math.Max keeps a sliver at least one pixel wide.
            var capturePixelWidth = Math.Max(1, (int)Math.Ceiling(captureHostRect.Width * ZoomLensScale));
            var capturePixelHeight = Math.Max(1, (int)Math.Ceiling(captureHostRect.Height * ZoomLensScale));
            using var captureBitmap = CreateZoomSourceBitmap(hostSkRect, captureHostRect, capturePixelWidth, capturePixelHeight);
            // Normally equals ZoomLensScale; rounding up the pixel size can make it slightly
            // larger.
            var capturePixelPerHostX = captureBitmap.Width / captureHostRect.Width;
            var capturePixelPerHostY = captureBitmap.Height / captureHostRect.Height;
            var pointerCaptureX = ((float)pointerPositionInHost.X - captureHostRect.Left) * capturePixelPerHostX;
            var pointerCaptureY = ((float)pointerPositionInHost.Y - captureHostRect.Top) * capturePixelPerHostY;
            var capturePixelRadiusX = (float)(captureRadius * capturePixelPerHostX);
            var capturePixelRadiusY = (float)(captureRadius * capturePixelPerHostY);
            // Full-size capture square in bitmap pixels, centred on the pointer. If the host edge
            // cut the capture rect, this square reaches outside the bitmap and is clamped below.
            var targetCaptureRect = CreateCenteredRect(pointerCaptureX, pointerCaptureY, capturePixelRadiusX, capturePixelRadiusY);
            var sourceCaptureRect = targetCaptureRect.ClampRectToBounds(captureBitmap.Width, captureBitmap.Height);
            // Shift, in host units, between the clamped source and the ideal square. It moves the
            // drawn image inside the lens so the pointer stays at the lens centre and the missing
            // side stays transparent.
            var clampedOffsetCaptureX = (sourceCaptureRect.Left - targetCaptureRect.Left) / capturePixelPerHostX;
            var clampedOffsetCaptureY = (sourceCaptureRect.Top - targetCaptureRect.Top) / capturePixelPerHostY;

            // Lens bitmap is diameter×diameter pixels, truncated to int, and cleared transparent
            // so areas outside the host show nothing.
            using var lensBitmap = new SKBitmap((int)lensDiameter, (int)lensDiameter, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            using (var lensCanvas = new SKCanvas(lensBitmap))
            {
                lensCanvas.Clear(SKColors.Transparent);
                // Uncut example: source 200 px at 2 px per unit is 100 host units, drawn as 200
                // lens pixels from (0,0).
                var destinationLeft = clampedOffsetCaptureX * ZoomLensScale;
                var destinationTop = clampedOffsetCaptureY * ZoomLensScale;
                var destinationRect = new SKRect(
                    destinationLeft,
                    destinationTop,
                    destinationLeft + sourceCaptureRect.Width / capturePixelPerHostX * ZoomLensScale,
                    destinationTop + sourceCaptureRect.Height / capturePixelPerHostY * ZoomLensScale);
                lensCanvas.DrawBitmap(
                    captureBitmap,
                    sourceCaptureRect,
                    destinationRect,
                    SKPaintHelper.BilinearBitmapSampling,
                    SKPaintHelper.BilinearBitmapPaint);
            }

            // Moves the container to the pointer before the new image is attached.
            UpdateZoomLensPosition(pointerPositionInZoomLayer, lensDiameter);

            // Built from lensBitmap's pixels while it is still alive; the using declaration
            // disposes it at the end of the try block.
            SetZoomLensBitmap(lensBitmap);
            // Start of the next throttle interval.
            _lastZoomLensRenderAtUtc = DateTime.UtcNow;
            ZoomLensContainer.IsVisible = true;
        }
        catch (Exception ex)
        {
            // Any failure while capturing or drawing, including the missing-host exception from
            // CreateZoomSourceBitmap, is logged and leaves the lens hidden.
            Serilog.Log.Warning(ex, "Failed to update zoom lens; hiding lens");
            HideZoomLens();
        }
    }  

    /// <summary>
    /// True when no lens image exists, which is always the case right after HideZoomLens, or once
    /// the render interval has passed.
    /// </summary>
    internal bool ShouldRenderZoomLensBitmap()
    {
        if (_zoomLensBitmap is null)
        {
            return true;
        }

        return DateTime.UtcNow - _lastZoomLensRenderAtUtc >= _zoomLensRenderInterval;
    }

    internal void UpdateZoomLensPosition(Point pointerPositionInZoomLayer, double lensDiameter)
    {
        // Resizes only when the diameter changes by more than 0.1, so the size is not reassigned
        // every frame.
        if (Math.Abs(_lastZoomLensDiameter - lensDiameter) > 0.1)
        {
            ZoomLensContainer.Width = lensDiameter;
            ZoomLensContainer.Height = lensDiameter;
            _lastZoomLensDiameter = lensDiameter;
        }

        // Centres the container on the pointer: pointer (300,200) with diameter 100 gives left
        // 250, top 150.
        Canvas.SetLeft(ZoomLensContainer, pointerPositionInZoomLayer.X - lensDiameter / 2);
        Canvas.SetTop(ZoomLensContainer, pointerPositionInZoomLayer.Y - lensDiameter / 2);
    }

    private void RefreshZoomLensWhenActive()
    {
        if (IsZoomLensRefreshBlocked())
        {
            return;
        }

        // Modifier is passed as pressed because the block check already requires Shift to be
        // tracked as down.
        UpdateZoomLens(_lastPointerPositionInHost, _lastPointerPositionInZoomLayer, isZoomModifierPressed: true, forceBitmapRender: true);
    }

    /// <summary>
    /// Unlike the delay-timer check, this one does not look at text focus or whether Shift is the
    /// only key. It does block while a show delay is pending.
    /// </summary>
    private bool IsZoomLensRefreshBlocked()
    {
        return !_isPointerOverCanvas
               || !_hasZoomPointerPosition
               || !_isShiftZoomModifierPressed
               || _isZoomLensShowDelayPending
               || _suppressZoomLensUntilShiftRelease
               || IsCanvasOperationActive();
    }

    private bool IsCanvasOperationActive()
    {
        var activeOperation = ActiveOperation;
        return activeOperation != null && activeOperation.IsActive();
    }

    /// <summary>
    /// Two coordinate spaces are needed: host coordinates choose what to capture, and lens-layer
    /// coordinates place the lens. Without a host, the position is marked unknown so the next
    /// update hides the lens.
    /// </summary>
    private void UpdatePointerPositionCache(PointerEventArgs pointerEventArgs)
    {
        var hostPresenter = HostPresenter;
        if (hostPresenter is null)
        {
            _hasZoomPointerPosition = false;
            return;
        }

        _lastPointerPositionInHost = pointerEventArgs.GetPosition(hostPresenter);
        _lastPointerPositionInZoomLayer = pointerEventArgs.GetPosition(ZoomLensLayer);
        _hasZoomPointerPosition = true;
    }

    /// <summary>
    /// 按下 Shift 时先等待 200 ms；在此期间再产生其它按键则取消等待，防止组合键（如 Shift+K）误触发。
    /// </summary>
    private void OnHostKeyDown(object? sender, KeyEventArgs e)
    {
        // Any other key while Shift is held cancels the delay and suppresses the lens until Shift
        // is released.
        if (_isShiftZoomModifierPressed && !IsShiftKey(e.Key))
        {
            _isShiftOnlyDelayCandidate = false;
            _suppressZoomLensUntilShiftRelease = true;
            CancelPendingZoomLensShow();
            HideZoomLens();
            return;
        }

        // Ignores non-Shift keys and repeated Shift key-downs once Shift is already tracked.
        if (!IsShiftKey(e.Key) || _isShiftZoomModifierPressed)
        {
            return;
        }

        if (IsTextInputFocused())
        {
            return;
        }

        // Shift together with Alt, Control or Meta is not tracked as a zoom modifier.
        if (!HasNoNonShiftModifiers(e.KeyModifiers))
        {
            return;
        }

        // Flags are set even when the show is blocked next, so later key-downs count as
        // combinations and Shift release still resets cleanly.
        _isShiftZoomModifierPressed = true;
        _isShiftOnlyDelayCandidate = true;

        if (_suppressZoomLensUntilShiftRelease || IsCanvasOperationActive())
        {
            return;
        }

        ScheduleZoomLensShow();
        // Marked handled only when a show is scheduled.
        e.Handled = true;
    }

    private void OnHostKeyUp(object? sender, KeyEventArgs e)
    {
        if (!IsShiftKey(e.Key))
        {
            return;
        }

        // Releasing either Shift key clears all modifier state, including suppression, and hides
        // the lens.
        ResetZoomLensModifierState();
    }

    private void ScheduleZoomLensShow()
    {
        // Flag is set before the trigger so pointer updates during the wait keep the lens hidden.
        _isZoomLensShowDelayPending = true;
        _zoomLensShowTrigger.OnNext(true);
    }

    private void CancelPendingZoomLensShow()
    {
        _isZoomLensShowDelayPending = false;
        _zoomLensShowTrigger.OnNext(false);
    }

    private void OnAttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
    {
        AttachTopLevelKeyHandlers();
    }

    private void OnDetachedFromVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
    {
        // State is reset before detaching so no lens or pending show outlives the visual tree.
        ResetZoomLensModifierState();
        DetachTopLevelKeyHandlers();
    }

    private void ResetZoomLensModifierState()
    {
        _isShiftZoomModifierPressed = false;
        _isShiftOnlyDelayCandidate = false;
        _suppressZoomLensUntilShiftRelease = false;
        CancelPendingZoomLensShow();
        HideZoomLens();
    }

    private void AttachTopLevelKeyHandlers()
    {
        var topLevel = TopLevel.GetTopLevel(this);
        // Skips work when there is no top level yet or the handlers are already on this one; a
        // different top level first has the old handlers removed.
        if (topLevel == null || ReferenceEquals(_topLevel, topLevel))
        {
            return;
        }

        DetachTopLevelKeyHandlers();

        _topLevel = topLevel;
        // handledEventsToo lets Shift presses and releases be seen even when other controls mark
        // them handled.
        _topLevel.AddHandler(KeyDownEvent, OnHostKeyDown, RoutingStrategies.Bubble, handledEventsToo: true);
        _topLevel.AddHandler(KeyUpEvent, OnHostKeyUp, RoutingStrategies.Tunnel, handledEventsToo: true);

        if (_topLevel is Window window)
        {
            // Deactivation of a Window resets Shift tracking and hides the lens.
            window.Deactivated += OnTopLevelDeactivated;
        }
    }

    private void DetachTopLevelKeyHandlers()
    {
        if (_topLevel == null)
        {
            return;
        }

        if (_topLevel is Window window)
        {
            window.Deactivated -= OnTopLevelDeactivated;
        }

        _topLevel.RemoveHandler(KeyDownEvent, OnHostKeyDown);
        _topLevel.RemoveHandler(KeyUpEvent, OnHostKeyUp);
        _topLevel = null;
    }

    internal void OnTopLevelDeactivated(object? sender, EventArgs e)
    {
        ResetZoomLensModifierState();
    }

    private bool IsTextInputFocused()
    {
        // Only a focused TextBox blocks the lens; with no top level attached, this returns false.
        return _topLevel?.FocusManager?.GetFocusedElement() is TextBox;
    }

    private static bool HasOnlyShiftModifier(KeyModifiers keyModifiers) =>
        keyModifiers.HasFlag(KeyModifiers.Shift) && HasNoNonShiftModifiers(keyModifiers);

    private static bool HasNoNonShiftModifiers(KeyModifiers keyModifiers) =>
        !keyModifiers.HasFlag(KeyModifiers.Alt)
        && !keyModifiers.HasFlag(KeyModifiers.Control)
        && !keyModifiers.HasFlag(KeyModifiers.Meta);

    private static bool IsShiftKey(Key key) =>
        key is Key.LeftShift or Key.RightShift;

    /// <summary>
    /// Returns a new bitmap owned by the caller, with the host snapshot drawn first and the canvas
    /// layers painted on top. It throws when the host or canvas is missing, and UpdateZoomLens
    /// catches that.
    /// </summary>
    internal SKBitmap CreateZoomSourceBitmap(
        SKRect hostBounds,
        SKRect captureHostRect,
        int capturePixelWidth,
        int capturePixelHeight)
    {
        var hostPresenter = HostPresenter;
        var canvasView = CanvasView;
        if (hostPresenter is null || canvasView is null)
        {
            throw new InvalidOperationException("HostPresenter and CanvasView must be set before creating zoom source bitmap");
        }

        // Host snapshot size in pixels, rounded up and at least 1×1.
        var hostPixelWidth = Math.Max(1, (int)Math.Ceiling(hostBounds.Width));
        var hostPixelHeight = Math.Max(1, (int)Math.Ceiling(hostBounds.Height));
        var captureImageInfo = new SKImageInfo(capturePixelWidth, capturePixelHeight, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
        var bitmap = new SKBitmap(captureImageInfo);
        using var canvas = new SKCanvas(bitmap);
        canvas.Clear(SKColors.Transparent);
        DrawVideoForZoom(canvas, hostPresenter, hostBounds, captureHostRect, hostPixelWidth, hostPixelHeight, captureImageInfo);
        DrawOverlayForZoom(canvas, hostBounds, captureHostRect, captureImageInfo);

        return bitmap;
    }

    internal void DrawVideoForZoom(
        SKCanvas targetCanvas,
        MediaPlayerHostPresenter hostPresenter,
        SKRect hostBounds,
        SKRect captureHostRect,
        int hostPixelWidth,
        int hostPixelHeight,
        SKImageInfo captureImageInfo)
    {
        // Renders the whole host presenter at 96 DPI, then keeps only the part under the capture
        // rect.
        using var renderTargetBitmap = new RenderTargetBitmap(new PixelSize(hostPixelWidth, hostPixelHeight), _snapshotDpiVector);
        renderTargetBitmap.Render(hostPresenter);

        // Close to 1 because the pixel size is the rounded-up bounds: a width of 640.4 gives 641
        // px and a scale of about 1.0009.
        var scaleX = hostPixelWidth / hostBounds.Width;
        var scaleY = hostPixelHeight / hostBounds.Height;
        // Floor and ceiling widen the crop to whole pixels, and the result is clamped to the
        // snapshot; the crop is at least 1×1.
        var cropLeft = Math.Max(0, (int)Math.Floor(captureHostRect.Left * scaleX));
        var cropTop = Math.Max(0, (int)Math.Floor(captureHostRect.Top * scaleY));
        var cropRight = Math.Min(hostPixelWidth, (int)Math.Ceiling(captureHostRect.Right * scaleX));
        var cropBottom = Math.Min(hostPixelHeight, (int)Math.Ceiling(captureHostRect.Bottom * scaleY));
        var cropWidth = Math.Max(1, cropRight - cropLeft);
        var cropHeight = Math.Max(1, cropBottom - cropTop);

        using var cropBitmap = new SKBitmap(cropWidth, cropHeight, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
        if (renderTargetBitmap.Format.HasValue)
        {
            // Pixels are copied only when the render target reports a format.
            renderTargetBitmap.CopyPixels(new PixelRect(cropLeft, cropTop, cropWidth, cropHeight), cropBitmap.GetPixels(out var cropPixelLength), (int)cropPixelLength, cropBitmap.RowBytes);
        }

        // Crop is stretched over the whole capture bitmap, which turns host pixels into capture
        // pixels.
        targetCanvas.DrawBitmap(
            cropBitmap,
            new SKRect(0, 0, captureImageInfo.Width, captureImageInfo.Height),
            SKPaintHelper.BilinearBitmapSampling,
            SKPaintHelper.BilinearBitmapPaint);
    }

    /// <summary>
    /// Paints the canvas layers off screen at panel size, fits that image into the host with
    /// uniform scaling and centring, and copies only the part that falls inside the capture rect.
    /// Nothing is drawn when the panel, canvas or sizes are missing or zero.
    /// </summary>
    internal void DrawOverlayForZoom(SKCanvas targetCanvas, SKRect hostBounds, SKRect captureHostRect, SKImageInfo captureImageInfo)
    {
        var canvasPanel = GetCanvasPanel();
        var canvasView = CanvasView;
        if (canvasPanel is null || canvasView is null)
        {
            return;
        }

        var panelWidth = (float)canvasPanel.Bounds.Width;
        var panelHeight = (float)canvasPanel.Bounds.Height;
        if (panelWidth <= 0 || panelHeight <= 0 || hostBounds.Width <= 0 || hostBounds.Height <= 0)
        {
            return;
        }

        // Offscreen size is the panel size times CanvasScale, never below 1×: a 400×300 panel at
        // scale 2 gives 800×600 pixels.
        var overlayImageInfo = new SKImageInfo(
            Math.Max(1, (int)Math.Ceiling(panelWidth * Math.Max(1f, canvasView.CanvasScale))),
            Math.Max(1, (int)Math.Ceiling(panelHeight * Math.Max(1f, canvasView.CanvasScale))),
            SKImageInfo.PlatformColorType,
            SKAlphaType.Premul);
        using var overlayBitmap = new SKBitmap(overlayImageInfo);

        using (var overlayCanvas = new SKCanvas(overlayBitmap))
        {
            overlayCanvas.Clear(SKColors.Transparent);
            canvasView.OnPaintCanvas(overlayCanvas, overlayImageInfo, RenderLayerType.Background | RenderLayerType.Foreground | RenderLayerType.Popup);
        }

        // Uniform fit: host 800×450 with a 1000×1000 panel gives scale 0.45, a 450×450 draw rect
        // at left 175, top 0.
        var overlayScale = Math.Min(hostBounds.Width / panelWidth, hostBounds.Height / panelHeight);
        if (overlayScale <= 0)
        {
            return;
        }

        var overlayDrawWidth = panelWidth * overlayScale;
        var overlayDrawHeight = panelHeight * overlayScale;
        var overlayDrawLeft = (hostBounds.Width - overlayDrawWidth) / 2f;
        var overlayDrawTop = (hostBounds.Height - overlayDrawHeight) / 2f;
        var overlayDrawRect = new SKRect(
            overlayDrawLeft,
            overlayDrawTop,
            overlayDrawLeft + overlayDrawWidth,
            overlayDrawTop + overlayDrawHeight);

        // Only the overlap of the capture area and the fitted overlay is copied; with no overlap,
        // nothing is drawn.
        var overlayIntersection = captureHostRect.IntersectBy(overlayDrawRect, false);
        if (overlayIntersection.Width <= 0 || overlayIntersection.Height <= 0)
        {
            return;
        }

        // Maps host units inside the fitted rect to offscreen overlay pixels.
        var overlayImageScaleX = overlayImageInfo.Width / overlayDrawWidth;
        var overlayImageScaleY = overlayImageInfo.Height / overlayDrawHeight;
        var overlaySourceRect = new SKRect(
            (overlayIntersection.Left - overlayDrawLeft) * overlayImageScaleX,
            (overlayIntersection.Top - overlayDrawTop) * overlayImageScaleY,
            (overlayIntersection.Right - overlayDrawLeft) * overlayImageScaleX,
            (overlayIntersection.Bottom - overlayDrawTop) * overlayImageScaleY);

        // Same pixels-per-unit mapping as UpdateZoomLens, so the overlay lines up with the video
        // crop.
        var capturePixelPerHostX = captureImageInfo.Width / captureHostRect.Width;
        var capturePixelPerHostY = captureImageInfo.Height / captureHostRect.Height;
        var captureTargetRect = new SKRect(
            (overlayIntersection.Left - captureHostRect.Left) * capturePixelPerHostX,
            (overlayIntersection.Top - captureHostRect.Top) * capturePixelPerHostY,
            (overlayIntersection.Right - captureHostRect.Left) * capturePixelPerHostX,
            (overlayIntersection.Bottom - captureHostRect.Top) * capturePixelPerHostY);

        targetCanvas.DrawBitmap(
            overlayBitmap,
            overlaySourceRect,
            captureTargetRect,
            SKPaintHelper.BilinearBitmapSampling,
            SKPaintHelper.BilinearBitmapPaint);
    }
 

    private Panel? GetCanvasPanel()
    {
        // Returns null unless the presenter's child is a Viewbox whose child is a Panel; in that
        // case the overlay is skipped.
        return (CanvasView?.Presenter?.Child as Viewbox)?.Child as Panel;
    }

    /// <summary>
    /// Width and height are full sizes, not half sizes: centre (10,20) with size 6×4 gives left 7,
    /// top 18, right 13, bottom 22.
    /// </summary>
    internal static SKRect CreateCenteredRect(float centerX, float centerY, float width, float height)
    {
        var halfWidth = width / 2;
        var halfHeight = height / 2;
        return new SKRect(centerX - halfWidth, centerY - halfHeight, centerX + halfWidth, centerY + halfHeight);
    }

    private double ZoomLensDiameter
    {
        get
        {
            var hostViewModel = HostPresenter?.DataContext as MediaPlayerHostViewModel;
            if (hostViewModel == null)
            {
                return 0;
            }

            // Lens diameter is half the view model's Height, so a height of 400 gives 200. It is 0
            // when the DataContext is not that view model, which hides the lens.
            return hostViewModel.Height * 0.5;
        }
    }

    internal void SetZoomLensBitmap(SKBitmap lensBitmap)
    {
        // Previous image is disposed before it is replaced, since this control owns it.
        _zoomLensBitmap?.Dispose();
        _zoomLensBitmap = new AvaloniaBitmap(SkiaExtensions.ToAvaloniaPixelFormat(SKImageInfo.PlatformColorType), AlphaFormat.Premul, lensBitmap.GetPixels(), new PixelSize(lensBitmap.Width, lensBitmap.Height), _snapshotDpiVector, lensBitmap.RowBytes);
        // Square bitmap is stretched onto the ellipse, so only its round part shows.
        ZoomLensEllipse.Fill = new global::Avalonia.Media.ImageBrush(_zoomLensBitmap)
        {
            Stretch = global::Avalonia.Media.Stretch.Fill
        };
    }

    internal void HideZoomLens()
    {
        ZoomLensContainer.IsVisible = false;
        ZoomLensEllipse.Fill = null;
        _zoomLensBitmap?.Dispose();
        _zoomLensBitmap = null;
        // Resetting the timestamp together with the bitmap makes the next render unthrottled.
        _lastZoomLensRenderAtUtc = DateTime.MinValue;
    }

    /// <summary>
    /// Unhooks pointer and top-level handlers, clears the lens, then releases the Rx resources.
    /// </summary>
    public void Dispose()
    {
        if (_observedCanvasView != null)
        {
            _observedCanvasView.PointerEntered -= CanvasViewOnPointerEntered;
            _observedCanvasView.PointerMoved -= CanvasViewOnPointerMoved;
            _observedCanvasView.PointerExited -= CanvasViewOnPointerExited;
            _observedCanvasView = null;
        }

        DetachTopLevelKeyHandlers();
        // Must run before the subject is disposed, because OnNext on a disposed Subject throws
        // ObjectDisposedException.
        CancelPendingZoomLensShow();
        HideZoomLens();
        _zoomLensShowTrigger?.Dispose();
        _subscriptions.Dispose();
    }
}
