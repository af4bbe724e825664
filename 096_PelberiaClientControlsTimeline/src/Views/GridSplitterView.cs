/*
 * Invisible splitter hot spot that reports the highest possible ZIndex, draws nothing and only
 * switches the cursor. It shows a resize cursor matching its axis while hovered and an arrow on
 * leave.
 */
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Extensions;
using SkiaSharp;
using System;

namespace Pelberia.Client.Controls.Timeline.Views;

internal class GridSplitterView : View, IHitTestable, IMouseInteractive
{
    public const float HitTestExpand = 3;

    readonly INativeHost _host;
    readonly ResizeMode _mode;

    public override uint ZIndex => uint.MaxValue;

    internal GridSplitterView(INativeHost host, ResizeMode mode)
    {
        // A null host throws at construction, since the mouse handlers call it.
        _host = host ?? throw new ArgumentNullException(nameof(host));
        _mode = mode;
    }

    public bool HitTest(SKPoint location, out ShapePartHit hitPoint)
    {
        hitPoint = ShapePartHit.None;

        // The hit area grows by HitTestExpand only along the resize axis, so a thin splitter is
        // easier to grab without lengthening it.
        if (AbsoluteFrame.InflateBy(_mode == ResizeMode.Horizontal ? HitTestExpand : 0, _mode == ResizeMode.Vertical ? HitTestExpand : 0).Contains(location))
        {
            hitPoint = ShapePartHit.Inside;
            return true;
        }

        return false;
    }

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
    }

    public override void MouseLeave(MouseEventData eventData)
    {
        _host.SetCursor(SkiaCursorType.Arrow);
        return;
    }

    public override void MouseMove(MouseEventData eventData)
    {
        switch (_mode)
        {
            case ResizeMode.Horizontal: _host.SetCursor(SkiaCursorType.ResizeHorizontal); break;
            case ResizeMode.Vertical: _host.SetCursor(SkiaCursorType.ResizeVertical); break;
        }
    }

    internal enum ResizeMode
    {
        Horizontal,
        Vertical
    };
}
