/*
 * Contract for a line made of a point list. It is built by setting its first and last points,
 * adding points and finalizing the last one.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Shapes.Abstraction.Line;

public interface IMultiLineShape : IShapeWithMultiPoints
{
    void SetInitialPoint(SKPoint point);
    void SetLastPoint(SKPoint point);
    void AddPoint(SKPoint point);
    void FinalizeLastPoint();

    bool IsValidLine { get; }
    bool IsClosedLine { get; }
}
