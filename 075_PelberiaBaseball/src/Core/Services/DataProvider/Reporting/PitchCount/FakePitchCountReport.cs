/*
 * Builds a count report from an in-memory pitch array, using the filter, pitches and opponent
 * selector held by the base class. It adds one overall result, one result per pitch type, and one
 * per opponent, with each opponent's result followed by results for that opponent's pitch types.
 * One static helper fills every result by tallying pitches on the ball-strike count that stood
 * before each pitch.
 */
using System;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Baseball;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.PitchCount;

public class FakePitchCountReport : FakeDataReport<CountReport>
{
    public FakePitchCountReport(DataFilter filter, Pitch[] pitches, Func<Pitch, Player> opponentSelector) 
        : base(filter, pitches, opponentSelector)
    {
    }

    /// <summary>
    /// The first result added is always the overall one, built with an empty PitchReportId, so it
    /// covers every pitch in Pitches.
    /// </summary>
    public override CountReport GetReportFakeData()
    {
        CountReport report = new CountReport(Filter);

        CountReportResult reportResult = new CountReportResult(new PitchReportId());
        FakeFillCountReportResult(reportResult, Pitches);
        report.Results.Add(reportResult);

        // GroupBy yields distinct keys, so ToDictionary meets no duplicate key here.
        foreach (var splitByPitchTypePitches in Pitches.GroupBy(p => p.PitchType).ToDictionary(g => g.Key, g => g.ToArray()))
        {
            CountReportResult splitReportResult = new CountReportResult(splitByPitchTypePitches.Key, null);
            FakeFillCountReportResult(splitReportResult, splitByPitchTypePitches.Value);
            report.Results.Add(splitReportResult);
        }

        // Opponents are grouped by the Player values the selector returns, so pitches whose
        // players compare equal share one result.
        foreach (var splitByOpponentPitches in Pitches.GroupBy(OpponentSelector).ToDictionary(g => g.Key, g => g.ToArray()))
        {
            CountReportResult splitReportResult = new CountReportResult(splitByOpponentPitches.Key, null);
            FakeFillCountReportResult(splitReportResult, splitByOpponentPitches.Value);
            report.Results.Add(splitReportResult);

            // These nested results cover only this opponent's pitches, split again by pitch type.
            foreach (var splitByPitchTypePitches in splitByOpponentPitches.Value.GroupBy(p => p.PitchType).ToDictionary(g => g.Key, g => g.ToArray()))
            {
                CountReportResult splitBySplitByPitchTypeReportResult = new CountReportResult(splitByOpponentPitches.Key, splitByPitchTypePitches.Key, null);
                FakeFillCountReportResult(splitBySplitByPitchTypeReportResult, splitByPitchTypePitches.Value);
                report.Results.Add(splitBySplitByPitchTypeReportResult);
            }
        }

        return report;
    }

    #region Private Methods

    /// <summary>
    /// Fills one result in place from the given pitches. Total always gets 100 percent, even when
    /// pitches is empty and its count is 0.
    /// </summary>
    private static void FakeFillCountReportResult(CountReportResult result, Pitch[] pitches)
    {
        result.Total.Count = pitches.Count();
        result.Total.Percentage = 100;

        // Each pitch falls in exactly one lead bucket: a 1-1 count is even, 2-1 means the hitter
        // is ahead, and 0-2 means the pitcher is ahead.
        result.LeadOptions.Even.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
        // Percentages are rounded to whole numbers with Math.Round's default to-even rule, so 1 of
        // 8 pitches (12.5) gives 12 and a result's percentages need not add to 100. If pitches is
        // empty, the percentages are 0.
        result.LeadOptions.Even.Percentage = Math.Round(100d * result.LeadOptions.Even.Count / Math.Max(1, pitches.Count()));
        result.LeadOptions.HitterAhead.Count = pitches.Count(p => p.CountBefore.Balls > p.CountBefore.Strikes);
        result.LeadOptions.HitterAhead.Percentage = Math.Round(100d * result.LeadOptions.HitterAhead.Count / Math.Max(1, pitches.Count()));
        result.LeadOptions.PitcherAhead.Count = pitches.Count(p => p.CountBefore.Balls < p.CountBefore.Strikes);
        result.LeadOptions.PitcherAhead.Percentage = Math.Round(100d * result.LeadOptions.PitcherAhead.Count / Math.Max(1, pitches.Count()));

        // A pitch thrown at 3-2 is counted in Strikes[2]; pitches whose strikes fall outside 0 to
        // 2 land in no slot.
        for (int strikes = 0; strikes < 3; strikes++)
        {
            result.Strikes[strikes].Count = pitches.Count(p => p.CountBefore.Strikes == strikes);
            result.Strikes[strikes].Percentage = Math.Round(100d * result.Strikes[strikes].Count / Math.Max(1, pitches.Count()));
        }
        // Counts is indexed [balls, strikes] over 4 by 3 cells, 12 in all, so a 2-1 count is
        // tallied in Counts[2, 1].
        for(int balls=0;balls<4;balls++)
            for (int strikes = 0; strikes < 3; strikes++)
            {
                result.Counts[balls,strikes].Count = pitches.Count(p => p.CountBefore.Balls == balls && p.CountBefore.Strikes == strikes);
                result.Counts[balls, strikes].Percentage = Math.Round(100d * result.Counts[balls, strikes].Count / Math.Max(1, pitches.Count()));
            }
    }

    #endregion
}
