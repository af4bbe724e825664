/*
 * Supplies the default row types for a tag report grid: top-level rows become
 * TagReportLineViewModel instances, and child rows are built as sub-lines attached to their parent
 * row.
 */
using TelvaRia.Model.Reporting;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Games;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public class DefaultReportLineViewModelFactory : ReportLineViewModelFactory
{
    protected override IReportRow CreateRootRow(TagReport tagReportModel, TagPlaceholder tagPlaceholder,
        ReportExpression reportExpression)
    {
        // The third argument is true only when the report expression does not disable
        // leaderboards.
        return new TagReportLineViewModel(tagReportModel, tagPlaceholder, !reportExpression.IsLeaderboardsDisabled());
    }

    protected override IReportRow CreateChildRow(IReportRow parentRow, TagReport tagReportModel, TagPlaceholder tagPlaceholder)
    {
        return TagReportLineViewModel.CreateSubLine(parentRow, tagReportModel, tagPlaceholder);
    }
}
