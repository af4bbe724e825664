/*
 * Feeds BaserunningReporting.FillReportModel results made by the Result helper and checks the rows
 * it builds. The row order must match the Row enum without None. The overall and grouped rows take
 * their counts from the matching result, and rows with no result read zero. The second test passes
 * an empty list and requires BaserunningReportRowName to give each row a non-empty name.
 */
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Reports;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.Baserunning;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Tests.Baseball;
using Row = Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow;

namespace Pelberia.Tests.BaseballApp;

// The baserunning report turns the server's per-expression results into its rows: a header row is
// the ungrouped total of its expression, a detail row of a grouped dimension is the result carrying
// that value, and each cell is a percentage of its row's steal attempts.
public class BaserunningReportingTests
{
    /// <summary>
    /// idd picks the result's expression; -1 is the value these tests use for a dimension that is
    /// not grouped.
    /// </summary>
    private static BaseRunningReportResult Result(uint idd, int attempts, int steals, int baseType = -1, int stealType = -1)
    {
        var result = new BaseRunningReportResult
        {
            Id = new BaseRunningId { Idd = idd, BaseType = baseType, StealType = stealType, RunnerHold = -1, TagAttempt = -1 },
        };
        // Reflection fills every BaseRunningGrid property with an empty grid so each one starts as
        // an instance rather than its default; Overall is replaced afterwards.
        foreach (var grid in typeof(BaseRunningReportData).GetProperties().Where(p => p.PropertyType == typeof(BaseRunningGrid)))
        {
            grid.SetValue(result, new BaseRunningGrid());
        }

        // Caught stealing is what remains of the attempts, so Result(0, 4, 3) gives 4 attempts, 3
        // steals and 1 caught.
        result.Overall = new BaseRunningGrid { SbAttempts = attempts, Sb = steals, Cs = attempts - steals };
        return result;
    }

    [Fact]
    public void Rows_take_the_totals_and_groups_of_the_results_in_report_row_order()
    {
        var dbConstants = FakeOf.Create<IDbConstantsService>(
            new[] { "AmericanLeagueEast", "AmericanLeagueCentral", "AmericanLeagueWest", "NationalLeagueEast", "NationalLeagueCentral", "NationalLeagueWest", "NpbCnt", "NpbPac" }
                .Select((name, i) => (name, (object?)new Pelberia.Baseball.Model.Games.Division(new EntityId($"64e7000000000000000001{i:00}", (uint)i + 1), name, name, null!)))
                .ToArray());
        var filter = new DataFilter(dbConstants);
        var reporting = new BaserunningReporting(filter, null!, null!, null!);

        // Four inputs: the ungrouped total (idd 0), one grouped by second base, one grouped by
        // delayed steal, and idd 26 with one failed attempt.
        var report = reporting.FillReportModel(
        [
            Result(0, 4, 3),
            Result(2, 3, 2, baseType: (int)BaserunningReportGeneral.BaseType.Second),
            Result(8, 2, 2, stealType: (int)BaserunningReportGeneral.StealType.DelayedSteal),
            Result(26, 1, 0),
        ]);
        var rows = report.Results.ToDictionary(r => r.BaserunningReportRow);

        Assert.Equal(Enum.GetValues<Row>().Where(r => r != Row.None), report.Results.Select(r => r.BaserunningReportRow));
        Assert.Equal((3, 75.0), (rows[Row.OVERALL].Overall.SB.Count, rows[Row.OVERALL].Overall.SB.Percentage));
        // 2 of 3 is 66.67 and reads as 67.0, so the percentage comes out rounded to a whole
        // number.
        Assert.Equal((2, 67.0), (rows[Row.Second].Overall.SB.Count, rows[Row.Second].Overall.SB.Percentage));
        Assert.Equal(2, rows[Row.DelayedSteal].Overall.SB.Count);
        // The single failed attempt of idd 26 becomes the Yes row's one caught stealing.
        Assert.Equal(1, rows[Row.Yes].Overall.CS.Count);
        // First and BASE have no matching result, so their attempts stay at zero.
        Assert.Equal(0, rows[Row.First].Overall.SBAttempts.Count);
        Assert.Equal(0, rows[Row.BASE].Overall.SBAttempts.Count);
    }

    // The Stolen Bases view names every row the report builds (the base rows None and First base too).
    [Fact]
    public void Every_row_of_the_report_has_a_name()
    {
        var reporting = new BaserunningReporting(RangeDataFilterViewModelTests.NewFilter(), null!, null!, null!);

        // Even an empty input still yields every row, and each row is named through the converter
        // with a string target and the invariant culture.
        var names = reporting.FillReportModel([]).Results
            .Select(r => (string?)global::Pelberia.Baseball.App.Converters.BaserunningReportRowName.Convert(r.BaserunningReportRow, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture));

        Assert.DoesNotContain(names, string.IsNullOrEmpty);
    }
}
