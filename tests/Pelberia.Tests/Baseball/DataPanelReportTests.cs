using Pelberia.Baseball.Core.Services.DataProvider.Reporting.DesiHitting;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Tests.Baseball;

// The data panel's hitting approach table (its view groups the rows by their header).
public class DataPanelReportTests
{
    [Fact]
    public async Task HittingApproachTableHasOverallThenEachTraitHeaderFollowedByItsKnownValues()
    {
        var dbConstants = FakeOf.Create<IDbConstantsService>(
            new[] { "AmericanLeagueEast", "AmericanLeagueCentral", "AmericanLeagueWest", "NationalLeagueEast", "NationalLeagueCentral", "NationalLeagueWest", "NpbCnt", "NpbPac" }
                .Select((name, i) => (name, (object?)new Division(new EntityId($"64e7000000000000000001{i:00}", (uint)i + 1), name, name, null!)))
                .ToArray());

        var report = (DesiHittingReport)await new FakeDesiHittingReporting(new DataFilter(dbConstants), [], _ => null!).GetReport();
        var rows = report.Results.ToList();

        Assert.Equal(HittingApproachRow.OVERALL, rows[0].HittingApproachRow);
        Assert.Equal([HittingApproachRow.Hands, HittingApproachRow.Stride, HittingApproachRow.LegKick, HittingApproachRow.SwingType],
            rows.Skip(1).Select(r => r.HittingApproachRow).Distinct());
        Assert.Equal(Enum.GetValues<HittingApproachHands>().Skip(1),
            rows.Where(r => r.HittingApproachRow == HittingApproachRow.Hands).Skip(1).Select(r => r.HandPosition));
        Assert.Equal(1 + (1 + 4) + (1 + 2) + (1 + 6) + (1 + 7), rows.Count);
    }
}
