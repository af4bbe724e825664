/*
 * Dark theme for on-screen charts, with a dark background, a light gray foreground and visible,
 * partly transparent selection colors. Because IsPrintTheme is false, CourtView tints the court
 * lines.
 */
using SkiaSharp;

namespace Pelberia.Client.Controls.ShotChart.Controls;

internal class ShotChartScreenTheme : ShotChartThemeBase
{
    internal override bool IsPrintTheme => false;

    internal override SKColor DefaultBackgroundColor => SKColor.Parse("#212529");

    internal override SKColor EmptyDataBackgroundColor => new(64, 64, 64);

    internal override SKColor DefaultForegroundColor => SKColors.LightGray;

    internal override SKColor RectangleSelectionColor => SKColors.LightGray;

    internal override SKColor PointSelectionColor => SKColors.WhiteSmoke.WithAlpha(128);

    internal override SKColor ZoneSelectionColor => new(80, 80, 80, 128);

    protected override SKColor PointDefaultColor => SKColors.White;

    public override SKColor PointHitColor => new(255, 64, 64);

    public override SKColor PointMissColor => new(64, 128, 255);

    public override SKColor PointNeutralColor => SKColors.Gray;

    /// <summary>
    /// A frame whose smaller side is 300 gives a shot point radius of 300 / 75 = 4.
    /// </summary>
    protected override float PointRadiusDenominator => 75f;

    /// <summary>
    /// Lighten keeps the lighter of the point color and the color beneath it, per channel.
    /// </summary>
    public override SKBlendMode PointBlendMode => SKBlendMode.Lighten;
}
