/*
 * Shape with a control point that can become detached and be reattached.
 */
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IShapeWithControlPoint : IShape
{
    SKPoint ControlPoint { get; set; }
    bool ControlPointIsDetached { get; }

    void ReattachControlPoint();
}
