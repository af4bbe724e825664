/*
 * Immutable bundle of a report column, a report row and the possession view option, set in the
 * constructor and exposed read-only.
 */
using TelvaRia.Core.ViewModels.Leaderboards;
using TelvaRia.Core.ViewModels.ReportGrid;

namespace TelvaRia.Core.ViewModels.DataPanel.Games;

public class ReportLineState
{
    public ReportLineState(TagReportsColumn column, IReportRow reportRow, PossessionOptions viewOption)
    {
        Column = column;
        ReportRow = reportRow;
        ViewOption = viewOption;
    }

    public TagReportsColumn Column { get; }

    public IReportRow ReportRow { get; }

    public PossessionOptions ViewOption { get; }
}
