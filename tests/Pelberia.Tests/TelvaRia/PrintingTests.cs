using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using ReactiveUI;
using TelvaRia.App;
using TelvaRia.App.Extensions;
using TelvaRia.App.Services.Printing;
using TelvaRia.App.Utilities;
using TelvaRia.App.Views.Printing.Multigame;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Model.DataFilters.AssistedBy;
using TelvaRia.Model.DataFilters.DefenseHalfCourt;
using TelvaRia.Model.DataFilters.DerivedFromAfterPass;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.DataFilters.Opponents;
using TelvaRia.Model.DataFilters.OutOfBounds;
using TelvaRia.Model.DataFilters.PeriodTime;
using TelvaRia.Model.DataFilters.Players;
using TelvaRia.Model.DataFilters.PlayTypesDriveDirections;
using TelvaRia.Model.DataFilters.PrimaryDefenders;
using TelvaRia.Model.DataFilters.ShotDistances;
using TelvaRia.Model.DataFilters.ShotResults;
using TelvaRia.Model.DataFilters.ShotTypes;
using TelvaRia.Model.DataFilters.Spread;
using TelvaRia.Model.Games;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;
using Pelberia.Pdf;

namespace Pelberia.Tests.TelvaRia;

// The print jobs: the tag reports' PDF pages framed by the title, the team filter and the page
// numbering, and the multi-game printout's filter summary page.
public class PrintingTests
{
    private sealed class Selection : ITeamFilterSelectionProvider
    {
        public TeamFilterSelection GetFilterSelection() => new()
        {
            Season = new Season(Pelberia.Baseball.Model.EntityId.Empty, "2024-25", null),
            League = new League(Pelberia.Baseball.Model.EntityId.Empty, "Premier", "PL"),
            Team = new Team(Pelberia.Baseball.Model.EntityId.Empty, "Harbour Hawks", "Hawks", "HAW", null, null, null),
            Offensive = true
        };
    }

    // The program's own PDF registrations, over the filter state the print controls read.
    private static AppContainer Container()
    {
        var container = new AppContainer().RegisterPdfComponents();
        container
            .RegisterInstance<ITagReportsStateProvider, MessageBusTagReportsStateProvider>(new MessageBusTagReportsStateProvider(new MessageBus()))
            .RegisterInstance<ITeamFilterSelectionProvider, Selection>(new Selection());
        return container;
    }

    private static string[] Texts(Control control) =>
        control.GetVisualDescendants().OfType<TextBlock>().Where(t => t.IsEffectivelyVisible).Select(t => t.Text ?? "").ToArray();

    // The pages a tag report is saved as (the PDF service's own page builder and print
    // controls, laid out at the PDF page size); drawing them needs the program's Skia platform.
    [AvaloniaFact]
    public void Tag_report_pages_show_the_title_team_filter_and_page_numbering()
    {
        var container = Container();
        var page = container.GetInstance<ITaggingPdfPageBuilder>()
            .WithTitle("Half-court sets")
            .WithTeamSelectionInfo(new Selection().GetFilterSelection())
            .WithPages(new[] { new PagePrintContext(new TextBlock { Text = "Horns" }, () => "Page 1 of 1") })
            .Build().Single();
        using (PdfRenderingServiceExtensions.SetLayout(PdfDocumentSettings.A4, page))
        {
            var texts = Texts(page);
            Assert.Equal(new[] { "Half-court sets", "2024-25", "Premier", "Hawks", "", "", "", "Offense", "Horns" }, texts.Take(9));
            Assert.Contains("Page 1 of 1", texts);
            Assert.Contains(texts, t => t.StartsWith("©"));
        }
    }

    [AvaloniaFact]
    public void The_multigame_printout_opens_with_the_team_filter_and_each_filter_with_its_summary()
    {
        var container = Container();
        var players = new PlayersFilter();
        var filters = new IFilterFacetGroup<HeatMapShot>[]
        {
            players, new PlayTypesDriveDirectionsFilter(), new DerivedFromAfterPassFilter(), new ShotResultsFilter(),
            new ShotDistancesFilter(), new ShotTypesFilter(), new GamesFilter(), new OpponentsFilter(),
            new PrimaryDefendersFilter(), new DefenseHalfCourtFilter(), new OutOfBoundsTypesFilter(),
            new AssistedByFilter(), new PeriodTimeFilter(), new SpreadFilter()
        };
        container.GetInstance<ITagReportsStateProvider>().CompositeFilter.Send(new CompositeDataFilter(filters));

        var page = container.GetInstance<IMultigamePdfControlsFactory>().GetFilteringSummary();
        using (PdfRenderingServiceExtensions.SetLayout(PdfDocumentSettings.A4, page))
        {
            var texts = Texts(page);
            Assert.Contains("Hawks", texts);
            Assert.Contains("Offense", texts);
            Assert.Equal(14, page.GetVisualDescendants().OfType<FilteringSummaryItem>().Count());
            Assert.Contains(players.Name, texts);
        }
    }
}
