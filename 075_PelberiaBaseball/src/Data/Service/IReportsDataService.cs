/*
 * Handles reports. It builds a data panel report from a filter and report type, saves, loads,
 * updates and deletes reports by id or for a user, and saves the stacked-view visibility of spray
 * charts.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Core.UIModel;

namespace Pelberia.Baseball.Data.Service;

public interface IReportsDataService
{
    /// <summary>
    /// Marked obsolete with error set to true, so calling this member, or any other member here
    /// marked the same way, fails to compile.
    /// </summary>
    [Obsolete("TODO: Remove ...", true)]
    Task<IEnumerable<ZoneSprayChartReport>> GetMultiGameReports(CancellationToken cancellationToken);

    [Obsolete("TODO: Remove ...", true)]
    Task LoadReportCharts(ZoneSprayChartReport report, CancellationToken cancellationToken = default);

    [Obsolete("Replace with single save method.", true)]
    Task AddMultiGameReport(ZoneSprayChartReport report);

    [Obsolete("Replace with single save method.", true)]
    Task AddZoneSprayChart(ZoneSprayChart chart);

    [Obsolete("Replace with single save method.", true)]
    Task UpdateZoneSprayChart(ZoneSprayChart chart);

    /// <summary>
    /// The only zone spray chart method here not marked obsolete. It takes many charts in one call.
    /// </summary>
    Task SaveZoneSprayChartsVisibilityInStackedView(IEnumerable<ZoneSprayChart> charts);

    [Obsolete("Replace with single save method.", true)]
    Task RemoveZoneSprayChart(ZoneSprayChart chart);

    Task<IReportData> GetDataPanelReport(DataFilter filter, DataPanelReports reportType, IProgress<string> progressReporter = null, CancellationToken cancellationToken = default);

    Task DeleteReport(string reportId, CancellationToken cancellationToken = default);

    Task DeleteReports(IEnumerable<string> reportIds, CancellationToken cancellationToken = default);

    Task UpdateReports(IEnumerable<Report> reports, CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns a string, while the delete and load methods take reports by string id.
    /// </summary>
    Task<string> SaveReport(Report report, CancellationToken cancellationToken = default);

    Task<IEnumerable<Report>> LoadUserReports(string userId, CancellationToken cancellationToken = default);

    Task<Report> LoadReport(string reportId, CancellationToken cancellationToken = default);
}
