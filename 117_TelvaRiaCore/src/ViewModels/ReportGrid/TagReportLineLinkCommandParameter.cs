/*
 * Command parameter for links in tag report cells, carrying the row, column, optional report
 * descriptor, column type and whether the cell holds a non-zero value.
 */
using TelvaRia.Core.Extensions;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public class TagReportLineLinkCommandParameter : ReportLineLinkCommandParameter<IReportRow>
{
    /// <summary>
    /// Convenience form: no report descriptor, the Default column type, and the non-zero flag
    /// computed from the row's value in that column.
    /// </summary>
    public TagReportLineLinkCommandParameter(IReportRow row, TagReportsColumn column)
        : this(row, column, null, TagReportColumnType.Default, row.HasNonZeroValue(column))
    {
    }

    public TagReportLineLinkCommandParameter(IReportRow row, TagReportsColumn column,
        PossessionReportId reportDescriptor, TagReportColumnType columnType, bool hasNonZeroValue)
        : base(row, column)
    {
        ReportDescriptor = reportDescriptor;
        ColumnType = columnType;
        HasNonZeroValue = hasNonZeroValue;
    }

    public PossessionReportId ReportDescriptor { get; }
    public TagReportColumnType ColumnType { get; }
    public bool HasNonZeroValue { get; }
}
