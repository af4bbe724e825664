/*
 * Ties a DataFilter to the Throwing report kind, with rows of type ThrowingReportResult.
 */
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Model.DataPanel
{
    public sealed class ThrowingReport : DataPanelReport<ThrowingReportResult> 
    {
        public ThrowingReport(DataFilter filter) : base(filter) { }

        public override DataPanelReports ReportType => DataPanelReports.Throwing;
    }
}
