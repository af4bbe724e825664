/*
 * Ties a DataFilter to the PlateDiscipline report kind; DataPanelReport builds its rows as
 * PlateDisciplineReportResult.
 */
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DatePanel;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataPanel
{
    public sealed class PlateDisciplineReport : DataPanelReport<PlateDisciplineReportResult>
    {
        public PlateDisciplineReport(DataFilter filter) : base(filter) { }

        public override DataPanelReports ReportType => DataPanelReports.PlateDiscipline;
    }
}
