/*
 * Computes a speech balloon tail as a triangle. Its two base points lie halfWidth to either side
 * of the bounds' center, perpendicular to the direction toward the control point, and the control
 * point is its tip.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Shapes;
using System;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers
{
    internal static class SpeechBalloonHelper
    {
        public static SKPoint[] GetTailBasePoint(SKRect bounds,
                           SKPoint controlPoint,
                           float halfWidth)
        {
            var center = new SKPoint(bounds.MidX, bounds.MidY);

            var dir = controlPoint - center;

            var perp = SKPoint.Normalize(new SKPoint(-dir.Y, dir.X));

            var baseA = new SKPoint(center.X + perp.X * halfWidth, center.Y + perp.Y * halfWidth);
            var baseB = new SKPoint(center.X - perp.X * halfWidth, center.Y - perp.Y * halfWidth);

            // A control point at the center gives a zero direction, which normalizes to NaN; in
            // that case no tail points are returned.
            if (float.IsNaN(baseA.X) || float.IsNaN(baseB.X))
            {
                return [];
            }

            var path = new SKPoint[3] { baseA, controlPoint, baseB };

            return path;
        }
    }
}
