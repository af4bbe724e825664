/*
 * Holds one row of the pickoff attempt report with the column groups it is split into, plus the
 * report kind that produces such rows from a data filter. CountOuts keeps one counter per number
 * of outs and CountsResult keeps one per ball-strike count. LeadOptions and StrikesOptions group
 * count situations. PickoffAttemptReportResult owns one of each plus single counters, and
 * AllValues flattens them into one column order.
 */
using System.Collections;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Model.DataPanel;

public sealed class CountOuts : IEnumerable<DataReportValue>
{
    /// <summary>
    /// Holds three counters, one each for 0, 1 and 2 outs. An index outside 0–2 makes the list
    /// indexer throw ArgumentOutOfRangeException.
    /// </summary>
    private readonly List<DataReportValue> _outs = Enumerable.Range(0, 3).Select(_ => new DataReportValue()).ToList();
    public DataReportValue this[int strikes] => _outs[strikes];
    public DataReportValue Outs0 => _outs[0];
    public DataReportValue Out1 => _outs[1];
    public DataReportValue Outs2 => _outs[2];

    public IEnumerator<DataReportValue> GetEnumerator() => _outs.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => _outs.GetEnumerator();

}
public sealed class CountsResult : IEnumerable<DataReportValue>
{
    //Set up the columns for the different counts
    private readonly DataReportValue[,] _counts = new DataReportValue[4, 3];

    /// <summary>
    /// Fills every cell, because a new array holds only null references. The grid is 4 balls (0–3)
    /// by 3 strikes (0–2), giving twelve counts.
    /// </summary>
    internal CountsResult()
    {
        for (var b = 0; b < 4; b++)
        {
            for (var s = 0; s < 3; s++)
            {
                _counts[b,s] = new DataReportValue();
            }
        }
    }
    /// <summary>
    /// The indices are the count itself, so this[3, 2] is the full count. Values outside those
    /// ranges make the array throw IndexOutOfRangeException.
    /// </summary>
    public DataReportValue this[int balls, int strikes] => _counts[balls, strikes];

    public DataReportValue Count00 => _counts[0, 0];
    public DataReportValue Count01 => _counts[0, 1];
    public DataReportValue Count02 => _counts[0, 2];
    public DataReportValue Count10 => _counts[1, 0];
    public DataReportValue Count11 => _counts[1, 1];
    public DataReportValue Count12 => _counts[1, 2];
    public DataReportValue Count20 => _counts[2, 0];
    public DataReportValue Count21 => _counts[2, 1];
    public DataReportValue Count22 => _counts[2, 2];
    public DataReportValue Count30 => _counts[3, 0];
    public DataReportValue Count31 => _counts[3, 1];
    public DataReportValue Count32 => _counts[3, 2];

    /// <summary>
    /// Walks balls in the outer loop and strikes in the inner one, giving 0-0, 0-1, 0-2, 1-0 and so
    /// on up to 3-2, the same order as the named properties.
    /// </summary>
    public IEnumerator<DataReportValue> GetEnumerator() =>
        Enumerable.Range(0, 4)
            .SelectMany(balls => Enumerable.Range(0, 3)
                .Select(strikes => this[balls, strikes]))
            .GetEnumerator();
    System.Collections.IEnumerator
        System.Collections.IEnumerable.GetEnumerator()  // Explicit interface
        => GetEnumerator();

}
public sealed class PickoffAttemptReportResult : DataPanelReportResult
{
    public DataReportValue AllPitches { get; } = new();
    public CountOuts Outs { get; } = new();
    public CountsResult Counts { get; } = new();

    public PickoffAttemptReportResult(object pitchReportId) : base(pitchReportId)
    {
    }
    public PickoffAttemptReportResult(PickoffAttemptRow pickoffAttemptRow, object pitchReportId) : base(pickoffAttemptRow, pitchReportId)
    {
    }

    public LeadOptions Lead { get; } = new();
    /// <summary>
    /// Holds four count situations, enumerated in the order PitcherAhead, HitterAhead,
    /// HittersCount, Even, which AllValues follows.
    /// </summary>
    public sealed class LeadOptions : IEnumerable<DataReportValue>
    {
        public IEnumerator<DataReportValue> GetEnumerator()
        {
            return Values.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Values.GetEnumerator();
        }
        private IEnumerable<DataReportValue> Values
        {
            get
            {
                yield return PitcherAhead;
                yield return HitterAhead;
                yield return HittersCount;
                yield return Even;
            }
        }
        public DataReportValue PitcherAhead { get; } = new();
        public DataReportValue HitterAhead { get; } = new();
        public DataReportValue HittersCount { get; } = new();
        public DataReportValue Even { get; } = new();
    }
    public StrikesOptions Strikes { get; } = new();
    public sealed class StrikesOptions : IEnumerable<DataReportValue>
    {
        public IEnumerator<DataReportValue> GetEnumerator()
        {
            return Values.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Values.GetEnumerator();
        }
        private IEnumerable<DataReportValue> Values
        {
            get
            {
                yield return Strikes2;
                yield return Strikes2Excluding32;
            }
        }
        public DataReportValue Strikes2 { get; } = new();
        public DataReportValue Strikes2Excluding32 { get; } = new();
    }
    public DataReportValue FPS { get; } = new();
    public DataReportValue Total { get; } = new();

    public DataReportValue this[PickoffAttemptReportColumn column] => this.GetByColumn(column);

    /// <summary>
    /// The column order is AllPitches, three out counters, twelve counts, Total, four lead values,
    /// two strike values and FPS, giving 24 values in all. Total sits between the counts and the
    /// lead group.
    /// </summary>
    public IEnumerable<DataReportValue> AllValues =>
        new[] { AllPitches }
        .Concat(Outs)
        .Concat(Counts)
        .Concat(new[] { Total})
        .Concat(Lead)
        .Concat(Strikes)
        .Concat(new[] { FPS });

    /// <summary>
    /// Uses the row name alone as the row's text.
    /// </summary>
    public override string ToString() => PickoffAttemptRow.ToString();

}
public sealed class PickoffAttemptReport : DataPanelReport<PickoffAttemptReportResult>
{
    public PickoffAttemptReport(DataFilter filter) : base(filter)
    {
    }
    public override DataPanelReports ReportType => DataPanelReports.PickoffAttempt;
}
