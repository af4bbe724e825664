/*
 * Builds a basic stats report filled with random numbers, laid out like a real one: one pitches
 * row, then rows for six PitchTypeBS names and for every PitchResult, BipType, BuntBipType,
 * BipResult and NonBipResult name. Each row's cells are walked by enumerating the table-specific
 * result object, and the cell type set before each loop decides whether a cell gets a random
 * Count, a random Percentage or both. A new Random is created on each call, so results differ
 * between calls. This method reads only Filter from the constructor arguments; the pitches and the
 * opponent selector go to FakeDataReport.
 */
using Pelberia.Baseball.Model.DataPanel;
using static Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using System.Linq;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.BasicStats;

/// <summary>
/// The constructor arguments pass unchanged to FakeDataReport.
/// </summary>
public class FakeBasicStatsReporting(DataFilter filter, Pitch[] pitches, Func<Pitch, Player> opponentSelector)
    : FakeDataReport<BasicStatsReport>(filter, pitches, opponentSelector)
{
    public override BasicStatsReport GetReportFakeData()
    {
        var result = new BasicStatsReport(Filter);
        if (result == null)
        {
            throw new ArgumentNullException(nameof(result));
        }

        BasicStatsReportResult individualResult = new BasicStatsReportResult(DistributionTable.Pitches, null);
        Random randm = new Random();
        // count is added to each random value in the pitches row, so later cells drift upward; it
        // is reset before the pitch type rows, where it numbers cells instead.
        int count = 0;

        individualResult.PitchesRes.PitchesAvg.ReportCellType = individualResult.PitchesRes.PitchesObp.ReportCellType =
            individualResult.PitchesRes.PitchesSlg.ReportCellType = individualResult.PitchesRes.PitchesOps.ReportCellType = ReportCellType.Fraction;


        // Fraction cells get (0..554 + count) / 1000; for example, Next returning 300 with count 2
        // gives 0.302. Every other cell is forced to Regular and gets an integer count.
        foreach (var t in individualResult.PitchesRes)
        {
            if (t.ReportCellType == ReportCellType.Fraction)
            {
                t.Percentage = (randm.Next(0, 555) + count++) / 1000d;
            }

            else
            {
                t.ReportCellType = ReportCellType.Regular;
                t.Count = randm.Next(0, 555) + count++;
            }
        }

        // These counts are zeroed after the random fill, overriding the values just set.
        individualResult.PitchesRes.PitchesG.Count = 0;
        individualResult.PitchesRes.PitchesH.Count = 0;
        individualResult.PitchesRes.PitchesR.Count = 0;
        individualResult.PitchesRes.PitchesK.Count = 0;
        individualResult.PitchesRes.PitchesRoe.Count = 0;

        result.Results.Add(individualResult);

        count = 0;
        // Only the first six names, in the order Enum.GetNames returns them, become pitch type
        // rows.
        foreach (var ptype in Enum.GetNames(typeof(PitchTypeBS)).Take(6))
        {
            BasicStatsReportResult pTypeResult =
                new BasicStatsReportResult((PitchTypeBS)Enum.Parse(typeof(PitchTypeBS), ptype), DistributionTable.PitchType, null);

            // The five cells marked Percentage below get a Percentage from 1 to 99 and a zero
            // Count; all other cells get a Count from 0 to 1887 and a zero Percentage.
            pTypeResult.PitchTypeRes.PitchTypePct.ReportCellType = pTypeResult.PitchTypeRes.PitchTypeStrikePct.ReportCellType =
                pTypeResult.PitchTypeRes.PitchTypeSwingPct.ReportCellType = pTypeResult.PitchTypeRes.PitchTypeMissPct.ReportCellType =
                    pTypeResult.PitchTypeRes.PitchTypeChasePct.ReportCellType = ReportCellType.Percentage;

            foreach (var t in pTypeResult.PitchTypeRes)
            {
                // count is not reset per pitch type, so it numbers cells across all six rows
                // together; the cells at positions 4, 5, 12, 13, 21 and 22 in that running order
                // are blanked.
                count++;

                if (t.ReportCellType == ReportCellType.Percentage)
                {
                    t.Count = 0;
                    t.Percentage = randm.Next(1, 100);
                }
                else
                {
                    t.Count = randm.Next(0, 1888);
                    t.Percentage = 0;
                }

                if (count == 4 || count == 5 || count == 12 || count == 13 || count == 21 || count == 22)
                {
                    t.Count = 0;
                    t.Percentage = 0;
                }
            }

            result.Results.Add(pTypeResult);
        }

        // From here on, each table marks only its Pct cell as Percentage, yet every cell gets both
        // a random Count and a random Percentage from 1 to 99.
        foreach (var ptype in Enum.GetNames(typeof(Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult)))
        {
            BasicStatsReportResult pTypeResult = new BasicStatsReportResult((Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult)Enum.Parse(typeof(Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult), ptype), DistributionTable.PitchResult, null);
            pTypeResult.PitchResultRes.Pct.ReportCellType = ReportCellType.Percentage;

            foreach (var t in pTypeResult.PitchResultRes)
            {
                // PitchResult counts range from 0 to 187.
                t.Count = randm.Next(0, 188);
                t.Percentage = randm.Next(1, 100);
            }

            result.Results.Add(pTypeResult);
        }

        foreach (var ptype in Enum.GetNames(typeof(BipType)))
        {
            BasicStatsReportResult pTypeResult =
                new BasicStatsReportResult((BipType)Enum.Parse(typeof(BipType), ptype), DistributionTable.BipType, null);
            pTypeResult.BipTypeRes.Pct.ReportCellType = ReportCellType.Percentage;

            foreach (var t in pTypeResult.BipTypeRes)
            {
                // BipType counts range from 0 to 124, as do the BuntBipType counts below.
                t.Count = randm.Next(0, 125);
                t.Percentage = randm.Next(1, 100);
            }

            result.Results.Add(pTypeResult);
        }

        foreach (var ptype in Enum.GetNames(typeof(BuntBipType)))
        {
            BasicStatsReportResult pTypeResult =
                new BasicStatsReportResult((BuntBipType)Enum.Parse(typeof(BuntBipType), ptype),
                    DistributionTable.BuntBipType, null);
            pTypeResult.BuntBipTypeRes.Pct.ReportCellType = ReportCellType.Percentage;

            foreach (var t in pTypeResult.BuntBipTypeRes)
            {
                t.Count = randm.Next(0, 125);
                t.Percentage = randm.Next(1, 100);
            }

            result.Results.Add(pTypeResult);
        }

        foreach (var ptype in Enum.GetNames(typeof(BipResult)))
        {
            BasicStatsReportResult pTypeResult =
                new BasicStatsReportResult((BipResult)Enum.Parse(typeof(BipResult), ptype), DistributionTable.BipResult, null);
            pTypeResult.BipResultRes.Pct.ReportCellType = ReportCellType.Percentage;

            foreach (var t in pTypeResult.BipResultRes)
            {
                // BipResult counts range from 0 to 54, and NonBipResult counts below range from 0
                // to 79.
                t.Count = randm.Next(0, 55);
                t.Percentage = randm.Next(1, 100);
            }

            result.Results.Add(pTypeResult);
        }

        foreach (var ptype in Enum.GetNames(typeof(NonBipResult)))
        {
            BasicStatsReportResult pTypeResult =
                new BasicStatsReportResult((NonBipResult)Enum.Parse(typeof(NonBipResult), ptype),
                    DistributionTable.NonBipResult, null);
            pTypeResult.NonBipResultRes.Pct.ReportCellType = ReportCellType.Percentage;

            foreach (var t in pTypeResult.NonBipResultRes)
            {
                t.Count = randm.Next(0, 80);
                t.Percentage = randm.Next(1, 100);
            }

            result.Results.Add(pTypeResult);
        }

        // The report holds the pitches row first and then the distribution rows, in the order the
        // loops add them.
        return result;
    }
}
