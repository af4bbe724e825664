/*
 * Light theme for printed charts, with a white background, a dark gray foreground and transparent
 * selection colors so selection highlights don't show. Because IsPrintTheme is true, CourtView
 * draws the court lines in their own colors instead of tinting them.
 */
using SkiaSharp;

namespace Pelberia.Client.Controls.ShotChart.Controls;

internal class ShotChartPrintTheme : ShotChartThemeBase
{
    internal override bool IsPrintTheme => true;

    internal override SKColor DefaultBackgroundColor => SKColors.White;

    internal override SKColor EmptyDataBackgroundColor => new(224, 224, 224);

    internal override SKColor DefaultForegroundColor => new(64, 64, 64);

    internal override SKColor RectangleSelectionColor => SKColors.Transparent;

    internal override SKColor PointSelectionColor => SKColors.Transparent;

    internal override SKColor ZoneSelectionColor => SKColors.Transparent;

    protected override SKColor PointDefaultColor => new(16, 16, 16, 255);

    public override SKColor PointHitColor => new(255, 64, 64);

    public override SKColor PointMissColor => new(64, 128, 255);

    public override SKColor PointNeutralColor => SKColors.Gray;

    /// <summary>
    /// Larger than the screen theme's 75, so points come out smaller: a frame whose smaller side is
    /// 400 gives a radius of 4.
    /// </summary>
    protected override float PointRadiusDenominator => 100f;

    public override SKBlendMode PointBlendMode => SKBlendMode.Darken;
}
