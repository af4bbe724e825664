using System.Diagnostics.CodeAnalysis;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.MultiGame.VisualFilters;
using Pelberia.Baseball.Model.MultiGame.VisualSettings;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.MultiGame;

/// <summary>
/// Non-generic interface for zone spray chart.
/// </summary>
public interface IZoneSprayChart
{
    /// <summary>
    /// The description of what the report should show the user.
    /// </summary>
    ZoneSprayChartReport Report { get; }

    /// <summary>
    /// The visual filter
    /// </summary>
    VisualFilter VisualFilter { get; }

    /// <summary>
    /// The data filter
    /// </summary>
    DataFilter DataFilter { get; }

    /// <summary>
    /// The type of report.
    /// </summary>
    DataPanelReports ReportType { get; }

    /// <summary>
    /// The report data.
    /// </summary>
    IReportData ReportData { get; set; }

    /// <summary>
    /// The associated name of the report.
    /// </summary>
    string? Name { get; }
    
    /// <summary>
    /// The URL link.
    /// </summary>
    string LinkUrl { get; }

    /// <summary>
    /// The summary of the report.
    /// </summary>
    string Summary { get; }

    /// <summary>
    /// The language code to use for this report.
    /// </summary>
    string? Language { get; }

    /// <summary>
    /// The <see cref="ZoneSprayChartVisualSettings"/> to use when showing the chart.
    /// </summary>
    ZoneSprayChartVisualSettings VisualSettings { get; }

    /// <summary>
    /// A value indicating that the chart should be visible when viewing the audience report stacked.
    /// </summary>
    bool IsVisibleInStackedView { get; set; }
}
