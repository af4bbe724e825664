/*
 * Defines the baserunning data-panel report over a filter, with BaserunningReportResult rows and
 * ReportType Baserunning.
 */
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Model.DataPanel
{
    public sealed class BaserunningReport : DataPanelReport<BaserunningReportResult>
    {
        public BaserunningReport(DataFilter filter)
            : base(filter)
        {
        }

        public override DataPanelReports ReportType => DataPanelReports.Baserunning;
    }
}
