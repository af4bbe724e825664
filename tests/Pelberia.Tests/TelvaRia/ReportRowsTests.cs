using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Data;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Reporting;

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
}
