/*
 * Holds one frame marker's position, with change notification, and reports that position through
 * Clicked when the marker is clicked.
 */
using ReactiveUI;
using Pelberia.Client.Skia.Interfaces;

namespace Pelberia.Client.Controls.Slider.ViewModels;

public class SliderFrameMarkerViewModel : ReactiveObject
{
    private double _currentPosition;
    public double CurrentPosition
    {
        get => _currentPosition;
        set => this.RaiseAndSetIfChanged(ref _currentPosition, value);
    }

    public event Action<double>? Clicked;

    public SliderFrameMarkerViewModel(double currentPosition)
    {
        _currentPosition = currentPosition;
    }
    
    /// <summary>
    /// Reports the current position; the event data is not read.
    /// </summary>
    internal void MouseClick(MouseEventData eventData)
    {
        Clicked?.Invoke(CurrentPosition);
    }
}
