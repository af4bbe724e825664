/*
 * Draws an antialiased dot coloured from the fill brush's FillColor, with its bounding square
 * starting at the frame's top-left plus the margin.
 */
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Extensions;
using SkiaSharp;
using System;

namespace Pelberia.Client.Controls.Timeline.Views;

internal class MediaStatusIndicatorView : View, IHitTestable
{
    int _radius = 5;
    IBrush _fill;
    Margin _margin;

    public int Radius
    {
        get => _radius;
        set => SetAndInvalidate(ref _radius, value);
    }

    public virtual IBrush Fill
    {
        get => _fill;
        set
        {
            RenderCache.Clear();
            SetAndInvalidate(ref _fill, value);
        }
    }

    public Margin Margin
    {
        get => _margin;
        set => SetAndInvalidate(ref _margin, value);
    }

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        if (Hidden)
        {
            return;
        }

        // Skips drawing when the frame lies entirely outside the canvas clip.
        if (canvas.QuickReject(AbsoluteFrame))
        {
            return;
        }

        using var paint = new SKPaint() { Color = Fill.FillColor, IsAntialias = true };
        // The centre is offset by Radius from the margin corner; with radius 5 and margins 3 and
        // 4, it is 8 right and 9 below the frame's top-left.
        canvas.DrawCircle(new SKPoint(AbsoluteFrame.Left + Margin.Left + Radius, AbsoluteFrame.Top + Margin.Top + Radius), Radius, paint);
    }

    public bool HitTest(SKPoint location, out ShapePartHit partHit)
    {
        // Hits the whole frame, not just the circle.
        if (AbsoluteFrame.Contains(location))
        {
            partHit = ShapePartHit.Inside;
            return true;
        }

        partHit = ShapePartHit.None;
        return false;
    }
}
