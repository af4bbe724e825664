using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace Pelberia.Client.Skia.Helpers;

public static class SkiaUtils
{
    /// <summary>The smallest rectangle holding all the points; empty for none.</summary>
    public static SKRect CreateRectFromPoints(IEnumerable<SKPoint> points)
    {
        var list = points?.ToList() ?? [];
        if (list.Count == 0)
        {
            return SKRect.Empty;
        }

        return new SKRect(list.Min(p => p.X), list.Min(p => p.Y), list.Max(p => p.X), list.Max(p => p.Y));
    }

    /// <summary>The point relative to the frame: 0 to 1 across its width and height.</summary>
    public static SKPoint AbsoluteTo(SKPoint point, SKRect frame) =>
        new((point.X - frame.Left) / frame.Width, (point.Y - frame.Top) / frame.Height);
}
