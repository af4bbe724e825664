/*
 * Converts points and rectangles between the unrotated court and one turned by whole quarter
 * turns. Points can be in normalized unit-square coordinates or in absolute coordinates around a
 * frame's center. Each point method has an inverse that undoes it for the same count.
 */
using SkiaSharp;

namespace Pelberia.Client.Controls.ShotChart.Utilities;

public static class CourtRotationHelper
{
    public static SKPoint RotateNormalized(SKPoint point, int quarters)
    {
        // Brings any count into the range 0 to 3, including negative counts: -1 becomes 3 and 5
        // becomes 1.
        quarters = ((quarters % 4) + 4) % 4;

        return quarters switch
        {
            0 => point,
            1 => new SKPoint(point.Y, 1f - point.X),
            2 => new SKPoint(1f - point.X, 1f - point.Y),
            3 => new SKPoint(1f - point.Y, point.X),
            _ => point,
        };
    }

    public static SKPoint InverseRotateNormalized(SKPoint point, int quarters)
    {
        quarters = ((quarters % 4) + 4) % 4;

        // Undoes RotateNormalized: with one quarter, (0.2, 0.7) rotates to (0.7, 0.8) and maps
        // back here to (0.2, 0.7).
        return quarters switch
        {
            0 => point,
            1 => new SKPoint(1f - point.Y, point.X),
            2 => new SKPoint(1f - point.X, 1f - point.Y),
            3 => new SKPoint(point.Y, 1f - point.X),
            _ => point,
        };
    }

    public static SKPoint RotateAroundCenter(SKPoint point, SKRect frame, int quarters)
    {
        quarters = ((quarters % 4) + 4) % 4;
        if (quarters == 0)
        {
            return point;
        }

        // Uses the same pivot and angle as the canvas rotation CourtView applies around its
        // frame's middle.
        SKMatrix matrix = SKMatrix.CreateRotationDegrees(quarters * 90f, frame.MidX, frame.MidY);
        return matrix.MapPoint(point);
    }

    public static SKPoint InverseRotateAroundCenter(SKPoint point, SKRect frame, int quarters)
    {
        quarters = ((quarters % 4) + 4) % 4;
        if (quarters == 0)
        {
            return point;
        }

        SKMatrix matrix = SKMatrix.CreateRotationDegrees(-quarters * 90f, frame.MidX, frame.MidY);
        return matrix.MapPoint(point);
    }

    public static SKRect GetRotatedBoundingRect(SKRect rect, int quarters)
    {
        quarters = ((quarters % 4) + 4) % 4;
        if (quarters == 0)
        {
            return rect;
        }

        SKMatrix matrix = SKMatrix.CreateRotationDegrees(quarters * 90f, rect.MidX, rect.MidY);
        return matrix.MapRect(rect);
    }

    public static bool IsSideways(int quarters)
    {
        // Compares the count as given, without the modulo step. CourtView.Layout uses it to swap
        // the available width and height.
        return quarters == 1 || quarters == 3;
    }
}
