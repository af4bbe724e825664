/*
 * Base for timebar segments that span from the inherited position to EndPosition, with a color, a
 * name and an owning interval. Subclasses supply SegmentId, and code in this assembly signals the
 * end of a position edit through OnPositionUpdateFinished.
 */
using System;
using ReactiveUI;
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline;

public abstract class SegmentViewModel : BaseTimebarItemViewModel
{
    protected SKColor _color;
    protected string _name;
    private double _endPosition;

    public event EventHandler<EventArgs> PositionUpdateFinished;

    public abstract string SegmentId { get; }

    public virtual double EndPosition
    {
        get { return _endPosition; }
        set { this.RaiseAndSetIfChanged(ref _endPosition, value); }
    }

    public virtual SKColor Color
    {
        get { return _color; }
        set { this.RaiseAndSetIfChanged(ref _color, value); }
    }

    public virtual string Name
    {
        get { return _name; }
        set { this.RaiseAndSetIfChanged(ref _name, value); }
    }

    public IntervallineSegmentedViewModel ParentInterval { get; }

    protected SegmentViewModel(SKColor color, double position, double endPosition, string name, IntervallineSegmentedViewModel parentInterval)
        : base(position)
    {
        // Fields are assigned directly, so construction raises no change notifications and
        // bypasses any overridden setters.
        _color = color;
        _endPosition = endPosition;
        _name = name;
        ParentInterval = parentInterval;
    }

    public double GetScaledEndPosition(double scale)
    {
        // Reads the field, not the EndPosition property, so an override is ignored: an end of 12
        // with scale 5 gives 60.
        return _endPosition * scale;
    }

    internal void OnPositionUpdateFinished()
    {
        // Lets listeners react once after a position edit is complete instead of on every position
        // change.
        PositionUpdateFinished?.Invoke(this, EventArgs.Empty);
    }
}
