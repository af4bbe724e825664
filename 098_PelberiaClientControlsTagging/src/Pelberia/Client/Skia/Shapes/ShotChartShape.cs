/*
 * Shot chart overlay shape that hands its drawing, padding, corner rounding and mouse input to a
 * ShotChartShapeState created in SetState. The editing flag is mirrored into the state to show or
 * hide the court type label. Fill opacity is lowered when the shape is shown as a preview or
 * disabled.
 */
using System.Diagnostics;
using SkiaSharp;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Shapes;

[DebuggerDisplay("{ShapeType}:{Configuration?.ShotChartCourtType}")]
public class ShotChartShape : ActionableShape<IShotChartShapeConfiguration, IShotChartShapeState>, IShapeWithParent, IEditingStateAwareShape
{
    private bool _isEditing;

    protected override double CurrentStateFillOpacity
    {
        get
        {
            // Preview is checked first, so a disabled preview still gets 0.7.
            if (IsPreview)
            {
                return 0.7;
            }

            if (!IsEnabled)
            {
                return 0.55;
            }
            
            return base.CurrentStateFillOpacity;
        }
    }

    public ShotChartShape(
        IShotChartShapeConfiguration config,
        Guid id,
        SKRect? bounds = null)
        : base(config, id, ShapeType.ShotChartOverlay)
    {
        ArgumentNullException.ThrowIfNull(config);
        Bounds = bounds ?? Bounds;
    }

    public IShape? Parent { get; set; }
    
    public override float BorderRounding => State.BorderRounding;

    public override Thickness Padding => State.Padding;

    public bool IsEditing
    {
        get
        {
            return _isEditing;
        }
        set
        {
            _isEditing = value;
            // The court type label is shown exactly while the shape is being edited.
            State.ShowCourtTypeLabel = value;
        }
    }

    public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
    {
        base.DrawContent(canvas, paint, isEditing);
        // The state draws after the base, so its content lies on top of the base fill.
        State.DrawContent(canvas, paint, isEditing);
    }

    public override bool OnMouseMoved(MouseEventData eventData)
    {
        // The state sees the event first, but only the base result tells the caller whether it was
        // handled.
        State?.OnMouseMoved(eventData);
        return base.OnMouseMoved(eventData);
    }

    public override bool OnMouseReleased(MouseEventData eventData)
    {
        State?.OnMouseReleased(eventData);
        return base.OnMouseReleased(eventData);
    }

    protected override void SetState(ShapeType type)
    {
        // The type argument is ignored; every call builds a new state for this shape.
        State = new ShotChartShapeState(this);
    }
}
