/*
 * Keeps a timeline segment's absolute position, end, color and name in step with its Segment
 * model, which stores times relative to the parent interval. The constructor adds the parent
 * position to the stored times, and the position setters subtract it again.
 */
using SkiaSharp;
using Pelberia.Client.Controls.Timeline;
using LanvaLix.Editor;
using System.ComponentModel;

namespace Pelberia.Editor.ViewModel.Panels;

public class TimelineSegmentViewModel : SegmentViewModel
{
    public Segment Model { get; }

    public override string SegmentId => Model.Id;

    public override double EndPosition 
    {
        get => base.EndPosition;
        set
        {
            base.EndPosition = value;
            // Positions before the parent interval give a negative difference, which is
            // clamped to zero before the unsigned cast.
            Model.EndTime = (ulong)System.Math.Max(0, value - ParentInterval.Position);
        }
    }

    public override SKColor Color 
    { 
        get => base.Color;
        set
        {
            base.Color = value;
            // Stores the color as SKColor.ToString text, which the constructor reads back with
            // SKColor.Parse.
            Model.Color = value.ToString();
        }
    }

    public override string Name 
    { 
        get => base.Name; 
        set
        {
            base.Name = value;
            Model.Name = value;  
        }
    }

    public override double Position
    {
        get => base.Position;
        set
        {
            base.Position = value;
            Model.StartTime = (ulong)System.Math.Max(0, value - ParentInterval.Position);
        }
    }

    /// <summary>
    /// For example, with the parent at 100 and a model with StartTime 20 and EndTime 50, Position
    /// becomes 120 and EndPosition 150. Moving Position to 130 then stores StartTime 30.
    /// </summary>
    public TimelineSegmentViewModel(Segment model, IntervallineSegmentedViewModel parentInterval) 
        : base(SKColor.Parse(model.Color), parentInterval.Position + model.StartTime, parentInterval.Position + model.EndTime, model.Name, parentInterval)
    {
        Model = model;
    }


}
