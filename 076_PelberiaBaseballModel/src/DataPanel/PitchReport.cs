/*
 * Defines the pitch report, which binds a data filter to the Pitch report kind and yields
 * PitchReportResult rows. It also defines a five-value column group ordered all pitches,
 * fastballs, breaking balls, off-speed, other.
 */
using System.Collections;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataPanel;

public sealed class PitchColumnsClass : IEnumerable<DataReportValue>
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
    /// Yields the same get-only instances on every pass, so values read or updated through
    /// enumeration are the named properties themselves, in this fixed order.
    /// </summary>
    private IEnumerable<DataReportValue> Values
    {
        get
        {
            yield return AllPitches;
            yield return Fastballs;
            yield return BreakingBalls;
            yield return OffSpeed;
            yield return Other;
        }
    }
    public DataReportValue AllPitches { get; } = new();
    public DataReportValue Fastballs { get; } = new();
    public DataReportValue BreakingBalls { get; } = new();
    public DataReportValue OffSpeed { get; } = new();
    public DataReportValue Other { get; } = new();
}
public sealed class DesiPitchingReport : DataPanelReport<PitchReportResult>
{
    public DesiPitchingReport(DataFilter filter) : base(filter)
    {
    }
    public override DataPanelReports ReportType => DataPanelReports.Pitch;
}
