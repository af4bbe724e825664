/*
 * Turns a tagging report into its top-level rows, and builds an EmptyReportLineViewModel for a tag
 * placeholder.
 */
using TelvaRia.Core.ViewModels.DataPanel;
using System.Collections.Generic;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.ViewModels.ReportGrid
{
    public interface IReportLineViewModelFactory
    {
        IEnumerable<IReportRow> CreateRootRows(TaggingReport sourceReport);

        EmptyReportLineViewModel CreateEmptyRow(TagPlaceholder tag);
    }
}
