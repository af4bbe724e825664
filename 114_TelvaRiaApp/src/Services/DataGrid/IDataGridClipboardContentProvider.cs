/*
 * Builds clipboard text from a read-only collection of untyped rows, shaped by a report view
 * option.
 */
using TelvaRia.Core.ViewModels.ReportGrid;

namespace TelvaRia.App.Services.DataGrid;

public interface IDataGridClipboardContentProvider
{
    public string GetContent(IReadOnlyCollection<object> rows, ReportsViewOption reportsViewOption);
}
