using SkiaSharp;
using Pelberia.Client.Controls.ShotChart.ViewModels;

namespace Pelberia.Client.Controls.ShotChart.Controls;

public class CourtLegendView : ShotChartThemeView
{
    /// <summary>
    /// Represents the view model containing information about the court is being presented.
    /// </summary>
    /// <remarks>
    /// I Hate not having a constraint of non-nullable type... I need to make sure that this is not null before using it in the render function...
    /// </remarks>
    public CourtInfoViewModel? CourtInfoViewModel { get; set; }

    /// <summary>
    /// Renders the court legend on the provided canvas by drawing shot point indicators
    /// for "Made" and "Missed" hits, or zone efficiency levels, based on the court's zoning type.
    /// </summary>
    /// <param name="canvas">The SKCanvas instance used for rendering.</param>
    /// <param name="info">The SKImageInfo instance providing rendering dimensions and details.</param>
    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        if (this.CourtInfoViewModel == null) return;
        // Skips all drawing when the frame lies entirely outside the clip.
        if (canvas.QuickReject(this.AbsoluteFrame)) return;

        // Width is passed for both arguments, so the size follows the frame width only.
        var pointSize = ShotChartTheme.GetShotPointRadius(AbsoluteFrame.Width, AbsoluteFrame.Width);
        // The paint and font are cached once under fixed keys, so later changes to theme or size
        // do not reach them.
        var textPaint = this.RenderCache.GetOrCreateItem("text", () => new SKPaint() { Color = ShotChartTheme.DefaultForegroundColor });
        var font = this.RenderCache.GetOrCreateItem("font", () => new SKFont() { Size = pointSize * 3 });

        if (this.CourtInfoViewModel.Zoning == Pelberia.Client.Skia.Shapes.Abstraction.ShotChart.ShotChartZoning.Zones11)
        {
            // Positions are counted back from the right edge in multiples of the point radius.
            // With a radius of 2, the Made dot sits 64 px from the right.
            canvas.DrawCircle(this.AbsoluteFrame.Right - pointSize * 32, this.AbsoluteFrame.MidY, pointSize * 1.2f, GetShotPointPaint(ShotPointType.Hit));
            // Adding font size divided by 2.5 to MidY puts the text baseline about level with the
            // centre of the dot.
            canvas.DrawText("Made", this.AbsoluteFrame.Right - pointSize * 29, this.AbsoluteFrame.MidY + (font.Size / 2.5f), font, textPaint);

            canvas.DrawCircle(this.AbsoluteFrame.Right - pointSize * 15, this.AbsoluteFrame.MidY, pointSize * 1.2f, GetShotPointPaint(ShotPointType.Miss));
            canvas.DrawText("Missed", this.AbsoluteFrame.Right - pointSize * 12, this.AbsoluteFrame.MidY + (font.Size / 2.5f), font, textPaint);
        }
        else if (ZoneEfficiencyCalculator.ShowZonesLegendFeatureFlag)
        {
            canvas.DrawText("Low", this.AbsoluteFrame.Right - pointSize * 39, this.AbsoluteFrame.MidY + (font.Size / 2.5f), font, textPaint);

            // Seven swatches. Efficiency runs 1.0, 0.857 … down to 0.143, and i=0 (the highest)
            // lands nearest to "High" on the right.
            for (int i = 0; i < 7; i++)
            {
                var efficiency = 1.0 - (i / 7.0);
                var color = ZoneEfficiencyCalculator.GetColorForZoneEfficiency(this.ShotChartTheme, efficiency);
                // Keyed by index only, so a cached colour stays as it is after a theme change.
                var paint = this.RenderCache.GetOrCreateItem(i.ToString(), () => new SKPaint { Color = color, IsAntialias = true, });
                canvas.DrawCircle(this.AbsoluteFrame.Right - pointSize * (i * 3 + 12), this.AbsoluteFrame.MidY, pointSize * 1.2f, paint);
            }

            canvas.DrawText("High", this.AbsoluteFrame.Right - pointSize * 9, this.AbsoluteFrame.MidY + (font.Size / 2.5f), font, textPaint);
        }
    }

    /// <summary>
    /// Cached by shot type name, so each type's paint is built once per render cache.
    /// </summary>
    private SKPaint GetShotPointPaint(ShotPointType shotPointType) => this.RenderCache.GetOrCreateItem(shotPointType.ToString(), () =>
    {
        var color = ShotChartTheme.GetShotPointColor(shotPointType);
        return new SKPaint { Color = color, IsAntialias = true, };
    });
}
