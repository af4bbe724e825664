/*
 * Defines the fielding report kind and the twelve-value column group that each ball-in-play
 * category of a fielding result holds. FieldingReport binds a data filter to the Fielding report
 * kind and produces FieldingReportResult rows. Each of those rows owns several FieldingReportClass
 * groups and walks them in a fixed order when it flattens its columns.
 */
using System.Collections;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataPanel;

public sealed class FieldingReport : DataPanelReport<FieldingReportResult>
{
    public FieldingReport(DataFilter filter) : base(filter)
    {
    }
    public override DataPanelReports ReportType => DataPanelReports.Fielding;
}

public sealed class FieldingReportClass : IEnumerable<DataReportValue>
{
    public IEnumerator<DataReportValue> GetEnumerator()
    {
        return Values.GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
        return Values.GetEnumerator();
    }
    /// <summary>
    /// The iterator is rebuilt on each enumeration but yields the same get-only instances every
    /// time. Anything updated through the enumeration therefore lands in the named properties, and
    /// this order becomes the column order when results are flattened.
    /// </summary>
    private IEnumerable<DataReportValue> Values
    {
        get
        {
            yield return AllFieldingTouches;
            yield return BIPOut;
            yield return Out;
            yield return FCOut;
            yield return Sacrifice;
            yield return DoubleOrTriplePlay;
            yield return OtherOut;
            yield return BIPSafe;
            yield return Hits;
            yield return FCSafe;
            yield return FieldingErrors;
            yield return OtherSafe;
        }
    }
    public DataReportValue AllFieldingTouches { get; } = new();
    public DataReportValue BIPOut { get; } = new();
    public DataReportValue Out { get; } = new();
    public DataReportValue FCOut { get; } = new();
    public DataReportValue Sacrifice { get; } = new();
    public DataReportValue DoubleOrTriplePlay { get; } = new();
    public DataReportValue OtherOut { get; } = new();
    public DataReportValue BIPSafe { get; } = new();
    public DataReportValue Hits { get; } = new();
    public DataReportValue FCSafe { get; } = new();
    public DataReportValue FieldingErrors { get; } = new();
    public DataReportValue OtherSafe { get; } = new();
}
