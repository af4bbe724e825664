using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Data;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;
using EntityId = Pelberia.Baseball.Model.EntityId;

namespace Pelberia.Tests.TelvaRia;

// The report grid's rows as the report sets build them from the server's reports.
public class ReportRowsTests
{
    static CustomReport Report(int possessions, int plays0 = 0, int plays1 = 0) => new()
    {
        id = new PossessionReportId(plays0 > 0 ? 2u : 0u, 1, 5, 0, 2, 0, 0, plays0, plays1, 0, 0, 0, null, null, null),
        possessions = possessions,
    };

    // A row of the server's report grouped by play levels is named by its deepest play code: the
    // transition family (102), then its first-middle part (26).
    [Fact]
    public void A_rows_play_levels_are_named_by_their_play_codes()
    {
        Assert.Equal("Transition", ModelBuilder.GetTagReport(Report(4, 102)).PlayType);
        Assert.Equal("First Middle", ModelBuilder.GetTagReport(Report(2, 102, 26)).PlayType);
    }

    // With a games comparison the set asks for a report per side; the report it shows holds the
    // main side's rows (so the grid is not left empty) and each row lines up both sides.
    [Fact]
    public void A_compared_report_keeps_the_main_rows_with_the_compared_figures_beside_them()
    {
        var spread = new global::TelvaRia.Model.DataFilters.Spread.SpreadFilter();
        spread.SingleFacet.IsSelected = true;
        var tag = new TagPlaceholder { Name = "Close games", ReportExpression = new ConstantExpression(spread) };
        var main = new TaggingReport { [tag] = new List<CustomReport> { Report(12) } };
        var compared = new TaggingReport { [tag] = new List<CustomReport> { Report(5) } };

        var report = new ReportProvider(null!, null!).CreateDefaultStageTaggingReport(new MultiTaggingReport(new[] { main, compared }));

        Assert.Equal(new[] { tag }, report.Keys);
        var row = Assert.IsType<TagReportMultiLineViewModel>(Assert.Single(new ReportMultiLineViewModelFactory().CreateRootRows(report)));
        Assert.Equal(new[] { 12d, 5d }, row.Items.Select(r => r.Possessions.Total));
    }

    // Free throws outside possessions go into the matching row of whichever tag holds it; those
    // that match no row are added once, to the first tag.
    [Fact]
    public async Task Free_throws_outside_possessions_are_counted_once()
    {
        CustomReport Row(uint player, int points = 0) => new() { id = new PossessionReportId(1, 1, 5, 0, 2, 0, player, 0, 0, 0, 0, 0, null, null, null), pointsMade = points };
        var (first, second) = (new TagPlaceholder { Name = "A" }, new TagPlaceholder { Name = "B" });
        var report = new TaggingReport
        {
            [first] = new() { Row(7) },
            [second] = new() { Row(8) },
            [new TagPlaceholder { GenerationStageType = ReportGenerationStageType.Post }] = new() { Row(8, 2), Row(9, 1) },
        };

        await new PostGenerationService(null!, null!, null!).Enrich(report, default);

        Assert.Equal(new uint[] { 7, 9 }, report[first].Select(r => r.id.Playerid));
        Assert.Equal(2, Assert.Single(report[second]).pointsMade);
    }

    // A game's shot-type figures are built though one of its rows has no shot type.
    [Fact]
    public void Game_shot_types_are_built_past_a_row_without_a_shot_type()
    {
        var rows = new[] { 428u, (uint?)null }.Select(shot => new CustomReport { id = new PossessionReportId(1, 1, 5, 0, 2, 9, 0, 0, 0, 0, 0, 0, null, shot, null), possessions = 5 }).ToArray();
        var (us, them) = (new Team(new EntityId("a", 2), "A", "A", "A", null!, null!, null!), new Team(new EntityId("b", 3), "B", "B", "B", null!, null!, null!));
        var game = new Game(new EntityId("g", 9), "s", "l", default, new GameTeam(us.Id, "A", null!, null!), null!, new GameTeam(them.Id, "B", null!, null!), default);

        var stats = new BasketballGameStatsFactory().GetGameShotTypesStat(game, us, them, rows, rows);

        Assert.Equal(5, stats.ShotTypeStats!.Jumper.TargetTeamTotal.Possessions);
    }
}
