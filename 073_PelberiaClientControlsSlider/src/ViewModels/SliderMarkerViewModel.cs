/*
 * Keeps one slider marker's state and turns its drag lifecycle into events. CurrentPosition is the
 * committed value, DraggedPosition is a working copy, and Position picks between them by
 * IsDragging. The constructor's subscriptions copy the position when a drag starts, forward
 * dragged values while the drag lasts, and commit the dragged value with PositionChanged when it
 * ends, unless CancelDragging has set it to NaN.
 */
using ReactiveUI;
using System.Reactive.Linq;
using Pelberia.Client.Skia.Interfaces;

namespace Pelberia.Client.Controls.Slider.ViewModels;

public class SliderMarkerViewModel : ReactiveObject
{
    #region Public Properties

    public bool IsEnabled
    {
        get => _isEnabled;
        set => this.RaiseAndSetIfChanged(ref _isEnabled, value);
    }
    
    public bool IsVisible
    {
        get => _isVisible;
        set => this.RaiseAndSetIfChanged(ref _isVisible, value);
    }

    internal bool IsDragging
    {
        get => _isDragging;
        set => this.RaiseAndSetIfChanged(ref _isDragging, value);
    }

    public SliderMarkerType MarkerType
    {
        get => _markerType;
        set => this.RaiseAndSetIfChanged(ref _markerType, value);
    }

    public double CurrentPosition
    {
        get => _currentPosition;
        set => this.RaiseAndSetIfChanged(ref _currentPosition, value);
    }

    internal double DraggedPosition
    {
        get => _draggedPosition;
        set => this.RaiseAndSetIfChanged(ref _draggedPosition, value);
    }
    
    public double Duration
    {
        get => _duration;
        set => this.RaiseAndSetIfChanged(ref _duration, value);
    }

    /// <summary>
    /// Uses DraggedPosition only during a drag, so drawing follows the pointer while the committed
    /// value stays unchanged.
    /// </summary>
    public double Position => IsDragging ? DraggedPosition : CurrentPosition;
    internal bool Use => IsVisible;

    /// <summary>
    /// For a Condense marker the text shows Position minus Duration, so Position 12 with Duration 5
    /// gives 7; other markers show Position itself.
    /// </summary>
    internal string Description => MarkerType.HasFlag(SliderMarkerType.Condense)
        ? SliderViewModel.RenderPosition(Position - Duration, DurationDecimalPlaces.Two)
        : SliderViewModel.RenderPosition(Position, DurationDecimalPlaces.Two);

    public event Action? DragStarted;
    public event Action<double>? DraggedPositionChanging;
    public event Action<double>? PositionChanged;
    public event Action<double>? Clicked;
    public event Action<double>? DoubleClicked;

    internal event Action? Animate;
    
    private bool _isEnabled = true;
    #endregion
    public SliderMarkerViewModel(SliderMarkerType markerType)
    {
        _markerType = markerType;
        // WhenAnyValue also emits the initial false; _draggedPosition is still 0 and no handler is
        // attached yet, so nothing reaches the outside.
        this.WhenAnyValue(vm => vm.IsDragging)
            .Subscribe(isDragging =>
            {
                if (isDragging)
                {
                    DraggedPosition = _currentPosition;
                    DragStarted?.Invoke();
                }
                else
                {
                    // NaN is the cancel value that CancelDragging sets; any other value is
                    // committed and reported.
                    if (!double.IsNaN(_draggedPosition))
                    {
                        CurrentPosition = _draggedPosition;
                        PositionChanged?.Invoke(CurrentPosition);
                    }
                }
            });
        // Only changes to CurrentPosition and Duration announce Description; during a drag it
        // follows DraggedPosition without a notification.
        this.WhenAnyValue(vm => vm.CurrentPosition, vm => vm.Duration)
            .Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(Description));
            });
        this.WhenAnyValue(vm => vm.DraggedPosition)
            .Subscribe(_ =>
            {
                // IsDragging is already true when a drag starts, so the copy made there is
                // forwarded too, if it differs from the previous dragged value.
                if (IsDragging)
                {
                    DraggedPositionChanging?.Invoke(DraggedPosition);
                }
            });
    }

    private bool _isVisible;

    private bool _isDragging;

    private SliderMarkerType _markerType;
    private double _currentPosition;
    private double _draggedPosition;

    private double _duration;


    public void AnimateHit()
    {
        Animate?.Invoke();
    }

    /// <summary>
    /// Clears the dragged value to NaN before ending the drag, so the IsDragging subscription runs
    /// but no PositionChanged event fires and the dragged value is not committed. It raises a
    /// property notification for IsDragging only.
    /// </summary>
    internal void CancelDragging()
    {
        _draggedPosition = double.NaN;
        IsDragging = false;
    }

    /// <summary>
    /// Reports the committed CurrentPosition, not the dragged value.
    /// </summary>
    internal void MouseClick(MouseEventData eventData)
    {
        Clicked?.Invoke(CurrentPosition);
    }
    
    internal void MouseDoubleClick(MouseEventData eventData)
    {
        DoubleClicked?.Invoke(CurrentPosition);
    }
}
