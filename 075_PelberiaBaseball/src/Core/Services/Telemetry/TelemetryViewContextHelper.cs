/*
 * Sets and resolves the main tab's telemetry view context. The "Reports" area is routed through
 * ReportsTelemetryHelper so that its context names the selected report, and for the action context
 * also the tab.
 */
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Infrastructure.Telemetry;
using Pelberia.Baseball.Core.Services.Telemetry;

namespace Pelberia.Baseball.Core.Services.Telemetry;

/// <summary>
/// Applies and resolves the main tab view context used by telemetry.
/// </summary>
public static class TelemetryViewContextHelper
{
    public static void ApplyMainTabContext(string viewArea, string viewDetails)
    {
        // A blank view area leaves the current context unchanged. A null detail falls back to the
        // area name.
        if (string.IsNullOrWhiteSpace(viewArea))
        {
            return;
        }

        TelemetryViewContext.ApplyMainTabViewContext(viewArea, viewDetails ?? viewArea);
    }

    public static string ResolveMainTabActionContext(string viewArea, IDataPanelStateProvider dataPanelState)
    {
        // Only the exact string "Reports" is treated specially; any other area is returned as it
        // is.
        if (viewArea == "Reports")
        {
            return ReportsTelemetryHelper.ResolveReportsActionContext(dataPanelState);
        }

        return viewArea;
    }

    public static string ResolveMainTabViewDetails(string viewArea, IDataPanelStateProvider dataPanelState)
    {
        // Details name the report without its tab, unlike the action context. They fall back to
        // the area when there is no provider or no report.
        if (viewArea == "Reports" && dataPanelState is not null)
        {
            var report = dataPanelState.SelectedReportType.GetCurrentOrDefault();
            if (report != DataPanelReports.None)
            {
                return ReportsTelemetryHelper.FormatReportTelemetryName(report);
            }
        }

        return viewArea;
    }
}
