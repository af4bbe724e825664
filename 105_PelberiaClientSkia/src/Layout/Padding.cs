/*
 * Wraps one child view, insets it by an optional Margin, and passes layout, frame resets, hit
 * tests and mouse events through to it. Assigning Child rewires parent links and raises the
 * child's render layer to at least this container's. Layout runs the base layout first, then gives
 * the child the available area shrunk by the margin.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;

namespace Pelberia.Client.Skia.Layout;

public class Padding : BaseContainer, IHitTestable, IMouseInteractive
{
    private View _child;
    private Margin _margin;

    public View Child
    {
        get => _child;
        set
        {
            var previous = _child;
            // Parent links change only when SetAndInvalidate reports a change, and the old child
            // is detached before the new one is attached.
            if (SetAndInvalidate(ref _child, value))
            {
                if (previous != null)
                    previous.Parent = null;
                if (value != null)
                {
                    value.Parent = this;
                    // The enums are compared as ints, so a child at layer 0 under a parent at
                    // layer 2 becomes 2.
                    value.RenderLayerType = (RenderLayerType)Math.Max((int)value.RenderLayerType, (int)RenderLayerType);
                }
            }
        }
    }


    public override IEnumerable<View> Children
    {
        get { yield return Child; }
    }

    public Margin Margin
    {
        get => _margin;
        set => SetAndInvalidate(ref _margin, value);
    }

    public override void Layout(SKRect available)
    {
        base.Layout(available);
        if (Child != null)
        {
            var horizontalMargin = (Margin?.Right ?? 0) + (Margin?.Left ?? 0);
            var verticalMargin = (Margin?.Top ?? 0) + (Margin?.Bottom ?? 0);
            // A null Margin counts as zero on every side. With 100x50 available and Left 10, Right
            // 5, Top 4, Bottom 6, the child gets (10,4) sized 85x40. Sizes clamp at zero.
            var childAvailable = SKRect.Create(
                Margin?.Left ?? 0, 
                Margin?.Top ?? 0,
                Math.Max(0, available.Width - horizontalMargin), 
                Math.Max(0, available.Height - verticalMargin));

            Child.LayoutIfNeeded(childAvailable);
        }
    }

    public override void ResetAbsoluteFrame()
    {
        base.ResetAbsoluteFrame();
        _child?.ResetAbsoluteFrame();
    }

    public virtual bool HitTest(SKPoint location, out ShapePartHit partHit)
    {
        // A child that can't be hit-tested counts as a miss with ShapePartHit.None.
        if (Child is not IHitTestable hitTest)
        {
            partHit = ShapePartHit.None;
            return false;
        }

        return hitTest.HitTest(location, out partHit);
    }

    /// <summary>
    /// Mouse events reach the child only when it implements IMouseInteractive. Otherwise they are
    /// dropped.
    /// </summary>
    public override void MouseDoubleClick(MouseEventData eventData)
    {
        (Child as IMouseInteractive)?.MouseDoubleClick(eventData);
    }

    public override void MouseDown(MouseEventData eventData)
    {
        (Child as IMouseInteractive)?.MouseDown(eventData);
    }

    public override void MouseLeave(MouseEventData eventData)
    {
        (Child as IMouseInteractive)?.MouseLeave(eventData);
    }

    public override void MouseMove(MouseEventData eventData)
    {
        (Child as IMouseInteractive)?.MouseMove(eventData);
    }

    public override void MouseUp(MouseEventData eventData)
    {
        (Child as IMouseInteractive)?.MouseUp(eventData);
    }

    public override void MouseScroll(int deltaX, int deltaY, MouseEventData eventData)
    {
        (Child as IMouseInteractive)?.MouseScroll(deltaX, deltaY, eventData);
    }
}
