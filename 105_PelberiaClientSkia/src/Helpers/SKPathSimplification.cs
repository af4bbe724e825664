/*
 * Turns each contour of a path into a polyline and drops the points that lie within the tolerance
 * of the line between kept points. SimplifyPath walks the verbs and collects one end point per
 * segment; AddContour keeps each contour's ends and lets the recursive Mark flag the rest by their
 * Distance from the chord.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;

namespace Pelberia.Client.Skia.Helpers;

/// <summary>
/// Thins a free-hand path: per contour, points closer than the tolerance to the line through their
/// neighbours are dropped (Ramer-Douglas-Peucker).
/// </summary>
public static class SKPathSimplification
{
    public static SKPath SimplifyPath(SKPath path, float tolerance = 1f)
    {
        if (path == null)
        {
            return path!;
        }

        var result = new SKPath();
        using var iterator = path.CreateRawIterator();
        var points = new SKPoint[4];
        var contour = new List<SKPoint>();
        var closed = false;
        SKPathVerb verb;
        while ((verb = iterator.Next(points)) != SKPathVerb.Done)
        {
            switch (verb)
            {
                case SKPathVerb.Move:
                    AddContour(result, contour, tolerance, closed);
                    contour.Clear();
                    closed = false;
                    // A Move starts a new contour, so the points collected so far are flushed
                    // first; on the first Move the list is empty and AddContour does nothing.
                    contour.Add(points[0]);
                    break;
                case SKPathVerb.Line:
                    contour.Add(points[1]);
                    break;
                // Curves keep only their end point, so the result is made of straight lines.
                case SKPathVerb.Quad:
                case SKPathVerb.Conic:
                    contour.Add(points[2]);
                    break;
                case SKPathVerb.Cubic:
                    contour.Add(points[3]);
                    break;
                case SKPathVerb.Close:
                    closed = true;
                    break;
            }
        }

        AddContour(result, contour, tolerance, closed);
        return result;
    }

    private static void AddContour(SKPath result, List<SKPoint> contour, float tolerance, bool closed)
    {
        if (contour.Count == 0)
        {
            return;
        }

        var keep = new bool[contour.Count];
        // The end points always survive; a one-point contour becomes a bare MoveTo.
        keep[0] = keep[^1] = true;
        Mark(contour, 0, contour.Count - 1, tolerance, keep);
        result.MoveTo(contour[0]);
        for (var i = 1; i < contour.Count; i++)
        {
            if (keep[i]) result.LineTo(contour[i]);
        }

        if (closed) result.Close();
    }

    private static void Mark(List<SKPoint> p, int first, int last, float tolerance, bool[] keep)
    {
        if (last - first < 2)
        {
            return;
        }

        var (max, index) = (0f, -1);
        for (var i = first + 1; i < last; i++)
        {
            var d = Distance(p[i], p[first], p[last]);
            if (d > max) (max, index) = (d, i);
        }

        // When no inner point is farther than the tolerance, the whole span collapses to the
        // straight line between first and last.
        if (max <= tolerance)
        {
            return;
        }

        keep[index] = true;
        Mark(p, first, index, tolerance, keep);
        Mark(p, index, last, tolerance, keep);
    }

    private static float Distance(SKPoint p, SKPoint a, SKPoint b)
    {
        var ab = b - a;
        var length = ab.Length;
        if (length == 0) return (p - a).Length;
        // The cross product of ab and the offset to p, divided by the length of ab, is the
        // perpendicular distance: a=(0,0), b=(10,0), p=(5,3) gives |10 * -3 - (-5 * 0)| / 10 = 3.
        return Math.Abs((ab.X * (a.Y - p.Y)) - ((a.X - p.X) * ab.Y)) / length;
    }
}
