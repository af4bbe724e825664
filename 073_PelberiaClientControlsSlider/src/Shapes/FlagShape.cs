/*
 * Draws one slider marker as a flag: a stem across the flags area, a square head at its top and a
 * time label box beside it. It also lets the canvas hit-test, hover and nudge the flag. The
 * position comes from the slider's marker of the same type and is mapped into the rect given to
 * Draw. That rect is stored, so HitTest and NudgePosition work in the pixels of the last Draw. A
 * tween, retargeted on hover, drag, position, visibility or duration changes, gates the label. The
 * marker's Animate event runs a short background pulse on a worker task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Media;
using ReactiveUI;
using Pelberia.Client.Controls.Slider.ViewModels;
using Pelberia.Client.Skia.Animations;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Utilities;
using SkiaSharp;

namespace Pelberia.Client.Controls.Slider.Shapes;

internal class FlagShape : IHitTestable, IDraggableShape, IHoverable, IAnimatable
{
    private readonly SliderViewModel _viewModel;
    /// <summary>
    /// The marker of this shape's type, taken from the slider view model's indexer; every position,
    /// drag and visibility read goes through it.
    /// </summary>
    private readonly SliderMarkerViewModel _markerViewModel;

    private readonly SliderMarkerType _trimType;

    /// <summary>
    /// SKRect.Inflate with this size moves left and right out by 7 pixels each and leaves the
    /// height alone, so the grab area is 14 pixels wider than the flag.
    /// </summary>
    private static readonly SKSize InflatedHitArea = new SKSize(7f, 0f);
    private static readonly SKSize FlagSize = new SKSize(58, 16);
    private readonly ICanvasVisualControl _canvasVisual;
    /// <summary>
    /// Label box from the last Draw, placed beside the stem; it is left empty while the marker is
    /// hidden or no range is visible, which makes HitTest fail.
    /// </summary>
    private SKRect _flagContentRect;
    /// <summary>
    /// Whole flags area from the last Draw: HitTest takes the stem's height from it and
    /// NudgePosition its width.
    /// </summary>
    private SKRect _flagsRect;

    private bool _isHovered;
    private const int FlagHeadSize = 16;

    /// <summary>
    /// Set while the pulse loop runs; it blocks a second loop and tells DrawFlagTimeLabel to draw
    /// the pulse overlay.
    /// </summary>
    private bool IsAnimating;
    /// <summary>
    /// Pulse frame counter, moved one step per tick: down towards -10 for In markers, up towards
    /// +10 for Out markers, and reset to 0 when the loop ends.
    /// </summary>
    private int _animationStep;

    /// <summary>
    /// Draw shows the label only while this tween's value is above 0; its targets are 0 and 1.
    /// </summary>
    private readonly CanvasScalarTween _labelReveal;

    public bool IsEnabled => _markerViewModel.IsEnabled;

    public bool IsDragging
    {
        get => _markerViewModel.IsDragging;
        set => _markerViewModel.IsDragging = value;
    }

    public bool IsHovered
    {
        get => _isHovered;
        set
        {
            if (_isHovered != value)
            {
                _isHovered = value;
                // Hover is an input of ShouldShowFlagTimeLabel, so the label target is recomputed
                // before the redraw.
                RefreshLabelRevealTarget();
                _canvasVisual.InvalidateVisual();
            }
        }
    }

    public SliderMarkerType TrimType => _trimType;

    public FlagShape(SliderViewModel viewModel, SliderMarkerType type, ICanvasVisualControl canvasVisual)
    {
        _trimType = type;
        _canvasVisual = canvasVisual;

        _viewModel = viewModel;
        _markerViewModel = viewModel[type];

        _labelReveal = new CanvasScalarTween(() => _canvasVisual.InvalidateVisual(), null, 0.15f, 12);
        // A new duration moves the Out edge that ShouldShowFlagTimeLabel compares against, so the
        // target is snapped, not tweened.
        _viewModel.WhenAnyValue(vm => vm.Duration)
            .Subscribe(_ => RefreshLabelRevealTarget(immediate: true));
        // Any change to position, dragged position, drag state or visibility re-checks whether the
        // label sits on an edge; the selector's result itself is ignored.
        _markerViewModel.WhenAnyValue(
                vm => vm.CurrentPosition,
                vm => vm.DraggedPosition,
                vm => vm.IsDragging,
                vm => vm.IsVisible,
                (_, _, _, _) => _markerViewModel.Position)
            .Subscribe(_ => RefreshLabelRevealTarget());
        RefreshLabelRevealTarget(immediate: true);

        _markerViewModel
            .Animate += () =>
                {
                    // A second Animate during a running pulse is dropped, not restarted.
                    if (IsAnimating) return;

                    _ = Task.Run(
                        async () =>
                            {
                                IsAnimating = true;
                                // For a TrimIn marker the step goes -1, -2 … -10, so the loop ends
                                // after ten redraws about 12 ms apart; a TrimOut marker counts up
                                // the same way.
                                while (Math.Abs(_animationStep) < 10)
                                {
                                    if (_trimType.HasFlag(SliderMarkerType.In))
                                        Interlocked.Decrement(ref _animationStep);

                                    if (_trimType.HasFlag(SliderMarkerType.Out))
                                        Interlocked.Increment(ref _animationStep);

                                    _canvasVisual.InvalidateVisual();
                                    await Task.Delay(12);
                                }

                                IsAnimating = false;
                                _animationStep = 0;
                            });
                };

    }

    public FlagOrientation Orientation { get; set; }

    /// <summary>
    /// Draws the flag at its marker's position across the flags area: a stem from the top of the
    /// area down to the bar, and at its top the head box with the time label, on the side the
    /// orientation names. A hidden marker draws nothing and cannot be hit.
    /// </summary>
    internal void Draw(SKCanvas canvas, SKRect position)
    {
        _flagsRect = position;
        // A zero or negative visible duration is treated like a hidden marker, which also keeps
        // the division below off zero.
        if (!_markerViewModel.IsVisible || _viewModel.VisibleDuration <= 0)
        {
            _flagContentRect = SKRect.Empty;
            return;
        }

        // Example: rect left 10, width 600, visible start 2000, visible duration 6000 and marker
        // at 5000 give x = 10 + 600 × 0.5 = 310.
        var x = position.Left + position.Width
                * Convert.ToSingle((_markerViewModel.Position - (_viewModel.StartVisiblePosition ?? 0)) / _viewModel.VisibleDuration);
        var isCondenseFlag = _trimType.HasFlag(SliderMarkerType.Condense);
        // Left orientation puts the 58-pixel box left of the stem (252 to 310 in the example
        // above); otherwise it starts at the stem (310 to 368).
        var left = Orientation == FlagOrientation.Left ? x - FlagSize.Width : x;
        _flagContentRect = SKRect.Create(left, position.Top, FlagSize.Width, FlagSize.Height);

        // The stem is drawn first, so the label box and head paint over its top.
        canvas.DrawLine(x, position.Top, x, position.Bottom, Styles.FlagStemPaint);

        if (_labelReveal.Value > 0)
        {
            var background = IsDragging
                ? Styles.FlagBackgroundPaintDragging
                : IsHovered ? Styles.FlagBackgroundPaintHover : Styles.FlagBackgroundPaint;
            DrawFlagTimeLabel(canvas, background, isCondenseFlag);
        }

        // The 16-pixel head is drawn last, on the stem side of the box, so its outline stays above
        // the label.
        var headLeft = Orientation == FlagOrientation.Left ? x - FlagHeadSize : x;
        canvas.DrawRect(SKRect.Create(headLeft, position.Top, FlagHeadSize, FlagHeadSize), GetHeadOutlinePaint(isCondenseFlag));
    }

    /// <summary>
    /// A hit on the head box or on the stem, widened by the inflated hit area.
    /// </summary>
    public bool HitTest(SKPoint location, out ShapePartHit partHit)
    {
        partHit = ShapePartHit.None;
        if (_flagContentRect.IsEmpty)
        {
            return false;
        }

        var stemX = Orientation == FlagOrientation.Left ? _flagContentRect.Right : _flagContentRect.Left;
        // The box is joined with a zero-width rect along the stem over the full flags height.
        // Example: box 252 to 310 with Left orientation puts the stem at 310, and after inflating,
        // x from 245 to 317 counts as a hit.
        var area = SKRect.Union(_flagContentRect, new SKRect(stemX, _flagsRect.Top, stemX, _flagsRect.Bottom));
        area.Inflate(InflatedHitArea);
        partHit = area.Contains(location) ? ShapePartHit.Thumb : ShapePartHit.None;
        return partHit != ShapePartHit.None;
    }

    private SKPaint GetHeadOutlinePaint(bool isCondenseFlag)
    {
        // Precedence is Condense, then Cut, then Measure, with Trim paint for the rest; only
        // Condense has a disabled outline.
        if (isCondenseFlag)
            return IsEnabled ? Styles.FlagCondenseHeadOutlinePaint : Styles.FlagDisabledCondenseHeadOutlinePaint;

        if (_trimType.HasFlag(SliderMarkerType.Cut))
            return Styles.FlagCutHeadOutlinePaint;

        return _trimType.HasFlag(SliderMarkerType.Measure) ? Styles.FlagMeasureHeadOutlinePaint : Styles.FlagTrimHeadOutlinePaint;
    }

    private void DrawFlagTimeLabel(SKCanvas canvas, SKPaint flagBackgroundPaint, bool isCondenseFlag)
    {
        canvas.DrawRect(_flagContentRect, flagBackgroundPaint);

        if (IsAnimating)
        {
            canvas.DrawRect(_flagContentRect, Styles.FlagBackgroundAnimation(_flagContentRect,  _animationStep));
        }
        
        var timeText = _markerViewModel.Description;
        var textWidth = SkiaTextUtils.MeasureTextSafe(Styles.FlagTextPaint, timeText);

        // The text moves 3 pixels away from the stem side, where the head sits.
        var xOffset = (Orientation == FlagOrientation.Left ? -1 : 1) * 3;

        // Example: box left 252, width 58 and text width 40 with Left orientation give x = 252 + 9
        // − 3 = 258; the baseline is 4 pixels above the bottom.
        canvas.DrawText(
            timeText,
            new SKPoint(_flagContentRect.Left + (_flagContentRect.Width - textWidth) / 2f + xOffset, _flagContentRect.Bottom - 4f),
            GetTextPaint(isCondenseFlag, IsEnabled));
    }

    private void RefreshLabelRevealTarget(bool immediate = false)
    {
        var isCondenseFlag = _trimType.HasFlag(SliderMarkerType.Condense);
        var isMeasureFlag = _trimType.HasFlag(SliderMarkerType.Measure);

        // Condense and Measure flags always show their label, so they stay at 1 without tweening.
        if (isCondenseFlag || isMeasureFlag)
        {
            _labelReveal.SnapTo(1);
            return;
        }

        var target = GetLabelRevealTarget(isCondenseFlag, isMeasureFlag);

        // Immediate mode jumps to the target with SnapTo; otherwise SetTarget hands it to the
        // tween.
        if (immediate)
        {
            _labelReveal.SnapTo(target);
            return;
        }

        _labelReveal.SetTarget(target);
    }

    private float GetLabelRevealTarget(bool isCondenseFlag, bool isMeasureFlag)
    {
        if (!ShouldShowFlagTimeLabel(isCondenseFlag, isMeasureFlag))
            return 0;

        return 1;
    }

    private bool ShouldShowFlagTimeLabel(bool isCondenseFlag, bool isMeasureFlag)
    {
        // The label hides only for a Trim or Cut marker resting on its edge while neither hovered
        // nor dragged; every other case returns true before the edge checks.
        if (isCondenseFlag || isMeasureFlag)
            return true;

        if (IsHovered || IsDragging)
            return true;

        if (!_trimType.HasFlag(SliderMarkerType.Trim) && !_trimType.HasFlag(SliderMarkerType.Cut))
            return true;

        var position = _markerViewModel.Position;
        var duration = _viewModel.Duration;

        // Edges are matched within EdgePositionToleranceMs to absorb rounding of the drag position.
        if (_trimType.HasFlag(SliderMarkerType.In) && position.NearEqualTo(0, tolerance: EdgePositionToleranceMs))
            return false;

        // For Out markers the edge is the upper drag bound, which GetAllowedDragBounds sets to
        // Duration; zero duration skips the check. Example: TrimOut at 59999.7 with Duration 60000
        // is within 0.5 and hides the label.
        if (_trimType.HasFlag(SliderMarkerType.Out) && duration > 0)
        {
            var maxPosition = _viewModel.GetAllowedDragBounds(_trimType).MaxPosition;
            if (position.NearEqualTo(maxPosition, tolerance: EdgePositionToleranceMs))
                return false;
        }

        return true;
    }

    private static SKPaint GetTextPaint(bool isCondenseFlag, bool isEnabled)
    {
        if (!isEnabled)
            return Styles.FlagDisabledTextPaint;

        return isCondenseFlag ? Styles.FlagCondenseTextPaint : Styles.FlagTextPaint;
    }

    /// <summary>
    /// Cut markers and any unlisted type get null; the trim texts come from the slider's tooltip
    /// provider.
    /// </summary>
    public string ToolTip =>
        _trimType switch
            {
                SliderMarkerType.CondenseIn => "Auto Trim Start",
                SliderMarkerType.TrimIn => _viewModel.AppActionToolTipProvider.SetNewInPointToolTip,
                SliderMarkerType.TrimOut => _viewModel.AppActionToolTipProvider.SetNewOutPointToolTip,
                SliderMarkerType.MeasureIn => "Stopwatch Start",
                SliderMarkerType.MeasureOut => "Stopwatch Stop",
                _ => null,
            };

    private const double EdgePositionToleranceMs = 0.5;

    public float NudgePosition(float distanceInPixels)
    {
        // Pixels from the left of the flags area; the rect's Left is left out because only a
        // difference is returned.
        var currentPixels = _flagsRect.Width
                            * Convert.ToSingle(
                                (_markerViewModel.Position - (_viewModel.StartVisiblePosition
                                 ?? 0)) / _viewModel.VisibleDuration);

        var pixels = currentPixels + distanceInPixels;
        pixels = Math.Clamp(pixels, 0f, _flagsRect.Width);

        var newPosition = _viewModel.VisibleDuration * (pixels / _flagsRect.Width) + (_viewModel.StartVisiblePosition ?? 0);
        newPosition = _viewModel.CoercePositionToAllowedDragBounds(
            newPosition,
            _markerViewModel.MarkerType,
            out var _);

        _markerViewModel.DraggedPosition = newPosition;

        // Returns the pixels actually moved after clamping and coercion. Example: width 600,
        // visible 0 to 6000, marker at 3000 is 300 px; nudging +10 asks for 3100, and a bound of
        // 3050 yields 305 − 300 = 5.
        return
            _flagsRect.Width
            * Convert.ToSingle(
                (newPosition - (_viewModel.StartVisiblePosition ?? 0)) / _viewModel.VisibleDuration)
            - currentPixels;
    }

    public void Cancel() => _markerViewModel.CancelDragging();
}
