/*
 * Draws a timeline slider with SkiaSharp from a SliderViewModel: a slide bar, a set of marker
 * flags, per-frame markers and a thumb, and routes pointer input to those shapes. Assigning a view
 * model subscribes to its change and reset events and builds the fixed shapes. Frame-marker shapes
 * are rebuilt whenever FrameMarkers changes. Each render recomputes the slide bar rectangle, which
 * pointer-to-time conversion and click-to-seek then use. Pointer presses start a DragOperation on
 * a draggable shape other than the slider, and later moves and releases go to it while it is
 * unfinished; otherwise moves update hover state, cursor and tooltip, and clicks go to the marker
 * view models.
 */
using System.ComponentModel;
using System.Reactive.Disposables;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using SkiaSharp;
using Pelberia.Client.Controls.Slider.Shapes;
using Pelberia.Client.Controls.Slider.ViewModels;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Views;
using Pelberia.Client.Controls.Slider.Operations;
using Pelberia.Themes.Avalonia;

namespace Pelberia.Client.Controls.Slider;

/// <summary>
/// Each property read invokes its delegate, so the tooltip text is computed at access time rather
/// than captured at construction.
/// </summary>
public class SliderAppActionToolTipProvider(Func<string> getSetNewInPointToolTipFunc, Func<string> getSetNewOutPointToolTipFunc)
{
    public string SetNewInPointToolTip => getSetNewInPointToolTipFunc.Invoke();
    public string SetNewOutPointToolTip => getSetNewOutPointToolTipFunc.Invoke();
}

public class SliderView : SkiaCanvasViewBase<SliderViewModel>, IViewFor<SliderViewModel>
{
    private readonly INativeHost _platformService;

    private FlagShape _trimInFlag;
    private FlagShape _trimOutFlag;
    private FlagShape _cutInFlag;
    private FlagShape _cutOutFlag;
    private FlagShape _condenseInFlag;
    private FlagShape _measureInFlag;
    private FlagShape _measureOutFlag;
    private SliderShape _slider;
    private ThumbShape _thumb;
    private SKRect _sliderRect;

    /// <summary>
    /// RenderSelf draws nothing until a view model has been assigned.
    /// </summary>
    public bool IsInitialized => _viewModel != null;

    /// <summary>
    /// Keeps the last drag even after it finishes, so callers check OperationIsActive rather than
    /// null.
    /// </summary>
    private IOperation _currentOperation;

    /// <summary>
    /// The control occupies a band this tall, centred vertically; the slide bar is inset 80 px from
    /// each side to leave room for the flags.
    /// </summary>
    private const int ControlHeight = 40;
    private const int SlidebarHorizontalOffsetLeft = 80;
    private const int SlidebarHorizontalOffsetRight = 80;
    /// <summary>
    /// Used by MouseDown to grow the slide bar rectangle by 30 px on each side and 10 px above and
    /// below, so presses slightly off the bar still seek.
    /// </summary>
    private const int SliderbarInflatedHorizontalHitArea = 30;
    private const int SliderbarInflatedVerticalHitArea = 10;
    private SliderFrameMarkerShape[] _sliderFrameMarkerShapes = [];
    private IHitTestable[] _fixedControls;
    /// <summary>
    /// Fixed shapes followed by frame markers; GetHitView scans this array in order, so the order
    /// sets hit priority.
    /// </summary>
    private IHitTestable[] _allControls;
    private SKPoint _lastMouseDownLocation;
    private SliderViewModel _viewModel;

