/*
 * Holds a filtration statistic, a possession report id and a column type as read-only values that
 * the primary constructor sets once. The column type is TagReportColumnType.Default when the
 * caller omits it.
 */
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.ViewModels.Filters.Games;

public class GameRowLinkCommandParameter(
    FiltrationStatistic column,
    PossessionReportId reportDescriptor,
    TagReportColumnType columnType = TagReportColumnType.Default)
{
    public FiltrationStatistic Column { get; } = column;
    public PossessionReportId ReportDescriptor { get; } = reportDescriptor;
    public TagReportColumnType ColumnType { get; } = columnType;
}
