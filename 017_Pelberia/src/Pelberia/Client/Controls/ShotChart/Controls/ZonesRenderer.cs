/*
 * Draws court zones and their statistics labels onto a canvas. Both methods prepend the given
 * matrix to the canvas's current transform, so zone paths and label positions are read in zone
 * coordinates, and both restore the canvas in a finally block. DrawZones fills the hovered zone
 * with the selection color and outlines every zone. DrawZonesLabels draws, per zone, a shadowed
 * rounded badge colored by efficiency, holding a percentage and a hits-over-attempts line, with an
 * extra outline for selected zones outside the print theme.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Client.Controls.ShotChart.ViewModels;

namespace Pelberia.Client.Controls.ShotChart.Controls;

public static class ZonesRenderer
{
    public static void DrawZones(
        ShotChartThemeBase shotChartTheme,
        SKCanvas canvas,
        SKMatrix matrix,
        CourtInfoViewModel courtInfoViewModel)
    {
        canvas.Save();
        // PreConcat applies the zone matrix before the existing transform, so zone coordinates are
        // mapped into the caller's canvas space instead of replacing it.
        canvas.SetMatrix(canvas.TotalMatrix.PreConcat(matrix));
        try
        {
            foreach (var zone in courtInfoViewModel.Zones)
            {
                // The hovered highlight is drawn before the outline so the outline stays visible
                // on top of it.
                if (courtInfoViewModel.HoveredZone == zone)
                {
                    using var selectionPaint = new SKPaint
                    {
                        Color = shotChartTheme.ZoneSelectionColor,
                        Style = SKPaintStyle.StrokeAndFill,
                        StrokeWidth = 3,
                        IsAntialias = true,
                    };
                    canvas.DrawPath(zone.Path, selectionPaint);
                }

                using var outlinePaint = new SKPaint
                {
                    Color = shotChartTheme.DefaultForegroundColor,
                    Style = SKPaintStyle.Stroke,
                    StrokeWidth = 3,
                    IsAntialias = true,
                };
                canvas.DrawPath(zone.Path, outlinePaint);
            }
        }
        finally
        {
            canvas.Restore();
        }
    }

    public static void DrawZonesLabels(
        ShotChartThemeBase shotChartTheme,
        SKCanvas canvas,
        SKMatrix matrix,
        CourtInfoViewModel courtInfoViewModel)
    {
        canvas.Save();
        canvas.SetMatrix(canvas.TotalMatrix.PreConcat(matrix));

        try
        {
            foreach (var zone in courtInfoViewModel.Zones)
            {
                const int xPadding = 6;

                var efficiency =
                    zone.Efficiency ?? 0.0;

                // At most one decimal is kept: 0.456 becomes 45.6 and 0.5 becomes 50.
                var valueStr =
                    $"{efficiency * 100:0.#}";

                var valueLabelText =
                    $"{zone.Hits}/{zone.Attempts}";

                // The value text is centered 3 left of the label position to leave room for the
                // percent sign on its right, and its baseline sits on the label position.
                var valueLabelPoint =
                    new SKPoint(
                        zone.LabelPosition.X - xPadding / 2f,
                        zone.LabelPosition.Y - (0 /* descent */) + 0.0f);

                // The attempts line baseline sits 17 below the label position.
                var attemptsLabelPoint =
                    new SKPoint(
                        zone.LabelPosition.X,
                        zone.LabelPosition.Y + 7.0f + 10.0f);

                using var valuePaint = new SKPaint
                {
                    IsAntialias = true,
                    Color = shotChartTheme.DefaultForegroundColor,
                    TextAlign = SKTextAlign.Center,
                    TextSize = 20,
                    FakeBoldText = true,
                };

                using var attemptsPaint = new SKPaint
                {
                    IsAntialias = true,
                    Color = shotChartTheme.DefaultForegroundColor,
                    TextAlign = SKTextAlign.Center,
                    TextSize = 14,
                };

                using var backgroundTextPaint = new SKPaint
                {
                    IsAntialias = true,
                    Color = shotChartTheme.DefaultForegroundColor,
                    TextAlign = SKTextAlign.Center,
                    TextSize = 10,
                };

                // The color is computed from the zero-substituted efficiency first and replaced
                // below when the zone has no efficiency.
                var efficiencyBackgroundColor =
                    ZoneEfficiencyCalculator
                        .GetColorForZoneEfficiency(shotChartTheme, efficiency);

                // With no efficiency the badge shows only "None" in the empty-data color, and the
                // attempts line moves up 12 so it sits nearer the badge center with no value line
                // above it.
                if (zone.Efficiency == null)
                {
                    efficiencyBackgroundColor =
                        shotChartTheme.EmptyDataBackgroundColor;

                    valueStr = "";
                    valueLabelText = "None";
                    attemptsLabelPoint.Offset(0.0f, -8 - 4);
                }

                // All three text paints share one color, derived from the foreground and the badge
                // color through MakeContrastedTo with 40.
                attemptsPaint.Color =
                    backgroundTextPaint.Color =
                        shotChartTheme.DefaultForegroundColor.MakeContrastedTo(
                            efficiencyBackgroundColor, 40.0f);

                valuePaint.Color = attemptsPaint.Color;

                var valueLabelSize =
                    SkiaTextUtils.MeasureTextSafeToRect(valuePaint, valueStr);

                var attemptsLabelSize =
                    SkiaTextUtils.MeasureTextSafeToRect(attemptsPaint, valueLabelText);

                // Width is the wider label, at least 50, plus 10, and height is 1.5 times both
                // label heights plus 10. For labels 40 and 30 wide and 15 and 11 high this gives
                // 60 by 49.
                var backgroundSize =
                    new SKSize(
                        Math.Max(Math.Max(valueLabelSize.Width, attemptsLabelSize.Width), 50) +
                        xPadding + 4,
                        ((valueLabelSize.Height + attemptsLabelSize.Height) * 1.5f) + 10);

                // The badge is centered on the label position, so the text positions above are
                // offsets from its middle.
                var backgroundRect =
                    new SKRect(
                        zone.LabelPosition.X - backgroundSize.Width / 2f,
                        zone.LabelPosition.Y - backgroundSize.Height / 2f,
                        zone.LabelPosition.X + backgroundSize.Width / 2f,
                        zone.LabelPosition.Y + backgroundSize.Height / 2f);

                using var shadowFilter =
                    SKImageFilter.CreateDropShadow(5, 5, 10, 10, SKColors.Black.WithAlpha(128));

                using var backgroundPaint = new SKPaint
                {
                    IsAntialias = true,
                    Color = efficiencyBackgroundColor,
                    Style = SKPaintStyle.StrokeAndFill,
                    ImageFilter = shadowFilter,
                };

                canvas.DrawRoundRect(
                    backgroundRect,
                    new SKSize(5, 5),
                    backgroundPaint);

                // Print themes never show the selection outline.
                if (courtInfoViewModel.SelectedZones.Contains(zone) && !shotChartTheme.IsPrintTheme)
                {
                    using var selectionOutlinePaint = new SKPaint
                    {
                        IsAntialias = true,
                        Color = shotChartTheme.PointSelectionColor,
                        Style = SKPaintStyle.Stroke,
                        StrokeWidth = 2,
                    };
                    canvas.DrawRoundRect(
                        backgroundRect,
                        new SKSize(5, 5),
                        selectionOutlinePaint);
                }

                // Efficiency label
                canvas.DrawText(
                    valueStr,
                    valueLabelPoint,
                    valuePaint);

                // The percent sign is skipped for zones without efficiency; otherwise it starts 6
                // past the right edge of the centered value text.
                if (!string.IsNullOrEmpty(valueStr))
                {
                    // % symbol
                    canvas.DrawText(
                        "%",
                        valueLabelPoint.OffsetBy(valueLabelSize.Width / 2f + xPadding, 0),
                        backgroundTextPaint);
                }

                // Attempts label
                canvas.DrawText(
                    valueLabelText,
                    attemptsLabelPoint,
                    attemptsPaint);
            }
        }
        finally
        {
            canvas.Restore();
        }
    }
}
