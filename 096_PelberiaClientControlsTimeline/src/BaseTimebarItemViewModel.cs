/*
 * Holds a timebar item's position as a ReactiveUI property that notifies only on real changes, and
 * multiplies it by a caller-given scale.
 */
using ReactiveUI;

namespace Pelberia.Client.Controls.Timeline;

public class BaseTimebarItemViewModel : ReactiveObject
{
    private double _position;
    public virtual double Position
    {
        get
        {
            return _position;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref _position, value);
        }
    }
    public double GetScaledPosition(double scale) => Position * scale;

    public BaseTimebarItemViewModel(double position)
    {
        // Sets the field directly, so construction raises no change notification.
        _position = position;
    }
}
