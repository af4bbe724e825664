/*
 * Maps a zone's efficiency to a fill color. Below 0.5 the color blends from the miss color toward
 * the neutral color, and from 0.5 up it blends from neutral toward the hit color. While the static
 * flag is off, the empty-data background color is returned instead.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Controls.ShotChart.Controls;

namespace Pelberia.Client.Controls.ShotChart;

internal static class ZoneEfficiencyCalculator
{
    public static SKColor GetColorForZoneEfficiency(ShotChartThemeBase theme, double efficiency)
    {
        if (!ShowZonesLegendFeatureFlag)
        {
            return theme.EmptyDataBackgroundColor;
        }

        var hitColor = theme.PointHitColor;
        var neutralColor = theme.PointNeutralColor;
        var missColor = theme.PointMissColor;
        var neutralGreenColor = theme.PointNeutralColor;

        // Both halves rescale efficiency to a 0..1 factor: 0.25 gives 0.5 between miss and
        // neutral, and 0.75 gives 0.5 between neutral and hit. Both neutral variables hold the
        // same theme color, so the two halves meet at 0.5.
        var resultColor = efficiency < 0.5
            ? missColor.GetColorGradient(neutralGreenColor, efficiency * 2)
            : neutralColor.GetColorGradient(hitColor, (efficiency - 0.5) * 2);
        
        return resultColor;
    }

    public static bool ShowZonesLegendFeatureFlag { get; set; }
}
