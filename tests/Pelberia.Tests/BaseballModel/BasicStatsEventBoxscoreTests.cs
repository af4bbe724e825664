/*
 * Checks the ball-in-play result table of the basic stats report. FillReportModel takes event
 * boxscore rows, and the test expects each result row's total as a percentage of the first row's
 * total.
 */
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Reports;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.BasicStats;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Tests.Baseball;
using static Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;

namespace Pelberia.Tests.BaseballModel;

// The basic stats report's ball-in-play table: each at-bat result count is a share of the table's first row.
public class BasicStatsEventBoxscoreTests
{
    /// <summary>
    /// Builds one input row; per the assertions below, Idd and Type choose the report row, and
    /// Trajectory stays -1.
    /// </summary>
    private static EventBoxscoreReportResult Row(uint idd, int type, int total)
        => new() { Id = new EventBoxscoreId { Idd = idd, Trajectory = -1, Type = type }, Total = total };

    [Fact]
    public void BallInPlayResultRowsCountTheirAtBatResultsAgainstTheOverallRow()
    {
        var dbConstants = FakeOf.Create<IDbConstantsService>(
            new[] { "AmericanLeagueEast", "AmericanLeagueCentral", "AmericanLeagueWest", "NationalLeagueEast", "NationalLeagueCentral", "NationalLeagueWest", "NpbCnt", "NpbPac" }
                .Select((name, i) => (name, (object?)new Division(new EntityId($"64e7000000000000000001{i:00}", (uint)i + 1), name, name, null!)))
                .ToArray());
        // The other three dependencies are null, so FillReportModel must not use them.
        var builder = new BasicStatsEventBoxscoreReporting(new DataFilter(dbConstants), null!, null!, null!);

        // Idd 6 with a total of 200 becomes Overall, Idd 7 with 50 becomes BipSafe, and Idd 8
        // typed Single with 30 becomes Single.
        var report = builder.FillReportModel([Row(6, -1, 200), Row(7, -1, 50), Row(8, (int)AtBatResult.Single, 30)]);
        var rows = report.Results.Where(r => r.DistributionTable == DistributionTable.BipResult).ToList();

        Assert.Equal([BipResult.Overall, BipResult.BipSafe, BipResult.Single], rows.Select(r => r.BasicStatsReportRowsBipResult));
        Assert.Equal([200, 50, 30], rows.Select(r => r.BipResultRes.Total.Count));
        // The shares are 200/200 = 100, 50/200 = 25 and 30/200 = 15 percent.
        Assert.Equal([100d, 25d, 15d], rows.Select(r => r.BipResultRes.Pct.Percentage));
    }
}
