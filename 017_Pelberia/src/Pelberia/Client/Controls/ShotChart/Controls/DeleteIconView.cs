/*
 * Draws a filled icon from fixed SVG path data inside its laid-out frame, after scaling it up by
 * IconScale once at construction. Layout uses ExplicitLayoutBounds when set. Otherwise it places
 * an icon-sized box in the top-right corner of the available area with a 10-unit margin, clipped
 * to that area. Rendering skips any frame smaller than the icon and centers the icon in the frame.
 * The icon uses the theme foreground when IsHovered is set and gray otherwise.
 */
using SkiaSharp;

namespace Pelberia.Client.Controls.ShotChart.Controls;

public class DeleteIconView : ShotChartThemeView
{
    private const float IconScale = 1.25f;
    private readonly SKPath _deleteIcon;

    public bool IsHovered { get; set; }

    internal SKRect? ExplicitLayoutBounds { get; set; }

    public DeleteIconView()
    {
        _deleteIcon = SKPath.ParseSvgPathData("M 15,3 L 11,3 11,0 4,0 4,3 0,3 0,4 2,4 2,18 13,18 13,4 15,4 Z M 5,1 L 10,1 10,3 5,3 Z M 12,17 L 3,17 3,4 12,4 M 5,5 L 6,5 6,16 5,16 M 9,5 L 10,5 10,16 9,16 Z");
        // Scaling the path itself rather than the canvas makes Bounds and IconSize report the
        // scaled size that layout and rendering compare against.
        _deleteIcon.Transform(SKMatrix.CreateScale(IconScale, IconScale));
    }

    public SKSize IconSize => _deleteIcon.Bounds.Size;

    public override void Layout(SKRect available)
    {
        if (ExplicitLayoutBounds is SKRect explicitBounds)
        {
            base.Layout(explicitBounds);
            return;
        }

        // Default: top-right corner with a 10px margin
        var rect = new SKRect(
            available.Right - 10 - _deleteIcon.Bounds.Width,
            available.Top + 10,
            available.Right - 10,
            available.Top + 10 + _deleteIcon.Bounds.Height);

        available.Intersect(rect);
        base.Layout(available);
    }

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        if (canvas.QuickReject(this.AbsoluteFrame)) return;

        if (this.AbsoluteFrame.Width < _deleteIcon.Bounds.Width ||
            this.AbsoluteFrame.Height < _deleteIcon.Bounds.Height)
        {
            return;
        }

        canvas.Save();
        try
        {
            // Centers the icon in a frame larger than it: a frame 30 wide holding an icon 20 wide
            // gives dx = 5.
            var dx = (this.AbsoluteFrame.Width - _deleteIcon.Bounds.Width) / 2;
            var dy = (this.AbsoluteFrame.Height - _deleteIcon.Bounds.Height) / 2;

            canvas.Translate(this.AbsoluteFrame.Left + dx, this.AbsoluteFrame.Top + dy);
            canvas.DrawPath(_deleteIcon, new SKPaint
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
