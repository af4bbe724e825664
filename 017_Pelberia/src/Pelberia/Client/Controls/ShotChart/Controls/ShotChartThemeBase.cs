/*
 * Defines the color palette, point blend mode and point-size rule shared by the screen and print
 * themes. Subclasses supply the values, and this base maps shot types to colors and frame sizes to
 * point radii.
 */
using SkiaSharp;
using Pelberia.Client.Controls.ShotChart.ViewModels;

namespace Pelberia.Client.Controls.ShotChart.Controls;

public abstract class ShotChartThemeBase
{
    internal static SKColor DisabledOverlayColor => SKColors.Gray.WithAlpha(64);

    internal abstract SKColor DefaultBackgroundColor { get; }

    internal abstract SKColor EmptyDataBackgroundColor { get; }

    internal abstract SKColor DefaultForegroundColor { get; }

    internal abstract SKColor RectangleSelectionColor { get; }

    internal abstract SKColor PointSelectionColor { get; }

    internal abstract SKColor ZoneSelectionColor { get; }

    protected abstract SKColor PointDefaultColor { get; }

    public abstract SKColor PointHitColor { get; }

    public abstract SKColor PointMissColor { get; }

    public abstract SKColor PointNeutralColor { get; }

    protected abstract float PointRadiusDenominator { get; }

    public abstract SKBlendMode PointBlendMode { get; }

    internal virtual bool IsPrintTheme => false;

    /// <summary>
    /// Default, Hit and Miss each map to their theme color; any other value falls back to black.
    /// </summary>
    internal SKColor GetShotPointColor(ShotPointType shotPointType) => shotPointType switch
    {
        ShotPointType.Default => this.PointDefaultColor,
        ShotPointType.Hit => this.PointHitColor,
        ShotPointType.Miss => this.PointMissColor,
        _ => SKColors.Black,
    };

    /// <summary>
    /// Uses the smaller side, so a 600 by 300 frame with a denominator of 75 gives a radius of 4.
    /// </summary>
    internal float GetShotPointRadius(float frameWidth, float frameHeight) =>
        Math.Min(frameWidth, frameHeight) / this.PointRadiusDenominator;
}
