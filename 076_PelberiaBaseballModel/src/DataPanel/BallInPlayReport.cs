/*
 * Defines the ball-in-play data-panel report over a filter, with BallInPlayReportResult rows and
 * ReportType BallInPlay.
 */
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Model.DataPanel
{
    public sealed class BallInPlayReport : DataPanelReport<BallInPlayReportResult>
    {
        public BallInPlayReport(DataFilter filter)
            : base(filter)
        {
        }

        public override DataPanelReports ReportType => DataPanelReports.BallInPlay;
    }
}
