/*
 * Returned by ReportsTelemetryHelper.HandleReportTabSelection with the tab name and index it
 * stored and whether it sent a tabChanged event.
 */
using Pelberia.Baseball.Core.Services.Telemetry;

namespace Pelberia.Baseball.Core.Services.Telemetry;

public sealed class ReportTabSelectionResult
{
    public string TabTelemetryName { get; init; }

    public int TabIndex { get; init; }

    public bool ShouldTrackTabChanged { get; init; }
}
