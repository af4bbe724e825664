/*
 * Draws a freehand stroke by reusing element creation with path tracing instead of box sizing. The
 * press point starts the path, and every mouse move adds a line segment and grows the bounds to
 * the path's bounds when the pointer leaves them. On finish, the path is simplified before the
 * base class records history or cancels.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Operations;

public class CreateFreeHandOperation : CreateElementOperation<IFreeHandDrawableShape>
{
    public override SkiaCursorType GetCursor()
    {
        // Live shapes show a laser-dot cursor; all others use the cross cursor from the base
        // class.
        return SelectedShape?.IsLive == true ? SkiaCursorType.LaserDot : base.GetCursor();
    }

    /// <summary>
    /// No snapping rulers are passed, because this class replaces the base MouseMove that uses
    /// them.
    /// </summary>
    public CreateFreeHandOperation(IFreeHandDrawableShape shapeToConstruct, SKPoint location, IList<IShape> shapes, ICanvasVisualControl visualRefresher, IMultiLevelHistory history, Action? onFinish = null, Action? undoOnFinish = null, Action? onCancelled = null) : base(shapeToConstruct, location, shapes, null, visualRefresher, history, onFinish, undoOnFinish, onCancelled)
    {
        shapeToConstruct.Path.MoveTo(location);
    }

    public override void MouseMove(SKPoint location, bool isWithinClickRange, ModifierKeys modifierKeys)
    {
        // Any movement at all counts as a real stroke, so the base distance threshold never causes
        // a cancel here.
        _initiatedOperation = true;
        SelectedShape.Path.LineTo(location);

        // Instead of inverting X and Y axis coordinates, we will change Bounds size to make it easier to debug.
        // Important thing is to keep origin point location intact.
        if (SelectedShape.Bounds.Contains(location) == false)
        {
            SelectedShape.SetBounds(SelectedShape.Path.Bounds);
        }

        _visualRefresher.InvalidateVisual();
    }

    protected override void OnFinish(SKPoint? location)
    {
        // Simplifying before the base OnFinish means the history entry keeps the simplified path.
        SelectedShape.Path = SKPathSimplification.SimplifyPath(SelectedShape.Path);
        base.OnFinish(location);
    }

    protected override double MinimumDistance => 1;

    public override bool IsAlignableToGrid => false;
}
