/*
 * Assigns sort order numbers to rows by field, view option and direction, and separately assigns
 * display numbers. InverseDisplayNumbers is a settable switch.
 */
using TelvaRia.Core.ViewModels.DataPanel;
using System.Collections.Generic;

namespace TelvaRia.Core.ViewModels.ReportGrid
{
    public interface IReportRowsSortingStrategy
    {
        bool InverseDisplayNumbers { get; set; }
        void SetSortOrderNumbers(IEnumerable<IReportRow> reportRows, string field, ReportsViewOption viewOption, bool descending);
        void SetDisplayNumbers(IEnumerable<IReportRow> reportRows);
    }
}
