/*
 * Collects the lines and points that dragged shapes snap to, from the shapes passed in.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Interfaces;

public class SnappingRulers
{
    public float[] HorizontalRulers { get; }
    public float[] VerticalRulers { get; }
    public SKPoint[] SnappingPoints { get; }

    public SnappingRulers(IShape[] shapes)
    {
        var horizontalRulers = new List<float>();
        var verticalRulers = new List<float>();
        var snappingPoints = new List<SKPoint>();

        // Each non-empty snapping box adds its top and bottom to HorizontalRulers and its left and
        // right to VerticalRulers; a box with left 10, top 20, right 30, bottom 40 adds 20 and 40,
        // then 10 and 30. Shapes with an empty box still add their snapping points. Duplicates are
        // kept.
        foreach (var shape in shapes)
        {
            var box = shape.GetSnappingBox();
            if (box.IsEmpty == false)
            { 
                horizontalRulers.Add(box.Top);
                horizontalRulers.Add(box.Bottom);
                verticalRulers.Add(box.Left);
                verticalRulers.Add(box.Right);
            }
            snappingPoints.AddRange(shape.GetSnappingPoints());
        }

        HorizontalRulers = horizontalRulers.ToArray();
        VerticalRulers = verticalRulers.ToArray();
        SnappingPoints = snappingPoints.ToArray();
    }
}
