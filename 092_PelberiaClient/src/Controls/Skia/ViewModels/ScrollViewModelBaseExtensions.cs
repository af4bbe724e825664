/*
 * Converts viewport points to content points and moves a ScrollViewModel's offsets, relying on its
 * setters to clamp every value written here.
 */
using SkiaSharp;

namespace Pelberia.Client.Controls.Skia.ViewModels;

public static class ScrollViewModelBaseExtensions
{
    /// <summary>
    /// Deltas are subtracted, so deltaY 30 at offset 100 gives 70. An axis without a visible bar is
    /// left untouched.
    /// </summary>
    public static void ScrollBy(this ScrollViewModel scrollViewModel, int deltaX, int deltaY)
    {
        if (scrollViewModel.IsVerticalScrollVisible)
        {
            scrollViewModel.VerticalOffset = -deltaY + scrollViewModel.VerticalOffset;
        }
        if (scrollViewModel.IsHorizontalScrollVisible)
        {
            scrollViewModel.HorizontalOffset = -deltaX + scrollViewModel.HorizontalOffset;
        }
    }

    /// <summary>
    /// Adds the offsets, so viewport point (10, 20) with offsets (50, 0) maps to content point (60,
    /// 20).
    /// </summary>
    public static SKPoint GetPointInExtent(this ScrollViewModel scrollViewModel, SKPoint pointInViewport)
    {
        return new SKPoint(
            (float)(pointInViewport.X + scrollViewModel.HorizontalOffset),
            (float)(pointInViewport.Y + scrollViewModel.VerticalOffset));
    }

    /// <summary>
    /// Sets absolute offsets, not increments, and a NaN on either axis becomes 0. For example,
    /// point (300, 200) and target (100, 50) give offsets (200, 150) before clamping.
    /// </summary>
    public static void SetOffsetByPointsDelta(this ScrollViewModel scrollViewModel, SKPoint point, SKPoint targetPosition)
    {
        var deltaX = point.X - targetPosition.X;
        var deltaY = point.Y - targetPosition.Y;
        if (float.IsNaN(deltaX))
        {
            deltaX = 0f;
        }
        if (float.IsNaN(deltaY))
        {
            deltaY = 0f;
        }
        scrollViewModel.HorizontalOffset = deltaX;
        scrollViewModel.VerticalOffset = deltaY;
    }
}
