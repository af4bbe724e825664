namespace Pelberia.Baseball.App.MultiGame;

/// <summary>
/// What a multi-game PDF report holds: the chart on screen or all the report's charts, each with
/// its stats or as images only.
/// </summary>
public enum MultigamePdfReportType
{
    SingleChart,
    SingleChartImagesOnly,
    AllCharts,
    AllChartsImagesOnly
}
