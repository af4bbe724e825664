/*
 * Tests a floating-point point against an integer-based SkiaSharp region.
 */
using System;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;

public static class SKRegionExtensions
{
    public static bool ContainsPoint(this SKRegion region, SKPoint point)
    {
        // Convert.ToInt32 rounds halves to even: X 2.5 tests column 2, and 3.5 tests column 4.
        return region.Contains(Convert.ToInt32(point.X), Convert.ToInt32(point.Y));
    }
}
