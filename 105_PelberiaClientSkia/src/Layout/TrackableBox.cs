/*
 * Box that can be hit-tested against a point and can skip drawing while a supplied IsHidden
 * callback returns true.
 */
using System;
using SkiaSharp;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;

namespace Pelberia.Client.Skia.Layout;

public class TrackableBox : Box, IHitTestable
{
    public bool IsHoverable { get; set; } = false;
    public bool IsClickable { get; set; } = true;
    public Func<bool> IsHidden { get; set; }

    public bool HitTest(SKPoint location, out ShapePartHit partHit)
    {
        partHit = ShapePartHit.None;
        var frame = AbsoluteFrame;
        // The frame is grown by one pixel on each side, so a point just outside the drawn edge
        // still counts as inside.
        frame.Inflate(1, 1);
        if (frame.Contains(location))
        {
            partHit = ShapePartHit.Inside;
            return true;
        }

        return false;
    }
    
    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        // Hiding is checked on every render, and a null callback means the box is always drawn.
        if (IsHidden != null && IsHidden())
        {
            return;
        }

        base.RenderSelf(canvas, info);
    }
}
