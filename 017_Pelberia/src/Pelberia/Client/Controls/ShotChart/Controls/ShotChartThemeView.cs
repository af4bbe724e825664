/*
 * Base view for shot chart controls; each starts with a new screen theme that callers may replace.
 */
using SkiaSharp;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Controls.ShotChart.Controls;

public abstract class ShotChartThemeView : View
{
    internal ShotChartThemeBase ShotChartTheme { get; set; } = new ShotChartScreenTheme();
}
