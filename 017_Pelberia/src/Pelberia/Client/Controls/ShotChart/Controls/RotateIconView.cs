/*
 * Draws a fixed SVG-path icon, unscaled, in its laid-out frame. Layout uses ExplicitLayoutBounds
 * when set. Otherwise it places an icon-sized box at the top-left of the available area with a
 * 10-unit margin, clipped to that area. The icon is drawn from the frame's top-left corner, pushed
 * down by TopMargin. It is gray unless IsHovered selects the theme foreground.
 */
using SkiaSharp;

namespace Pelberia.Client.Controls.ShotChart.Controls;

public class RotateIconView : ShotChartThemeView
{
    private const float TopMargin = 2f;
    private readonly SKPath _rotateIcon;

    public bool IsHovered { get; set; }

    internal SKRect? ExplicitLayoutBounds { get; set; }

    public RotateIconView()
    {
        // Simple "refresh" arrow icon path
        _rotateIcon = SKPath.ParseSvgPathData("m 20.9 10.436 v 0.5 h 3 l -4.29 4.23 -4.23 -4.23 h 3 v -0.5 a 8 8 0 1 0 -8.48 7.93 v 2.52 a 10.45 10.45 0 1 1 11 -10.45 z");
    }

    public SKSize IconSize => _rotateIcon.Bounds.Size;

    public override void Layout(SKRect available)
    {
        if (ExplicitLayoutBounds is SKRect explicitBounds)
        {
            base.Layout(explicitBounds);
            return;
        }

        var rect = new SKRect(
            available.Left + 10,
            available.Top + 10,
            available.Left + 10 + _rotateIcon.Bounds.Width,
            available.Top + 10 + _rotateIcon.Bounds.Height);

        available.Intersect(rect);
        base.Layout(available);
    }

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        if (canvas.QuickReject(this.AbsoluteFrame)) return;

        // Lets the frame be up to 0.1 smaller than the icon, so a frame 23.95 wide still draws an
        // icon 24 wide. Anything smaller skips rendering.
        if (this.AbsoluteFrame.Width - _rotateIcon.Bounds.Width < -0.1f ||
            this.AbsoluteFrame.Height - _rotateIcon.Bounds.Height < -0.1f)
        {
            return;
        }

        canvas.Save();
        try
        {
            canvas.Translate(this.AbsoluteFrame.Left, this.AbsoluteFrame.Top + TopMargin);
            canvas.DrawPath(_rotateIcon, new SKPaint
            {
                Color = IsHovered ? this.ShotChartTheme.DefaultForegroundColor : SKColors.Gray,
                Style = SKPaintStyle.Fill,
                IsAntialias = true,
            });
        }
        finally
        {
            canvas.Restore();
        }
    }
}
