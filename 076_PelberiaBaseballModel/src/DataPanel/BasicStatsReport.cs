/*
 * Defines the basic-stats data-panel report over a filter, producing BasicStatsReportResult rows
 * with ReportType BasicStats.
 */
using Pelberia.Baseball.Model.DataFilters;

// ReSharper disable InconsistentNaming

namespace Pelberia.Baseball.Model.DataPanel
{
    public sealed class BasicStatsReport : DataPanelReport<BasicStatsReportResult>
    {
        public BasicStatsReport(DataFilter filter)
            : base(filter)
        {
        }

        public override DataPanelReports ReportType => DataPanelReports.BasicStats;
    }
}
