/*
 * Builds the data panel's reporting classes directly over faked or null dependencies and checks
 * what they produce: hitting approach rows from GetReport, ball-in-play and plate appearance rows
 * from FillReportModel over hand-made results, and bunt attempts query strings from
 * BuildExpression.
 */
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Reports;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.BallInPlay;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.DesiHitting;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.PlateAppearance;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.DatePanel;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Tests.Baseball;

// The data panel's hitting approach table (its view groups the rows by their header).
public class DataPanelReportTests
{
    [Fact]
    public async Task HittingApproachTableHasOverallThenEachTraitHeaderFollowedByItsKnownValues()
    {
        // Each division name becomes a faked property returning a Division whose id string ends in
        // its index as two digits and whose number is the index plus one, so index 7 gives the
        // suffix "07" and the number 8.
        var dbConstants = FakeOf.Create<IDbConstantsService>(
            new[] { "AmericanLeagueEast", "AmericanLeagueCentral", "AmericanLeagueWest", "NationalLeagueEast", "NationalLeagueCentral", "NationalLeagueWest", "NpbCnt", "NpbPac" }
                .Select((name, i) => (name, (object?)new Division(new EntityId($"64e7000000000000000001{i:00}", (uint)i + 1), name, name, null!)))
                .ToArray());

        var report = (DesiHittingReport)await new FakeDesiHittingReporting(new DataFilter(dbConstants), [], _ => null!).GetReport();
        var rows = report.Results.ToList();

        Assert.Equal(HittingApproachRow.OVERALL, rows[0].HittingApproachRow);
        // Distinct keeps first-seen order, so this also checks the order of the headers after the
        // overall row.
        Assert.Equal([HittingApproachRow.Hands, HittingApproachRow.Stride, HittingApproachRow.LegKick, HittingApproachRow.SwingType],
            rows.Skip(1).Select(r => r.HittingApproachRow).Distinct());
        // Skip(1) on the rows drops the Hands header row, and the enum's first member has no value
        // row, so the rest must follow in declaration order.
        Assert.Equal(Enum.GetValues<HittingApproachHands>().Skip(1),
            rows.Where(r => r.HittingApproachRow == HittingApproachRow.Hands).Skip(1).Select(r => r.HandPosition));
        // One overall row plus a header and its values per trait: 1 + 5 + 3 + 7 + 8 = 24 rows.
        Assert.Equal(1 + (1 + 4) + (1 + 2) + (1 + 6) + (1 + 7), rows.Count);
    }

    // The ball-in-play table's zone choice swaps a kind's rows for those of the chosen zone, so the
    // in-zone and the out-of-zone results each give their own rows.
    [Fact]
    public void BallInPlayTableHasInZoneAndOutOfZoneRowsFromTheirOwnResults()
    {
        static BipReportResult Row(uint idd, int total)
        {
            var row = new BipReportResult { Id = new PitchReportId { Idd = idd }, TotalPitches = total };
            // Every ReportCount property found on BipReportData gets a new instance, so no count
            // on the row is left null.
            foreach (var count in typeof(BipReportData).GetProperties().Where(p => p.PropertyType == typeof(ReportCount)))
                count.SetValue(row, new ReportCount());
            return row;
        }

        // The totals 30, 20 and 10 for Idd 0, 1 and 2 are distinct, which shows which result fed
        // each zone.
        var report = new BallInPlayReporting(new DataFilter(DataFilterTests.DbConstants()), null!, null!, null!)
            .FillReportModel([Row(0, 30), Row(1, 20), Row(2, 10)]);

        // The in-zone row takes the 20 of Idd 1 and the out-of-zone row takes the 10 of Idd 2.
        Assert.Equal(20, report.Results.Single(r => r.SelectedZone == ZoneAvg.InZone && r.SelectedAvgSlgBabip == ZoneAvg.Avg).AllPitches.Percentage);
        Assert.Equal(10, report.Results.Single(r => r.SelectedZone == ZoneAvg.OutOfZone && r.SelectedAvgSlgBabip == ZoneAvg.Avg).AllPitches.Percentage);
    }

    // The plate appearance table's outs on balls in play split into plain outs, fielder's choice
    // outs and sacrifices under their total.
    [Fact]
    public void PlateAppearanceTableShowsPlainOutsApartFromTheOtherBallInPlayOuts()
    {
        // The 5 ball-in-play outs equal 3 plain outs, 1 fielder's choice out and 1 sacrifice.
        var report = new PlateAppearanceReporting(new DataFilter(DataFilterTests.DbConstants()), null!, null!, null!, FakeOf.Create<IConfigurationProvider>())
            .FillReportModel([new global::LanvaLix.Baseball.Consolidated.Reports.PlateAppearanceReportResult { Id = new PitchReportId { Idd = 0 }, TP = 20, BIPOut = 5, Out = 3, FCOut = 1, Sac = 1 }]);

        var row = Assert.Single(report.Results);
        Assert.Equal((5, 3, 1, 1), (row.BIPOutTotal.Count, row.BIPOutOut.Count, row.BIPOutFCout.Count, row.BIPOutSac.Count));
    }

    // The bunt attempts table's 0-0 count row takes every first pitch, like each other count row.
    [Fact]
    public void BuntAttemptsZeroZeroCountRowTakesEveryFirstPitch()
    {
        // The class is found by its full name and built with a filter and three nulls. The first
        // entry of its first expression list is the base that the count rows extend.
        var type = typeof(BallInPlayReporting).Assembly.GetType("Pelberia.Baseball.Core.Services.DataProvider.Reporting.BuntAttempts.BuntAttemptsReporting")!;
        var expressions = ((IReportMultiExpressionBuilder)Activator.CreateInstance(type, new DataFilter(DataFilterTests.DbConstants()), null, null, null)!).BuildExpression()[0];

        // Exactly these two expressions carry the 0-0 condition, in this order: the base plus the
        // condition, then that plus " group outs".
        Assert.Equal([expressions[0] + " and strikes eq 0 and balls eq 0", expressions[0] + " and strikes eq 0 and balls eq 0 group outs"],
            expressions.Where(e => e.Contains("strikes eq 0 and balls eq 0")));
    }
}
