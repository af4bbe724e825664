/*
 * Supplies the fixed colors for drawing a shot chart and two helpers: one maps a shot point type
 * to its fill color, the other sizes shot points to the frame.
 */
using System;
using SkiaSharp;
using Pelberia.Client.Controls.ShotChart.ViewModels;

namespace Pelberia.Client.Controls.ShotChart.Controls;

public static class ShotChartThemes
{
    public static readonly SKColor DefaultBackgroundColor = SKColor.Parse("#212529");
    public static readonly SKColor DisabledOverlayColor = SKColors.Gray.WithAlpha(64);
    public static readonly SKColor DefaultForegroundColor = SKColors.LightGray;
    public static readonly SKColor RectangleSelectionColor = SKColors.LightGray;
    public static readonly SKColor PointSelectionColor = SKColors.WhiteSmoke.WithAlpha(128);

    public static readonly SKColor PointDefaultColor = SKColors.White;
    public static readonly SKColor PointHitColor = new(255, 64, 64, 255);
    public static readonly SKColor PointMissColor = new(64, 128, 255, 255);


    public static SKColor GetColor(this ShotPointType shotPointType)
    {
        // Any value outside the three listed point types falls back to black.
        return shotPointType switch
        {
            ShotPointType.Default => PointDefaultColor,
            ShotPointType.Hit => PointHitColor,
            ShotPointType.Miss => PointMissColor,
            _ => SKColors.Black
        };
    }

    public static float GetShotPointRadius(float frameWidth, float frameHeight)
    {
        // Scales with the shorter frame side, so a 1500 by 750 frame gives a radius of 750 / 75 =
        // 10.
        return Math.Min(frameWidth, frameHeight) / 75.0f;
    }
}
