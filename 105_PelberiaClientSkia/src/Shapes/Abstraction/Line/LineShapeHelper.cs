/*
 * Builds the SkiaSharp geometry for line shapes: the main path as a quadratic curve, a two-segment
 * polyline or a dribbling zigzag, and small filled endings placed at either end. Each ending is
 * laid out in a frame whose +x axis follows the tangent, then rotated about the end point. Start
 * and end tangents are measured on the same kind of path the shape draws, and each returned SKPath
 * is new and left to the caller to dispose.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;

namespace Pelberia.Client.Skia.Shapes.Abstraction.Line
{
    public static class LineShapeHelper
    {
        private const float DribbleBumpAmplitude = 12f; // max lateral offset of the bump

        private const float DribbleBumpLength = 15f; // along-path length of the bump

        public static SKPath GetBezierCurvePath(SKPoint startPoint, SKPoint controlPoint, SKPoint endPoint)
        {
            controlPoint = ComputeControlPoint(startPoint, controlPoint, endPoint);
            SKPath mainPath = new SKPath();
            mainPath.MoveTo(startPoint);
            mainPath.QuadTo(controlPoint, endPoint);
            return mainPath;
        }

        /// <summary>
        /// Samples the base path about every 15 units and joins the samples with quadratic bumps on
        /// alternating sides, leaving the first and last spans straight. For a 60-unit path,
        /// samples fall at 0, 15, 30, 45 and 60: a line to 15, bumps 15 to 30 and 30 to 45, then a
        /// line to 60.
        /// </summary>
        public static SKPath GetDribblingPath(SKPoint startPoint, SKPoint controlPoint, SKPoint endPoint, bool isStraight)
        {
            using var basePath = isStraight
                ? GetStraightTwoSegmentsPath(startPoint, controlPoint, endPoint)
                : GetBezierCurvePath(startPoint, controlPoint, endPoint);
            var points = GetPointsAndTangentsOnPath(basePath, DribbleBumpLength);

            var mainPath = new SKPath();
            if (points.Count > 0)
            {
                mainPath.MoveTo(points[0].Position);
            }

            if (points.Count > 1)
            {
                mainPath.LineTo(points[1].Position);
            }

            for (int i = 1; i < points.Count - 2; i++)
            {
                var sign = i % 2 == 0 ? 1f : -1f;
                var a = points[i];
                var b = points[i + 1];
                // The unit tangent rotated by 90 degrees gives the normal; each bump's control
                // sits 12 units off the chord midpoint along it, on the side chosen by sign.
                var normal = new SKPoint(-a.Tangent.Y, a.Tangent.X);
                var mid = new SKPoint((a.Position.X + b.Position.X) / 2, (a.Position.Y + b.Position.Y) / 2);
                var control = new SKPoint(
                    mid.X + normal.X * sign * DribbleBumpAmplitude,
                    mid.Y + normal.Y * sign * DribbleBumpAmplitude);
                mainPath.QuadTo(control, b.Position);
            }

            // With only two samples this closing line is skipped, and just the first straight span
            // is drawn.
            if (points.Count > 2)
            {
                mainPath.LineTo(points[points.Count - 1].Position);
            }

            return mainPath;
        }

        public static SKPath GetStraightTwoSegmentsPath(SKPoint startPoint, SKPoint controlPoint, SKPoint endPoint)
        {
            SKPath mainPath = new SKPath();
            mainPath.MoveTo(startPoint);
            mainPath.LineTo(controlPoint);
            mainPath.LineTo(endPoint);
            return mainPath;
        }

        /// <summary>
        /// Picks the Bezier control C so the curve passes through handle P at t = 0.5: 0.25S + 0.5C
        /// + 0.25E = P gives C = 2P - 0.5(S+E). S (0,0), E (100,0), P (50,40) give C (50,80).
        /// </summary>
        public static SKPoint ComputeControlPoint(SKPoint start, SKPoint controlPoint, SKPoint end)
        {
            return new SKPoint(
                x: 2f * controlPoint.X - 0.5f * (start.X + end.X),
                y: 2f * controlPoint.Y - 0.5f * (start.Y + end.Y));
        }

        private static List<PositionAndTangent> GetPointsAndTangentsOnPath(SKPath path, double segmentLength)
        {
            var points = new List<PositionAndTangent>();
            using (var metrics = new SKPathMeasure(path, false, 1f))
            {
                var length = metrics.Length;
                // Whole segments at least segmentLength long, minimum one, sampled evenly into
                // segments + 1 points; length 70 with 15 gives 4 segments spaced 17.5 apart.
                // Distances where measuring fails are dropped.
                var segments = Math.Max(1, (int)Math.Floor(length / segmentLength));

                for (var i = 0; i <= segments; ++i)
                {
                    var distance = length * i / segments;
                    if (metrics.GetPositionAndTangent(distance, out var point, out var tangent))
                    {
                        points.Add(new PositionAndTangent(point, tangent));
                    }
                }
                return points;
            }
        }


        public record PositionAndTangent(SKPoint Position, SKPoint Tangent);

        /// <summary>
        /// Arrow, Line and Handoff switch the shared paint to fill mode before returning an
        /// outline; None and unknown values return null and leave the paint unchanged.
        /// </summary>
        public static SKPath? GetEndingPath(LineArrowTypes endingType, PositionAndTangent point, SKPaint borderPaint)
        {
            switch (endingType)
            {
                case LineArrowTypes.Arrow:
                    {
                        borderPaint.IsStroke = false;
                        return GetArrowEnding(point, borderPaint.StrokeWidth);
                    }
                case LineArrowTypes.Line:
                    {
                        borderPaint.IsStroke = false;
                        return GetLineEnding(point, borderPaint.StrokeWidth, false);
                    }
                case LineArrowTypes.Handoff:
                    {
                        borderPaint.IsStroke = false;
                        return GetLineEnding(point, borderPaint.StrokeWidth, true);
                    }
                case LineArrowTypes.None:
                default:
                    return null;
            }
        }

        private static SKPath GetArrowEnding(PositionAndTangent point, float lineThickness)
        {
            var path = new SKPath();
            const float padding = 0;
            // The tip sits one thickness against the tangent, so the arrow reaches past the line
            // end. With thickness 2, the wings lie 8 forward and 6 to each side, and the notch is
            // 7 forward.
            SKPoint centeringShift = point.Position - new SKPoint(lineThickness + padding, 0);
            path.MoveTo(centeringShift);
            float halfHeight = lineThickness * 3;
            float middleLength = lineThickness * 5;
            path.LineTo(centeringShift + new SKPoint(middleLength, halfHeight));
            path.LineTo(centeringShift + new SKPoint(middleLength * 0.9f, 0));
            path.LineTo(centeringShift + new SKPoint(middleLength, -halfHeight));
            path.LineTo(centeringShift);

            RotatePath(point, path);

            return path;
        }

        private static SKPath GetLineEnding(PositionAndTangent point, float lineThickness, bool isHandoff)
        {
            var path = new SKPath();
            // The bar is one thickness wide and eight tall across the line; Handoff shifts it four
            // thicknesses along the tangent, into the line, e.g. thickness 2 gives a 2 by 16 bar
            // moved 8.
            float halfHeight = lineThickness * 4;
            float centeredX = point.Position.X;
            float centeredY = point.Position.Y;
            float handOffX = isHandoff ? halfHeight : 0;
            centeredX = centeredX + handOffX;            
            path.MoveTo(centeredX, centeredY + halfHeight);
            path.LineTo(centeredX + lineThickness, centeredY + halfHeight);
            path.LineTo(centeredX + lineThickness, centeredY - halfHeight);
            path.LineTo(centeredX, centeredY - halfHeight);

            RotatePath(point, path);

            return path;
        }

        private static void RotatePath(PositionAndTangent point, SKPath path)
        {
            // SKMatrix.CreateRotation takes the Atan2 angle in radians and rotates about the end
            // point, turning local +x onto the tangent.
            double angle = Math.Atan2(point.Tangent.Y, point.Tangent.X);
            path.Transform(SKMatrix.CreateRotation(Convert.ToSingle(angle), point.Position.X, point.Position.Y));
        }

        public static PositionAndTangent GetStartPointAndTangent(SKPoint startPoint, SKPoint controlPoint, SKPoint endPoint, bool isStraight)
        {
            // For straight lines only the leg from start to the control point has length, so the
            // tangent at distance 0 points from start toward the control point.
            using var path = isStraight
                    ? GetStraightTwoSegmentsPath(startPoint, controlPoint, controlPoint)
                    : GetBezierCurvePath(startPoint, controlPoint, endPoint);
            using var measure = new SKPathMeasure(path, forceClosed: false, resScale: 1f);
            var point = measure.GetTangent(0);
            return new PositionAndTangent(startPoint, point);
        }

        public static PositionAndTangent GetEndPointAndTangent(SKPoint startPoint, SKPoint controlPoint, SKPoint endPoint, bool isStraight)
        {
            // Only the leg from control point to end is measured; negating its final tangent turns
            // it to point back along the line.
            using var path = isStraight
                    ? GetStraightTwoSegmentsPath(controlPoint, controlPoint, endPoint)
                    : GetBezierCurvePath(startPoint, controlPoint, endPoint);
            using var measure = new SKPathMeasure(path, forceClosed: false, resScale: 1f);
            var point = measure.GetTangent(measure.Length);
            point = new SKPoint(-point.X, -point.Y);
            return new PositionAndTangent(endPoint, point);
        }

        public static SKPoint ComputeMiddlePoint(SKPoint startPoint, SKPoint endPoint)
        {
            return new SKPoint(
                x: (startPoint.X + endPoint.X) / 2,
                y: (startPoint.Y + endPoint.Y) / 2);
        }
    }
}
