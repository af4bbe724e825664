/*
 * Defines the averages data-panel report, built over a filter, whose rows are AveragesReportResult
 * and whose ReportType is Averages.
 */
using Pelberia.Baseball.Model.DataFilters;

// ReSharper disable InconsistentNaming

namespace Pelberia.Baseball.Model.DataPanel
{
    public sealed class AveragesReport : DataPanelReport<AveragesReportResult>
    {
        public AveragesReport(DataFilter filter)
            : base(filter)
        {
        }

        public override DataPanelReports ReportType => DataPanelReports.Averages;
    }
}
