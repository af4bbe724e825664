/*
 * Pairs a report row with a flag saying whether it is read-only.
 */
namespace TelvaRia.Core.ViewModels.DataPanel;

public class ReportRowArgs
{
    public ReportRowArgs(IReportRow reportRow, bool isReadOnly)
    {
        ReportRow = reportRow;
        IsReadOnly = isReadOnly;
    }

    public IReportRow ReportRow { get; }

    public bool IsReadOnly { get; }
}
