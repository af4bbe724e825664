using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Model.DataPanel
{
    /// <summary>
    /// Report definition whose rows are BuntAttemptsReportResult; it only fixes the report type.
    /// </summary>
    public sealed class BuntAttemptsReport : DataPanelReport<BuntAttemptsReportResult>
    {
        public BuntAttemptsReport(DataFilter filter) : base(filter)
        {
        }

        public override DataPanelReports ReportType => DataPanelReports.BuntAttempts;

        // Named by the baseball app's converters (087): the play kinds of the bunt attempt rows.
        public enum PlayType
        {
            Attempts,
            Out,
            Safe,
        }
    }
}
