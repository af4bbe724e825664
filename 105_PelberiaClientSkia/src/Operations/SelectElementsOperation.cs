/*
 * Performs a rubber-band selection on the canvas. The constructor clears the current selection
 * through the supplied setter. Draw paints the base drawing and then a gray dashed outline of the
 * selection rectangle. Finishing asks the canvas to repaint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Skia.Operations;

public class SelectElementsOperation : ShapeOperation<IResizableShape>
{
    private readonly SKPoint _originalLocation;
    private readonly IList<IShape> _shapes;
    private readonly ICanvasVisualControl _visualRefresher;
    private readonly Action<IEnumerable<IShape>> _selectedShapesSetter;
    private SKRect _selectionBounds;

    public SelectElementsOperation(
        SKPoint location,
        IList<IShape> shapes,
        ICanvasVisualControl visualRefresher,
        Action<IEnumerable<IShape>> selectedShapesSetter)
        : base(null)
    {
        _originalLocation = location;
        _shapes = shapes;
        _visualRefresher = visualRefresher;
        _selectedShapesSetter = selectedShapesSetter;

        // The previous selection is cleared as soon as the operation is created, before any
        // rectangle is drawn.
        _selectedShapesSetter(Enumerable.Empty<IShape>());
    }

    public override void Draw(SKCanvas canvas, SKImageInfo info)
    {
        base.Draw(canvas, info);

        // Intervals of 2 on and 2 off give a dotted marquee; the effect and the paint are disposed
        // after the draw call.
        using var pathEffect = SKPathEffect.CreateDash(new float[] { 2, 2 }, 0);
        using var paint = new SKPaint
        {
            Color = SKColors.Gray,
            Style = SKPaintStyle.Stroke,
            PathEffect = pathEffect
        };

        canvas.DrawRect(_selectionBounds, paint);
    }

    protected override void OnFinish(SKPoint? location)
    {
        base.OnFinish(location);

        // The repaint comes after the base finish logic, so the canvas shows the state left by the
        // operation.
        _visualRefresher.InvalidateVisual();
    }

    private bool IsShapeInSelection(IShape shape)
    {
        // A shape counts as selected when any one of its selectable points lies inside the
        // rectangle, even if the shape is not wholly inside.
        return shape.GetSelectablePoints().Any(p => _selectionBounds.Contains(p));
    }
}
