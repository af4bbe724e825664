using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.DesiHitting;

/// <summary>
/// Sample hitting approach table laid out as the real one (overall, then a header and one row per
/// value other than Unknown for each trait), with placeholder counts taken from the given pitches
/// the way the sample pitching report takes them.
/// </summary>
public class FakeDesiHittingReporting : FakeDataReport<DesiHittingReport>
{
    public FakeDesiHittingReporting(DataFilter filter, Pitch[] pitches, Func<Pitch, Player> opponentSelector) : base(filter, pitches, opponentSelector)
    {
    }

    public override DesiHittingReport GetReportFakeData()
    {
        var seed = 0;
        var report = new DesiHittingReport(Filter);
        Add(report, new HittingApproachReportResult(HittingApproachRow.OVERALL, null), seed++);

        Add(report, new HittingApproachReportResult(HittingApproachRow.Hands, null), seed++);
        foreach (var value in Enum.GetValues<HittingApproachHands>().Skip(1))
            Add(report, new HittingApproachReportResult(HittingApproachRow.Hands, value, null), seed++);

        Add(report, new HittingApproachReportResult(HittingApproachRow.Stride, null), seed++);
        foreach (var value in Enum.GetValues<HittingApproachStride>().Skip(1))
            Add(report, new HittingApproachReportResult(HittingApproachRow.Stride, value, null), seed++);

        Add(report, new HittingApproachReportResult(HittingApproachRow.LegKick, null), seed++);
        foreach (var value in Enum.GetValues<HittingApproachLegKick>().Skip(1))
            Add(report, new HittingApproachReportResult(HittingApproachRow.LegKick, value, null), seed++);

        Add(report, new HittingApproachReportResult(HittingApproachRow.SwingType, null), seed++);
        foreach (var value in Enum.GetValues<HittingApproachSwingType>().Skip(1))
            Add(report, new HittingApproachReportResult(HittingApproachRow.SwingType, value, null), seed++);

        return report;
    }

    /// <summary>
    /// Every column block gets the pitches taken at an even count, split by divisors that grow with
    /// the seed; percentages are against all supplied pitches.
    /// </summary>
    private void Add(DesiHittingReport report, HittingApproachReportResult result, int seed)
    {
        var all = Helpers.Count(Pitches);
        var even = Pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
        result.AllHitting.Count = all;
        result.AllHitting.Percentage = 100;

        foreach (var columns in new[] { result.Overall, result.GroundBall, result.LineDrive, result.FlyBall, result.Flare, result.PopUp, result.Bunts, result.Other })
        {
            columns.HardHit.Count = even / (2 + seed);
            columns.MediumHit.Count = even / (3 + seed);
            columns.SoftHit.Count = even / (4 + seed);
            columns.VerySoftHit.Count = even / (5 + seed);
            columns.OtherHit.Count = even / (6 + seed);
            columns.AllBIP.Count = columns.HardHit.Count + columns.MediumHit.Count + columns.SoftHit.Count + columns.VerySoftHit.Count + columns.OtherHit.Count;

            foreach (var cell in columns)
                cell.Percentage = all == 0 ? 0 : Math.Round(100d * cell.Count / all);
        }

        report.Results.Add(result);
    }
}
