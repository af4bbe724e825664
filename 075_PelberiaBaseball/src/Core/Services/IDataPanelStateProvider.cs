using System.Diagnostics.CodeAnalysis;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services;

/// <summary>
/// The report tab telemetry name and index are handled as a pair. They are set together and cleared
/// together, and both properties are null until a tab has been set.
/// </summary>
public interface IDataPanelStateProvider {
   IStateMessage<DataPanelReports> SelectedReportType { get; }
   IStateMessage<bool> LoadingVideoAssets { get; }

   /// <summary>
   /// Current tab telemetry name for opened reports tab in the tab strip
   /// </summary>
   string? CurrentReportTabTelemetryName { get; }
   /// <summary>
   /// Current report tab index for opened reports tab in the tab strip
   /// </summary>
   int? CurrentReportTabIndex { get; }

   /// <summary>
   /// Set tab telemetry name and index for current opened report tab
   /// </summary>
   void SetCurrentReportTabTelemetry(string tabTelemetryName, int tabIndex);
   /// <summary>
   /// Clear tab telemetry name and index property
   /// </summary>
   void ClearCurrentReportTabTelemetry();
   /// <summary>
   /// Try get last changed report tab telemetry for the report
   /// </summary>
   /// <param name="report">Requested report</param>
   /// <param name="tabTelemetryName">Raised tab telemetry name for the report</param>
   /// <param name="tabIndex">Raised tab index for the report</param>
   /// <returns>TRUE if tab telemetry name and tab index was raised before for displayed report</returns>
   bool TryGetLastReportTabTelemetry(DataPanelReports report, out string? tabTelemetryName, out int tabIndex);
}
