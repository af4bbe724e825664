using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Abstraction.Line;

public interface ILineShape : IMultiLineShape
{
    /// <summary>
    /// The returned point is null when the line has no bend.
    /// </summary>
    SKPoint? GetControlBezierEndingPointNormalized(float normalizeV);
}
