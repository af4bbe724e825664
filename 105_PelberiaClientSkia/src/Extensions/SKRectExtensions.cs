using System;

using SkiaSharp;

namespace Pelberia.Client.Skia.Extensions
{
    public static class SKRectExtensions
    {
        /// <summary>
        /// With ignoreEmpty set, an empty area means no clipping and the rect is returned as is.
        /// Otherwise the result follows SKRect.Intersect.
        /// </summary>
        public static SKRect IntersectBy(this SKRect rect, SKRect area, bool ignoreEmpty = false)
        {
            if (area == SKRect.Empty && ignoreEmpty)
            {
                return rect;
            }

            SKRect res = rect;
            res.Intersect(area);
            return res;
        }


        /// <summary>
        /// Offset by with double.
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        /// <returns></returns>
        public static SKRect OffsetBy(this SKRect rect, double dx, double dy)
        {
            // Works on a copy, so the source rect is not modified.
            SKRect result = rect;
            result.Offset((float)dx, (float)dy);
            return result;
        }

        /// <summary>
        /// Offset by SKPoint 
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static SKRect OffsetBy(this SKRect rect, SKPoint vector)
        {
            SKRect res = rect;
            res.Offset(vector);

            return res;
        }

        public static SKRect InflateBy(this SKRect rect, float dx, float dy)
        {
            SKRect res = rect;
            res.Inflate(dx, dy);
            return res;
        }

        public static SKPoint Middle(this SKRect rect)
        {
            return new SKPoint(rect.MidX, rect.MidY);
        }

        /// <summary>
        /// Rotate the rect by angle in degrees
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="angleDegrees">Rotation angle in degrees. Note: Skia uses angle clockwise but screen space Y is inverted.</param>
        /// <param name="pivot"></param>
        /// <returns></returns>
        public static SKRect Rotate(this SKRect rect, float angleDegrees, SKPoint pivot)
        {
            // Returns the axis-aligned bounds of the rotated corners, so the result grows for
            // angles that are not multiples of 90 degrees.
            SKMatrix matrix = SKMatrix.CreateRotationDegrees(angleDegrees, pivot.X, pivot.Y);
            return matrix.MapRect(rect);
        }

        /// <summary>
        /// Moves the rect without resizing it so that it stays inside width by height. When the
        /// rect is larger than the bounds, it is pinned to 0.
        /// </summary>
        public static SKRect ClampRectToBounds(this SKRect rect, float width, float height)
        {
            // Calculate maximum allowed left and top values
            var maxLeft = Math.Max(0, width - rect.Width);
            var maxTop = Math.Max(0, height - rect.Height);

            // Clamp Left and Top so they don't go negative
            float newLeft = Math.Clamp(rect.Left, 0, maxLeft);
            var newTop = Math.Clamp(rect.Top, 0, maxTop);

            // Width and height are preserved. Only the position changes.
            return new SKRect(newLeft, newTop, newLeft + rect.Width, newTop + rect.Height);
        }



    }
}
