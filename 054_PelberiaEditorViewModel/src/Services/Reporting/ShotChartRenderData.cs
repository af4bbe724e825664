/*
 * Holds what a report needs to render one shot chart: an optional title, the picture, the shot
 * points, and the court and sport.
 */
using SkiaSharp;

using Pelberia.Client.Controls.ShotChart.Enums;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;

namespace Pelberia.Editor.ViewModel.Services.Reporting;

public sealed class ShotChartRenderData
{
    public string? Title { get; set; }

    /// <summary>
    /// Must be set in the initializer, though null is allowed.
    /// </summary>
    public required SKPicture? Picture { get; init; }

    public required ShotPoint[] Points { get; init; }

    public ShotChartCourt? Court { get; init; }

    public ShotChartSport Sport { get; init; }
}
