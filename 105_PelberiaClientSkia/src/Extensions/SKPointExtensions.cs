using System;
using SkiaSharp;

namespace Pelberia.Client.Skia.Extensions;

/// <summary>
/// Provides extension methods for the <see cref="SKPoint"/> type.
/// </summary>
public static class SKPointExtensions
{
    /// <summary>
    /// The default click tolerance in device units. Points at most this far apart count as the same
    /// click.
    /// </summary>
    public const double ClickRangeThreshold = 5;

    /// <summary>
    /// Offsets the point by the given horizontal and vertical values.
    /// </summary>
    /// <param name="point">The point to offset.</param>
    /// <param name="dx">The horizontal offset.</param>
    /// <param name="dy">The vertical offset.</param>
    /// <returns>The offset point as a new <see cref="SKPoint"/>.</returns>
    public static SKPoint OffsetBy(this SKPoint point, double dx, double dy)
    {
        // SKPoint is a struct, so offsetting the copy leaves the caller's point unchanged.
        SKPoint result = point;
        result.Offset((float)dx, (float)dy);
        return result;
    }

    /// <summary>
    /// Returns null for null and otherwise a new point with the same coordinates.
    /// </summary>
    public static SKPoint? Clone(this SKPoint? point)
    {
        return point.HasValue ? new SKPoint(point.Value.X, point.Value.Y) : null;
    }

    /// <summary>
    /// Return the distance between 2 points.
    /// </summary>
    /// <param name="first"></param>
    /// <param name="second"></param>
    /// <returns></returns>
    public static double GetDistance(this SKPoint first, SKPoint second)
    {
        return SKPoint.Distance(first, second);
    }

    /// <summary>
    /// Check if the points are within the allowable zone.
    /// </summary>
    /// <param name="first"></param>
    /// <param name="second"></param>
    /// <param name="threshold"></param>
    /// <returns></returns>
    public static bool IsWithinClickRange(this SKPoint first, SKPoint second, double threshold = ClickRangeThreshold)
    {
        // The test is inclusive, so a distance of exactly the threshold is still within range.
        return first.GetDistance(second) <= threshold;
    }

    public static SKPoint WithX(this SKPoint point, float x)
    {
        return new SKPoint(x, point.Y);
    }

    public static SKPoint WithY(this SKPoint point, float y)
    {
        return new SKPoint(point.X, y);
    }

    /// <summary>
    /// Positive angles rotate clockwise on screen because the Y axis points down.
    /// </summary>
    public static SKPoint Rotate(this SKPoint point, float angleDegrees, SKPoint pivot)
    {
        SKMatrix matrix = SKMatrix.CreateRotationDegrees(angleDegrees, pivot.X, pivot.Y);
        return matrix.MapPoint(point);
    }

    /// <summary>
    /// Keeps each coordinate within 0 and the size, for example (-3, 50) in 40x30 gives (0, 30).
    /// </summary>
    public static SKPoint ClampToSize(this SKPoint point, SKSize size)
    {
        var x = Math.Clamp(point.X,0, size.Width);
        var y = Math.Clamp(point.Y,0, size.Height);
        return new SKPoint(x, y);
    }
}