    public override SliderViewModel ViewModel
    {
        get => _viewModel;
        set
        {
            // Re-assigning the same instance is a no-op, which avoids subscribing twice.
            if (_viewModel == value)
                return;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
                _viewModel.OnReset -= OnViewModelReset;
            }
            _viewModel = value;
            if (_viewModel != null)
                Initialize();
        }
    }

    object IViewFor.ViewModel
    {
        get => ViewModel;
        // A value that is not a SliderViewModel becomes null, which detaches the current model
        // without attaching another.
        set => ViewModel = value as SliderViewModel;
    }

    public SliderView(INativeHost platformService)
    {
        _platformService = platformService;
    }

    public override bool HasBackground => false;

    private void OnViewModelPropertyChanged(object s, PropertyChangedEventArgs args)
    {
            // Only a FrameMarkers change rebuilds the marker shapes and the hit-test list; any
            // other property change just triggers a repaint. A null marker list yields no shapes.
            if (args.PropertyName is nameof(SliderViewModel.FrameMarkers))
            {
                _sliderFrameMarkerShapes = (_viewModel.FrameMarkers ?? [])
                    .Select(x => new SliderFrameMarkerShape(x, this))
                    .ToArray();
                _allControls = _fixedControls.Concat(_sliderFrameMarkerShapes.OfType<IHitTestable>()).ToArray();
            }

            InvalidateVisual();
    }

    private void OnViewModelReset()
    {
            // Cancels any in-progress drag when the model resets, so the drag does not keep
            // working against the reset state.
            if (OperationIsActive)
                _currentOperation.Cancel();
    }

    private void Initialize()
    {
        _viewModel.PropertyChanged += OnViewModelPropertyChanged;

        _viewModel.OnReset += OnViewModelReset;

        // In flags are oriented Left and CondenseIn is oriented Right; the out flags keep
        // FlagShape's default orientation.
        _trimInFlag = new FlagShape(_viewModel, SliderMarkerType.TrimIn, this) { Orientation = FlagOrientation.Left };
        _trimOutFlag = new FlagShape(_viewModel, SliderMarkerType.TrimOut, this);
        _cutInFlag = new FlagShape(_viewModel, SliderMarkerType.CutIn, this) { Orientation = FlagOrientation.Left };
        _cutOutFlag = new FlagShape(_viewModel, SliderMarkerType.CutOut, this);
        _condenseInFlag = new FlagShape(_viewModel, SliderMarkerType.CondenseIn, this) { Orientation = FlagOrientation.Right };
        _measureInFlag = new FlagShape(_viewModel, SliderMarkerType.MeasureIn, this) { Orientation = FlagOrientation.Left };
        _measureOutFlag = new FlagShape(_viewModel, SliderMarkerType.MeasureOut, this);
        _slider = new SliderShape(_viewModel);
        _thumb = new ThumbShape(_viewModel);

        // Flags are checked before the thumb, and the slider comes last, so a flag or thumb over
        // the bar takes the hit first.
        _fixedControls = [_measureOutFlag, _measureInFlag, _cutOutFlag, _cutInFlag, _trimOutFlag, _trimInFlag, _condenseInFlag, _thumb, _slider];
        _allControls = _fixedControls.Concat(_sliderFrameMarkerShapes.OfType<IHitTestable>()).ToArray();

        InvalidateVisual();
    }

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        base.RenderSelf(canvas, info);

        if (!IsInitialized)
            return;

        // Example: with a 100 px tall canvas, the offset is 30 and the band spans y 30 to 70; the
        // bar then runs from x 80 to Width-80 and sits on the band's bottom edge.
        var controlTopOffset = (info.Height - ControlHeight) / 2;
        var controlRect = new SKRect(0, controlTopOffset, info.Width, controlTopOffset + ControlHeight);
        _sliderRect = new SKRect(controlRect.Left + SlidebarHorizontalOffsetLeft, controlRect.Bottom - SliderShape.SlidebarHeight, controlRect.Right - SlidebarHorizontalOffsetRight, controlRect.Bottom);

        _slider.Draw(canvas, _sliderRect);

        // Spans the bar horizontally but the whole band vertically, so flags can draw above the
        // bar.
        var position = new SKRect(_sliderRect.Left, controlRect.Top, _sliderRect.Right, controlRect.Bottom);

        _condenseInFlag.Draw(canvas, position);
        _trimInFlag.Draw(canvas, position);
        _trimOutFlag.Draw(canvas, position);
        _cutInFlag.Draw(canvas, position);
        _cutOutFlag.Draw(canvas, position);
        _measureInFlag.Draw(canvas, position);
        _measureOutFlag.Draw(canvas, position);

        // Sorting the hovered marker last draws it on top of the others.
        foreach (var shape in _sliderFrameMarkerShapes.OrderBy(x => x.IsHovered ? 1 : 0))
        {
            // Example: a visible start of 1000, a marker at 1500, a visible duration of 2000 and a
            // 400 px wide bar put the marker 100 px right of the bar's left edge. The rect has
            // zero width and runs from 4 px above to 8 px below the band's bottom.
            var relative = shape.ViewModel.CurrentPosition - _viewModel.StartVisiblePosition.GetValueOrDefault();
            var flagLeft = position.Left + position.Width * Convert.ToSingle(relative / _viewModel.VisibleDuration);
            var rect = new SKRect(flagLeft, position.Bottom - 4, flagLeft, position.Bottom + 8);
            shape.Draw(canvas, rect);
        }


        // The thumb is drawn last so it stays above the flags and markers.
        _thumb.Draw(canvas, _sliderRect);

        _sliderRect = new SKRect(controlRect.Left + SlidebarHorizontalOffsetLeft, controlRect.Bottom - SliderShape.SlidebarHeight, controlRect.Right - SlidebarHorizontalOffsetRight, controlRect.Bottom);
    }

    public double PointerPositionToPlayerPosition(SKPoint pointerPosition)
    {
        var currentPositionInPixels = pointerPosition.X;
        // Maps across the full Duration, not the visible window, using the rect from the last
        // render. Example: bar left 80, width 400, pointer x 280, Duration 10000 gives 5000.
        return (currentPositionInPixels - _sliderRect.Left) / _sliderRect.Width * _viewModel.Duration;
    }

    public IHitTestable GetHitView(SKPoint location)
    {
        IHitTestable hoverView = null;
        // A hit on any part other than Inside returns at once; Inside hits keep scanning, so the
        // last one found wins. The result is null when nothing is hit.
        foreach (var shape in _allControls)
        {
            if (!shape.HitTest(location, out var hit)) 
                continue;
            if (hit is not ShapePartHit.Inside)
                return shape;
            
            hoverView = shape;
        }
        return hoverView;
    }

    public override void MouseDown(MouseEventData eventData)
    {
        _lastMouseDownLocation = eventData.Location;

        var hitControl = GetHitView(_lastMouseDownLocation);
        // The slider is excluded from dragging even when it is draggable; a press on or near it
        // sets the position directly instead.
        if (!ReferenceEquals(hitControl, _slider) && hitControl is IDraggableShape draggable)
        {
            _currentOperation = new DragOperation(draggable);
        }
        else
        {
            var inflatedSliderRect = SKRect.Inflate(_sliderRect, SliderbarInflatedHorizontalHitArea, SliderbarInflatedVerticalHitArea);
            if (inflatedSliderRect.Contains(_lastMouseDownLocation))
                _slider.CurrentPositionInPixels = _lastMouseDownLocation.X;
        }

        // A newly created operation replaces any earlier one and receives the same press that
        // started it.
        if (OperationIsActive)
            _currentOperation?.MouseDown(eventData);
    }

    public override void MouseMove(MouseEventData eventData)
    {
        // While disabled, the cursor and tooltip are reset and hover states are left as they are.
        if (!_viewModel.IsEnabled)
        {
            _platformService.SetCursor(SkiaCursorType.Arrow);
            _platformService.SetToolTip(this, null, 400);
            return;
        }

        var location = eventData.Location;

        var hitControl = GetHitView(location);

        // During a drag, hover flags stay frozen and only the operation sees the move.
        if (OperationIsActive)
        {
            _currentOperation.MouseMove(eventData);
        }
        else
        {
            foreach (var shape in _allControls.OfType<IHoverable>())
                shape.IsHovered = ReferenceEquals(shape, hitControl);
        }

        switch (hitControl)
        {
            case FlagShape flag:
                _platformService.SetCursor(SkiaCursorType.Hand);
                // The tooltip is suppressed while the flag is being dragged.
                _platformService.SetToolTip(this, flag.IsDragging ? null : flag.ToolTip, 0);
                break;
            // The guard restricts this case to this view's own thumb.
            case ThumbShape when ReferenceEquals(hitControl, _thumb):
                _platformService.SetCursor(SkiaCursorType.Hand);
                var renderedPosition = SliderViewModel.RenderPosition(_viewModel.ThumbPosition, DurationDecimalPlaces.Two);
                _platformService.SetToolTip(this, renderedPosition, 0);
                break;
            default:
            {
                // Over the bar itself, the tooltip shows the time under the pointer rather than
                // the thumb's time.
                if (_slider.HitTest(location, out _))
                {
                    _platformService.SetCursor(SkiaCursorType.Hand);
                    var renderedPosition1 = SliderViewModel.RenderPosition(_slider.PositionInPixelsToMilliseconds(location.X), DurationDecimalPlaces.Two);
                    _platformService.SetToolTip(this, renderedPosition1, 0);
                }
                else
                {
                    _platformService.SetCursor(SkiaCursorType.Arrow);
                    _platformService.SetToolTip(this, null, 400);
                }

                break;
            }
        }
    }

    public override void MouseLeave(MouseEventData eventData)
    {
        // Guards against a pointer leave that arrives before any view model has built the shapes.
        if (_allControls is not null)
        {
            foreach (var shape in _allControls.OfType<IHoverable>())
            {
                shape.IsHovered = false;
            }
        }
        
        base.MouseLeave(eventData);
        _platformService.SetToolTip(this, null, 400);
    }

    private bool OperationIsActive => _currentOperation is { IsFinished: false };

    public override void MouseUp(MouseEventData eventData)
    {
        // A release ends an active drag; otherwise it counts as a click only with the left button,
        // no modifier keys, and a position within click tolerance of the press.
        if (OperationIsActive)
        {
            _currentOperation.MouseUp(eventData);
            InvalidateVisual();
        }
        else if (eventData.ModifierKeys == ModifierKeys.None &&
                 eventData.Button is MouseButton.Left &&
                 eventData.Location.ToPoint().IsInClickTolerance(_lastMouseDownLocation.ToPoint())
                )
        {
            var location = eventData.Location;

            var hoverView = GetHitView(location);
            switch (hoverView)
            {
                case FlagShape flag:
                    // The flag's click goes to the marker view model looked up by its marker type,
                    // not to the shape.
                    _viewModel[flag.TrimType].MouseClick(eventData);
                    break;
                case SliderFrameMarkerShape frameMarker:
                    frameMarker.ViewModel.MouseClick(eventData);
                    break;
            }
        }
    }

    public override void MouseDoubleClick(MouseEventData eventData)
    {
        base.MouseDoubleClick(eventData);

        var location = eventData.Location;

        // Only flags react to double clicks; all other shapes ignore them.
        var hitControl = GetHitView(location);
        if (hitControl is FlagShape flagSlider)
        {
            _viewModel[flagSlider.TrimType].MouseDoubleClick(eventData);
        }
    }
}
