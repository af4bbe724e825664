/*
 * Adds an animation to a finished click: once the base click completes, an animatable shape's
 * storyboard is registered with a canvas control that supports animation.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Operations;

public class ClickAndAnimateOperation : ClickOperation
{
    public ClickAndAnimateOperation(IActionableShape selectedShape, ICanvasVisualControl visualRefresher, ExecuteShapeCommandArgs executeShapeCommandArgs) : base(selectedShape, visualRefresher, executeShapeCommandArgs)
    {
    }

    protected override void OnFinish(SKPoint? location)
    {
        base.OnFinish(location);
        if (SelectedShape is IAnimatableShape animatableShape && _visualRefresher is ICanvasAnimatedControl animatedControl)
        {
            // A null location counts as a hit, so a finish with no pointer position still
            // animates; otherwise the release must land on the shape.
            if (location == null || _visualRefresher.IsHitTestOnShape(SelectedShape, location.Value))
            {
                animatedControl.RegisterStoryboardEvent(animatableShape.GetStoryboard());
            }
        }
    }
}
