using Svg.Skia;
using SkiaSharp;
using Pelberia.Client.Controls.ShotChart.Utilities;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;

namespace Pelberia.Client.Controls.ShotChart.Controls;

public class CourtView : ShotChartThemeView
{
    /// <summary>
    /// Represents the view model containing information about the court is being presented.
    /// </summary>
    /// <remarks>
    /// I Hate not having a constraint of non-nullable type... I need to make sure that this is not null before using it in the render function...
    /// </remarks>
    public CourtInfoViewModel? CourtInfoViewModel { get; set; }

    /// <summary>
    /// Zone labels are drawn only when this is true, inside the rotated block.
    /// </summary>
    public bool ShowZonesLabels { get; set; } = true;

    public bool ShowCourtTypeLabel { get; set; } = false;

    /// <summary>
    /// Quarter turns applied to the whole court. Layout reads this too, so set it before layout.
    /// </summary>
    public int CourtRotationQuarters { get; set; } = 0;

    /// <summary>
    /// Renders the court image and overlays on the canvas using the provided SKCanvas and SKImageInfo.
    /// </summary>
    /// <param name="canvas">The canvas where the court view will be drawn.</param>
    /// <param name="info">Information about the image being rendered, including width and height.</param>
    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        if (this.CourtInfoViewModel == null) return;

        if (canvas.QuickReject(this.AbsoluteFrame)) return;

        // Layout returns early when Picture is null, but this line still dereferences it.
        var picture = this.CourtInfoViewModel.CourtSvg;
        var original = picture.Picture!.CullRect;
        var scaleX = this.AbsoluteFrame.Width / original.Width;
        var scaleY = this.AbsoluteFrame.Height / original.Height;
        // A uniform scale keeps the court's aspect ratio; whichever axis has less room sets it.
        var uniformScale = Math.Min(scaleX, scaleY);

        // x/top here are probably just dumb hacks, but I can't think of a better way without changing how these was laid out
        var matrix = SKMatrix.CreateScaleTranslation(uniformScale, uniformScale, this.AbsoluteFrame.Left, this.AbsoluteFrame.Top);

        // The picture's bounds in frame coordinates, used for the background and the outline.
        var scaledRect = matrix.MapRect(picture.Picture.CullRect);

        canvas.Save();
        try
        {
            // Rotates about the frame centre so the court turns in place. Restore undoes it, so
            // the type label below is never rotated.
            if (CourtRotationQuarters != 0)
            {
                canvas.Translate(AbsoluteFrame.MidX, AbsoluteFrame.MidY);
                canvas.RotateDegrees(CourtRotationQuarters * 90f);
                canvas.Translate(-AbsoluteFrame.MidX, -AbsoluteFrame.MidY);
            }

            // background
            using var backgroundPaint = new SKPaint() { Color = ShotChartTheme.DefaultBackgroundColor };
            canvas.DrawRect(scaledRect, backgroundPaint);

            // outline
            scaledRect.Inflate(-1, 0);
            // Inflating by -1 horizontally keeps the 2 px stroke from spilling past the left and
            // right edges.
            using var outlinePaint = new SKPaint() { Color = ShotChartTheme.DefaultForegroundColor, Style = SKPaintStyle.Stroke, StrokeWidth = 2, IsAntialias = true };
            canvas.DrawRect(scaledRect, outlinePaint);

            this.DrawCourtLines(canvas, picture, matrix);
            // The zones share the court's matrix and rotation, so the shading lines up with the
            // lines.
            ZonesRenderer.DrawZones(this.ShotChartTheme, canvas, matrix, this.CourtInfoViewModel);

            if (this.ShowZonesLabels)
            {
                ZonesRenderer.DrawZonesLabels(this.ShotChartTheme, canvas, matrix, this.CourtInfoViewModel);
            }
        }
        finally
        {
            canvas.Restore();
        }

        if (this.ShowCourtTypeLabel)
        {
            // Scales with the court. At a scale of 0.5 the font is 15 px.
            var fontSize = 30f * uniformScale;
            using var labelFont = new SKFont() { Size = fontSize };
            using var labelPaint = new SKPaint { Color = this.ShotChartTheme.DefaultForegroundColor, TextAlign = SKTextAlign.Right };
            canvas.DrawText(this.CourtInfoViewModel.Court.ToAbbreviation(), this.AbsoluteFrame.Right - fontSize * 2, this.AbsoluteFrame.Bottom - (fontSize / 2f), labelFont, labelPaint);
        }
    }

    private void DrawCourtLines(SKCanvas canvas, SKSvg svg, SKMatrix matrix)
    {
        SKPaint? paint = null;
        // A fixed mid-grey for zoned courts keeps the lines from competing with the zone shading.
        var color = this.CourtInfoViewModel!.Zoning == ShotChartZoning.Zones11
            ? this.ShotChartTheme.DefaultForegroundColor
            : new SKColor(128, 128, 128, 255);

        // On screen, SrcIn recolours every SVG stroke to a single colour. In print, the SVG keeps
        // its own colours because the paint stays null.
        if (!ShotChartTheme.IsPrintTheme)
        {
            // Cached per zoning so that each colour gets its own filter.
            paint = RenderCache.GetOrCreateItem("svg" + this.CourtInfoViewModel.Zoning.ToString(), () => new SKPaint
            {
                ColorFilter = SKColorFilter.CreateBlendMode(color, SKBlendMode.SrcIn),
            });
        }
        canvas.DrawPicture(svg.Picture!, ref matrix, paint);
    }

    /// <summary>
    /// Lays out the court view within the specified available rectangle, maintaining the court's aspect ratio.
    /// </summary>
    /// <param name="available">The available rectangle within which to lay out the court view.</param>
    /// <remarks>
    /// This method calculates the appropriate size for the court view based on its content and adjusts its position to ensure
    /// it fits within the available space while preserving its aspect ratio. The calculated rectangle is stored internally
    /// for use during rendering.
    /// </remarks>
    public override void Layout(SKRect available)
    {
        if (CourtInfoViewModel == null) return;

        var picture = this.CourtInfoViewModel.CourtSvg;
        var size = picture?.Picture?.CullRect.Size;
        if (size is not SKSize svgSize)
        {
            return;
        }

        // A sideways court fits into the available space with width and height swapped, so after
        // the turn it still fits.
        var effectiveAvailable = CourtRotationHelper.IsSideways(CourtRotationQuarters)
            ? SwapDimensions(available)
            : available;

        var rectangle = effectiveAvailable.AspectFit(svgSize);

        base.Layout(rectangle);
    }

    /// <summary>
    /// Keeps the centre and swaps width and height. A 200x100 rect centred at (100,50) becomes
    /// 100x200 with the same centre.
    /// </summary>
    private static SKRect SwapDimensions(SKRect rect)
    {
        return SKRect.Create(
            rect.MidX - (rect.Height / 2f),
            rect.MidY - (rect.Width / 2f),
            rect.Height,
            rect.Width);
    }
}
